/*
 * Base class for a SuperSocket WebSocket server. Its constructor picks a free port, starts
 * listening and then calls the overridable onStart, which launches a ping-check timer. The base
 * onOpen parses the query string of the connect path into a per-session parameter map, and
 * onMessage refreshes a session's last-ping time when the ping character arrives. Timeouts apply
 * only to sessions a subclass registers through startPingCheck, and onClose drops that entry. The
 * two broadcast methods reach only sessions whose path starts with /LauncherClient and log each
 * failed send.
 */
using DaldeZa.Common.Util;
using DaldeZa.dto;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketEngine;
using SuperSocket.WebSocket;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace DaldeZa.Endpoint.Base
{
    /// <summary>
    /// WS_Serverエンドポイントの子クラスの親クラス
    /// HTTPの機能を一部有する
    /// </summary>
    public class ServerEndpoint
    {
        /// <summary>
        /// WSサーバーのポート
        /// </summary>
        protected int port;

        /// <summary>
        /// WSサーバーのポートを取得
        /// </summary>
        public int getPort()
        {
            return port;
        }
        /// <summary>
        /// WS_Serverのインスタンス
        /// </summary>
        protected WebSocketServer wsServer = null;

        /// <summary>
        /// 最大接続数
        /// </summary>
        protected int maxConnectionNumber = 100;

        /// <summary>
        /// WS_Clientから送られるURLの一部の情報
        /// ブラウザから接続したときしか取れない
        /// </summary>
        protected ConcurrentDictionary<WebSocketSession, ConcurrentDictionary<String, String>> sessionParameterMap = new ConcurrentDictionary<WebSocketSession, ConcurrentDictionary<String, String>>();

        /// <summary>
        /// Ping メッセージ
        /// </summary>
        public static String PING_CHAR = "#";
        /// <summary>
        /// Values are DateTime.Now.Ticks (100 ns units). A session is timed only while it has an
        /// entry here.
        /// </summary>
        private ConcurrentDictionary<WebSocketSession, long> pingReceivedTimeDic = new ConcurrentDictionary<WebSocketSession, long>();//「接続セッション」と「最終Ping受信時刻」のマップ
        private System.Timers.Timer pingCheckTimer;//接続チェック間隔
        private Object sendLockObject = new Object();
        /// <summary>
        /// WS_Serverを開始
        /// </summary>
        public ServerEndpoint()
        {
            //ポート(戻り値付き)
            this.port = TcpCheckUtil.getUnusedPort();
            // Ip "Any" listens on all interfaces; MaxRequestLength caps an incoming request at
            // 5,000,000 bytes.
            var config = new ServerConfig()
            {
                Port = this.port,
                Ip = "Any",
                MaxConnectionNumber = this.maxConnectionNumber,
                Mode = SuperSocket.SocketBase.SocketMode.Tcp,
                Name = "SuperWebSocket Server",
                SyncSend = false,
                MaxRequestLength = 5000000,//5MB
                SendBufferSize = 50000000, // 50MB
                SendingQueueSize = 1000,
            };
            var rootConfig = new RootConfig();
            this.wsServer = new WebSocketServer();
            this.wsServer.Setup(rootConfig, config, new SocketServerFactory());
            // The handlers are attached before Start, so the first connection and message already
            // reach them.
            this.wsServer.NewSessionConnected += onOpen;
            this.wsServer.NewMessageReceived += onMessage;
            this.wsServer.NewDataReceived += onDataReceived;
            this.wsServer.SessionClosed += onClose;
            var isStart = this.wsServer.Start();
            if (isStart == true)
            {
                // The constructor blocks for 500 ms here. Because onStart is virtual, a subclass
                // override runs before that subclass's own constructor body.
                Thread.Sleep(500);
                onStart();
            }
            else
            {
                // A failed start aborts construction, so the caller gets no instance.
                throw new Exception("サーバー起動に失敗しました。");
            }
        }

        /// <summary>
        /// サーバー情報を文字列で返却します。
        /// </summary>
        /// <returns></returns>
        protected string getServerInfoStr()
        {
            // Produces text such as "serverPort=50123, serverState=Running"; the state part is
            // empty once stop has set wsServer to null.
            var info = new StringBuilder("");
            info.Append("serverPort=");
            info.Append(port);
            info.Append(", ");
            info.Append("serverState=");
            if (wsServer != null) info.Append(wsServer.State);
            return info.ToString();
        }

        /// <summary>
        /// WS_Serverを停止
        /// </summary>
        public virtual void stop()
        {
            // The timer exists only if the base onStart ran, so an override that skips
            // base.onStart leaves it null.
            if (this.pingCheckTimer != null)
            {
                this.pingCheckTimer.Stop();
            }
            // Afterwards wsServer is null, so stop may be called only once, and the send and
            // broadcast methods cannot be used after it.
            this.wsServer.Stop();
            this.wsServer.Dispose();
            this.wsServer = null;
        }

        /// <summary>
        /// OSS.WebSocket.WSServerのイベント
        /// WSサーバー起動時
        /// </summary>
        protected virtual void onStart()
        {
            //定期チェック
            this.pingCheckTimer = new System.Timers.Timer();
            // The interval, in milliseconds, comes from application settings. Elapsed fires on a
            // thread-pool thread, not the UI thread.
            this.pingCheckTimer.Interval = Properties.Settings.Default.WebSocketServerPingCheckInterval;
            this.pingCheckTimer.Elapsed += PingCheckTimer_Tick;
            this.pingCheckTimer.Start();
        }
        /// <summary>
        /// 接続チェック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PingCheckTimer_Tick(object sender, EventArgs e)
        {
            // The tick can run on its own thread while stop clears wsServer, so a null server ends
            // the check.
            if (this.wsServer == null
               || this.wsServer.GetAllSessions() == null)
            {
                return;
            }
            foreach (var session in this.wsServer.GetAllSessions())
            {
                if (session == null || !session.Connected)
                {
                    continue;
                }
                //ping受信
                if (!this.pingReceivedTimeDic.ContainsKey(session))
                {
                    // Sessions never passed to startPingCheck are skipped here and so never time
                    // out.
                    continue;
                }
                var epochTime = this.pingReceivedTimeDic[session];
                // Ticks are 100 ns, so dividing by 10,000 gives milliseconds: a gap of 150,000,000
                // ticks is 15,000 ms, and the session is closed if the timeout setting is below
                // that.
                var diff = (DateTime.Now.Ticks - epochTime) / 10000;//ミリ秒にする
                if (diff > Properties.Settings.Default.WebSocketServerPingTimeout)
                {//タイムアウト(何秒以内のデータがない場合クライアントを切断する)
                    session.Close();
                }
            }
        }

        /// <summary>
        /// WSクライアント接続時
        /// </summary>
        /// <param name="session"></param>
        public virtual void onOpen(WebSocketSession session)
        {
            if (!CheckUtil.isEmpty(session.Path) && session.Path.Contains("?"))
            {
                // Only the text between the first and any second '?' is used as the query.
                String afterStr = session.Path.Split('?')[1];
                String[] afterSplit = afterStr.Split('&');
                ConcurrentDictionary<string, string> parameterMap = new ConcurrentDictionary<string, string>();
                foreach (String prm in afterSplit)
                {
                    // A later duplicate key overwrites an earlier one. A pair with no '=' is
                    // stored with an empty value.
                    String[] prmSp = prm.Split('=');
                    // The key is stored as sent, without decoding, and only the text between the
                    // first and second '=' becomes the value, so "a=b=c" stores "b".
                    parameterMap[prmSp[0]] = prmSp.Length > 1 ? HttpUtility.UrlDecode(prmSp[1]) : "";
                }
                // Replaces any earlier map for the same session. Sessions whose path has no '?'
                // get no entry at all.
                this.sessionParameterMap[session] = parameterMap;
            }
        }
        /// <summary>
        /// ping受信時刻記録開始
        /// </summary>
        /// <param name="session"></param>
        protected void startPingCheck(WebSocketSession session)
        {
            // Timing starts now, so a newly registered session gets a full timeout period before
            // its first ping is due.
            this.pingReceivedTimeDic[session] = DateTime.Now.Ticks;
        }

        /// <summary>
        /// WSクライアント メッセージ受信時
        /// </summary>
        /// <param name="session"></param>
        /// <param name="e"></param>
        protected virtual void onMessage(WebSocketSession session, string e)
        {
            // Only an exact "#" counts. Pings from unregistered sessions are ignored, so receiving
            // one never starts the timer for that session.
            if (e != null && e.Equals(PING_CHAR))
            {
                //PING受信時
                if (this.pingReceivedTimeDic.ContainsKey(session))
                {
                    this.pingReceivedTimeDic[session] = System.DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// WSクライアント バイナリデータ受信時
        /// </summary>
        /// <param name="session"></param>
        /// <param name="data"></param>
        public virtual void onDataReceived(WebSocketSession session, byte[] data)
        { }

        /// <summary>
        /// WSクライアント 切断時
        /// </summary>
        /// <param name="session"></param>
        /// <param name="reason"></param>
        public virtual void onClose(WebSocketSession session, SuperSocket.SocketBase.CloseReason e)
        {
            long value;
            // TryRemove does nothing for a session that was never registered.
            this.pingReceivedTimeDic.TryRemove(session, out value);
        }

        /// <summary>
        /// WSクライアント 一斉送信
        /// </summary>
        /// <param name="message"></param>
        public virtual void sendToAll(string message)
        {
            List<WebSocketSession> sessions = new List<WebSocketSession>();
            foreach (var clientSession in this.wsServer.GetAllSessions())
            {
                //送信可能チェック
                if (clientSession == null || CheckUtil.isEmpty(clientSession.Path) || !clientSession.Path.StartsWith("/LauncherClient"))
                {
                    continue;
                }
                sessions.Add(clientSession);
            }
            broadcast(sessions, message);
        }

        /// <summary>
        /// WSクライアント 自身以外に一斉送信
        /// </summary>
        /// <param name="selfSession"></param>
        /// <param name="message"></param>
        public virtual void sendToAllWithoutSelf(WebSocketSession selfSession, string message)
        {
            List<WebSocketSession> sessions = new List<WebSocketSession>();
            foreach (var clientSession in this.wsServer.GetAllSessions())
            {
                //送信可能チェック
                if (clientSession == null || CheckUtil.isEmpty(clientSession.Path) || !clientSession.Path.StartsWith("/LauncherClient"))
                {
                    continue;
                }
                // Sessions are matched by SessionID, so with a null selfSession this behaves like
                // sendToAll.
                if (selfSession != null && clientSession.SessionID == selfSession.SessionID)
                {
                    //自身のセッションは除外する
                    continue;
                }
                sessions.Add(clientSession);
            }
            broadcast(sessions, message);
        }

        /// <summary>
        /// セッション毎にブロードキャストを行う共通処理
        /// </summary>
        /// <param name="sessions"></param>
        /// <param name="message"></param>
        private void broadcast(List<WebSocketSession> sessions, string message)
        {
            // The callback gets each session and whether its send succeeded. A failure is only
            // logged, with the full message text, and is not retried.
            wsServer.Broadcast(sessions, message, (ws, bl) =>
            {
                var session = ws as WebSocketSession;
                var parm = bl;
                if (!parm)
                {
                    LogUtil.getLogger().Warn("Websocketサーバ→クライアントメッセージ送信失敗／セッションID=" + session.SessionID + ", メッセージ =" + message + ")");
                }
            });
        }

        /// <summary>
        /// WS_Clientにテキストを非同期メッセージ送信
        /// </summary>
        /// <param name="session"></param>
        /// <param name="message"></param>
        public virtual void send(WebSocketSession session, string message)
        {
            try
            {
                // A null session is skipped without notice, and any exception from Send is logged
                // and swallowed, so callers never see a failed send.
                if (session != null)
                {
                    session.Send(message);
                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().Warn("クライアントへの送信処理でエラーが発生しましたがスキップします。", e);
            }
        }
    }
}
