using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;
using log4net;

namespace OkuLink.Utility
{
    /// <summary>
    /// 画像の縮小・JPEG保存
    /// </summary>
    public static class ImageProcessing
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>取り込む画像の最大サイズ</summary>
        private const int MAX_WIDTH = 1920;
        private const int MAX_HEIGHT = 1080;

        /// <summary>
        /// 画像を最大サイズに収まるよう縮小し、テンポラリフォルダへJPEG（品質80）でコピーする。元の画像は変更しない
        /// </summary>
        /// <returns>コピーしたファイルのパス</returns>
        public static string CopyResizedFile(string path)
        {
            string target = FileUtil.GetTempNewFilePath();
            using (Bitmap src = new Bitmap(path))
            using (Bitmap resized = HighQualityResize(src, MAX_WIDTH, MAX_HEIGHT))
            {
                SaveJpegFile(target, 80, resized);
            }
            LOGGER.Debug("画像コピー：" + path + " → " + target);
            return target;
        }

        /// <summary>
        /// 縦横比を保ったまま、幅・高さが指定に収まるよう縮小した画像を返す（拡大はしない）
        /// </summary>
        public static Bitmap HighQualityResize(Bitmap src, int maxWidth, int maxHeight)
        {
            double scale = Math.Min(1d, Math.Min((double)maxWidth / src.Width, (double)maxHeight / src.Height));
            int width = Math.Max(1, (int)Math.Round(src.Width * scale));
            int height = Math.Max(1, (int)Math.Round(src.Height * scale));

            Bitmap dst = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(dst))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.Clear(Color.White);
                g.DrawImage(src, 0, 0, width, height);
            }
            return dst;
        }

        /// <summary>
        /// JPEGで保存する
        /// </summary>
        /// <param name="quality">品質（0～100）</param>
        public static void SaveJpegFile(string path, long quality, Bitmap bitmap)
        {
            EncoderParameters eps = new EncoderParameters(1);
            eps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            bitmap.Save(path, ScreenCapture.GetEncoderInfo("image/jpeg"), eps);
        }
    }
}
