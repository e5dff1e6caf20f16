/*
 * Validates a 12-character key through a GraphQL query, then opens the socket connection for the
 * meeting it returns; also handles disconnecting, clearing steno and choosing the transcription
 * protocol. handle_Submit branches on the button caption. "Connect" checks the key and calls
 * streamManagerByKey, which stores _meetId and _domain, builds peerData once, creates the log file
 * if needed, and then loads or reopens the socket. Any other caption disconnects the sockets and
 * empties the attendee list. Fields such as socket, peerData, _fileCreated and
 * isStreamLogFileCreate carry state between these handlers and other parts of the window.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Fleck;
using GraphQL.Client;
using GraphQL.Common.Request;
using GraphQL.Common.Response;
using BranoTix.Models;
using BranoTix.MVVM.ViewModel;
using BranoTix.StructAndEnum;

namespace BranoTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region socket connection, and manage meeting those works will be done here

        /// <summary>
        /// Declared async void, so callers cannot await it; every failure must be handled by the
        /// catch block below. isDisplayLog only controls the opening "Validating key" status line.
        /// </summary>
        public async void streamManagerByKey(string key, bool isDisplayLog = true)
        {
            if (isDisplayLog)
            {
                // Dispatcher.Invoke runs the lambda on the UI thread; when the caller is already
                // on that thread it runs synchronously.
                this.Dispatcher.Invoke(() =>
                {
                    log.Info("validating streamManagerByKey");
                    richTextBox.Document.Blocks.Add(new Paragraph(new Run("Status: Validating key")));
                    richTextBox.ScrollToEnd();
                });
            }
            try
            {
                // A new client is created on each call, pointed at the URL from GetGraphqlUrl.
                var graphQlClient = new GraphQLClient(GetGraphqlUrl());
                // The key goes in as the $key variable of type String!, and the query asks for
                // meetId, domain and the meetData fields.
                var requestQuery = new GraphQLRequest
                {
                    Query = @"
            query streamManagerByKey($key: String!){
		        streamManagerByKey(key: $key) {
			        meetId
                    domain
                    key
                    type
                    meetData {
                        name
                        meetName
                        email
                        guestEmail
                        micStatus
                        camStatus
                        Acc_ID
                        hostId
                        host
                        createdAt
                        scheduledAt
                        endDateTime
                        repeatCycle
                        enableJoin
                        enableTwilio
                        requireVerification
                        isHost
                        enableWebinar
                        accountType
                        enableWaitingRoom
                        enableMediaServer
                        group
                        userId
                        guestPermissions
                        expired
                    }
                }
            }
        ",
                    Variables = new
                    {
                        key = key
                    }
                };
                this.Dispatcher.Invoke(() =>
                {
                    log.Info("Sending request to GraphQL client.");
                });
                // When called from handle_Submit, which runs on the UI thread, the await resumes
                // on the WPF dispatcher, so the control accesses below run on the UI thread.
                GraphQLResponse queryResponse = await graphQlClient.GetAsync(requestQuery);
                log.Info($"Request sent.{queryResponse}");
                if (queryResponse != null)
                {
                    var meetId = string.Empty;
                    var domain = string.Empty;
                    var isMeetLocked = false;
                    // The button is re-enabled as soon as any response arrives, before the key is
                    // known to be valid.
                    Submit.IsEnabled = true;
                    if (queryResponse != null && queryResponse.Data != null)
                    {
                        // Data is read dynamically by field name, and .Value unwraps each JSON
                        // token to its plain value.
                        meetId = queryResponse.Data.streamManagerByKey.meetId.Value;
                        domain = queryResponse.Data.streamManagerByKey.domain.Value;
                        // expired is read only when meetData is present; otherwise the meeting
                        // counts as not locked.
                        if (queryResponse.Data.streamManagerByKey.meetData != null)
                            isMeetLocked = queryResponse.Data.streamManagerByKey.meetData.expired.Value;
                        // An expired meeting unlocks the key box and returns before any socket,
                        // file or settings change.
                        if (isMeetLocked)
                        {
                            log.Info("This meeting has ended and cannot be joined.");
                            StreamManagerKey.IsReadOnly = false;
                            richTextBox.Document.Blocks.Add(new Paragraph(new Run("This meeting has ended and cannot be joined.")));
                            richTextBox.ScrollToEnd();
                            return;
                        }
                        // The client label is "RTD " followed by the version label; if its Content
                        // is null the result is just "RTD ".
                        var browser = "RTD " + lblVersion.Content?.ToString();
                        // peerData is built only once, so a later successful call keeps the
                        // existing instance.
                        if (meetId != string.Empty && peerData == null)
                            peerData = new PeerData(queryResponse, meetId, browser, windowsName, StreamManagerKey.Text, ipAddress);
                    }
                    // An empty meetId, including when Data was null, takes the invalid-key branch.
                    if (meetId != "")
                    {
                        _meetId = meetId;
                        _domain = domain;
                        // handle_Submit sets isStreamLogFileCreate to true before calling this
                        // method.
                        if (isStreamLogFileCreate)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                // _fileCreated stops a second log file from being created;
                                // handle_Submit resets it on disconnect.
                                if (!_fileCreated)
                                {
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        createFile();
                                    });
                                }
                                richTextBox.Document.Blocks.Add(new Paragraph(new Run("Status: Connecting to QuavaRio Event")));
                                richTextBox.ScrollToEnd();
                                log.Info("Key validated success");
                            });
                        }
                        // The first connection waits two seconds before LoadSocket; after that,
                        // the existing socket is reopened.
                        if (socket == null)
                        {
                            log.Info("4422. Socket Null........");
                            await Task.Delay(2000);
                            LoadSocket();
                        }
                        else
                        {
                            log.Info("4429. Socket not null........");
                            socket.Open();
                        }

                        // The key is saved to user settings only after it has validated.
                        Properties.Settings.Default.GuestKey = StreamManagerKey.Text;
                        Properties.Settings.Default.Save();
                    }
                    else    //Invalid key
                    {
                        // An invalid key clears the stream log path and unlocks the key box so it
                        // can be corrected.
                        streamLogFilePath = string.Empty;
                        this.Dispatcher.Invoke(() =>
                        {
                            richTextBox.Document.Blocks.Add(new Paragraph(new Run("Status: Invalid key")));
                            StreamManagerKey.IsReadOnly = false;
                            log.Info("Key validated failed as invalid key");
                            richTextBox.ScrollToEnd();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the request or from the dynamic field access are logged and shown,
                // then the key box and button are unlocked for a retry.
                log.Info("Error occurred in streamManagerByKey API request (4274) : " + ex.Message);
                log.Info("Error Description : " + ex.StackTrace);
                MessageBox.Show("Error occurred in streamManagerByKey API request : " + ex.Message);
                this.Dispatcher.Invoke(() =>
                {
                    richTextBox.Document.Blocks.Add(new Paragraph(new Run("Status: Error validating key")));
                    StreamManagerKey.IsReadOnly = false;
                    Submit.IsEnabled = true;
                    richTextBox.ScrollToEnd();
                });
            }
        }

        /// <summary>
        /// The button caption chooses the action: "Connect" validates the key, and any other
        /// caption disconnects.
        /// </summary>
        private void handle_Submit(object sender, RoutedEventArgs e)
        {
            var currentText = Submit.Content.ToString();
            log.Info("Sending key to validate : " + currentText);
            if (currentText == "Connect")
            {
                _isDisconnectButtonClicked = false;
                this.Dispatcher.Invoke(() =>
                {
                    var key = StreamManagerKey.Text;
                    // Only keys of exactly 12 characters pass; an 11- or 13-character key is
                    // rejected. The return leaves the lambda, which is the rest of the handler.
                    if (key.Length != 12)
                    {
                        MessageBox.Show("Please provide a valid key");
                        return;//code should return here, cant proceed if key is more or less than 12
                    }
                    // The key box and button stay locked while the request is pending;
                    // streamManagerByKey unlocks them on a response or an error.
                    StreamManagerKey.IsReadOnly = true;
                    Submit.IsEnabled = false;
                    isStreamLogFileCreate = true;
                    // Not awaited, so the handler returns while the query is still running.
                    streamManagerByKey(key);
                });
            }
            else
            {
                // Marks the disconnect as requested by the user before the sockets are closed.
                _isDisconnectButtonClicked = true;
                DisconnectSockets();
                // The list is emptied first, then handed to the view model and label so the
                // attendee display shows no one.
                currentSessionUsers.Clear();
                _attendeeViewModel.AddRemoveAttendees(currentSessionUsers);
                UpdateAttendeeLabel();
                // Lets the next Connect create a fresh log file.
                _fileCreated = false;
            }
        }
        #endregion

        #region textBox validation, UI components value changed events

        private void btnClearSteno_Click(object sender, RoutedEventArgs e)
        {
            // seconds is reset before the prompt, so it changes even if the user answers No.
            seconds = 28800;
            var result = MessageBox.Show("Are you sure?", "Clear steno Confirmation", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Stores a RtdLocalVariables that carries only the current LocalSessionId.
                this.SaveToXML(new RtdLocalVariables
                {
                    SessionId = LocalSessionId
                });
                // Local clients are told only when a local session is active and the local server
                // exists.
                if (isLocalSession && localServer != null)
                {
                    var localEventRealtimeLine = new LocalRealtime()
                    {
                        action = "clearSteno",
                        isClearSteno = true,
                        sessionId = LocalSessionId.ToString()
                    };
                    // The local line buffer is emptied and page and line numbering restart at 1.
                    QuavaRioUILine.Clear();
                    pageNumber = 1;
                    lineNumber = 1;
                    var jsonString = objJavaScriptSerializer.Serialize(localEventRealtimeLine);
                    // Count is checked outside the lock, and the sends happen while allSockets is
                    // locked.
                    if (allSockets.Count > 0)
                    {
                        lock (allSockets)
                        {
                            allSockets.ForEach(s => s.Send(jsonString));
                        }
                    }
                }
                //clear steno
                if (socket != null)
                {
                    // The room name joins session and meeting ids with a dash, e.g. session "S1"
                    // and meet "M9" give "S1-M9".
                    var _roomId = $"{_sessionId}-{_meetId}";
                    socket.Emit("clearSteno", _roomId);
                }
                ResetBytesLabel();
                ResetVariables();
                // The status line and the received-byte counters are reset together on the UI
                // thread.
                this.Dispatcher.Invoke(() =>
                {
                    richTextBox.Document.Blocks.Add(new Paragraph(new Run("Status: Steno cleared.")));
                    richTextBox.ScrollToEnd();

                    _receivedKb = "";
                    _totalBytes = 0;
                });
            }
        }

        /// <summary>
        /// firstExecutionCout is incremented on every call, so only the very first selection change
        /// is ignored.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            //avoided this stagement on first time execution
            if (firstExecutionCout != 0)
            {
                ComboBox cb = sender as ComboBox;
                // The selected index is compared with the enum's integer value, so the combo items
                // must be in the same order as TranscriptionProtocol.
                if (cb.SelectedIndex == Convert.ToInt32(TranscriptionProtocol.Bridge))
                {
                    _transcriptionProtocol = "Bridge";
                    Properties.Settings.Default.TranscriptionProtocol = _transcriptionProtocol;
                    Properties.Settings.Default.Save();
                    isBridgeFile = true;
                    IsBridgeStreaming = true;
                    seconds = 28800;
                    // SetFileType runs after the bridge flags are set so that it sees the new
                    // protocol.
                    SetFileType();
                }
                else if (cb.SelectedIndex == Convert.ToInt32(TranscriptionProtocol.CaseView))
                {
                    _transcriptionProtocol = "CaseView";
                    Properties.Settings.Default.TranscriptionProtocol = _transcriptionProtocol;
                    Properties.Settings.Default.Save();
                    isBridgeFile = false;
                    IsBridgeStreaming = false;
                    seconds = 28800;
                    SetFileType();
                }
                else if (cb.SelectedIndex == Convert.ToInt32(TranscriptionProtocol.BridgeAlternate))
                {
                    // BridgeAlternate leaves isBridgeFile and IsBridgeStreaming as they were.
                    _transcriptionProtocol = "BridgeAlternate";
                    Properties.Settings.Default.TranscriptionProtocol = _transcriptionProtocol;
                    Properties.Settings.Default.Save();
                    seconds = 28800;
                    SetFileType();
                }
            }
            firstExecutionCout++;
        }
        #endregion
    }
}
