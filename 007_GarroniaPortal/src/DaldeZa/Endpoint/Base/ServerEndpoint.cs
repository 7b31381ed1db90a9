/*
 * Hosts a SuperWebSocket server that starts inside the constructor on a port obtained from
 * TcpCheckUtil.getUnusedPort(), readable through getPort(). Session events go to virtual handlers
 * that here only log to the console, so subclasses override them to act on messages, while
 * sendToAll and sendToAllWithoutSelf push text to connected sessions. Every method uses the shared
 * wsServer field, which stop() disposes and sets to null, so no other method can be used after
 * stop().
 */
using GarroniaPortal.Common.Util;
using System;
using SuperWebSocket;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase;
using SuperSocket.SocketEngine;
using log4net;
using System.Net.Sockets;

namespace DaldeZa.Endpoint.Base
{
    public class ServerEndpoint
    {
        protected WebSocketServer wsServer;
        protected int port;

        public int getPort()
        {
            return this.port;
        }

        /// <summary>
        /// Read while the base constructor builds its config, before any subclass constructor body
        /// runs, so changing it in a subclass constructor does not change the running server's
        /// limit.
        /// </summary>
        protected int maxConnectionNumber = 100;

        public ServerEndpoint()
        {

            this.port = TcpCheckUtil.getUnusedPort();
            // Listens on all local addresses over TCP; MaxRequestLength caps a single incoming
            // request at 5000000.
            ServerConfig serverConfig = new ServerConfig
            {
                Port = port,
                Ip = "Any",
                MaxConnectionNumber = maxConnectionNumber,
                Mode = SocketMode.Tcp,
                Name = "SuperWebSocket Server",
                SyncSend = false,
                MaxRequestLength = 5000000

            };
            RootConfig rootConfig = new RootConfig();
            this.wsServer = new WebSocketServer();

            SocketServerFactory socketServerFactory = new SocketServerFactory();

            this.wsServer.Setup(rootConfig, serverConfig, socketServerFactory);

            // Handlers are attached before Start() so events from the first sessions already reach
            // them.
            this.wsServer.NewSessionConnected += new SessionHandler<WebSocketSession>(onOpen);
            this.wsServer.NewMessageReceived += new SessionHandler<WebSocketSession, string>(onMessage);
            this.wsServer.NewDataReceived += new SessionHandler<WebSocketSession, byte[]>(onDataReceived);
            this.wsServer.SessionClosed += new SessionHandler<WebSocketSession, CloseReason>(onClose);

            bool wsServerStartSucess = this.wsServer.Start();

            if (wsServerStartSucess)
            {
                // onStart is virtual and runs from this constructor, so a subclass override
                // executes before that subclass's constructor body has run.
                onStart();
            }
            else
            {
                // On failure no instance reaches the caller; only the exception does.
                throw new Exception("サーバー起動に失敗しました。");
            }
        }

        /// <summary>
        /// サーバーを止める
        /// </summary>
        public virtual void stop()
        {
            this.wsServer.Stop();
            this.wsServer.Dispose();
            this.wsServer = null;
        }

        /// <summary>
        /// サーバーが起動した際の処理
        /// </summary>
        public virtual void onStart()
        {
            Console.WriteLine("[WS]Server Started.(server_state:" + this.wsServer.State + ")");
        }

        /// <summary>
        /// クライアントからコネクションリクエストを受けた際のサーバ側の処理
        /// </summary>
        public virtual void onOpen(WebSocketSession session)
        {
            Console.WriteLine("[WS]Session Connected.(session_id:" + session.SessionID + ")");
        }

        /// <summary>
        /// クライアントからのメッセージを受けた際のサーバ側の処理
        /// </summary>
        public virtual void onMessage(WebSocketSession session, string e)
        {
            Console.WriteLine("[WS]MessageReceived.(session_id:" + session.SessionID + ", message:" + e + ")");
        }

        /// <summary>
        /// クライアントからのバイナリデータを受けた際のサーバ側の処理
        /// </summary>
        public virtual void onDataReceived(WebSocketSession session, byte[] data)
        {
            Console.WriteLine("[WS]DataReceived.(session_id:" + session.SessionID + ", data-length:" + data.Length + ")");
        }

        /// <summary>
        /// クライアントへのコネクション切断を受けた際のサーバ側の処理
        /// </summary>

        public virtual void onClose(WebSocketSession session, CloseReason e)
        {
            Console.WriteLine("[WS]Session Closed.(session_id:" + session.SessionID + ", close_reason:" + e.ToString() + ")");
        }

        /// <summary>
        /// すべてのクライアントへメッセージ送信実行
        /// </summary>
        public virtual void sendToAll(string message)
        {
            foreach (WebSocketSession each in this.wsServer.GetAllSessions()){
                each.Send(message);
            }
        }

        /// <summary>
        /// 自分以外のクライアントへメッセージ送信実行
        /// </summary>
        public virtual void sendToAllWithoutSelf(WebSocketSession selfSession, string message)
        {
            foreach (WebSocketSession each in this.wsServer.GetAllSessions())
            {
                // Sessions are compared by SessionID, so only the sender is skipped; with a single
                // session connected nothing is sent.
                if (each.SessionID != selfSession.SessionID)
                {
                    each.Send(message);
                }
            }
        }
    }
}
