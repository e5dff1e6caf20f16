// Stand-in for the Fleck websocket server package, which no registry here serves.
// Only the members BranoTix calls, built on websocket-sharp's server so that a browser really connects.
using System;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Fleck
{
    public interface IWebSocketConnectionInfo
    {
        Guid Id { get; }
    }

    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }
        Action OnClose { get; set; }
        Action<string> OnMessage { get; set; }
        IWebSocketConnectionInfo ConnectionInfo { get; }
        void Send(string message);
        void Close();
    }

    public class WebSocketServer : IDisposable
    {
        private readonly WebSocketSharp.Server.WebSocketServer server;

        /// <summary>
        /// supportDualStack is ignored here, whereas Fleck uses it to listen on both IPv6 and IPv4.
        /// </summary>
        public WebSocketServer(string location, bool supportDualStack = true)
        {
            server = new WebSocketSharp.Server.WebSocketServer(location);
        }

        public void Start(Action<IWebSocketConnection> config)
        {
            // Only path "/" is served here, whereas Fleck hands connections on any path to config.
            server.AddWebSocketService<ConnectionBehavior>("/", behavior => config(behavior.Connection));
            server.Start();
        }

        public void Dispose()
        {
            if (server.IsListening)
                server.Stop();
        }

        private class ConnectionInfo : IWebSocketConnectionInfo
        {
            public Guid Id { get; } = Guid.NewGuid();
        }

        private class Connection : IWebSocketConnection
        {
            private readonly ConnectionBehavior behavior;

            public Connection(ConnectionBehavior behavior)
            {
                this.behavior = behavior;
            }

            public Action OnOpen { get; set; }
            public Action OnClose { get; set; }
            public Action<string> OnMessage { get; set; }
            public IWebSocketConnectionInfo ConnectionInfo { get; } = new ConnectionInfo();

            /// <summary>
            /// Send returns nothing here, whereas Fleck's Send returns a Task.
            /// </summary>
            public void Send(string message)
            {
                behavior.SendText(message);
            }

            public void Close()
            {
                behavior.CloseSocket();
            }
        }

        private class ConnectionBehavior : WebSocketBehavior
        {
            public ConnectionBehavior()
            {
                Connection = new Connection(this);
            }

            public IWebSocketConnection Connection { get; }

            public void SendText(string message)
            {
                if (State == WebSocketState.Open)
                    Send(message);
            }

            // As Fleck does, Close() returns first and OnClose follows on another thread.
            public void CloseSocket()
            {
                if (State == WebSocketState.Open)
                    Task.Run(() => Context.WebSocket.Close());
            }

            protected override void OnOpen()
            {
                Connection.OnOpen?.Invoke();
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                    Connection.OnMessage?.Invoke(e.Data);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                Connection.OnClose?.Invoke();
            }
        }
    }
}
