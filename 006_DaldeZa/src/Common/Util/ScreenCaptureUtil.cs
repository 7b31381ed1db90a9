using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// 画面キャプチャと画像の圧縮（画面共有・モニタリングの送信側）
    /// </summary>
    public class ScreenCaptureUtil
    {
        /// <summary>
        /// プライマリ画面をキャプチャする
        /// </summary>
        public static Bitmap captureScreen()
        {
            Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(bounds.X, bounds.Y, 0, 0, bounds.Size);
            }
            return bitmap;
        }

        /// <summary>
        /// 画像の一部を切り出す
        /// </summary>
        public static Bitmap crop(Bitmap bitmap, Rectangle rect)
        {
            return bitmap.Clone(rect, PixelFormat.Format24bppRgb);
        }

        /// <summary>
        /// 画像を縮小する（percentage：100で等倍）
        /// </summary>
        public static Bitmap resize(Bitmap bitmap, int percentage)
        {
            int width = System.Math.Max(1, bitmap.Width * percentage / 100);
            int height = System.Math.Max(1, bitmap.Height * percentage / 100);
            Bitmap resized = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(resized))
            {
                graphics.DrawImage(bitmap, 0, 0, width, height);
            }
            return resized;
        }

        /// <summary>
        /// JPEGに変換する（quality：1～100）
        /// </summary>
        public static byte[] toJpeg(Image image, int quality)
        {
            ImageCodecInfo jpegCodec = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
            EncoderParameters parameters = new EncoderParameters(1);
            parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)quality);
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, jpegCodec, parameters);
                return stream.ToArray();
            }
        }
    }
}
