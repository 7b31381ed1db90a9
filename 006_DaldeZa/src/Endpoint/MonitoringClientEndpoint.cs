using DaldeZa.Common.Util;
using DaldeZa.Endpoint.Base;
using DaldeZa.Event;
using DaldeZa.UserEventArgs;
using System;
using WebSocket4Net;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// モニタリングクライアント（教師側）
    /// 児童のMonitoringServerEndpointに接続し、画面を受け取る。送信設定はコマンドで送る
    /// </summary>
    public class MonitoringClientEndpoint : ClientEndpoint
    {
        private EventHandler onOpenHandlers = (s, e) => { };

        /// <summary>接続時（コンストラクタで接続を始めるため、接続済みで登録された場合はすぐ呼ぶ）</summary>
        public event EventHandler onOpenEvent
        {
            add
            {
                onOpenHandlers += value;
                if (isOpen())
                {
                    value(this, EventArgs.Empty);
                }
            }
            remove { onOpenHandlers -= value; }
        }

        /// <summary>切断時</summary>
        public event EventHandler onCloseEvent = (s, e) => { };

        /// <summary>画面受信時</summary>
        public event MonitoringDataReceivedEventHandler displayDataReceived = (s, e) => { };

        /// <summary>接続したらすぐ受信を止める</summary>
        private bool stopReceiveReserved = false;

        /// <summary>
        /// モニタリングサーバーに接続する
        /// </summary>
        public MonitoringClientEndpoint(string ipAddress, int port) : base(ipAddress, port)
        {
            connect();
        }

        /// <summary>
        /// 接続後に受信を止めるよう予約する（接続済みならすぐ止める）
        /// </summary>
        public void reserveStopReceive()
        {
            stopReceiveReserved = true;
            if (isOpen())
            {
                stopReceive();
            }
        }

        /// <summary>
        /// 受信を止める
        /// </summary>
        public void stopReceive()
        {
            sendCommand("stop");
        }

        /// <summary>
        /// 受信を再開する
        /// </summary>
        public void startReceive()
        {
            stopReceiveReserved = false;
            sendCommand("start");
        }

        /// <summary>
        /// 画質（JPEG品質 1～100）
        /// </summary>
        public void setQuality(int quality)
        {
            sendCommand("quality:" + quality);
        }

        /// <summary>
        /// 画面更新間隔（ミリ秒）
        /// </summary>
        public void setDisplayUpdateMillis(int displayUpdateMillis)
        {
            sendCommand("displayUpdateMillis:" + displayUpdateMillis);
        }

        /// <summary>
        /// 縮小率（100で等倍）
        /// </summary>
        public void setCompressPercentage(int compressPercentage)
        {
            sendCommand("compressPercentage:" + compressPercentage);
        }

        /// <summary>
        /// 未接続・切断後のコマンドは捨てる（接続時に設定し直される）
        /// </summary>
        private void sendCommand(string command)
        {
            try
            {
                if (isOpen())
                {
                    send(command);
                }
            }
            catch (Exception e)
            {
                LogUtil.getLogger().Warn("モニタリングコマンドの送信に失敗しました。", e);
            }
        }

        protected override void onOpen(object sender, EventArgs e)
        {
            base.onOpen(sender, e);
            if (stopReceiveReserved)
            {
                stopReceive();
            }
            onOpenHandlers(this, e);
        }

        /// <summary>
        /// 画面（JPEG）の受信
        /// </summary>
        protected override void onDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                raiseDisplayDataReceived(e.Data);
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("モニタリング画像の受信でエラーが発生しました。", ex);
            }
        }

        private void raiseDisplayDataReceived(byte[] data)
        {
            displayDataReceived(this, new MonitoringDataReceivedEventArgs(ScreenShareClientEndpoint.toBitmapSource(data, 0)));
        }

        protected override void onClose(object sender, EventArgs e)
        {
            base.onClose(sender, e);
            onCloseEvent(this, e);
        }
    }
}
