using log4net;
using OkuLink.Properties;
using System;
using System.Windows;
using WebSocket4Net;

namespace OkuLink.Utility
{
    public class PortalPipe
    {
        //PORTALとの通信パイプ
        //ロガー
        private static ILog logger = LogManager.GetLogger(typeof(PortalPipe));

        //名前付きパイプ
        private static string pipeName = Resources.OKULINK_PIPE_NAME;

        // 開始メッセージ
        private static string startMessage = "okulink-start";

        // 終了メッセージ
        private static string endMessage = "okulink-end";

        private static string requestShowQAMessage = "okulink-request-show-qa";

        private static string requestOkulinkKill = "portal-okulinkKill";

        //パイプライン受信データ
        private static byte[] receiveField = null;

        /// <summary>
        /// Invoked from webSocket_MessageReceived on the socket's event thread, not through a
        /// dispatcher, with the user, class and offline-login values from the portal message.
        /// </summary>
        public delegate void Connected(string userId, string classId, bool offlineLoginFlg);

        public delegate void Canceled();

        public delegate void EndMonitoring();

        private static string answerQaFailedByOffline = "portal-qa-failed-by-offline";

        private WebSocket webSocket;

        private Connected connected;
        private Canceled canceled;

        private Window baseWindow;

        public OkuLink.Base.MainWindow mainWindow;

        public void ConnectPortal(Window baseWindow, string port, Connected connected, Canceled canceled, OkuLink.Base.MainWindow mainWindow)
        {
            logger.Debug("ConnectPortal");
            this.baseWindow = baseWindow;
            this.connected = connected;
            this.canceled = canceled;
            this.mainWindow = mainWindow;

            webSocket = new WebSocket("ws://127.0.0.1:" + port);
            webSocket.MessageReceived += webSocket_MessageReceived;
            webSocket.Error += webSocket_Error;
            webSocket.Closed += webSocket_Closed;
            webSocket.Opened += webSocket_Opened;
            webSocket.EnableAutoSendPing = true;
            // With automatic pings enabled, WebSocket4Net sends a ping at this interval, which it
            // counts in seconds.
            webSocket.AutoSendPingInterval = 1;
            webSocket.Open();
        }

        private void webSocket_Opened(object sender, EventArgs e)
        {
            MessageFromOkulinkDto messageDto = new MessageFromOkulinkDto();
            messageDto.message = startMessage;
            // Newtonsoft writes every DTO property, so mainMessage, classId and alLessonId go out
            // as null beside the start message.
            webSocket.Send(Newtonsoft.Json.JsonConvert.SerializeObject(messageDto));
        }

        private void webSocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            logger.Error("webSocket_Error", e.Exception);
            // The socket is closed and cleared before the dialog is queued, so a later Disconnect
            // finds it null and sends nothing.
            CloseConnection();
            // The dialog is queued on the base window's dispatcher so it runs on that window's UI
            // thread instead of the socket's thread.
            baseWindow.Dispatcher.BeginInvoke((Action)(() =>
            {
                MessageBox.Show("ポータルとの接続でエラーが発生しました。" + e.Exception.Message);
            }));
        }

        /// <summary>
        /// Shape of outgoing messages; only message is filled in by the code here.
        /// </summary>
        [Serializable()]
        class MessageFromOkulinkDto
        {
            public string message
            {
                get;
                set;
            }
            public string mainMessage
            {
                get;
                set;
            }
            //2014/10/02 子DispLock対応
            public string classId
            {
                get;
                set;
            }
            public string alLessonId
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Shape of incoming portal messages; JSON keys map to these property names, and this code
        /// reads userId, classId, launcherPortNo and offlineLoginFlg.
        /// </summary>
        [Serializable()]
        class MessageFromPortalDto
        {
            public string userId
            {
                get;
                set;
            }
            public string classId
            {
                get;
                set;
            }
            public string apSessionId
            {
                get;
                set;
            }
            public string launcherPortNo
            {
                get;
                set;
            }
            public string mainMessage
            {
                get;
                set;
            }
            public string screenShareState
            {
                get;
                set;
            }
            public string childDisplayLock
            {
                get;
                set;
            }
            public string screenShareLock
            {
                get;
                set;
            }
            public string state
            {
                get;
                set;
            }
            public bool offlineLoginFlg
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Taken from each portal message that carries user data; it stays null until the first
        /// such message arrives.
        /// </summary>
        public string launcherPortNo;

        private void webSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            string message = e.Message;
            logger.Info("受信メッセージ: " + Utility.GetReplaceLogText(message));

            // A plain substring test picks the JSON branch, so any message text containing userId
            // is deserialized. The kill message is compared as raw text, and only when userId is
            // absent; messages matching neither are only logged.
            if (message.Contains("userId"))
            {
                MessageFromPortalDto messageDto = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageFromPortalDto>(message);
                launcherPortNo = messageDto.launcherPortNo;
                connected(messageDto.userId, messageDto.classId, messageDto.offlineLoginFlg);
            }
            else if (message.Equals(requestOkulinkKill))
            {
                // WPF windows must be closed on their own dispatcher thread, and this handler runs
                // on the socket's thread.
                mainWindow.Dispatcher.BeginInvoke((Action)(() =>
                {
                    mainWindow.CloseWindow("");
                }));
            }
        }

        public void Disconnect()
        {
            // The end message is sent only on an open socket; CloseConnection runs either way.
            if (webSocket != null && webSocket.State == WebSocketState.Open)
            {
                MessageFromOkulinkDto messageDto = new MessageFromOkulinkDto();
                messageDto.message = endMessage;
                webSocket.Send(Newtonsoft.Json.JsonConvert.SerializeObject(messageDto));
            }
            CloseConnection();
        }

        private void CloseConnection()
        {
            // Close is skipped for a socket that is already closed, and the field is cleared in
            // every case, so repeated calls do nothing further.
            if (webSocket != null)
            {
                if (webSocket.State != WebSocketState.Closed)
                {
                    webSocket.Close();
                }
            }
            webSocket = null;
        }

        private void webSocket_Closed(object sender, EventArgs e)
        {
            logger.Debug("webSocket_Closed");
        }
    }
}
