/*
 * Wraps a WebSocket4Net client that subclasses drive through virtual handlers. connect() builds
 * the socket from ipAddress, port and path, attaches onOpen, onMessage, onDataReceived and onClose
 * to its events, then opens it, and the handlers fire later on the socket's callbacks. wsClient is
 * shared state: onClose disposes it and sets it to null, which isOpen() and close() treat as not
 * connected, and connect() then builds a fresh socket.
 */
using System;
using WebSocket4Net;
using log4net;

namespace DaldeZa.Endpoint.Base
{
    public class ClientEndpoint
    {
        protected WebSocket wsClient;
        protected string ipAddress;
        protected int port;
        protected string path = "";
        protected ILog logger = LogManager.GetLogger(typeof(ClientEndpoint));

        public ClientEndpoint(string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;
        }

        /// <summary>
        /// コネクションが確立した際のクライアント側の処理
        /// </summary>
        protected virtual void onOpen(object sender, EventArgs e)
        {
            Console.WriteLine("[wc]Session Opened.");
        }

        /// <summary>
        /// メッセージ受信時のクライアント側の処理
        /// </summary>
        protected virtual void onMessage(object sender, MessageReceivedEventArgs e)
        {
            Console.WriteLine("[wc]onMessage.");
        }

        /// <summary>
        /// バイナリデータ受信時のクライアント側の処理
        /// </summary>
        protected virtual void onDataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine("[wc]onBinaryData.");
        }

        /// <summary>
        /// サーバ側からコネクションが切断された際のクライアント側の処理
        /// </summary>
        protected virtual void onClose(object sender, EventArgs e)

        {
            Console.WriteLine("[wc]Session Closed.");
            // From here send() cannot work until connect() runs again, because wsClient is null.
            wsClient.Dispose();
            wsClient = null;
        }

        /// <summary>
        /// サーバーへのコネクションをリクエスト
        /// </summary>
        public void connect()
        {
            // A socket that is null or in any state other than Open is replaced; on an open socket
            // this does nothing.
            if (wsClient == null || wsClient.State != WebSocketState.Open)
            {
                wsClient = new WebSocket("ws://" + this.ipAddress + ":" + this.port + this.path);

                wsClient.Opened += new EventHandler(onOpen);
                wsClient.MessageReceived += new EventHandler<MessageReceivedEventArgs>(onMessage);
                wsClient.DataReceived += new EventHandler<DataReceivedEventArgs>(onDataReceived);
                wsClient.Closed += new EventHandler(onClose);

                // Open() only starts the handshake, so sending must wait until onOpen has run.
                wsClient.Open();
            }
        }

        /// <summary>
        /// コネクションの切断をリクエスト
        /// </summary>
        public virtual void close()
        {
            if (wsClient != null)
            {
                wsClient.Close();
            }
        }

        /// <summary>
        /// サーバーへのメッセージ送信リクエスト
        /// </summary>
        public virtual void send(string message)
        {
            // Needs an open socket; wsClient is null before connect() and after onClose.
            wsClient.Send(message);
        }

        /// <summary>
        /// サーバーへのバイナリデータ送信リクエスト
        /// </summary>
        public virtual void send(byte[] data)
        {
            wsClient.Send(data, 0, data.Length);
        }

        /// <summary>
        /// サーバーへのコネクションが確立しているかの確認
        /// </summary>
        public bool isOpen()
        {
            if (wsClient != null && wsClient.State == WebSocketState.Open)
            {
                return true;
            }
            return false;
        }
    }
}
