/*
 * Manages a live transcription session in the main window. InsertInBetweenLine places a late
 * replacement line into the middle of the buffered transcript and passes it on to the socket
 * server, the database call path and, for local sessions, to local clients;
 * CheckLineInsertInBetween decides when that insert is needed, and both work on the shared
 * lineBufferList and replaceBufferList. ResetVariables clears the parser, replace, delete and
 * buffer state, and SaveCurrentSession writes much of that same state to XML. OpenComPoart acts as
 * a toggle: with no serial port object held, it sets up a virtual port bundle and opens the input
 * port, and otherwise it closes the port.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;
using System.Linq;
using System.IO.Ports;
using System.Management;
using System.Data.SqlTypes;
using Quobject.SocketIoClientDotNet.Client;
using System.Reflection;
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using Fleck;
using log4net;
using BranoTix.Services;
using System.Xml.Serialization;
using MessageBox = System.Windows.MessageBox;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Windows.Media.TextFormatting;
using System.Net.Http;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.IdentityModel.Tokens;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Net.Http.Headers;
using BranoTix.Models;

namespace BranoTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>

    public partial class MainWindow : Window
    {
        /// <summary>
        /// Used to insert line in between line.
        /// </summary>
        /// <param name="insertIndex">Line index where we need to insert line</param>
        /// <param name="index">Replaced line index</param>
        private void InsertInBetweenLine(int insertIndex, int index)
        {
            int lId1 = insertIndex;
            // lId1 is the buffer position and lId2 is the id of the line now at that position,
            // which the new line goes in front of. insertIndex must be a valid lineBufferList
            // index and index a valid replaceBufferList index, because nothing here checks bounds.
            int lId2 = lineBufferList[insertIndex].LineId;
            string timestampId = replaceBufferList[index].TimeStamp;
            string lineText = replaceBufferList[index].LineText;

            // The event id joins timestamp, position, neighbour id, meeting id and text with
            // dashes. For example, timestamp 10:02:03, position 4, neighbour id 7, meeting 55 and
            // text "Yes." give "10:02:03-4-7-55-Yes.".
            var eventId = timestampId + "-" + lId1 + "-" + lId2 + "-" + _meetId + "-" + lineText;
            Thread.Sleep(1000);
            // The socket event is sent only when a socket exists and the client socket is flagged
            // connected. The _lineId it carries is read before the assignment and increment below,
            // so it equals the new item's LineId.
            if (socket != null && _clientSocketConnected)
                socket.Emit("insertLine", new object[] { eventId, _lineId });

            //insert line into specific line index
            var item = new LineBuffer();
            // The new buffer entry copies timestamp, text, page and line from the replacement
            // entry. It takes the next line id, and _lineId then advances so later inserts get new
            // ids.
            item.SetLineBuffer(timestampId, lineText, replaceBufferList[index].PageNumber, replaceBufferList[index].LineNumber);
            item.LineId = _lineId++;
            // Inserting at insertIndex moves the former occupant and every later entry down one
            // place. Any lineBufferList index taken before this call points one entry early
            // afterwards.
            lineBufferList.Insert(insertIndex, item);

            AddToList(item, insertIndex);

            // GetMomentTime runs after the insert, so it sees the new line at insertIndex. The
            // database call sends the neighbour id lId2 as index and the new line's id as
            // newIndex.
            string timeStamp = GetMomentTime(insertIndex);
            SendDbCalls(new { actionType = "insert", meetId = _meetId, index = lId2, newIndex = item.LineId, ts = item.TimeStamp, momentTs = timeStamp, streamData = item.LineText });

            // The new line's timestamp and id are added to the rendered-timestamp list.
            // ResetVariables replaces that list with a new empty one.
            timestamps.Add(new RenderedTimestamps { Timestamp = item.TimeStamp, IndexNo = item.LineId });
            //reset flag
            isLineInsertInBetween = false;

            // Only local sessions update the UI line list, send the bridge message and broadcast
            // to local clients. Every element id built below embeds the line id, and rowId and
            // timeId also embed the timestamp; timestamp 10:02:03 with id 12 gives rowId
            // "10:02:03:12".
            if (isLocalSession)
            {
                // The new UI line takes the page and line numbers of the UI line now at
                // insertIndex, because it takes that line's place. That line and all lines after
                // it are renumbered further down.
                var uiLineObj = new QuavaRioUILine
                {
                    lineId = item.LineId,
                    id = string.Format("lineTimestamp-{0}key", item.LineId),
                    lineTimestampId = string.Format("lineTimestamp-{0}", item.LineId),
                    iconId = string.Format("iconId-{0}", item.LineId),
                    rowId = string.Format("{0}:{1}", item.TimeStamp, item.LineId),
                    timeId = string.Format("{0}:{1}highlight", item.TimeStamp, item.LineId),
                    timestamp = item.TimeStamp,
                    lineStreamId = string.Format("lineStream-{0}", item.LineId),
                    pageLineNoId = string.Format("pageLineNoId-{0}", item.LineId),
                    pageNo = GetPageNumber(Convert.ToInt32(QuavaRioUILine[insertIndex].pageNo)),
                    lineNo = GetLineNumber(Convert.ToInt32(QuavaRioUILine[insertIndex].lineNo)),
                    streamData = item.LineText
                };

                // lId2 is reread from the UI list before the UI insert, while the displaced line
                // is still at insertIndex. Its id is sent as oldlineId, so the message names the
                // line the new one goes in front of.
                lId2 = QuavaRioUILine[insertIndex].lineId;
                var obj = new { type = "bridgeData", isEdit = false, oldlineId = lId2, lineobject = uiLineObj, isDelete = false, isForInsert = true };
                // The bridge message goes out before the local UI list changes. It is flagged
                // isForInsert, with isEdit and isDelete false.
                SendUpdatedObject(obj);

                QuavaRioUILine.Insert(insertIndex, uiLineObj);

                for (int i = insertIndex + 1; i < QuavaRioUILine.Count; i++)
                {
                    int pno = Convert.ToInt32(QuavaRioUILine[i].pageNo);
                    int lno = Convert.ToInt32(QuavaRioUILine[i].lineNo);

                    if (lno == 25)
                    {
                        QuavaRioUILine[i].lineNo = GetLineNumber(1);
                        QuavaRioUILine[i].pageNo = GetPageNumber(pno + 1);
                    }
                    else
                        QuavaRioUILine[i].lineNo = GetLineNumber((lno + 1));
                }
                lineNumber++;
                if (lineNumber == 26)
                {
                    pageNumber++;
                    lineNumber = 1;
                }
                // Local clients get the list only after all renumbering is done.
                SendToLocalClients();
            }
        }

        /// <summary>
        /// Checks whether line insertion is required.
        /// </summary>
        /// <param name="lineIndex">Line buffer index.</param>
        /// <param name="index">Replaced line index.</param>
        /// <returns>If line insertion is required else false</returns>
        private bool CheckLineInsertInBetween(int lineIndex, int index)
        {
            try
            {
                DateTime line = DateTime.Parse(lineBufferList[lineIndex].TimeStamp);

                // Both timestamps must parse as DateTime and are compared by Ticks. Equal times do
                // not count as earlier and give false.
                if (DateTime.Parse(replaceBufferList[index].TimeStamp).Ticks < line.Ticks)
                {
                    //to support deleted line insertion
                    if (lineBufferList[lineIndex].PageNumber == replaceBufferList[index].PageNumber
                        && lineBufferList[lineIndex].LineNumber > replaceBufferList[index].LineNumber)
                        return true;
                    else
                    {
                        return GetIsDifferentData(lineIndex, index);
                    }
                }
                else
                    return false;
            }
            catch
            {
                // Any failure, such as an unparsable timestamp or an index out of range, means no
                // insertion.
                return false;
            }
        }

        /// <summary>
        /// Resets all variables to default values.
        /// </summary>
        private void ResetVariables()
        {
            // Returns every session field to its starting value. Most go to false, zero or empty,
            // but some do not: _bridgeFirstLineFlag and isCvFirstLine become true,
            // cvLineReplaceIndex, _listCount and replaceEndIndex become -1, both connect-attempt
            // counters become 1, and newLineCharSetCount becomes 6.
            lData.Clear();

            // BridgeAlternate falls back to Bridge on reset, and any other protocol value is kept.
            if (_transcriptionProtocol == "BridgeAlternate") _transcriptionProtocol = "Bridge";
            _timestamp = string.Empty; _previousTimestamp = string.Empty;
            _isNewLineWithSameTimestampDummy = false; _isNewLineBasedOnLineNo = false;
            _isSkipSingleCharInPreviousLine = false; _pageNo = 0; _lineNo = 0; _previousLineNo = 0;
            isRecordData = false; _commandCode = string.Empty;
            _currentTimestamp = string.Empty;
            _lineData.Clear();
            _incommingData.Clear();
            _bridgeFirstLineFlag = true;
            isLineContainsChar = false; _timestampRecorded = 0; _startLineRecording = false; _endLineFlagCounter = 0; _replaceCurrentLine = false; isReplacementDataCollecting = false;
            replaceLineTSCount = 0; repBufLineCount = 0; _skipCharNew = false; _fileCreated = false; _connectAttempt = 1; _previousConnectAttempt = 1;
            _deletedLineTimestamp = string.Empty; _sameTimestampDeleteManyTimes = 0; _defineJobFlag = false;
            _reporterNames.Clear();
            _lineId = 0; isStreamLogFileCreate = false; isFileTypeSet = false;
            _startLineReplace = false;
            _replaceStartTimestamp = string.Empty; _replacementText = string.Empty; _replaceEndTimestamp = string.Empty;
            _replaceTimestampRecorded = 0; _replacedStartTimestamp = string.Empty;
            _replacedEndTimestamp = string.Empty; _useIncrementedHour = false; _useUpdatedMinute = false;
            resumeRecording = false; timestampWhenReplaceRecieved = string.Empty; _previousMinute = string.Empty;
            _incrementedHour = string.Empty;
            _totalBytes = 0; deleteCount = 0; _receivedKb = string.Empty;
            _skipFlagAfterReplaceEnd = false; replace_But_Add = false;
            _currentLineReplacedTimestamp = string.Empty;
            tCount = 0; isLineInsertInBetween = false;
            // The line, replacement and pending-send buffers are cleared in place rather than
            // replaced. Any other reference to these same lists sees them empty.
            lineBufferList.Clear(); replaceBufferList.Clear(); yetToSend.Clear();
            _previousChar = '\0'; _previousByte = 0; _isNewLineWithSameTimestamp = false;
            // The command-code byte list gets a new list instead of being cleared.
            isPreviousCharIsBackspace = false; _commandCodesData = string.Empty; _commandCodesByte = new List<byte>(); startRecording = false;
            cvNewLineRecCnt = 0; isNewLine = false; cvLineReplaceIndex = -1; newLineRecievedIndex = 0;
            newLineRecievedCount = 0; isCVNewLineCharIdentify = false;
            _listCount = -1; _considerNewLine = false;
            _ignoreCharFlag = false; _ignoreCharCount = 0;
            _plainTextFileFlag = false; flagCount = 0; counter = 0;
            cvLineBufferList.Clear(); _isDeleteCaseViewLine = false; _deleteLineInCachedFile = false;
            _isLiveLineReplace = false; _isPreviousLineBackspace = false;
            _previousBackspaceCounter = 0; _isNewFlagAndCharOccur = false;
            deleteInBetweenLine = false; isLineDeleted = false; deletedLineIndexes.Clear(); deleteLineCount = 0;
            replaceEndIndex = -1; totalLinesDeletedCount = 0;
            afterDeleteBetweenLineIncrementIndexFlag = false; afterDeleteBetweenLineIncrementIndexCount = 0;
            newLineCharCount = 0; isOnlyOneCharDefineNewLine = false; isCvFirstLine = true;
            newLineCharSetCount = 6;
            _isCurrentlyRemoved = false;

            // isNetConnection becomes false, so the session counts as offline until
            // CheckForInternetConnection sets it again.
            isNetConnection = false;
            tempData.Clear();
            isAllowSymbol = false; isSessionRestored = false; isTsRecorded = false;
            // timestamps gets a new list, and SaveCurrentSession stores whichever list is current
            // when it runs.
            timestamps = new List<RenderedTimestamps>();
        }


        /// <summary>
        /// Rechecks internet connection, if is not connected.
        /// </summary>
        private void CheckForInternetConnection()
        {
            // Sets isNetConnection in two stages. First, a ping to the configured PingHost with a
            // 2000 ms timeout runs, but only when a network interface reports availability. If the
            // flag is still false after that, a fallback HTTP open of the realtime server URL
            // decides.
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    using (Ping myPing = new Ping())
                    {
                        String host = GetUrl("PingHost");
                        var reply = myPing.Send(host, 2000);
                        if (reply.Status == IPStatus.Success)
                            isNetConnection = true;
                        else
                            isNetConnection = false;
                    }
                }
                else
                    isNetConnection = false;
            }
            catch (Exception ex)
            {
                // A ping exception is logged and leaves the flag false, so the fallback stage
                // still runs.
                isNetConnection = false;
                log.Info($"Net Connection Lost (4987): {ex}");
            }

            // The fallback also runs when no network interface was reported available.
            if (!isNetConnection)
            {
                try
                {
                    string url = string.Empty;

                    // Dev mode selects the shared dev server URL; otherwise the production
                    // realtime URL is used.
                    if (!_isDevMode)
                        url = GetUrl("RealtimeServerProdUrl");
                    else
                        url = GetUrl("RealtimeAndPeerServerDevUrl");

                    using (var client = new WebClient())
                    {
                        // Opening the response stream is enough to count as connected: nothing is
                        // read, and the stream and client are disposed at once. Any failure,
                        // including a bad URL, leaves the flag false.
                        using (var stream = client.OpenRead(new Uri(url)))
                        {
                            isNetConnection = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    isNetConnection = false;
                    log.Info($"Net Connection Lost (5007): {ex}");
                }
            }
        }

        /// <summary>
        /// Restores last local session details from our app.
        /// </summary>
        private void RestorePreviousSession()
        {
            // The saved protocol string sets both the combo box index, taken from the enum's
            // integer value, and _transcriptionProtocol. A saved value that matches none of the
            // three leaves both unchanged.
            if (Properties.Settings.Default.TranscriptionProtocol == "Bridge")
            {
                AvailableProtocols.SelectedIndex = Convert.ToInt32(StructAndEnum.TranscriptionProtocol.Bridge);
                _transcriptionProtocol = "Bridge";
            }
            if (Properties.Settings.Default.TranscriptionProtocol == "BridgeAlternate")
            {
                AvailableProtocols.SelectedIndex = Convert.ToInt32(StructAndEnum.TranscriptionProtocol.BridgeAlternate);
                _transcriptionProtocol = "BridgeAlternate";
            }
            if (Properties.Settings.Default.TranscriptionProtocol == "CaseView")
            {
                AvailableProtocols.SelectedIndex = Convert.ToInt32(StructAndEnum.TranscriptionProtocol.CaseView);
                _transcriptionProtocol = "CaseView";
            }

            // The checkbox takes the saved auto-open setting, and when that setting is on, the COM
            // port is opened straight away during restore.
            chkBoxIsAutoOpenCOM.IsChecked = Properties.Settings.Default.IsAutoOpenCOM;
            if (Properties.Settings.Default.IsAutoOpenCOM) OpenComPoart();

            // A non-empty saved guest key goes back into the key box, and IsValidGuestKey then
            // decides whether Submit is enabled.
            if (Properties.Settings.Default.GuestKey != string.Empty)
            {
                StreamManagerKey.Text = Properties.Settings.Default.GuestKey;
                IsValidGuestKey();
            }

            if (Properties.Settings.Default.LocalPassword != string.Empty)
            {
                txtPassword.Text = Properties.Settings.Default.LocalPassword;
            }

            // The version label is set through the Dispatcher so the update runs on the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                lblVersion.Content = $"v.{GetVersion()}";
            });
        }

        /// <summary>
        /// Handles COM port automatic open functionality.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event data.</param>
        private void chkBoxIsAutoOpenCOM_Click(object sender, RoutedEventArgs e)
        {
            CheckBox ob = (CheckBox)sender;
            // Stores the checkbox state in settings and saves at once. An indeterminate checkbox,
            // whose IsChecked is null, is stored as false.
            Properties.Settings.Default.IsAutoOpenCOM = ob.IsChecked.HasValue ? ob.IsChecked.Value : false;
            Properties.Settings.Default.Save();

            seconds = 28800;
        }

        /// <summary>
        /// Handles Open Com functionality.
        /// </summary>
        private void OpenComPoart()
        {
            // The received-KB text and the bytes label are cleared first, on both the open and the
            // close path.
            _receivedKb = "";
            ResetBytesLabel();

            // PortExists is checked before any bundle work, so ports COM40 and COM41 that already
            // exist can trigger the cleanup below.
            bool isComPortExists = PortExists();

            // When the button reads "Open COM", _myPortBdl becomes a new empty list before
            // BuildBundle runs. That list supplies the ports added later in the attempt loop.
            if (AddDeleteBundle.Content.ToString() == "Open COM")
            {
                log.Info("Opening COM");
                _myPortBdl = new List<StructAndEnum.PortSettings>();

                BuildBundle();
            }

            // When COM40 and COM41 exist but no serial port object is held, GetBundles deletes the
            // existing bundles once COM40 is found among the port names, then waits 2 seconds.
            if (isComPortExists && _serialPort == null)
            {
                string[] portNames = SerialPort.GetPortNames();
                foreach (string str in portNames)
                {
                    if (str == "COM40")
                    {
                        GetBundles();
                        Thread.Sleep(2000);
                    }

                }
            }

            if (_serialPort == null)
            {
                try
                {
                    // obj starts as a boxed 0 and GetBundlesNames fills it by reference. Only a
                    // result that is an array is used, and it is cast to string[].
                    Object obj = 0;
                    string[] bndNames = null;
                    if (EltimaService.GetBundlesNames(ref obj))
                    {
                        if (obj != null)
                        {
                            if (obj.GetType().IsArray)
                            {
                                bndNames = (string[])obj;

                                if (bndNames.Count() > 0)
                                {
                                    int count = bndNames.Count();
                                    // Each pass deletes the first remaining name, and removes it
                                    // from the array only when the delete succeeds. With names A,
                                    // B and C and every delete succeeding, the three passes remove
                                    // A, then B, then C, leaving an empty array. A failed delete
                                    // keeps the same name first for the next pass.
                                    for (int i = 0; i < count; i++)
                                    {
                                        if (EltimaService.ConnectToLocalService())
                                        {
                                            _connectedToEltima = true;
                                            log.Info("Connected to Eltima local service.");
                                            object tempBundleToDelete = bndNames[0].ToString();
                                            if (EltimaService.DeletePair(ref tempBundleToDelete))
                                            {
                                                List<string> names = new List<string>(bndNames);

                                                if (names.Count() > 0)
                                                {
                                                    names.RemoveAt(0);
                                                }
                                                bndNames = names.ToArray();
                                            }
                                        }
                                    }
                                }


                                // The new bundle number follows the names that remain: with none
                                // left it is "Realtime Connect Pair (1)", and with two undeleted
                                // names it is "(3)". If GetBundlesNames fails or gives no array,
                                // _myBundleName keeps its earlier value.
                                _myBundleName = "Realtime Connect Pair (";
                                _myBundleName += Convert.ToString(bndNames.Count() + 1);
                                _myBundleName += ")";
                            }
                        }
                    }

                    //bundle name
                    bool flag = false;
                    obj = new object();
                    // The bundle name goes into the service's static fields before pairing. It is
                    // also recorded as the bundle to delete later, and IsPairCreated is set.
                    EltimaService.BundleName = _myBundleName;
                    _currentlyUsedBundle = _myBundleName;
                    log.Info("Prepared bundle name" + _currentlyUsedBundle);
                    EltimaService.BundleToDelete = _currentlyUsedBundle;
                    EltimaService.IsPairCreated = true;
                    obj = _myBundleName;

                    #region For Max 20 attempt ...
                    // Each pass counts one attempt and connects to the local service if not yet
                    // connected. It then adds the bundle and, if that succeeds, each port in
                    // _myPortBdl. A true flag opens the serial port and ends the loop; otherwise
                    // passes repeat until the count reaches 20.
                    while (true)
                    {
                        _connectionAttemptCount += 1;

                        if (_connectedToEltima || EltimaService.ConnectToLocalService())
                        {
                            if (!_connectedToEltima)
                            {
                                _connectedToEltima = true;
                                log.Info("Connected to Eltima local service.");
                            }

                            //generate bundle
                            bool res = EltimaService.AddBundle(ref EltimaService.BundleName);

                            //generate ports
                            if (res)
                            {
                                // Ports are added in list order. Each port's name, side and type
                                // pass through the service's static fields into AddPort.
                                var arPorts = _myPortBdl.ToArray();
                                for (int p = 0; p < arPorts.Length; p++)
                                {
                                    EltimaService.aPortName = arPorts[p].name;
                                    EltimaService.aSide = arPorts[p].pSide;
                                    EltimaService.aType = arPorts[p].pType;

                                    try
                                    {
                                        // flag is overwritten for each port, so after this loop it
                                        // holds the result of the last port added.
                                        flag = EltimaService.AddPort(ref EltimaService.BundleName, EltimaService.aSide, ref EltimaService.aPortName, EltimaService.aType);

                                        if (flag)
                                        {
                                            log.Info("pair created" + EltimaService.aPortName);
                                        }
                                        else
                                        {
                                            log.Info("pair has not created" + EltimaService.aPortName);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Info($"Exception occurred (5157): {ex}");
                                        Console.WriteLine(ex);
                                    }
                                }
                            }
                        }


                        //open serial port
                        if (flag)
                        {
                            try
                            {
                                log.Info("Creating serial port object " + _comIn);
                                // The input port _comIn is opened at BaudRate with no parity, 8
                                // data bits and one stop bit, and uses the configured read buffer
                                // size.
                                _serialPort = new SerialPort(_comIn, BaudRate, Parity.None, 8, StopBits.One);
                                _serialPort.ReadBufferSize = ReadBufferSize;
                            }
                            catch (InvalidOperationException ex)
                            {
                                log.Info("InvalidOperationException occurred (5174): " + ex.Message);
                                log.Info("Error Description : " + ex.StackTrace);
                                MessageBox.Show("InvalidOperationException occurred (5174): " + ex.Message);
                                // On a failure here or at Open, the error is logged and shown in a
                                // message box, and _InputPort is raised by 2.
                                _InputPort += 2;
                            }

                            if (_serialPort != null)
                            {
                                try
                                {
                                    log.Info("Opening serial port.");
                                    _serialPort.Open();
                                }
                                catch (Exception ex)
                                {
                                    log.Info("Error occurred while opening serial port (5189): " + ex.Message);
                                    log.Info("Error Description : " + ex.StackTrace);
                                    MessageBox.Show("Error occurred while opening serial port (5189): " + ex.Message);
                                    _InputPort += 2;
                                }
                            }

                            // The loop ends after the open attempt, whether or not the port
                            // opened.
                            break;
                        }
                        else
                        {
                            // Without a true flag the loop retries, and it stops once the attempt
                            // count reaches 20.
                            if (_connectionAttemptCount < 20)
                            {
                                log.Info("Retrying to connect local service" + _connectionAttemptCount);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // The red limit message appears only when no port was paired and the attempt
                    // count reached 20.
                    if (!flag && _connectionAttemptCount >= 20)
                    {
                        log.Info("Max attempt reached");
                        PortStatus.Content = "Maximum connection attempt exceeded.";
                        PortStatus.Foreground = Brushes.Red;
                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    log.Info($"Error occurred while opening COM (5215): {ex}");
                    Console.WriteLine(ex);
                }

                #region for operation in reference to COM port
                // Only a port that is actually open turns the status green, changes the button to
                // "Close COM", sets _deleteBundle and subscribes SerialDataReceived to incoming
                // data.
                if (_serialPort != null && _serialPort.IsOpen)
                {
                    _deleteBundle = true;
                    PortStatus.Content = "COM Port " + _outputPort;
                    PortStatus.Foreground = System.Windows.Media.Brushes.Green;
                    AddDeleteBundle.Content = "Close COM";

                    log.Info("COM ports opened");
                    _serialPort.DataReceived += SerialDataReceived;
                }
                #endregion
            }
            else
            {
                // Close path: _deleteBundle is cleared before CloseComPort runs.
                if (_serialPort.IsOpen || _serialPort != null)
                {
                    log.Info("Closing COM");
                    _deleteBundle = false;
                    CloseComPort();
                }
            }
        }

        /// <summary>
        /// Runs the same post-open steps as the end of OpenComPoart: status and button updates,
        /// _deleteBundle set and the DataReceived subscription. It goes through Dispatcher.Invoke
        /// so the UI changes run on the UI thread whichever thread calls it.
        /// </summary>
        private void Worker()
        {
            this.Dispatcher.Invoke(() =>
            {
                _deleteBundle = true;
                PortStatus.Content = "COM Port " + _outputPort;
                PortStatus.Foreground = System.Windows.Media.Brushes.Green;
                AddDeleteBundle.Content = "Close COM";

                log.Info("COM ports opened");
                _serialPort.DataReceived += SerialDataReceived;
            });
        }

        /// <summary>
        /// Reads eltima pair names. 
        /// </summary>
        /// <returns>Returns Eltima Pair names</returns>
        private string[] GetBundles()
        {
            // Does the same delete-every-existing-bundle pass as OpenComPoart, and also records
            // each name being deleted as BundleToDelete with IsPairCreated set. It returns the
            // names left after the deletes, or null when the service call fails or gives no array.
            Object obj = 0;
            string[] bndNames = null;
            if (EltimaService.GetBundlesNames(ref obj))
            {
                if (obj != null)
                {
                    if (obj.GetType().IsArray)
                    {
                        bndNames = (string[])obj;

                        if (bndNames.Count() > 0)
                        {
                            int count = bndNames.Count();
                            for (int i = 0; i < count; i++)
                            {
                                if (EltimaService.ConnectToLocalService())
                                {
                                    _connectedToEltima = true;
                                    log.Info("Connected to Eltima local service.");
                                    object tempBundleToDelete = bndNames[0].ToString();
                                    EltimaService.BundleToDelete = bndNames[0].ToString();
                                    EltimaService.IsPairCreated = true;
                                    if (EltimaService.DeletePair(ref tempBundleToDelete))
                                    {
                                        List<string> names = new List<string>(bndNames);

                                        if (names.Count() > 0)
                                        {
                                            names.RemoveAt(0);
                                        }
                                        bndNames = names.ToArray();
                                    }
                                }
                            }
                        }


                        // The next bundle number is one more than the count of undeleted names, so
                        // it is "(1)" when every delete succeeded.
                        _myBundleName = "Realtime Connect Pair (";
                        _myBundleName += Convert.ToString(bndNames.Count() + 1);
                        _myBundleName += ")";
                    }
                }
            }

            return bndNames;
        }

        /// <summary>
        /// Checks existing local ports availability. 
        /// </summary>
        /// <returns>True if ports are exists.</returns>
        private bool PortExists()
        {
            // True only when both COM40 and COM41 appear among the system's serial port names.
            string[] ports = SerialPort.GetPortNames();
            return ports.Contains("COM40") && ports.Contains("COM41");
        }

        /// <summary>
        /// Creates a connection with remote user. 
        /// </summary>
        private void IsValidGuestKey()
        {
            // Submit is enabled for a key of 12 or more characters that is not the placeholder
            // text, and disabled for an empty or shorter key. The placeholder itself is longer
            // than 12 characters, so it matches neither check and leaves Submit as it was.
            if (StreamManagerKey.Text != "" && StreamManagerKey.Text != "Enter remote stream key" && StreamManagerKey.Text.Length >= 12)
                Submit.IsEnabled = true;
            if (StreamManagerKey.Text == "" || StreamManagerKey.Text.Length < 12)
                Submit.IsEnabled = false;
        }

        /// <summary>
        /// Removed ambiguity in ELT file. 
        /// </summary>
        private void RemoveUnWantedReplaceLines()
        {
            // For each filter value, every replacement entry whose whole text equals it is
            // removed. Removal goes one entry at a time, rescanning after each one until none are
            // left; entries that only contain the value are kept.
            for (int j = 0; j < FilterCharacters.Length; j++)
            {
                if (replaceBufferList.Any(x => x.LineText == FilterCharacters[j]))
                {
                    do
                    {
                        int index = replaceBufferList.IndexOf(replaceBufferList.Where(p => p.LineText == FilterCharacters[j]).FirstOrDefault());

                        //Remove previous inserted duplicate buffer.
                        if (replaceBufferList.Count > 0 && index < replaceBufferList.Count)
                            replaceBufferList.RemoveAt(index);

                    } while (replaceBufferList.Any(x => x.LineText == FilterCharacters[j]));
                }
            }
        }

        /// <summary>
        /// Reads Version of app.
        /// </summary>
        /// <returns>Returns version of APP. </returns>
        private string GetVersion()
        {
            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            string minor = appVersion.Minor.ToString().Length == 1 ? "0" + appVersion.Minor.ToString() : appVersion.Minor.ToString();
            string build = appVersion.Build.ToString().Length == 1 ? "0" + appVersion.Build.ToString() : appVersion.Build.ToString();
            return string.Format("{0}.{1}.{2}", appVersion.Major, minor, build);
        }

        /// <summary>
        /// Save current local session.
        /// </summary>
        public void SaveCurrentSession()
        {
            //start saving to XML
            RtdLocalVariables objRtd = new RtdLocalVariables();

            //copy to model class object
            objRtd.MeetId = _meetId; objRtd.Timestamp = _timestamp; objRtd.PreviousTimestamp = _previousTimestamp;
            // Copies the session state into an RtdLocalVariables model for SaveToXML. Text buffers
            // such as _lineData, _incommingData, _reporterNames and tempData are stored as strings
            // through ToString, while the list fields are assigned directly.
            objRtd.IsNewLineWithSameTimestampDummy = _isNewLineWithSameTimestampDummy;
            objRtd.IsSkipSingleCharInPreviousLine = _isSkipSingleCharInPreviousLine; objRtd.PageNumber = _pageNo;
            objRtd.LineNumber = _lineNo; objRtd.PreviousLineNumber = _previousLineNo; objRtd.DeleteBundle = _deleteBundle; objRtd.CommandCode = _commandCode;
            objRtd.CurrentTimestamp = _currentTimestamp;
            objRtd.LineData = _lineData.ToString();
            objRtd.IncommingData = _incommingData.ToString();
            objRtd.BridgeFirstLineFlag = _bridgeFirstLineFlag;
            objRtd.IsLineContainsChar = isLineContainsChar; objRtd.TimestampRecorded = _timestampRecorded;
            objRtd.StartLineRecording = _startLineRecording; objRtd.EndLineFlagCounter = _endLineFlagCounter;
            objRtd.ReplaceCurrentLine = _replaceCurrentLine; objRtd.SkipCharNew = _skipCharNew; objRtd.FileCreated = _fileCreated;
            objRtd.DeletedLineTimestamp = _deletedLineTimestamp; objRtd.SameTimestampDeleteManyTimes = _sameTimestampDeleteManyTimes;
            objRtd.DefineJobFlag = _defineJobFlag;
            objRtd.ReporterNames = _reporterNames.ToString();
            objRtd.LineId = _lineId;
            objRtd.TempData = tempData.ToString();
            objRtd.FirstExecutionCout = firstExecutionCout;
            //new field values add again
            objRtd.StartLineReplace = _startLineReplace;
            objRtd.ReplaceStartTimestamp = _replaceStartTimestamp; objRtd.ReplacementText = _replacementText; objRtd.ReplaceEndTimestamp = _replaceEndTimestamp;
            objRtd.ReplaceTimestampRecorded = _replaceTimestampRecorded; objRtd.ReplacedStartTimestamp = _replacedStartTimestamp;
            objRtd.ReplacedEndTimestamp = _replacedEndTimestamp; objRtd.UseIncrementedHour = _useIncrementedHour; objRtd.UseUpdatedMinute = _useUpdatedMinute;
            objRtd.ResumeRecording = resumeRecording; objRtd.TimestampWhenReplaceRecieved = timestampWhenReplaceRecieved; objRtd.PreviousMinute = _previousMinute;
            objRtd.IncrementedHour = _incrementedHour;
            objRtd.TotalBytes = _totalBytes; objRtd.DeleteCount = deleteCount; objRtd.ReceivedKb = _receivedKb;
            objRtd.SkipFlagAfterReplaceEnd = _skipFlagAfterReplaceEnd; objRtd.ReplaceButAdd = replace_But_Add;
            objRtd.CurrentLineReplacedTimestamp = _currentLineReplacedTimestamp;
            objRtd.TCount = tCount; objRtd.IsLineInsertInBetween = isLineInsertInBetween;
            // The buffer lists, deleted indexes, timestamps and UI lines are assigned as the live
            // lists rather than copies. The XML therefore holds their contents at the moment
            // SaveToXML writes them.
            objRtd.LineBufferList = lineBufferList;
            objRtd.ReplaceBufferList = replaceBufferList; objRtd.YetToSend = yetToSend;
            objRtd.PreviousChar = _previousChar; objRtd.PreviousByte = _previousByte; objRtd.IsNewLineWithSameTimestamp = _isNewLineWithSameTimestamp;
            objRtd.IsPreviousCharIsBackspace = isPreviousCharIsBackspace; objRtd.CommandCodesData = _commandCodesData;
            // The stream log file path is saved here even though ResetVariables does not clear it,
            // so a restored session can point at the same log file.
            objRtd.CommandCodeBytes = _commandCodesByte; objRtd.StreamLogFilePath = streamLogFilePath; objRtd.IsStreamLogFileCreate = isStreamLogFileCreate;
            objRtd.StartRecording = startRecording;
            objRtd.CvNewLineRecCnt = cvNewLineRecCnt; objRtd.IsNewLine = isNewLine;
            objRtd.CvLineReplaceIndex = cvLineReplaceIndex; objRtd.NewLineRecievedIndex = newLineRecievedIndex; objRtd.NewLineRecievedCount = newLineRecievedCount;
            objRtd.NewLineCharCount = newLineCharCount; objRtd.IsOnlyOneCharDefineNewLine = isOnlyOneCharDefineNewLine; objRtd.IsCvFirstLine = isCvFirstLine;
            objRtd.IsCVNewLineCharIdentify = isCVNewLineCharIdentify;
            objRtd.ListCount = _listCount; objRtd.ConsiderNewLine = _considerNewLine;
            objRtd.IgnoreCharFlag = _ignoreCharFlag; objRtd.IgnoreCharCount = _ignoreCharCount;
            objRtd.PlainTextFileFlag = _plainTextFileFlag; objRtd.FlagCount = flagCount;
            objRtd.Counter = counter; objRtd.CvLineBufferList = cvLineBufferList; objRtd.IsDeleteCaseViewLine = _isDeleteCaseViewLine;
            objRtd.IsCurrentlyRemoved = _isCurrentlyRemoved;
            objRtd.DeleteLineInCachedFile = _deleteLineInCachedFile; objRtd.IsLiveLineReplace = _isLiveLineReplace;
            objRtd.IsPreviousLineBackspace = _isPreviousLineBackspace;
            objRtd.PreviousBackspaceCounter = _previousBackspaceCounter;
            objRtd.NewLineCharSetCount = newLineCharSetCount;
            objRtd.IsNewFlagAndCharOccur = _isNewFlagAndCharOccur;
            objRtd.DeleteInBetweenLine = deleteInBetweenLine; objRtd.IsLineDeleted = isLineDeleted;
            objRtd.DeletedLineIndexes = deletedLineIndexes; objRtd.DeleteLineCount = deleteLineCount; objRtd.ReplaceEndIndex = replaceEndIndex;
            objRtd.TotalLinesDeletedCount = totalLinesDeletedCount;
            objRtd.AfterDeleteBetweenLineIncrementIndexFlag = afterDeleteBetweenLineIncrementIndexFlag;
            objRtd.AfterDeleteBetweenLineIncrementIndexCount = afterDeleteBetweenLineIncrementIndexCount;
            objRtd.IsReplacementDataCollecting = isReplacementDataCollecting;
            objRtd.ReplaceLineTSCount = replaceLineTSCount;
            objRtd.RepBufLineCount = repBufLineCount;
            objRtd.IsTsRecorded = isTsRecorded;
            objRtd.IsAllowSymbol = isAllowSymbol;
            objRtd.Timestamps = timestamps;
            // The local session id and the UI line list are stored too, so the saved file holds
            // the rendered lines as well as the buffers.
            objRtd.SessionId = LocalSessionId;
            objRtd.QuavaRioUILine = QuavaRioUILine;
            // The XML is written before the socket is told, and the socket event carries only the
            // meeting id; it is sent only when a socket exists and is flagged connected.
            SaveToXML(objRtd);

            if (socket != null && _clientSocketConnected)
                socket.Emit("saveCurrentSession", new object[] { _meetId });
        }

    }
}
