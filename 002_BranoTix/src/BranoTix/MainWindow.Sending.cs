/*
 * Turns incoming transcription text into numbered line records and pushes them to a Socket.IO
 * server, a local stream, or both. Raw data passes through ProcessData, which strips runs that
 * start with the Unicode replacement character, and then through Send, which emits each piece as
 * growing prefixes. ProcessPlainTextFile instead builds lData and cvLineBufferList one character
 * at a time. The methods share the isNewLine flag, the _lineId counter, the _lineData buffer and
 * the yetToSend queue, so they must run in arrival order. The same class also sets up virtual port
 * settings, closes the serial port, appends to a transcript file and manages the stream key box.
 */
using Microsoft.Win32;
using Quobject.SocketIoClientDotNet.Client;
using BranoTix.Models;
using BranoTix.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static Microsoft.Win32.SystemEvents;

namespace BranoTix
{
    public partial class MainWindow
    {
        /// <summary>
        /// Counts characters (line.Length), not encoded bytes. _receivedKb rounds up, so a total of
        /// 1500 gives 2. The label update is sent to the UI thread and waits for it.
        /// </summary>
        private void CalculateTotalBytes(string line)
        {
            _totalBytes = _totalBytes + line.Length;
            _receivedKb = Math.Ceiling(((double)_totalBytes) / 1024).ToString();/*  Kb */
            Dispatcher.Invoke(new Action(() =>
            {
                ReceivedInPutOutPutData.Content = _totalBytes.ToString() + " bytes";
            }));
        }

        /// <summary>
        /// Checks symbolsToRender first, then a one-character regex. Inside the class, \'-/ forms a
        /// range from apostrophe to slash, so characters such as + also match.
        /// </summary>
        static bool isAlphabet(char currentChar)
        {
            if (symbolsToRender.Contains(currentChar))
                return true;
            else
                return Regex.IsMatch(currentChar.ToString(), @"^[0-9A-Za-z ,.:!;(){}^&@$*?#_\'-/\""]+$", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Any negative index yields an empty string. Otherwise insertIndex must name an existing
        /// lData entry.
        /// </summary>
        private string GetMomentTime(int insertIndex)
        {
            if (insertIndex > -1)
                return lData[insertIndex].momentTime;
            else
                return string.Empty;
        }
        /// <summary>
        /// The default of -1 appends to lData. Any other index must name an existing entry. The new
        /// record is inserted before that entry and takes its momentTime, which is read before
        /// Insert shifts it along.
        /// </summary>
        private void AddToList(LineBuffer lineBuffer, int insertIndex = -1)
        {
            if (insertIndex == -1)
            {
                lData.Add(new LineData
                {
                    text = lineBuffer.LineText,
                    timestamp = lineBuffer.TimeStamp,
                    lineId = lineBuffer.LineId.ToString()
                });
            }
            else
            {
                lData.Insert(insertIndex, new LineData
                {
                    text = lineBuffer.LineText,
                    timestamp = lineBuffer.TimeStamp,
                    momentTime = lData[insertIndex].momentTime,
                    lineId = lineBuffer.LineId.ToString()
                });
            }
        }

        /// <summary>
        /// Handles the single character line[j]. A record is created on the first character after a
        /// line break, and every later character rewrites that record's text and resends the whole
        /// line. For "ab\ncd", 'a' creates line N as "a", 'b' and '\n' update it to "ab", and 'c'
        /// opens line N+1.
        /// </summary>
        private void ProcessPlainTextFile(string line, int j)
        {
            // Runs only once, on the very first character, so that the first line also takes the
            // creation path below.
            if (counter == 0 && !isNewLine)
            {
                isNewLine = !isNewLine;
                counter++;
            }
            // CR and LF are never stored in the line text.
            _lineData.Append((line[j] == '\n' || line[j] == '\r') ? string.Empty : line[j].ToString());
            if (isNewLine)
            {
                CVLineBuffer cvLineBuffer = new CVLineBuffer();
                cvLineBuffer.SetCVLineBuffer(_lineData.ToString());
                cvLineBufferList.Add(cvLineBuffer);
                lData.Add(new LineData
                {
                    text = _lineData.ToString(),
                    timestamp = _previousTimestamp,
                    lineId = _lineId.ToString()
                });
                // The DB push goes out only when the line is created. Later edits are sent only
                // through SendToSocket.
                SendDbCalls(new { eventType = "push", serviceName = _meetId, text = _lineData.ToString() });
                // The first field is isNewLine, which is true here, so the text starts "True-".
                // The update path below produces "False-".
                string cvTxt = $"{isNewLine}-{_previousTimestamp}-{false}-{false}-{_meetId}-{_lineData.ToString()}";
                SendToSocket(cvTxt, _lineId.ToString(), isNewLine: false);
                isNewLine = false;
            }
            else
            {
                cvLineBufferList[cvLineBufferList.Count - 1].lineText = _lineData.ToString();
                lData[lData.Count - 1].text = _lineData.ToString();
                string cvTxt = $"{isNewLine}-{_previousTimestamp}-{false}-{false}-{_meetId}-{_lineData?.ToString()}";
                SendToSocket(cvTxt, _lineId.ToString(), isNewLine: false);
            }
            if (isNewLine)
            {
                isNewLine = false;
            }
            // Only LF starts a new line, and CR alone does not. Here the next line's timestamp is
            // taken, its id is advanced and the buffer is emptied, so the next character creates a
            // fresh record.
            if (line[j] == '\n')
            {
                _previousTimestamp = DateTime.Now.ToString("HH:mm:ss");
                isNewLine = true;
                _lineId++;
                _lineData.Clear();
            }
        }

        /// <summary>
        /// Keeps _ignoreCharFlag across calls. Codes 12, 14 and 15 set the flag, and 8 or a space
        /// clears it. After a 12, the count makes the flag clear on the fifth following call,
        /// unless a space or an 8 clears it earlier or that fifth character sets it again.
        /// </summary>
        private void SetIgnoreCharFlag(char ignoreChar)
        {
            // A nonzero count means a 12 was seen earlier. The count is then advanced on every
            // call until it reaches 6.
            if (_ignoreCharCount > 0)
            {
                _ignoreCharCount++;
                if (_ignoreCharCount == 6)
                {
                    _ignoreCharFlag = false;
                    _ignoreCharCount = 0;
                }
            }
            if (ignoreChar == 14)
                _ignoreCharFlag = true;

            if (ignoreChar == 8)
                _ignoreCharFlag = false;

            if (ignoreChar == 15)
                _ignoreCharFlag = true;

            if (ignoreChar == 12)  //0C FF
            {
                _ignoreCharCount++;
                _ignoreCharFlag = true;
            }
            if (ignoreChar == ' ' && _ignoreCharFlag)
                _ignoreCharFlag = false;
        }
        /// <summary>
        /// Emits the text one character longer each time. For "ab" with isNewLine true it sends
        /// "True-&lt;meet&gt;-a" and then "False-&lt;meet&gt;-ab".
        /// </summary>
        private void Send(string dataToSend)
        {
            #region Hex code 1403FF11016012110960094C40
            // Replacing "0000" with '\b', splitting on it and joining again removes every
            // non-overlapping "0000" and any backspace characters already present. For example,
            // "00000" becomes "0".
            dataToSend = dataToSend.Replace("0000", "\b");
            var tmp = dataToSend.Split('\b').ToList();
            #endregion

            _considerNewLine = isNewLine;
            string tmpString = string.Empty;
            string tmpStringSend = string.Empty;
            foreach (char c in string.Concat(tmp))
            {
                tmpString += c;

                tmpStringSend = $"{_considerNewLine}-{_meetId}-{tmpString}";
                SendToSocket(tmpStringSend, _lineId.ToString());

                // Only the first prefix carries the new-line flag copied from isNewLine.
                if (_considerNewLine)
                    _considerNewLine = false;
            }
        }
        private void ProcessData(string dataToSend)
        {
            //Remove all the code (control char) in between

            #region Cross check if errpr !
            while (dataToSend.Contains("�"))
            {
                var indexExceptionChar = dataToSend.IndexOf('�');
                var remainingLen = dataToSend.Length - 1 - indexExceptionChar;
                var lenRemoveString = remainingLen > 5 ? 6 : remainingLen;
                var removestring = dataToSend.Substring(indexExceptionChar, lenRemoveString + 1);
                dataToSend = dataToSend.Replace(removestring, "\b");
            }
            // Pieces are trimmed, and blank ones are skipped so that Send never receives empty
            // text.
            var tmp = dataToSend.Split('\b').ToList();
            #endregion

            foreach (string t in tmp)
            {
                if (!string.IsNullOrWhiteSpace(t.Trim()))
                {
                    Send(t.Trim());
                }
            }
        }

        /// <summary>
        /// The parentheses add 1 to _InputPort before it is combined with _serviceName, so the
        /// output port number is the input number plus one.
        /// </summary>
        private bool BuildBundle()
        {
            _comIn = _serviceName + _InputPort;
            _comOut = _serviceName + (_InputPort + 1);

            log.Info("Creating bundle " + _comIn + " and " + _comOut);

            AddPortSetting(_comIn.ToString(), StructAndEnum.PortSide.PortInput);

            // _bundleOut is newly emptied, so the loop runs exactly once, one output setting is
            // added and the method returns true.
            _bundleOut = new List<string>();
            var i = 0;
            while (i <= _bundleOut.Count)
            {
                AddPortSetting(_comOut.ToString(), StructAndEnum.PortSide.PortOutput);
                i++;
            }

            return i > 0;
        }
        private void AddPortSetting(string portname, StructAndEnum.PortSide psd)
        {
            // _realPorts is recreated empty on each call, so the Contains check is false and every
            // setting gets PortVirtual.
            _realPorts = new List<string>();
            StructAndEnum.PortSettings settings = new StructAndEnum.PortSettings();
            settings.name = portname;
            settings.pSide = psd;

            if (_realPorts.Contains(portname))
                settings.pType = StructAndEnum.PortType.PortReal;
            else
                settings.pType = StructAndEnum.PortType.PortVirtual;

            settings.isMain = false;
            // Settings accumulate in _myPortBdl until CloseComPort clears it.
            _myPortBdl.Add(settings);
        }
        private void CloseComPort()
        {
            #region previos code
            log.Info("Closing COM Ports.");
            // A failed Close is only logged. The cleanup below runs only if the port then reports
            // itself closed.
            if (_serialPort != null)
            {
                log.Info("Closing _serialPort.");

                try
                {
                    _serialPort.Close();
                }
                catch (Exception saaClosingComError)
                {
                    log.Info($"Error occured in _serialPort != null closing COM (3877): {saaClosingComError}");
                }
            }
            if (_serialPort != null && !_serialPort.IsOpen)
            {
                if (EltimaService.IsPairCreated)
                {
                    EltimaService.DeletePair(ref EltimaService.BundleToDelete);
                    log.Info("Pair Removed");
                }
                // _serialPort is nulled and the port settings are cleared on the UI thread,
                // together with the status labels. A later call with a null port then only logs.
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        PortStatus.Content = "COM Port Closed";
                        PortStatus.Foreground = Brushes.Red;
                        AddDeleteBundle.Content = "Open COM";
                        _serialPort = null;
                        _myPortBdl.Clear();
                        log.Info("COM Ports Closed.");
                    }
                    catch (Exception em)
                    {
                        log.Info($"Error occured in closing COM (3905): {em}");
                    }
                }));
            }
            #endregion
        }
        /// <summary>
        /// Serialization errors are logged and turned into an empty string, so callers still emit,
        /// but with an empty payload.
        /// </summary>
        private string ToJsonString(object obj)
        {
            JavaScriptSerializer objJavaScript = new JavaScriptSerializer();
            string plainJson;
            try
            {
                plainJson = objJavaScript.Serialize(obj);
            }
            catch (Exception e)
            {
                log.Info("Exception : " + e.Message);
                log.Info("Error Description: " + e.StackTrace);

                Console.WriteLine("Exception : " + e.Message);
                plainJson = String.Empty;
            }
            return plainJson;
        }
        /// <summary>
        /// Unlike ToJsonString, deserialization errors are not caught here and reach the caller.
        /// </summary>
        private LineData ToObject(string obj)
        {
            var objJavaScript = new JavaScriptSerializer();
            return objJavaScript.Deserialize<LineData>(obj);
        }
        /// <summary>
        /// Messages are dropped when the socket is disconnected or null. Unlike SendToSocket,
        /// nothing is queued for later.
        /// </summary>
        private void SendDbCalls(object message = null)
        {
            if (_clientSocketConnected)
            {
                if (socket != null)
                {
                    var dataToSend = ToJsonString(message);

                    if (isBridgeFile)
                    {
                        socket.Emit("bridgeDbOperations", dataToSend);
                    }
                    else
                    {
                        socket.Emit("caseviewDbOperations", dataToSend);
                    }
                }
            }
        }

        /// <summary>
        /// Has three independent stages: feed the local stream, emit to the socket when connected,
        /// and queue the stream when disconnected after a new connect attempt. One call can both
        /// stream locally and emit.
        /// </summary>
        private void SendToSocket(string stream, string lineId = "", bool isNewLine = false, bool replaceButAddForLocal = false)
        {
            if (isLocalSession)
            {
                LocalRealtime localRealtime = null;
                // For Bridge protocols, replaceButAddForLocal forces the current _lineId and a
                // true isNewLine. An empty lineId falls back to _lineId, and a non-numeric one
                // makes Convert.ToInt32 throw.
                if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                {
                    if (replaceButAddForLocal)
                    {
                        lineId = _lineId.ToString();
                    }
                    localRealtime = new LocalRealtime
                    {
                        action = "bridgeData",
                        stream = stream,
                        lineId = Convert.ToInt32(lineId == "" ? _lineId.ToString() : lineId),
                        isNewLine = replaceButAddForLocal ? replaceButAddForLocal : isNewLine
                    };
                }
                else if (_transcriptionProtocol == "CaseView")
                {
                    localRealtime = new LocalRealtime
                    {
                        action = "caseViewData",
                        stream = stream,
                        lineId = Convert.ToInt32(lineId == "" ? _lineId.ToString() : lineId),
                        isNewLine = isNewLine
                    };
                }
                // With any protocol other than the three checked, localRealtime stays null when it
                // is passed on.
                ProcessLocalStreaming(localRealtime);
            }
            if (_clientSocketConnected)
            {
                try
                {
                    #region NEW CODE

                    if (socket != null)
                    {
                        // Queued items are flushed before the new one only when more than one is
                        // waiting and the attempt counters match. Each is sent with this call's
                        // lineId and isNewLine.
                        if (_connectAttempt > 1 && _connectAttempt == _previousConnectAttempt && yetToSend.Count > 1)
                        {
                            for (int i = 0; i < yetToSend.Count; i++)
                            {
                                if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                                    socket.Emit("data", yetToSend[i], lineId, isNewLine);
                                else
                                    socket.Emit("cvdata", yetToSend[i], lineId);
                            }
                            yetToSend.Clear();
                        }

                        if (stream.Contains("TO*E KEPBS"))
                        {
                            stream = stream.Replace("TO*E KEPBS", "tokens");
                        }
                        // Bridge listeners get the line id and the new-line flag. Any other
                        // protocol gets "cvdata" with only the line id.
                        if (_transcriptionProtocol == "Bridge" || _transcriptionProtocol == "BridgeAlternate")
                        {
                            socket.Emit("data", stream, lineId, isNewLine);
                        }
                        else
                        {
                            socket.Emit("cvdata", stream, lineId);
                        }
                    }

                    #endregion
                }
                catch (Exception e)
                {
                    log.Info("Unhandled exception has been occurred (4003) : " + e.Message);
                    log.Info("Error Dexcription : " + e.StackTrace);
                }
            }
            if (!_clientSocketConnected && _previousConnectAttempt < _connectAttempt)
            {
                if (yetToSend.Count < 1)
                {
                    yetToSend.Add(stream);
                }
                else
                {
                    try
                    {
                        // The queue keeps one entry per key made of the first two '-' fields.
                        // "False-m1-abc" has the key "False-m1", so it replaces a queued
                        // "False-m1-ab" and keeps only the longest prefix. With fewer than two
                        // fields, the key is empty, Contains matches every entry and the first one
                        // is replaced.
                        var tmp = stream.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        string stringToSearch = "";
                        if (tmp != null && tmp.Length >= 2)
                        {
                            stringToSearch = $"{tmp[0]}-{tmp[1]}";
                        }
                        var alreadyExists = yetToSend.FindIndex(str => str.Contains(stringToSearch));
                        if (alreadyExists > -1)
                        {
                            yetToSend[alreadyExists] = stream;
                        }
                        else
                        {
                            yetToSend.Add(stream);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Info("Error occurred while adding yetToSend (4039): " + e.Message);
                        log.Info("Error Description : " + e.StackTrace);
                        // Queueing errors are both logged and shown in a dialog box.
                        MessageBox.Show("Error occurred while adding yetToSend (4039): " + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The file is created once, on the first write, and each line is then appended by
        /// reopening the file. Both steps run on the UI thread, and the caller waits for them.
        /// </summary>
        private void writeToFile(string stream)
        {
            if (!_fileCreated)
                Dispatcher.Invoke(new Action(() =>
                {
                    createFile();
                }));
            Dispatcher.Invoke(new Action(() =>
            {
                using (StreamWriter sw = File.AppendText(getFileName()))
                {
                    sw.WriteLine(stream);
                    sw.Close();
                }
            }));
        }
        private string getDirectoryPath()
        {
            // The path is relative to the process working directory, so a change of that directory
            // moves the transcripts.
            var currentDirectory = System.IO.Directory.GetCurrentDirectory();
            return currentDirectory + "\\Transcripts\\" + _meetId;
        }
        private string getFileName()
        {
            var directoryPath = getDirectoryPath();
            return directoryPath + "\\live_stream.txt";
        }
        /// <summary>
        /// Creates the directory and an empty file only when they are missing, so an existing
        /// transcript is appended to, not overwritten. The stream from File.Create is closed at
        /// once so that AppendText can open the file.
        /// </summary>
        private void createFile()
        {
            var directoryPath = getDirectoryPath();
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            var path = getFileName();
            if (!File.Exists(path))
            {
                _fs = File.Create(path);
                _fs.Close();
            }
            _fileCreated = true;
        }

        /// <summary>
        /// Clears the placeholder text on click, so the user types into an empty box.
        /// </summary>
        private void StreamManagerKey_PreviewMouseDown(object sender, EventArgs e)
        {
            if (StreamManagerKey.Text == "Enter remote stream key")
            {
                StreamManagerKey.Text = string.Empty;
            }
        }
        private void StreamManagerKey_LostFocus(object sender, RoutedEventArgs e)
        {
            // Setting the placeholder here also raises TextChanged, which resets seconds and
            // revalidates the key.
            if (string.IsNullOrWhiteSpace(StreamManagerKey.Text))
            {
                StreamManagerKey.Text = "Enter remote stream key";
            }
        }
        private void StreamManagerKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit, the placeholder included, resets seconds to 28800 before the key is
            // checked.
            seconds = 28800;
            IsValidGuestKey();
        }

        public void StreamManagerKey_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
        }


        private void showKeyValidation()
        {
            string textKey = StreamManagerKey.Text;
            // Only the length is tested. The 23-character placeholder and empty text both fail the
            // test, and any 12 characters pass.
            if (textKey == "" || textKey.Length != 12)
            {
                MessageBox.Show("Please enter valid key", "Invalid Key");
            }
        }
    }
}
