using DaldeZa.Endpoint.Base;
using DaldeZa.Message;
using DaldeZa.OriginalWindow;
using Newtonsoft.Json;
using System;
using WebSocket4Net;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// 他の（教師の）ランチャーへの接続（/LauncherClient）
    /// 受信したメッセージ（ロック、画面共有の開始・終了、モニタリング開始、切断）をAppの状態に反映する
    /// </summary>
    public class LauncherClientEndpoint : ClientEndpoint
    {
        /// <summary>Ping送信タイマー</summary>
        private System.Timers.Timer pingTimer;

        /// <summary>切断時</summary>
        public event EventHandler onCloseEvent = (s, e) => { };

        /// <summary>
        /// 教師のランチャーに接続する
        /// </summary>
        public LauncherClientEndpoint(string ipAddress, int port) : base(ipAddress, port)
        {
            this.path = "/LauncherClient?userId=" + Uri.EscapeDataString(App.loginUser.userId);
            this.pingTimer = new System.Timers.Timer(Properties.Settings.Default.WebSocketServerPingCheckInterval);
            this.pingTimer.Elapsed += (s, e) =>
            {
                try
                {
                    if (isOpen())
                    {
                        send(ServerEndpoint.PING_CHAR);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().Warn("Pingの送信に失敗しました。", ex);
                }
            };
            connect();
            this.pingTimer.Start();
        }

        public string getIpAddress()
        {
            return ipAddress;
        }

        public int getPort()
        {
            return port;
        }

        /// <summary>
        /// この接続先のモニタリングサーバーのキー（App.monitoringServerEndpointDic）
        /// </summary>
        public string getMonitaringDocKey()
        {
            return ipAddress + ":" + port;
        }

        protected override void onMessage(object sender, MessageReceivedEventArgs e)
        {
            onMessageImpl(sender, e.Message);
        }

        /// <summary>
        /// メッセージ処理（WebSocketの受信とHTTPの教師情報取得の両方から呼ばれる）
        /// </summary>
        public void onMessageImpl(object sender, string jsonMessage)
        {
            try
            {
                if (LockChildDisplayMessage.equalKind(jsonMessage))
                {
                    App.lockDisplayFlg = JsonConvert.DeserializeObject<LockChildDisplayMessage>(jsonMessage).lockFlg;
                    App.lockDisplayFlg_changeTime = DateTime.Now.Ticks;
                    changeLock();
                }
                else if (LockChildScreenShareMessage.equalKind(jsonMessage))
                {
                    App.lockScreenShareFlg = JsonConvert.DeserializeObject<LockChildScreenShareMessage>(jsonMessage).lockFlg;
                    App.lockScreenShareFlg_changeTime = DateTime.Now.Ticks;
                    changeLock();
                }
                else if (LockChildShowLauncherMessage.equalKind(jsonMessage))
                {
                    App.lockShowLauncherFlg = JsonConvert.DeserializeObject<LockChildShowLauncherMessage>(jsonMessage).lockFlg;
                    App.lockShowLauncherFlg_changeTime = DateTime.Now.Ticks;
                    changeLock();
                }
                else if (StartScreenShareMessage.equalKind(jsonMessage))
                {
                    ScreenShareClientWindow.startView(jsonMessage);
                }
                else if (StopScreenShareMessage.equalKind(jsonMessage))
                {
                    ScreenShareClientWindow.endView();
                }
                else if (StartMonitoringMessage.equalKind(jsonMessage))
                {
                    StartMonitoringMessage startMonitoringMessage = JsonConvert.DeserializeObject<StartMonitoringMessage>(jsonMessage);
                    if (App.selectedClass != null && App.selectedClass.id.Equals(startMonitoringMessage.classId))
                    {
                        startMonitoringServer();
                    }
                }
                else if (ServerCloseMessage.equalKind(jsonMessage))
                {
                    LogUtil.getLogger().Info("教師ランチャーとの接続を終了します。" + jsonMessage);
                    close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("教師ランチャーからのメッセージ処理でエラーが発生しました。" + jsonMessage, ex);
            }
        }

        /// <summary>
        /// ロックの変更を画面共有アイコン・OkuLinkに反映する
        /// </summary>
        private void changeLock()
        {
            App._screenShareServerWindow.lockScreenShareChange();
            App._screenShareServerWindow.changeStatus();
            App.launcherServerEndpoint.sendToOkulink(new OkuLauncherStateInfoMessage(App.isScreenSharing, App.lockDisplayFlg, App.lockScreenShareFlg, App.lockShowLauncherFlg).toJson());
        }

        /// <summary>
        /// モニタリングサーバーを起動し（起動済みならそのまま）、接続先を教師に知らせる
        /// </summary>
        private void startMonitoringServer()
        {
            string key = getMonitaringDocKey();
            MonitoringServerEndpoint monitoringServerEndpoint = App.monitoringServerEndpointDic.GetOrAdd(key, k =>
            {
                MonitoringServerEndpoint newEndpoint = new MonitoringServerEndpoint();
                // 教師のモニタリング画面が閉じたらサーバーを止める
                newEndpoint.onAllClientClosed += (s, e) => stopMonitoringServer(k);
                return newEndpoint;
            });
            send(new MonitoringServerStartedMessage(NetworkUtil.getMyIPAddress().ToString(), monitoringServerEndpoint.getPort(), App.loginUser.userId).toJson());
        }

        private static void stopMonitoringServer(string key)
        {
            MonitoringServerEndpoint monitoringServerEndpoint;
            if (App.monitoringServerEndpointDic.TryRemove(key, out monitoringServerEndpoint))
            {
                monitoringServerEndpoint.stop();
            }
        }

        /// <summary>
        /// 教師のランチャーとの接続が切れた：この接続先のモニタリングを止め、画面共有アイコンの状態を更新する
        /// </summary>
        protected override void onClose(object sender, EventArgs e)
        {
            this.pingTimer.Stop();
            base.onClose(sender, e);
            try
            {
                stopMonitoringServer(getMonitaringDocKey());
                onCloseEvent(this, e);
                App._screenShareServerWindow.changeStatus();
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("教師ランチャーとの切断処理でエラーが発生しました。", ex);
            }
        }
    }
}
