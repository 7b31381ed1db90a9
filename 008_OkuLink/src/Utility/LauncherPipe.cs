using WebSocket4Net;
using log4net;
using SuperSocket.ClientEngine;
using System;
using System.Timers;
using MessageBoxImage = System.Windows.MessageBoxImage;
using System.Windows;
using OkuLink.Base;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using System.Threading;
using OkuLink.Properties;
using System.Runtime.Serialization.Json;
using System.IO;
using Newtonsoft.Json;
using System.Windows.Threading;

namespace OkuLink.Utility
{
    public class LauncherPipe
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(LauncherPipe));

        private static string pipeName = Resources.OKULINK_PIPE_NAME;

        /// <summary>
        /// These are the request names put into mainMessage; each send method puts exactly one of
        /// them into its outgoing JSON.
        /// </summary>
        private static string okulinkChangeClass = "okulink-change-class";
        private static string okulinkChangeScreenShareState = "okulink-change-screen-share-state";
        private static string okulinkChangeScreenShareLock = "okulink-change-screen-share-lock";
        private static string okulinkChangeChildDisplayLock = "okulink-change-child-display-lock";
        private static string okulinkStartMonitoring = "okulink-start-monitoring";
        private static string okulinkStartDigitalBoardMirroring = "okulink-start-mirroring";

        /// <summary>
        /// Replaced on every ConnectPortal call and set to null by CloseConnection. sendMassage
        /// reads it without a null check, so after a close that read throws, and the exception
        /// leads into the reconnect path.
        /// </summary>
        private WebSocket launcherwebSocket;

        private BaseWindow baseWindow;

        /// <summary>
        /// Holds a single callback set by ValueChangeEvent; a later call replaces it rather than
        /// adding to it.
        /// </summary>
        private ValueChange valueChange;

        /// <summary>
        /// A new instance is created on every ConnectPortal call, including each reconnect attempt
        /// in sendMassage. That resets all three flags to false until the next launcher-state-info
        /// notice arrives.
        /// </summary>
        public LauncherLockFlgDto launcherLockFlgDto;

        /// <summary>
        /// Created once with the object and not reset by ConnectPortal, so its values survive
        /// reconnects.
        /// </summary>
        public DigitalBoardUseFlgDto digitalBoardUseFlgDto = new DigitalBoardUseFlgDto();

        //新ランチャー対応
        bool isFast = false;
        /// <summary>
        /// Kept so that sendMassage can rebuild the socket on the same port without the caller
        /// supplying it again.
        /// </summary>
        string port;

        #region 掃除1464
        /// <summary>
        /// 黒板パネルのロック状態を連携するためのデリゲート
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="classId"></param>
        public delegate void Connected(String userId, String classId);
        #endregion

        #region 掃除1629
        /// <summary>
        /// 連携ポート解除されたときのデリゲート
        /// </summary>
        public delegate void Canceled();
        #endregion

        /// <summary>
        /// ランチャーの状態変更を通知するデリゲート
        /// </summary>
        public delegate void ValueChange();

        //新ランチャー対応SocketIO用にポート番号渡すように修正
        #region 新ランチャー対応
        /// <summary>
        /// 新ランチャー用の接続処理
        /// </summary>
        public void ConnectPortal(BaseWindow baseWindow, string port)
        {
            logger.Debug("ConnectPortal");
            this.baseWindow = baseWindow;

            launcherLockFlgDto = new LauncherLockFlgDto();

            launcherwebSocket = new WebSocket("ws://127.0.0.1:" + port + "/OkuLink", "");
            this.port = port;
            launcherwebSocket.MessageReceived += webSocket_MessageReceived;
            launcherwebSocket.Error += webSocket_Error;
            //websocketで死活監視
            launcherwebSocket.EnableAutoSendPing = true;
            // WebSocket4Net counts this interval in seconds, so a ping goes out about once a
            // second while the link is open.
            launcherwebSocket.AutoSendPingInterval = 1;

            // Open returns without waiting for the connection; sendMassage polls State to learn
            // whether a reopened link came up.
            launcherwebSocket.Open();
        }
        #endregion
        /// <summary>
        /// 授業変更要求メッセージをランチャーに連携する
        /// </summary>
        /// <param name="classId"></param>
        public void webSocket_SendChangeClassId(string classId)
        {
            // For example, classId "C01" serializes to
            // {"mainMessage":"okulink-change-class","classId":"C01"}, with properties in
            // declaration order; a null classId is written as "classId":null.
            MessageFromOkulinkClassChengeDto msg = new MessageFromOkulinkClassChengeDto();
            msg.mainMessage = okulinkChangeClass;
            msg.classId = classId;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }

        /// <summary>
        /// モニタリング開始要求メッセージをランチャーに連携する
        /// </summary>
        public void webSocket_SendMonitoringStart()
        {
            // The payload holds only the request name, as in
            // {"mainMessage":"okulink-start-monitoring"}.
            MessageFromOkulinkDto msg = new MessageFromOkulinkDto();
            msg.mainMessage = okulinkStartMonitoring;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }

        //【デジタル黒板化】
        #region 【デジタル黒板化】
        /// <summary>
        /// デジタル黒板化開始要求メッセージをランチャーに連携する
        /// </summary>
        public void webSocket_SendDigitalBoardMirroringStart()
        {
            MessageFromOkulinkDto msg = new MessageFromOkulinkDto();
            msg.mainMessage = okulinkStartDigitalBoardMirroring;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }
        #endregion

        public void webSocket_ChangeChildDisplayLock()
        {
            // This only makes sure the flag holder exists, because webSocket_MessageReceived
            // writes into it. The message sent carries the request name and no flag values.
            if (launcherLockFlgDto == null)
            {
                launcherLockFlgDto = new LauncherLockFlgDto();
            }

            MessageFromOkulinkDto msg = new MessageFromOkulinkDto();
            msg.mainMessage = okulinkChangeChildDisplayLock;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }

        /// <summary>
        /// 画面共有時のランチャー変更ロック状認を修正
        /// </summary>
        public void webSocket_ChangeScreenShareState()
        {
            // The same null guard as in webSocket_ChangeChildDisplayLock. Within this class, the
            // flags change only through ConnectPortal and through launcher-state-info handling,
            // never through this request itself.
            if (launcherLockFlgDto == null)
            {
                launcherLockFlgDto = new LauncherLockFlgDto();
            }

            MessageFromOkulinkDto msg = new MessageFromOkulinkDto();
            msg.mainMessage = okulinkChangeScreenShareState;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }

        public void webSocket_ChangeScreenShareLock()
        {
            if (launcherLockFlgDto == null)
            {
                launcherLockFlgDto = new LauncherLockFlgDto();
            }

            MessageFromOkulinkDto msg = new MessageFromOkulinkDto();
            msg.mainMessage = okulinkChangeScreenShareLock;
            sendMassage(Newtonsoft.Json.JsonConvert.SerializeObject(msg));
        }

        /// <summary>
        /// A failed send is sent again once the reconnected socket has opened.
        /// </summary>
        private void sendMassage(string massage)
        {
            // The full outgoing text is logged at Info level before any send attempt, including
            // messages that later fail.
            logger.Info("送信メッセージ: " + massage);
            // Three failures lead into the reconnect loop below: a null socket left by
            // CloseConnection (reading State throws), a socket in Closed state, or an exception
            // from Send itself.
            try
            {
                // Send on a dropped link does not throw, so a closed link goes to the reconnect.
                if (launcherwebSocket.State == WebSocketState.Closed)
                {
                    throw new InvalidOperationException("launcher link closed");
                }
                launcherwebSocket.Send(massage);
            }
            //WebSocketが接続していない場合はDisconnectedエラーがでるため再接続処理を行う
            catch (Exception se)
            {
                logger.Debug("webSocket_SendError", se);

                // Set only when a reopened socket accepts the message. It stays false after every
                // attempt fails and then triggers the alert.
                bool CONSECT_FLG = false;
                //一定時間再接続出来ない場合はデスクトップから再起動を促すアラートを表示する
                for (int connAttempt = 0; connAttempt < 12; connAttempt++)
                {
                    // Each of the 12 attempts rebuilds the socket through ConnectPortal, which
                    // also resets launcherLockFlgDto. It waits up to 50 × 100 ms = 5 s while the
                    // socket is still Connecting, and sleeps 5 s after any failure. A fully failed
                    // run can therefore block the calling thread for up to about 12 × 10 s = 2
                    // minutes.
                    try
                    {
                        // Open does not throw on connect failure, so the attempt counts as success
                        // only when the message is sent on the reopened socket.
                        ConnectPortal(baseWindow, port);
                        // The new socket is kept in a local so that the wait and the send stay on
                        // this instance even if the field is replaced or nulled by webSocket_Error
                        // meanwhile.
                        WebSocket reconnected = launcherwebSocket;
                        for (int wait = 0; wait < 50 && reconnected.State == WebSocketState.Connecting; wait++)
                        {
                            Thread.Sleep(100);
                        }
                        // Any state other than Open after the wait counts as a failed attempt,
                        // whether the socket is Closed or still Connecting after 5 s.
                        if (reconnected.State != WebSocketState.Open)
                        {
                            throw new InvalidOperationException("launcher link not open");
                        }
                        // The original message is sent once on the reopened socket; only this send
                        // counts as success.
                        reconnected.Send(massage);
                        CONSECT_FLG = true;
                        break;
                    }
                    catch (Exception e)
                    {
                        logger.Debug("webSocket_Error", e);
                        Thread.Sleep(5000);
                    }
                }

                //ランチャーとの再接続が出来なかった場合はアラート表示
                if (!CONSECT_FLG)
                {
                    // The alert is queued with BeginInvoke, so the window's UI thread shows it
                    // without this method waiting. One alert is shown for each message that could
                    // not be delivered.
                    this.baseWindow.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        this.baseWindow.ShowAlertMessage("画面共有・共有ロックが利用できません。\r\nデスクトップから再起動してください。");
                    }));
                }
            }
        }

        private void webSocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            // Any socket error closes, disposes and nulls the link, and nothing reconnects here.
            // The next sendMassage call is what reopens it.
            logger.Error("webSocket_Error", e.Exception);
            CloseConnection();
        }

        private void webSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            string message = e.Message;

            logger.Info("受信メッセージ: " + message);

            // The text is deserialized before routing. Json.NET matches property names
            // case-insensitively by default and leaves missing bools as false. For example, a
            // state notice without digitalBoardUse sets App.digitalBardUseFlg to "0".
            var msg = Newtonsoft.Json.JsonConvert.DeserializeObject<MessageFromPortalDto>(message);

            // Routing tests the raw text, not mainMessage, and the first match wins. Text
            // containing both launcher-state-info and okulink-end-monitoring is handled only as a
            // state notice. Any text containing screen-share-state (without launcher-state-info)
            // is dropped by the empty branch before the monitoring and mirroring checks run.
            if (message.Contains("launcher-state-info"))
            {
                // This needs launcherLockFlgDto to be non-null, which ConnectPortal ensures before
                // the socket opens.
                launcherLockFlgDto.screenShareLock = msg.screenShareLock;
                launcherLockFlgDto.childDisplayLock = msg.childDisplayLock;
                launcherLockFlgDto.screenShareState = msg.screenShareState;
                digitalBoardUseFlgDto.digitalBoardUse = msg.digitalBoardUse;
                digitalBoardUseFlgDto.digitalBoardState = msg.digitalBoardState;

                // Stored as the string "1" or "0". The okulink-end-monitoring branch compares it
                // with "1" to decide whether to run the mirroring scripts.
                App.digitalBardUseFlg = msg.digitalBoardUse ? "1" : "0";

                App._isDuringMirroring = msg.digitalBoardState;

                // The callback runs on the thread that raised MessageReceived, not through the
                // Dispatcher.
                if (valueChange != null)
                {
                    valueChange();
                }

                // Dispatcher.Invoke blocks this handler until the UI thread has read both
                // browsers' Visibility. Scripts are queued only when ieBrowser or ieSubBrowser is
                // Visible; otherwise the new state is stored but not pushed to the page.
                if ((bool)baseWindow.Dispatcher.Invoke(DispatcherPriority.Normal, new Func<bool>(() => (baseWindow.ieBrowser.Visibility == Visibility.Visible) || (baseWindow.ieSubBrowser.Visibility == Visibility.Visible))))
                {
                    logger.Debug("JS実行開始");

                    logger.Debug("launcherLockFlgDto.screenShareLock:" + launcherLockFlgDto.screenShareLock.ToString());
                    logger.Debug("launcherLockFlgDto.childDisplayLock:" + launcherLockFlgDto.childDisplayLock.ToString());
                    logger.Debug("launcherLockFlgDto.screenShareState:" + launcherLockFlgDto.screenShareState.ToString());
                    logger.Debug("digitalBoardUseFlgDto.digitalBoardUse:" + digitalBoardUseFlgDto.digitalBoardUse.ToString());
                    logger.Debug("digitalBoardUseFlgDto.digitalBoardState:" + digitalBoardUseFlgDto.digitalBoardState.ToString());

                    // The two script calls are queued together and run in this order: first the
                    // lesson lock info, then the screen-share update.
                    this.baseWindow.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        //トップページに遷移時にロック状態を取得しボタンに反映する
                        baseWindow.InvokeScript("Native.csGetLessonLockInfo()");

                        //画面共有・共有ロック反映処理
                        baseWindow.InvokeScriptScreenShar();
                    }));
                    logger.Debug("JS実行終了");
                }
            }
            else if(message.Contains("screen-share-state")){
            }
            else if (message.Contains("okulink-end-monitoring"))
            {
                #region【デジタル黒板化】
                // The flag saved by the last launcher-state-info notice and this message's
                // mirroring state are copied into locals before queuing. The queued work then uses
                // these values even if a later notice changes App state first.
                Boolean digitalBoardUseFlg = App.digitalBardUseFlg == "1";
                Boolean isDuringMirroring = msg.mirroringState;
                App._isDuringMirroring = isDuringMirroring;
                // This writes through App.launcherPipe rather than through this instance's field.
                App.launcherPipe.digitalBoardUseFlgDto.digitalBoardState = isDuringMirroring;
                this.baseWindow.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    // The scripts run only when the saved flag was "1", but the window is
                    // maximized and Topmost cleared in either case. For example, with flag "1" and
                    // mirroringState false, it calls csChangeMirrorState(false), then the
                    // screen-share update, then maximize.
                    if (digitalBoardUseFlg)
                    {
                        if (isDuringMirroring){
                            baseWindow.InvokeScript("Native.csChangeMirrorState(true)");
                        }else{
                            baseWindow.InvokeScript("Native.csChangeMirrorState(false)");
                        }
                        //画面共有ロック反映
                        baseWindow.InvokeScriptScreenShar();
                    }
                    baseWindow.MaximizeWindow("");
                    baseWindow.Topmost = false;
                }));
                #endregion
                return;
            }
                //【デジタル黒板化】
                #region【デジタル黒板化】
            else if (message.Contains("okulink-end-mirroring"))
            {
                logger.Debug("JS実行開始");

                logger.Debug("mirroringState:" + msg.mirroringState.ToString());

                // Unlike okulink-end-monitoring, this branch does not check App.digitalBardUseFlg.
                // It always stores the mirroring state, refreshes the top menu icon when that
                // window exists, and queues the mirror-state script, the screen-share update,
                // maximize and Topmost = false.
                App.launcherPipe.digitalBoardUseFlgDto.digitalBoardState = msg.mirroringState;
                App._isDuringMirroring = msg.mirroringState;
                if (App._topMenuWindow != null) App._topMenuWindow.changeMirroringIcon();

                this.baseWindow.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (msg.mirroringState)
                    {
                        baseWindow.InvokeScript("Native.csChangeMirrorState(true)");
                    }
                    else
                    {
                        baseWindow.InvokeScript("Native.csChangeMirrorState(false)");
                    }
                    //画面共有・共有ロック反映
                    baseWindow.InvokeScriptScreenShar();
                    baseWindow.MaximizeWindow("");
                    baseWindow.Topmost = false;
                }));

                logger.Debug("JS実行終了");
            }
            #endregion
        }

        //掃除1464
        /// <summary>
        /// ランチャーの状態変更時に呼び出すデリゲートを設定する
        /// </summary>
        /// <param name="valueChangeParam"></param>
        public void ValueChangeEvent(ValueChange valueChangeParam)
        {
            // Replaces any callback set before. Passing null stops notifications, because the
            // receive handler checks for null before calling.
            this.valueChange = valueChangeParam;
        }


        public void Disconnect()
        {
            // This is the same close path used on socket errors, so a later send reopens the link
            // through the reconnect loop in sendMassage.
            CloseConnection();
        }

        private void CloseConnection()
        {
            if (launcherwebSocket != null)
            {
                // Close is skipped when the socket is already Closed, but Dispose always follows
                // for a non-null socket. The field ends up null in every case.
                if (launcherwebSocket.State != WebSocketState.Closed)
                {
                    launcherwebSocket.Close();
                }
                launcherwebSocket.Dispose();
            }
            launcherwebSocket = null;
        }

        private void webSocket_Closed(object sender, EventArgs e)
        {
            logger.Debug("webSocket_Closed");
        }

        #region メッセージ内容クラス
        /// <summary>
        /// The outgoing payload for requests that carry nothing beyond the request name.
        /// </summary>
        [Serializable]
        private class MessageFromOkulinkDto
        {
            public string mainMessage
            {
                get;
                set;
            }
        }

        /// <summary>
        /// The outgoing payload for okulink-change-class; mainMessage is serialized before classId.
        /// </summary>
        [Serializable]
        private class MessageFromOkulinkClassChengeDto
        {
            public string mainMessage
            {
                get;
                set;
            }

            public string classId
            {
                get;
                set;
            }
        }

        /// <summary>
        /// One shape covers every incoming notice, so any field a notice lacks stays null or false.
        /// This class reads only the lock, digital board and mirroringState fields.
        /// </summary>
        [Serializable]
        private class MessageFromPortalDto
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

            public bool screenShareState
            {
                get;
                set;
            }

            public bool childDisplayLock
            {
                get;
                set;
            }

            public bool screenShareLock
            {
                get;
                set;
            }

            public string state
            {
                get;
                set;
            }

            public string fromSystem
            {
                get;
                set;
            }

            //【デジタル黒板化】
            public bool digitalBoardUse
            {
                get;
                set;
            }

            //【デジタル黒板化】
            public bool digitalBoardState
            {
                get;
                set;
            }

            //【デジタル黒板化】
            public bool mirroringState
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Exposed through the public launcherLockFlgDto field and filled in from
        /// launcher-state-info notices.
        /// </summary>
        [Serializable]
        public class LauncherLockFlgDto
        {
            /// <summary>
            /// 画面共有中フラグ
            /// </summary>
            public bool screenShareState
            {
                get;
                set;
            }

            /// <summary>
            /// 児童表示ロックを行うかを表すフラグ
            /// </summary>
            public bool childDisplayLock
            {
                get;
                set;
            }

            /// <summary>
            /// 共有ロックするかを表すフラグ
            /// </summary>
            public bool screenShareLock
            {
                get;
                set;
            }
        }

        //【デジタル黒板化】
        [Serializable]
        public class DigitalBoardUseFlgDto
        {
            /// <summary>
            /// デジタル黒板画像化フラグ
            /// </summary>
            public bool digitalBoardUse
            {
                get;
                set;
            }

            /// <summary>
            /// ミラーリングフラグ
            /// </summary>
            public bool digitalBoardState
            {
                // Written from launcher-state-info, okulink-end-monitoring and
                // okulink-end-mirroring notices, each time together with App._isDuringMirroring.
                get;
                set;
            }
        }


        #endregion
    }
}
