using DaldeZa.Common.Util;
using DaldeZa.Dto;
using DaldeZa.Endpoint.Base;
using DaldeZa.Event;
using DaldeZa.UserEventArgs;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Media.Imaging;
using WebSocket4Net;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// 画面共有クライアント（閲覧する側）
    /// 共有する側のScreenShareServerEndpointに接続し、表示サイズとセル画像を受け取る
    /// </summary>
    public class ScreenShareClientEndpoint : ClientEndpoint
    {
        /// <summary>表示サイズ受信時</summary>
        public event DisplaySizeReceivedEventHandler displaySizeReceived = (s, e) => { };

        /// <summary>セル画像受信時</summary>
        public event ScreenShareDataReceivedEventHandler screenShareDataReceived = (s, e) => { };

        /// <summary>切断時</summary>
        public event EventHandler onCloseEvent = (s, e) => { };

        /// <summary>受信した全セル画像（"row_col"→画像）</summary>
        private ConcurrentDictionary<string, BitmapSource> allDisplayImageMap = new ConcurrentDictionary<string, BitmapSource>();

        /// <summary>
        /// 画面共有サーバーに接続する
        /// </summary>
        public ScreenShareClientEndpoint(string ipAddress, int port) : base(ipAddress, port)
        {
            connect();
        }

        /// <summary>
        /// 表示サイズの受信
        /// </summary>
        protected override void onMessage(object sender, MessageReceivedEventArgs e)
        {
            if (DisplaySizeMessage.equalKind(e.Message))
            {
                DisplaySizeMessage displaySizeMessage = JsonConvert.DeserializeObject<DisplaySizeMessage>(e.Message);
                allDisplayImageMap.Clear();
                displaySizeReceived(this, new DisplaySizeReceivedEventArgs(displaySizeMessage.width, displaySizeMessage.height));
            }
        }

        /// <summary>
        /// セル画像の受信（row、col（各4バイト）＋JPEG）
        /// </summary>
        protected override void onDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                int row = BitConverter.ToInt32(e.Data, 0);
                int col = BitConverter.ToInt32(e.Data, 4);
                BitmapSource cellDisplayImage = toBitmapSource(e.Data, 8);
                allDisplayImageMap[row + "_" + col] = cellDisplayImage;
                screenShareDataReceived(this, new ScreenShareDataReceivedEventArgs(row, col, cellDisplayImage, allDisplayImageMap));
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("画面共有データの受信でエラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// JPEGを画像にする（他スレッドから使えるようFreezeする）
        /// </summary>
        public static BitmapSource toBitmapSource(byte[] data, int offset)
        {
            using (MemoryStream stream = new MemoryStream(data, offset, data.Length - offset))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// 共有する側から切断された
        /// </summary>
        protected override void onClose(object sender, EventArgs e)
        {
            base.onClose(sender, e);
            onCloseEvent(this, e);
        }
    }
}
