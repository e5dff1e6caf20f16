/*
 * Handles three things for the main window: the remote attendee list, the live transcript line
 * buffer, and a local WebSocket server for local attendees. Remote attendees come from a
 * background loop that polls a GraphQL endpoint every two seconds and feeds the JSON result
 * through CurrentSessionList into the attendee view model. Transcript lines are appended or
 * extended in lineBufferList and lData, then sent to the UI, the socket and the database. The
 * Start/Stop button runs a Fleck server where clients must send the matching password before they
 * are listed as local attendees. A saved session can also be rebuilt from an XML file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using Fleck;
using GraphQL.Client;
using GraphQL.Common.Request;
using log4net.Appender;
using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using Quobject.SocketIoClientDotNet.Client;
using BranoTix.Models;
using BranoTix.MVVM.ViewModel;
using MessageBox = System.Windows.MessageBox;
using System.Management;
using System.Collections.Concurrent;
using System.Diagnostics;
using log4net;
using BranoTix.MVVM.Model;
using System.Windows.Documents;
using System.Windows.Media;
using Encoding = System.Text.Encoding;

namespace BranoTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Replaces the remote attendee list with the deserialized JSON array and pushes it to the
        /// view model. It is called from the polling thread, so the label update goes through the
        /// dispatcher.
        /// </summary>
        private void CurrentSessionList(string data)
        {
            currentSessionUsers = new JavaScriptSerializer().Deserialize<List<PraticipantsList>>(data);

            // isPeerConnectionSend only ever moves from false to true here: the first list that
            // contains a participant whose displayName is "CSR" sets it, and later lists never
            // reset it.
            if (currentSessionUsers != null && currentSessionUsers.Any(x => x.displayName == "CSR") && !isPeerConnectionSend)
            {
                isPeerConnectionSend = true;
            }

            // A null result becomes an empty list, so the view model and RemoveUserInList always
            // get a list. When the poller stops and passes string.Empty, this clears the
            // attendees.
            if (currentSessionUsers == null) currentSessionUsers = new List<PraticipantsList>();

            _attendeeViewModel.AddRemoveAttendees(currentSessionUsers);

            UpdateAttendeeLabel();
        }

        private void RemoveUserInList(string userName)
        {
            // Only the first participant whose name matches is removed. If there is no match,
            // FirstOrDefault gives null and IndexOf returns -1, so nothing changes and no UI
            // update happens.
            var userId = currentSessionUsers.IndexOf(currentSessionUsers.Where(x => x.name == userName).FirstOrDefault());

            if (userId > -1)
            {
                currentSessionUsers.RemoveAt(userId);

                _attendeeViewModel.AddRemoveAttendees(currentSessionUsers);

                UpdateAttendeeLabel();
            }
        }

        private void UpdateAttendeeLabel()
        {
            // Dispatcher.Invoke runs the label update on the UI thread and blocks the caller until
            // it finishes. That lets callers on background threads use this method.
            this.Dispatcher.Invoke(new Action(() =>
            {
                lblRemoteAttendees.Content = $"Remote Attendees ({_attendeeViewModel.Attendees.Count})";
            }));
        }

        private string GetGraphqlUrl()
        {
            string graphQlUrl = string.Empty;

            // The GraphQL endpoint depends only on _isDevMode, read through GetUrl with one of two
            // setting keys.
            if (!_isDevMode)
                graphQlUrl = GetUrl("GraphQLProdUrl");
            else
                graphQlUrl = GetUrl("GraphQLDevUrl");

            return graphQlUrl;
        }

        /// <summary>
        /// Starts a background loop and returns right away without waiting for it. The loop keeps
        /// polling while _clientSocketConnected is true and stops by itself once it reads false.
        /// </summary>
        private async void GetParticipantsInDb()
        {
            GraphQLClient graphql = new GraphQLClient(GetGraphqlUrl());

            // The request is built once and reused on every poll. It captures _meetId and
            // peerData.isHost as they are at call time, and breakoutMeetId is not supplied.
            var requestQuery = new GraphQLRequest
            {
                Query = "\r\n            query meetingStatusById($meetId: String!, $isHost: Boolean, $breakoutMeetId: String) {\r\n                meetingStatusById(meetId: $meetId, isHost: $isHost, breakoutMeetId: $breakoutMeetId) {\r\n                    userInfo {\r\n                        name\r\n                        isHost\r\n                        isMuted\r\n                        isCamEnabled\r\n                        group\r\n                        isRealTimeUser\r\n                        displayName\r\n                    }\r\n                }\r\n            }\r\n        ",
                Variables = new
                {
                    meetId = _meetId,
                    isHost = peerData.isHost
                }
            };

            Task.Run(async () =>
            {
                while (true)
                {
                    // The two-second pause comes before each check, so the first query goes out
                    // about two seconds after the method is called.
                    Thread.Sleep(2000);

                    if (_clientSocketConnected)
                    {
                        try
                        {
                            var queryResponse = await graphql.GetAsync(requestQuery);

                            // Only the userInfo array, re-serialized with ToString, is passed on.
                            // A response whose meetingStatusById prints as empty leaves the
                            // current attendee list unchanged.
                            if (queryResponse != null && !queryResponse.Data.meetingStatusById.ToString().Equals(string.Empty))
                                CurrentSessionList(queryResponse.Data.meetingStatusById.userInfo.ToString());
                        }
                        catch (Exception ex)
                        {
                            // A failed query is only logged, and the loop goes on to retry after
                            // the next pause.
                            log.Info("Error occurred in meetingStatusById API request : " + ex.Message);
                        }
                    }
                    else
                    {
                        // On disconnect, the attendee list is emptied once through the same path
                        // used for normal updates, and then the loop ends.
                        CurrentSessionList(string.Empty);

                        break;
                    }
                }
            });
        }

        /// <summary>
        /// Replaces the current line of the live stream with the specified data.
        /// </summary>
        /// <param name="data">The data to replace the current line with.</param>
        /// <param name="index">The index of the character in the data string to append to the current line.</param>
        private void CallReplaceEvent(string data, int index)
        {
            // Determine the index of the buffer to replace
            int lastIndex = lineBufferList.Count - 1;

            // If there are no buffers, return early
            if (lastIndex == -1) return;

            // Get the LineId of the buffer to replace
            var lineId = lineBufferList[lastIndex].LineId;

            // Determine the row index to replace
            var row = lastIndex;

            // Build the new line text
            var lineText = $"{lineBufferList[lastIndex].LineText}{data[index]}";

            // Replace the LineText of the specified buffer
            lineBufferList[lastIndex].LineText = lineText;

            // Update the timestamp of the buffer to the previous timestamp
            lineBufferList[lastIndex].TimeStamp = _previousTimestamp;

            // Mark the buffer as having a replaced line
            lineBufferList[lastIndex].ReplaceCurrentLine = true;

            // Update the timestamp of the line data to the previous timestamp
            lData[lastIndex].timestamp = _previousTimestamp;

            // Update the text of the line data to the new line text
            lData[lastIndex].text = lineText;

            // Create a string representation of the replace call
            var streamData =
                $"lineReplace-{lineId}-{row}-{true}-{_meetId}-{_previousTimestamp}-{lineText}";

            // Replace the line in the buffer
            SetReplaceLine(lineId, _previousTimestamp, lineText);

            // If the current line is being replaced, set the flag to false
            if (_isLiveLineReplace) _isLiveLineReplace = false;

            // Send the replaced line to the server
            Thread.Sleep(20);
            // The message carries _lineId, which is the counter for the next new line, not the id
            // of the line being replaced. The ReplaceCurrentLine flag set above makes the next
            // AddObjectToBridgeLineBuffer call skip a buffer that has the same timestamp.
            SendToSocket(streamData, _lineId.ToString(), false, false);

            // Make a DB call to replace the line in the database
            SendDbCalls(new
            {
                action = "replace",
                meetId = _meetId,
                lineId = lineId,
                lineTimestamp = _previousTimestamp,
                lineText = lineText
            });

            // If the line data has non-zero length, clear it
            if (_lineData.ToString().Length > 0) _lineData.Clear();
        }

        /// <summary>
        /// Appends an incoming transcript line unless it repeats a line that was just extended
        /// character by character. Each appended line gets the next id, is shown through AddToList,
        /// is pushed to the database and is recorded in timestamps.
        /// </summary>
        private void AddObjectToBridgeLineBuffer(LineBuffer lineBuffer)
        {
            if (!lineBufferList.Any())
            {
                // Post-increment gives the buffer the current counter value. For example, if
                // _lineId is 5, the line gets id 5 and the counter moves to 6.
                lineBuffer.LineId = _lineId++;

                lineBufferList.Add(lineBuffer);

                AddToList(lineBuffer, -1);

                // New Line Db call
                SendDbCalls(new
                {
                    action = "push",
                    meetId = _meetId,
                    lineText = lineBuffer.LineText,
                    lineTimestamp = lineBuffer.TimeStamp,
                    lineId = lineBuffer.LineId
                });

                // timestamps links each line's timestamp to its line id, not to its position in
                // the list.
                timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });
            }
            else
            {
                var lastElement = lineBufferList[lineBufferList.Count - 1];

                // An unflagged last line means no character-level replace is pending, so the new
                // buffer is always added, even if its text is empty.
                if (!lastElement.ReplaceCurrentLine)
                {
                    lineBuffer.LineId = _lineId++;

                    lineBufferList.Add(lineBuffer);

                    AddToList(lineBuffer, -1);

                    // New Line DB call
                    SendDbCalls(new
                    {
                        action = "push",
                        meetId = _meetId,
                        lineText = lineBuffer.LineText,
                        lineTimestamp = lineBuffer.TimeStamp,
                        lineId = lineBuffer.LineId
                    });

                    timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });
                }
                else
                {
                    // This branch runs only after CallReplaceEvent has flagged the last line. The
                    // flag is cleared here whatever happens next, so it only ever affects one
                    // incoming buffer.
                    var lineBufferIndex = lineBufferList.Count - 1;

                    lineBufferList[lineBufferIndex].ReplaceCurrentLine = false;

                    var lineBufferRow = lineBufferIndex;

                    // A buffer with the same timestamp as the flagged line is the line already
                    // built by replace events, so it is dropped. For example, if the flagged line
                    // has timestamp 1000, an incoming buffer at 1000 is ignored, but one at 1200
                    // with text is added.
                    if (lineBufferList[lineBufferRow].TimeStamp != lineBuffer.TimeStamp)
                    {
                        // A buffer with a new timestamp is still dropped if its text is empty.
                        // This differs from the unflagged path, which adds empty lines.
                        if (lineBuffer.LineText.Length > 0)
                        {
                            lineBuffer.LineId = _lineId++;

                            lineBufferList.Add(lineBuffer);

                            AddToList(lineBuffer, -1);

                            // New Line db call
                            SendDbCalls(new
                            {
                                action = "push",
                                meetId = _meetId,
                                lineText = lineBuffer.LineText,
                                lineTimestamp = lineBuffer.TimeStamp,
                                lineId = lineBuffer.LineId
                            });

                            timestamps.Add(new RenderedTimestamps { Timestamp = lineBuffer.TimeStamp, IndexNo = lineBuffer.LineId });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Extends the last transcript line by one character, line[index], and updates the buffer,
        /// lData, the UI, the socket and the database. An empty buffer list makes it do nothing.
        /// Unlike CallReplaceEvent, it does not flag the line or clear _isLiveLineReplace or
        /// _lineData.
        /// </summary>
        private void ReplaceCurrentLine(string line, int index)
        {
            var lastIndex = lineBufferList.Count - 1;

            if (lastIndex > -1)
            {
                StringBuilder lineText = new StringBuilder(lineBufferList[lastIndex].LineText);
                lineText.Append(line[index]);

                // Both the buffer and the matching lData entry at the same index take
                // _previousTimestamp, so the two lists must stay aligned by position.
                lineBufferList[lastIndex].TimeStamp = _previousTimestamp;
                lineBufferList[lastIndex].LineText = lineText.ToString();

                var lineId = lineBufferList[lastIndex].LineId;
                var row = lastIndex;

                lData[lastIndex].timestamp = _previousTimestamp;
                lData[lastIndex].text = lineText.ToString();

                // The boolean prints as "True", so the payload looks like
                // lineReplace-7-6-True-<meetId>-<timestamp>-<text>. Because fields are split by
                // hyphens, any hyphen in the text follows the last separator.
                string data = $"lineReplace-{lineId}-{row}-{true}-{_meetId}-{_previousTimestamp}-{lineText}";

                SetReplaceLine(lineId, _previousTimestamp, lineText.ToString());

                // There is a 20 ms pause before each socket send, which slows down bursts of
                // replace messages.
                Thread.Sleep(20);
                SendToSocket(data, _lineId.ToString(), false, false);

                // Replace line db call 
                SendDbCalls(new
                {
                    action = "replace",
                    meetId = _meetId,
                    lineId = lineId,
                    lineTimestamp = _previousTimestamp,
                    lineText = lineText.ToString()
                });
            }
        }

        /// <summary>
        /// Treats the literal text "Password" as a placeholder and clears it when the box is
        /// clicked. Text the user typed themselves is left alone.
        /// </summary>
        private void txtPassword_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (txtPassword.Text == "Password")
            {
                txtPassword.Text = string.Empty;
            }
        }

        /// <summary>
        /// Puts the placeholder back when the box loses focus holding only whitespace or nothing,
        /// which btnStart_Click then treats as no password.
        /// </summary>
        private void txtPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                txtPassword.Text = "Password";
            }
        }

        private void txtPassword_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Starts or stops the local WebSocket server, choosing by the button caption. Both actions
        /// need a non-placeholder password, and any exception is logged instead of shown.
        /// </summary>
        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // The server binds to the address shown in lblIpAddress. The refresh button is
            // disabled while the server runs, so this address stays fixed until Stop.
            ipAddress = lblIpAddress.Content.ToString();

            if (string.IsNullOrWhiteSpace(txtPassword.Text) || txtPassword.Text == "Password")
            {
                richTBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new Run("Please enter password...")));

                richTBox.ScrollToEnd();
            }
            else
            {
                try
                {
                    // The password is saved to user settings before the Start/Stop check, so a
                    // Stop click saves it as well.
                    BranoTix.Properties.Settings.Default.LocalPassword = txtPassword.Text;
                    BranoTix.Properties.Settings.Default.Save();

                    if (btnStart.Content.ToString() == "Start")
                    {
                        if (_isDevMode)
                            DevAccount.LocalPassword = txtPassword.Text;
                        else
                            ProductionAccount.LocalPassword = txtPassword.Text;

                        SaveAccountInfo();

                        // The server listens on port 7890 of the displayed address. The handlers
                        // below run on Fleck's threads, which is why the UI is changed only
                        // through the dispatcher.
                        localServer = new WebSocketServer($"ws://{ipAddress}:7890", true);

                        localServer.Start(socket =>
                        {
                            // Every opened connection is tracked, even before it sends a password.
                            // allSockets is locked because connections open and close on different
                            // threads.
                            socket.OnOpen = () =>
                            {
                                lock (allSockets)
                                {
                                    allSockets.Add(socket);
                                }
                            };

                            socket.OnClose = () =>
                            {
                                int index;
                                lock (allSockets)
                                {
                                    // Connections are matched by ConnectionInfo.Id. The index is
                                    // captured inside the lock, and the UI work happens after the
                                    // lock is released, so allSockets is not held while waiting
                                    // for the UI thread.
                                    index = allSockets.FindIndex(x => x.ConnectionInfo.Id == socket.ConnectionInfo.Id);

                                    if (index > -1)
                                    {
                                        socket.Close();

                                        allSockets.RemoveAt(index);
                                    }
                                }

                                if (index > -1)
                                {
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        // Removal by connection id runs for any tracked socket,
                                        // including ones that never passed the password check.
                                        _attendeeViewModel.AddRemoveLocalAttendees(null, socket.ConnectionInfo.Id.ToString());
                                        lock (localUsers)
                                        {
                                            var localUserIndex = localUsers.FindIndex(x => x.Id == socket.ConnectionInfo.Id.ToString());

                                            if (localUserIndex > -1)
                                            {
                                                // The leave time uses the same 12-hour format with
                                                // AM/PM as the connect time, for example "hh:mm tt"
                                                // giving 03:05 PM, in invariant culture.
                                                localUsers[localUserIndex].LeaveTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
                                            }
                                        }

                                        lblLocalAttendees.Content = $"Local Attendees ({_attendeeViewModel.LocalAttendees.Count})";
                                    }));
                                }
                            };

                            // Each message is deserialized and handled on the calling socket
                            // thread.
                            socket.OnMessage = message =>
                            {
                                LocalRealtime localRealtime = ToLocalObject(message);

                                ProcessRequest(socket, localRealtime);
                            };
                        });

                        richTBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new Run("Local Started...")));

                        btnStart.Content = "Stop";

                        lblConnectionStatus.Content = "Local Started";

                        lblConnectionStatus.Foreground = System.Windows.Media.Brushes.Green;

                        // Password is the value that verifyPassword requests are compared against,
                        // so it stays fixed until the next Start.
                        Password = txtPassword.Text;

                        isLocalSession = true;

                        btnRefreshIpAddress.IsEnabled = false;
                    }
                    else if (btnStart.Content.ToString() == "Stop")
                    {
                        // Every client is closed before the server is disposed.
                        if (allSockets.Count > 0)
                        {
                            lock (allSockets)
                            {
                                allSockets.ForEach(s => s.Close());
                            }
                        }

                        localServer.Dispose();

                        richTBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new Run("Local Stopped...")));

                        btnStart.Content = "Start";

                        lblConnectionStatus.Content = "Local Stopped";

                        lblConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;

                        isLocalSession = false;

                        btnRefreshIpAddress.IsEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Info($"Error Occurred When Start Stop : {ex}");
                }
            }
        }

        /// <summary>
        /// To convert a string to a local realtime object.
        /// </summary>
        /// <param name="obj">Represents the serialized object</param>
        /// <returns></returns>
        private LocalRealtime ToLocalObject(string obj)
        {
            // Turns one WebSocket text message into a LocalRealtime object. Invalid JSON makes
            // JavaScriptSerializer throw.
            JavaScriptSerializer js = new JavaScriptSerializer();
            return js.Deserialize<LocalRealtime>(obj);
        }

        /// <summary>
        /// Process the local realtime
        /// </summary>
        /// <param name="socket">Represents the socket object</param>
        /// <param name="localRealtime">Represents the local realtime object</param>
        private void ProcessRequest(IWebSocketConnection socket, LocalRealtime localRealtime)
        {
            // 20971520 is 20 × 1024 × 1024 characters. This raised limit lets the success response
            // include the full QuavaRioUILine content.
            objJavaScriptSerializer.MaxJsonLength = 20971520;
            switch (localRealtime.action)
            {
                case "verifyPassword":


                    // An exact, case-sensitive string comparison with the password set at Start.
                    var isValidPassword = Password == localRealtime.password;

                    // A wrong password only gets a false result. The socket stays open and can try
                    // again.
                    if (!isValidPassword)
                    {
                        var verifyPassword = new
                        {
                            action = "passwordVerifyResult",
                            result = isValidPassword,
                        };

                        var sendVerifyPasswordResponse = objJavaScriptSerializer.Serialize(verifyPassword);

                        socket.Send(sendVerifyPasswordResponse);
                    }
                    else
                    {
                        // The connection id is the key for both the attendee entry and the
                        // LocalUser record, so OnClose can find them later.
                        AttendeeModel attendee = new AttendeeModel
                        {
                            Id = socket.ConnectionInfo.Id.ToString(),
                            Name = localRealtime.userName
                        };

                        lock (localUsers)
                        {
                            localUsers.Add(new LocalUser
                            {
                                Id = socket.ConnectionInfo.Id.ToString(),
                                Name = localRealtime.userName,
                                ConnectTime = DateTime.Now.ToString("yyyy-MM-dd hh:mm tt", System.Globalization.CultureInfo.InvariantCulture),
                                Device = localRealtime.deviceModel,
                                Version = localRealtime.deviceOs,
                            });
                        }

                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            _attendeeViewModel.AddRemoveLocalAttendees(attendee, "");
                        }));

                        // A successful client gets the current streaming state, the streamed UI
                        // data, the local session id and the export code in one message.
                        var response = new
                        {
                            action = "passwordVerifyResult",
                            result = isValidPassword,
                            IsLiveRealtimeMeeting = IsBridgeStreaming,
                            QuavaRioStreamingData = QuavaRioUILine,
                            QuavaRioSessionId = LocalSessionId.ToString(),
                            ExportCode = exportCode
                        };

                        var sendResponse = objJavaScriptSerializer.Serialize(response);

                        socket.Send(sendResponse);
                    }

                    break;
                // pullData and unknown actions are accepted without a reply.
                case "pullData":

                    break;

                default:

                    break;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                lblLocalAttendees.Content = $"Local Attendees ({_attendeeViewModel.LocalAttendees.Count})";
            }));
        }



        #region Local chromium changes        

        void InitializeSslServer()
        {

        }

        #endregion

        /// <summary>
        /// Rebuilds the UI bridge data from Sessions\sessionData.xml under the application base
        /// directory.
        /// </summary>
        private void RestoreLocalSession()
        {
            log.Info("Base Dir : " + AppDomain.CurrentDomain.BaseDirectory);

            var xmlFullPath = $"{AppDomain.CurrentDomain.BaseDirectory}Sessions\\sessionData.xml";

            // The read is outside the try, so a missing or unreadable file throws out of this
            // method. Parse and rebuild errors are only logged.
            var data = File.ReadAllText(xmlFullPath);

            RtdLocalVariables localSessionData = null;

            try
            {
                localSessionData = FromXML<RtdLocalVariables>(data);

                GenerateLocalUIBridgeData(localSessionData);
            }
            catch (Exception ex)
            {
                log.Info($"Exception occurred when reading session xml file (5404): {ex}");
            }
        }
    }
}
