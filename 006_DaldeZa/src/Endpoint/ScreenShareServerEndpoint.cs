using DaldeZa.Common.Util;
using DaldeZa.Dto;
using DaldeZa.Endpoint.Base;
using SuperSocket.WebSocket;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// 画面共有サーバー（共有する側）
    /// 接続した閲覧側に表示サイズ（DisplaySizeMessage）と画面のセル画像（バイナリ）を送る
    /// </summary>
    public class ScreenShareServerEndpoint : ServerEndpoint
    {
        /// <summary>画面を分割するセルの行数</summary>
        public const int CELL_ROWS = 4;

        /// <summary>画面を分割するセルの列数</summary>
        public const int CELL_COLS = 4;

        /// <summary>キャプチャ間隔（ミリ秒）</summary>
        private const int CAPTURE_INTERVAL_MILLIS = 500;

        /// <summary>セル画像のJPEG品質</summary>
        private const int JPEG_QUALITY = 70;

        /// <summary>最後に送ったセル画像（"row_col"→JPEG）</summary>
        private ConcurrentDictionary<string, byte[]> lastCellMap = new ConcurrentDictionary<string, byte[]>();

        private int width = 0;

        private int height = 0;

        private System.Timers.Timer captureTimer;

        private Object captureLockObject = new Object();

        /// <summary>
        /// 画面共有サーバーを開始する
        /// </summary>
        public ScreenShareServerEndpoint() : base()
        {
            this.captureTimer = new System.Timers.Timer(CAPTURE_INTERVAL_MILLIS);
            this.captureTimer.AutoReset = false;
            this.captureTimer.Elapsed += (s, e) =>
            {
                captureAndSend();
                if (this.wsServer != null)
                {
                    this.captureTimer.Start();
                }
            };
            this.captureTimer.Start();
        }

        /// <summary>
        /// 画面をキャプチャする（送る画像の元）
        /// </summary>
        protected virtual Bitmap captureScreen()
        {
            return ScreenCaptureUtil.captureScreen();
        }

        /// <summary>
        /// 画面をキャプチャし、変わったセルだけを全閲覧者に送る。表示サイズが変わったときはサイズと全セルを送る
        /// </summary>
        private void captureAndSend()
        {
            lock (captureLockObject)
            {
                if (this.wsServer == null)
                {
                    return;
                }
                try
                {
                    using (Bitmap screen = captureScreen())
                    {
                        bool sizeChanged = screen.Width != width || screen.Height != height;
                        if (sizeChanged)
                        {
                            width = screen.Width;
                            height = screen.Height;
                            lastCellMap.Clear();
                            sendToViewers(new DisplaySizeMessage(width, height, 0).toJson());
                        }
                        for (int row = 0; row < CELL_ROWS; row++)
                        {
                            for (int col = 0; col < CELL_COLS; col++)
                            {
                                byte[] cell = encodeCell(screen, row, col);
                                byte[] last;
                                if (lastCellMap.TryGetValue(row + "_" + col, out last) && last.SequenceEqual(cell))
                                {
                                    continue;
                                }
                                lastCellMap[row + "_" + col] = cell;
                                sendCellToViewers(row, col, cell);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().Warn("画面共有のキャプチャに失敗しました。", ex);
                }
            }
        }

        /// <summary>
        /// セルを切り出してJPEGにする
        /// </summary>
        private byte[] encodeCell(Bitmap screen, int row, int col)
        {
            int left = width * col / CELL_COLS;
            int top = height * row / CELL_ROWS;
            Rectangle rect = new Rectangle(left, top, width * (col + 1) / CELL_COLS - left, height * (row + 1) / CELL_ROWS - top);
            using (Bitmap cell = ScreenCaptureUtil.crop(screen, rect))
            {
                return ScreenCaptureUtil.toJpeg(cell, JPEG_QUALITY);
            }
        }

        /// <summary>
        /// セル画像の送信データ（row、col（各4バイト）＋JPEG）
        /// </summary>
        private static byte[] toCellData(int row, int col, byte[] jpeg)
        {
            byte[] data = new byte[8 + jpeg.Length];
            BitConverter.GetBytes(row).CopyTo(data, 0);
            BitConverter.GetBytes(col).CopyTo(data, 4);
            jpeg.CopyTo(data, 8);
            return data;
        }

        private void sendToViewers(string message)
        {
            foreach (WebSocketSession session in this.wsServer.GetAllSessions())
            {
                send(session, message);
            }
        }

        private void sendCellToViewers(int row, int col, byte[] jpeg)
        {
            byte[] data = toCellData(row, col, jpeg);
            foreach (WebSocketSession session in this.wsServer.GetAllSessions())
            {
                sendData(session, data);
            }
        }

        private void sendData(WebSocketSession session, byte[] data)
        {
            try
            {
                session.Send(data, 0, data.Length);
            }
            catch (Exception e)
            {
                LogUtil.getLogger().Warn("画面共有データの送信でエラーが発生しましたがスキップします。", e);
            }
        }

        /// <summary>
        /// 閲覧側の接続時：表示サイズと今の全セルを送る
        /// </summary>
        public override void onOpen(WebSocketSession session)
        {
            base.onOpen(session);
            lock (captureLockObject)
            {
                if (width == 0)
                {
                    return;
                }
                send(session, new DisplaySizeMessage(width, height, 0).toJson());
                foreach (var cell in lastCellMap)
                {
                    string[] rowCol = cell.Key.Split('_');
                    sendData(session, toCellData(int.Parse(rowCol[0]), int.Parse(rowCol[1]), cell.Value));
                }
            }
        }

        /// <summary>
        /// 画面共有サーバーを停止する
        /// </summary>
        public override void stop()
        {
            this.captureTimer.Stop();
            lock (captureLockObject)
            {
                base.stop();
            }
        }
    }
}
