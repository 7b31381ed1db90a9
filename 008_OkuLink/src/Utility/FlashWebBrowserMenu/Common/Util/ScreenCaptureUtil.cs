/*
 * Copies screen pixels into GDI+ bitmaps through Win32 BitBlt. CaptureAllScreen grabs the whole
 * primary screen in one call, while CaptureAllScreenDiveded cuts the screen into a 10 by 10 grid
 * of tiles. Both go through CaptureScreen, which copies one rectangle from the screen device
 * context and returns null on failure, so any bitmap in their results may be null.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Drawing;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Util
{
    class ScreenCaptureUtil
    {
        /// <summary>
        /// OR-ed with CAPTUREBLT in the raster operation so BitBlt also copies layered windows
        /// drawn over the area.
        /// </summary>
        const int SRCCOPY = 0x00CC0020; // BitBlt dwRop parameter
                                        // Additional definition for capturing transparent objects. (WPF objects etc...)
        const int CAPTUREBLT = 1073741824; // 0x40000000
                                           // https://msdn.microsoft.com/ja-jp/library/aa752105.aspx

        //ハンドルを取得する必要がある場合
        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll")]
        static extern IntPtr GetWindowDC(IntPtr hwnd);

        [DllImport("gdi32.dll")]
        static extern int BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight,
            IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);

        [DllImport("user32.dll")]
        static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);


        /// <summary>
        /// 全面キャプチャの取得
        /// </summary>
        /// <returns></returns>
        public static Bitmap CaptureAllScreen()
        {
            int width = ScreenUtil.getScreenRealWidth();
            int height = ScreenUtil.getScreenRealHeight();
            return CaptureScreen(0, 0, width, height);
        }
        /// <summary>
        /// 画面を分割してキャプチャーを実施
        /// </summary>
        /// <returns></returns>
        public static ArrayList CaptureAllScreenDiveded()
        { 
            // Uses the DPI-scaled size from getScreenWidth and getScreenHeight, unlike
            // CaptureAllScreen, which uses the unscaled bounds.
            int width = ScreenUtil.getScreenWidth();
            int height = ScreenUtil.getScreenHeight();
            //スクリーンサイズを10分割した場合のloop回数
            int plusWidth = width / 10;
            // Tile size is truncated: a width of 1366 gives 136-pixel tiles, so the ten columns
            // span 1360 pixels.
            int plusHeight = height /10;
            //100分割して保存
            ArrayList diveded = new ArrayList();
            // The outer index moves across x and the inner one down y, so the result is ten column
            // lists, each holding ten tiles from top to bottom.
            for (int j = 0; j < 10; j++)
            {
                ArrayList arrayey = new ArrayList();
                for(int i = 0; i < 10; i++)
                {
                    arrayey.Add(CaptureScreen(j * plusWidth, i * plusHeight, plusWidth, plusHeight));
                }
                diveded.Add(arrayey);
            }

            return diveded;
        }

        /// <summary>
        /// 対象箇所を切り抜いて返す。
        /// </summary>
        /// <param name="left">横座標の開始座標</param>
        /// <param name="top">横座標の開始座標</param>
        /// <param name="width">SCの横座標幅</param>
        /// <param name="height">SCの縦座標高さ</param>
        /// <returns></returns>
        public static Bitmap CaptureScreen(int left, int top, int width, int height)
        {
            try
            {
                // 描画先とするImageオブジェクトを作る
                IntPtr scDc = GetDC(IntPtr.Zero);
                // The screen DC comes from GetDC with a zero handle; BitBlt copies from it at
                // (left, top) into this bitmap's own DC at its origin, width by height pixels.
                Bitmap bmp = new Bitmap(width, height);
                // ImageオブジェクトのGraphicsオブジェクトを作る
                Graphics g = Graphics.FromImage(bmp);
                // Graphicsオブジェクトの描画領域のデバイスコンテキストを取得する
                IntPtr hMemoryDC = g.GetHdc();

                //感の描画領域のデバイスコンテキストを取得する
                // 描画先（hMemoryDC）に、画面（hScreenDC）のSrcCopyで（xSrc,ySrc）の位置からコピーしてくる
                //CAPTUREBLTつけておけばスケールされた画像も取得でき野で付けておくと良い。
                BitBlt(hMemoryDC, 0, 0, width, height, scDc, left, top, (int)(SRCCOPY | CAPTUREBLT));//CAPTUREBLT   取得時に重なるウィンドウも取れるオプション;

                // 変更を反映
                g.ReleaseHdc(hMemoryDC);

                // Graphicsとデバイスコンテキストの関係を解除する
                g.Dispose();

                // hWndのデバイスコンテキストを解放する
                ReleaseDC(IntPtr.Zero, scDc);

                // The bitmap is returned only after ReleaseHdc, which commits the copied pixels to
                // it, and after both DCs are released; the caller owns it.
                return bmp;
            }
            catch(Exception e)
            {
                 // Any exception only prints its stack trace, and the method falls through to
                 // return null.
                 Console.WriteLine(e.StackTrace);
            }
            //失敗時にはnullを返す
            return null;
        }
    }
}
