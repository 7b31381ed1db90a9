/*
 * Captures a rectangle of the screen into a bitmap and saves it as a JPEG file at a path obtained
 * from FileUtil. CopyScreen does the raw GDI copy, ScreenShot encodes the result with quality 80,
 * and GetEncoderInfo finds the encoder by MIME type.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace OkuLink.Utility
{
    class ScreenCapture
    {
        [DllImport("gdi32.dll")]
        private static extern int BitBlt(IntPtr hDestDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int dwRop);
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);
        /// <summary>
        /// SRCCOPY copies the pixels unchanged; CAPTUREBLT is OR-ed in so that layered windows over
        /// the area are captured too.
        /// </summary>
        private const int SRCCOPY = 13369376;
        private const int CAPTUREBLT = 1073741824;

        /// <summary>
        /// キャプチャ画像取得
        /// </summary>
        /// <param name="x">キャプチャ座標左位置</param>
        /// <param name="y">キャプチャ座標上位置</param>
        /// <param name="width">キャプチャ領域幅</param>
        /// <param name="height">キャプチャ領域高さ</param>
        /// <returns>キャプチャ画像</returns>
        private static Bitmap CopyScreen(int x, int y, int width, int height)
        {
            // GetDC with a zero handle returns the device context of the entire screen; it is
            // released with ReleaseDC at the end.
            IntPtr dc1 = GetDC(IntPtr.Zero);
            Bitmap image = new Bitmap(width, height);
            Graphics g1 = Graphics.FromImage(image);
            IntPtr dc2 = g1.GetHdc();
            // Copies width x height pixels starting at screen point (x, y) into the bitmap at (0,
            // 0). The bitmap's HDC is released before the Graphics is disposed.
            BitBlt(dc2, 0, 0, width, height, dc1, x, y, SRCCOPY | CAPTUREBLT);
            g1.ReleaseHdc(dc2);
            g1.Dispose();
            ReleaseDC(IntPtr.Zero, dc1);
            return image;
        }

        /// <summary>
        /// スクリーンショット
        /// </summary>
        /// <param name="x">キャプチャ座標左位置</param>
        /// <param name="y">キャプチャ座標上位置</param>
        /// <param name="width">キャプチャ領域幅</param>
        /// <param name="height">キャプチャ領域高さ</param>
        /// <returns></returns>
        public static String ScreenShot(int x, int y, int width, int height)
        {
            String fileName = FileUtil.getCameraRollNewFilePath();

            using (var bitmap = CopyScreen(x, y, width, height))
            {
                System.Drawing.Imaging.EncoderParameters eps = new System.Drawing.Imaging.EncoderParameters(1);
                eps.Param[0] = new System.Drawing.Imaging.EncoderParameter
                                                                    (System.Drawing.Imaging.Encoder.Quality, (long)80);

                // Encodes with the JPEG codec and a quality parameter of 80 on the 0-100 scale;
                // the using block disposes the bitmap once it is saved.
                bitmap.Save(fileName, GetEncoderInfo("image/jpeg"), eps);
            }
            return fileName;
        }

        public static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(String mineType)
        {
            // GDI+ に組み込まれたイメージ エンコーダに関する情報をすべて返す
            System.Drawing.Imaging.ImageCodecInfo[] encs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            // Searches the installed GDI+ encoders for an exact MIME type match and returns null
            // when none matches.
            for (int j = 0; j < encs.Length; ++j)
            {
                if (encs[j].MimeType == mineType)
                {
                    return encs[j];
                }
            }
            return null;
        }
    }
}
