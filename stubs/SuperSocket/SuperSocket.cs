// Stand-in for the SuperSocket 1.5/1.6 server (SuperSocket.SocketBase, .Config, .SocketEngine,
// SuperSocket.WebSocket) and for SuperWebSocket 0.x, which no package registry serves.
// Only the members that 006 DaldeZa and 007 GarroniaPortal call are here; the WebSocket work is
// handed on to WebSocketSharp-netstandard. websocket-sharp answers only the paths registered with
// it, so every path the suite's clients use is registered: "/", "/OkuLink", "/LauncherClient".
// A plain HTTP GET on the server's port goes to HttpRequestReceived (the launcher answers the other
// launchers' HTTP polls on its websocket port).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using WebSocketSharp.Server;

namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TAppSession>(TAppSession session);

    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value);

    public enum CloseReason { Unknown, ServerShutdown, ClientClosing, ServerClosing, SocketError }

    public enum ServerState { NotInitialized, NotStarted, Running }

    public enum SocketMode { Tcp, Udp }
}

namespace SuperSocket.SocketBase.Protocol
{
    // 007 imports this namespace without using a type from it; a namespace exists only with a type.
    internal class ProtocolNamespace
    {
    }
}

namespace SuperSocket.SocketBase.Config
{
    public class ServerConfig
    {
        public int Port { get; set; }
        /// <summary>"Any" or an IP address</summary>
        public string Ip { get; set; }
        public int MaxConnectionNumber { get; set; }
        public SocketMode Mode { get; set; }
        public string Name { get; set; }
        public bool SyncSend { get; set; }
        public int MaxRequestLength { get; set; }
        public int SendBufferSize { get; set; }
        public int SendingQueueSize { get; set; }
    }

    public class RootConfig
    {
    }
}

namespace SuperSocket.SocketEngine
{
    public class SocketServerFactory
    {
    }
}

namespace SuperSocket.WebSocket
{
    public class WebSocketSession
    {
        internal SessionBehavior behavior;

        public string SessionID { get { return behavior.ID; } }

        /// <summary>path with query, e.g. "/LauncherClient?userId=1"</summary>
        public string Path { get { return behavior.Context.RequestUri.PathAndQuery; } }

        public bool Connected { get { return behavior.State == WebSocketSharp.WebSocketState.Open; } }

        public void Send(string message)
        {
            behavior.SendText(message);
        }

        public void Send(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, offset, part, 0, length);
            behavior.SendBinary(part);
        }

        public void Close()
        {
            behavior.Context.WebSocket.Close();
        }
    }

    /// <summary>
    /// One websocket-sharp service per path; it hands each event on to the server.
    /// </summary>
    internal class SessionBehavior : WebSocketBehavior
    {
        internal IBehaviorOwner owner;

        internal void SendText(string message)
        {
            Send(message);
        }

        internal void SendBinary(byte[] data)
        {
            Send(data);
        }

        protected override void OnOpen()
        {
            owner.Opened(this);
        }

        protected override void OnMessage(WebSocketSharp.MessageEventArgs e)
        {
            owner.Received(this, e);
        }

        protected override void OnClose(WebSocketSharp.CloseEventArgs e)
        {
            owner.Closed(this);
        }
    }

    internal interface IBehaviorOwner
    {
        void Opened(SessionBehavior behavior);
        void Received(SessionBehavior behavior, WebSocketSharp.MessageEventArgs e);
        void Closed(SessionBehavior behavior);
    }

    public class WebSocketServer<TWebSocketSession> : IBehaviorOwner, IDisposable
        where TWebSocketSession : WebSocketSession, new()
    {
        private static readonly string[] PATHS = { "/", "/OkuLink", "/LauncherClient" };

        private ServerConfig config;
        private HttpServer server;
        private readonly ConcurrentDictionary<SessionBehavior, TWebSocketSession> sessions = new ConcurrentDictionary<SessionBehavior, TWebSocketSession>();
        private bool stopping;

        public event SessionHandler<TWebSocketSession> NewSessionConnected;
        public event SessionHandler<TWebSocketSession, string> NewMessageReceived;
        public event SessionHandler<TWebSocketSession, byte[]> NewDataReceived;
        public event SessionHandler<TWebSocketSession, CloseReason> SessionClosed;

        public ServerState State { get; private set; }

        /// <summary>plain HTTP GET: path and query parameters in, answer text out (null: 404)</summary>
        public Func<string, Dictionary<string, string>, string> HttpRequestReceived { get; set; }

        public bool Setup(RootConfig rootConfig, ServerConfig config, params object[] providers)
        {
            this.config = config;
            State = ServerState.NotStarted;
            return true;
        }

        public bool Start()
        {
            try
            {
                IPAddress address = "Any".Equals(config.Ip, StringComparison.OrdinalIgnoreCase) ? IPAddress.Any : IPAddress.Parse(config.Ip);
                server = new HttpServer(address, config.Port);
                foreach (string path in PATHS)
                {
                    server.AddWebSocketService<SessionBehavior>(path, b => b.owner = this);
                }
                server.OnGet += OnHttpGet;
                stopping = false;
                server.Start();
                State = ServerState.Running;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Stop()
        {
            if (server != null && State == ServerState.Running)
            {
                stopping = true;
                server.Stop();
            }
            State = ServerState.NotStarted;
        }

        public void Dispose()
        {
            Stop();
        }

        private void OnHttpGet(object sender, HttpRequestEventArgs e)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            foreach (string key in e.Request.QueryString.AllKeys)
            {
                if (key != null)
                {
                    parameters[key] = e.Request.QueryString[key];
                }
            }
            Func<string, Dictionary<string, string>, string> handler = HttpRequestReceived;
            string answer = handler == null ? null : handler(e.Request.Url.AbsolutePath, parameters);
            if (answer == null)
            {
                e.Response.StatusCode = 404;
                e.Response.Close();
                return;
            }
            e.Response.ContentType = "application/json";
            e.Response.ContentEncoding = System.Text.Encoding.UTF8;
            WebSocketSharp.Ext.WriteContent(e.Response, System.Text.Encoding.UTF8.GetBytes(answer));
        }

        public IEnumerable<TWebSocketSession> GetAllSessions()
        {
            return sessions.Values.ToList();
        }

        public void Broadcast(IEnumerable<TWebSocketSession> targets, string message, Action<TWebSocketSession, bool> sendFeedback)
        {
            foreach (TWebSocketSession session in targets)
            {
                bool sent = true;
                try
                {
                    session.Send(message);
                }
                catch (Exception)
                {
                    sent = false;
                }
                sendFeedback(session, sent);
            }
        }

        void IBehaviorOwner.Opened(SessionBehavior behavior)
        {
            TWebSocketSession session = new TWebSocketSession { behavior = behavior };
            sessions[behavior] = session;
            NewSessionConnected?.Invoke(session);
        }

        void IBehaviorOwner.Received(SessionBehavior behavior, WebSocketSharp.MessageEventArgs e)
        {
            TWebSocketSession session;
            if (!sessions.TryGetValue(behavior, out session))
            {
                return;
            }
            if (e.IsText)
            {
                NewMessageReceived?.Invoke(session, e.Data);
            }
            else if (e.IsBinary)
            {
                NewDataReceived?.Invoke(session, e.RawData);
            }
        }

        void IBehaviorOwner.Closed(SessionBehavior behavior)
        {
            TWebSocketSession session;
            if (sessions.TryRemove(behavior, out session))
            {
                SessionClosed?.Invoke(session, stopping ? CloseReason.ServerShutdown : CloseReason.ClientClosing);
            }
        }
    }

    public class WebSocketServer : WebSocketServer<WebSocketSession>
    {
    }
}

namespace SuperWebSocket
{
    public class WebSocketSession : SuperSocket.WebSocket.WebSocketSession
    {
    }

    public class WebSocketServer : SuperSocket.WebSocket.WebSocketServer<WebSocketSession>
    {
    }
}
