using DaldeZa.Common.Util;
using DaldeZa.Endpoint.Base;
using SuperSocket.WebSocket;
using System;
using System.Collections.Concurrent;
using System.Drawing;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// モニタリングサーバー（児童側）
    /// 接続した教師のモニタリング画面（MonitoringClientEndpoint）に画面のJPEGを送る
    /// 受信するコマンド：quality:N、displayUpdateMillis:N、compressPercentage:N、stop、start
    /// </summary>
    public class MonitoringServerEndpoint : ServerEndpoint
    {
        /// <summary>送信タイミングの確認間隔（ミリ秒）</summary>
        private const int CHECK_INTERVAL_MILLIS = 100;

        /// <summary>
        /// 接続ごとの送信設定
        /// </summary>
        private class MonitoringSetting
        {
            public int quality = 100;
            public int displayUpdateMillis = 1000;
            public int compressPercentage = 100;
            public bool stopped = false;
            public long lastSendTicks = 0;
        }

        private ConcurrentDictionary<WebSocketSession, MonitoringSetting> settingMap = new ConcurrentDictionary<WebSocketSession, MonitoringSetting>();

        /// <summary>最後の接続が切れたとき</summary>
        public event EventHandler onAllClientClosed = (s, e) => { };

        private System.Timers.Timer sendTimer;

        private Object sendLockObject = new Object();

        /// <summary>
        /// モニタリングサーバーを開始する
        /// </summary>
        public MonitoringServerEndpoint() : base()
        {
            this.sendTimer = new System.Timers.Timer(CHECK_INTERVAL_MILLIS);
            this.sendTimer.AutoReset = false;
            this.sendTimer.Elapsed += (s, e) =>
            {
                sendFrames();
                if (this.wsServer != null)
                {
                    this.sendTimer.Start();
                }
            };
            this.sendTimer.Start();
        }

        /// <summary>
        /// 画面をキャプチャする（送る画像の元）
        /// </summary>
        protected virtual Bitmap captureScreen()
        {
            return ScreenCaptureUtil.captureScreen();
        }

        /// <summary>
        /// 送信間隔が過ぎた接続に、その設定の画質・縮小率で画面を送る
        /// </summary>
        private void sendFrames()
        {
            lock (sendLockObject)
            {
                if (this.wsServer == null)
                {
                    return;
                }
                Bitmap screen = null;
                try
                {
                    foreach (var entry in settingMap)
                    {
                        MonitoringSetting setting = entry.Value;
                        long now = DateTime.Now.Ticks;
                        if (setting.stopped || (now - setting.lastSendTicks) / 10000 < setting.displayUpdateMillis)
                        {
                            continue;
                        }
                        setting.lastSendTicks = now;
                        if (screen == null)
                        {
                            screen = captureScreen();
                        }
                        byte[] jpeg;
                        using (Bitmap resized = ScreenCaptureUtil.resize(screen, setting.compressPercentage))
                        {
                            jpeg = ScreenCaptureUtil.toJpeg(resized, setting.quality);
                        }
                        entry.Key.Send(jpeg, 0, jpeg.Length);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().Warn("モニタリング画像の送信に失敗しました。", ex);
                }
                finally
                {
                    if (screen != null)
                    {
                        screen.Dispose();
                    }
                }
            }
        }

        public override void onOpen(WebSocketSession session)
        {
            base.onOpen(session);
            settingMap[session] = new MonitoringSetting();
        }

        /// <summary>
        /// 送信設定のコマンドを受ける
        /// </summary>
        protected override void onMessage(WebSocketSession session, string e)
        {
            base.onMessage(session, e);
            MonitoringSetting setting;
            if (e == null || !settingMap.TryGetValue(session, out setting))
            {
                return;
            }
            string[] command = e.Split(':');
            switch (command[0])
            {
                case "quality":
                    setting.quality = int.Parse(command[1]);
                    break;
                case "displayUpdateMillis":
                    setting.displayUpdateMillis = int.Parse(command[1]);
                    break;
                case "compressPercentage":
                    setting.compressPercentage = int.Parse(command[1]);
                    break;
                case "stop":
                    setting.stopped = true;
                    break;
                case "start":
                    setting.stopped = false;
                    break;
            }
        }

        public override void onClose(WebSocketSession session, SuperSocket.SocketBase.CloseReason e)
        {
            base.onClose(session, e);
            MonitoringSetting setting;
            // 停止による切断は通知しない
            if (settingMap.TryRemove(session, out setting) && settingMap.IsEmpty && e != SuperSocket.SocketBase.CloseReason.ServerShutdown)
            {
                onAllClientClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// モニタリングサーバーを停止する
        /// </summary>
        public override void stop()
        {
            this.sendTimer.Stop();
            lock (sendLockObject)
            {
                base.stop();
            }
        }
    }
}
