/*
 * Connects a socket.io client to the realtime server chosen by dev mode and turns its connect,
 * reconnect, disconnect and server events into MainWindow state. Connect and reconnect both go
 * through SocketConnected, where the _clientSocketConnected guard lets the peer data be emitted
 * and the participants fetched once per connection. The disconnect handler clears that flag, so
 * the next reconnect announces this streamer again. Status lines reach the rich text box through
 * Dispatcher.Invoke, so every handler here may run on any thread.
 */
using System.Windows.Documents;
using Quobject.SocketIoClientDotNet.Client;

namespace BranoTix
{
    /// <summary>
    /// The remote event: socket.io to the realtime server.
    /// Sent: joinRealtimeUser (peerData), data, cvdata, bridgeDbOperations, caseviewDbOperations, insertLine,
    /// deleteBetweenLine, clearSteno, saveCurrentSession. Received: sessionAssigned (the session id), userLeft (a user name).
    /// </summary>
    public partial class MainWindow
    {
        private void LoadSocket()
        {
            string url = _isDevMode ? GetUrl("RealtimeAndPeerServerDevUrl") : GetUrl("RealtimeServerProdUrl");
            log.Info("Connecting socket to " + url);

            socket = IO.Socket(url);

            socket.On(Socket.EVENT_CONNECT, () => SocketConnected());

            socket.On(Socket.EVENT_RECONNECT, () =>
            {
                // The attempt count is copied before SocketConnected runs, so
                // _previousConnectAttempt holds the number of dropped connections up to this
                // reconnect.
                _previousConnectAttempt = _connectAttempt;
                SocketConnected();
            });

            socket.On(Socket.EVENT_DISCONNECT, () =>
            {
                _clientSocketConnected = false;
                // A close that the user asked for, marked by _isDisconnectButtonClicked, is not
                // counted as a dropped connection.
                if (!_isDisconnectButtonClicked) _connectAttempt++;
                log.Info("Socket disconnected, attempt " + _connectAttempt);
                AddRemoteStatus("Status: Disconnected from QuavaRio Event");
            });

            socket.On("sessionAssigned", data =>
            {
                _sessionId = data.ToString();
                isAssignedSessionId = true;
                log.Info("Session assigned : " + _sessionId);
            });

            socket.On("userLeft", data => RemoveUserInList(data.ToString()));
        }

        /// <summary>
        /// Connect and reconnect both land here; the first of them announces this streamer.
        /// </summary>
        private void SocketConnected()
        {
            // Without this guard, a connect followed by a reconnect would announce the peer twice.
            if (_clientSocketConnected) return;

            _clientSocketConnected = true;
            log.Info("Socket connected.");
            // The event name is the peer's own id, and its payload is the JSON of peerData.
            socket.Emit(peerData.id, ToJsonString(peerData));
            GetParticipantsInDb();

            Dispatcher.Invoke(() =>
            {
                Submit.Content = "Disconnect";
                Submit.IsEnabled = true;
            });
            AddRemoteStatus("Status: Connected to QuavaRio Event");
        }

        private void DisconnectSockets()
        {
            socket?.Close();
            // The flag is cleared here as well as in the disconnect handler, so later emits such
            // as deleteBetweenLine stop at once.
            _clientSocketConnected = false;
            isAssignedSessionId = false;
            log.Info("Socket closed by the user.");

            Dispatcher.Invoke(() =>
            {
                Submit.Content = "Connect";
                StreamManagerKey.IsReadOnly = false;
            });
            AddRemoteStatus("Status: Disconnected");
        }

        private void AddRemoteStatus(string status)
        {
            Dispatcher.Invoke(() =>
            {
                richTextBox.Document.Blocks.Add(new Paragraph(new Run(status)));
                richTextBox.ScrollToEnd();
            });
        }
    }
}
