/*
 * Looks up GDI+ image encoders by MIME type or by format, and shrinks bitmaps by a percentage.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Ink;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Util
{
    class ImageUtil
    {
        #region Publicメソッド
        /// <summary>mineTypeから該当のCodecInfoを取得する</summary>
        public static ImageCodecInfo GetEncoderInfo(string mineType)
        {
            // Scans the installed encoders and returns the first whose MIME type matches exactly,
            // such as image/png; the comparison is case-sensitive and null comes back when nothing
            // matches.
            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
            {
                if (ici.MimeType == mineType)
                {
                    return ici;
                }
            }
            return null;
        }

        /// <summary>ImageFormatから該当のCodecInfoを取得する</summary>
        public static ImageCodecInfo GetEncoderInfo(ImageFormat f)
        {
            // Matches on the format GUID instead of the MIME string, so ImageFormat.Jpeg finds the
            // JPEG encoder; returns null when no encoder matches.
            foreach (ImageCodecInfo ici in ImageCodecInfo.GetImageEncoders())
            {
                if (ici.FormatID == f.Guid)
                {
                    return ici;
                }
            }
            return null;
        }

        /// <summary>画像を縮小</summary>
        public static Bitmap shrinkBmp(Bitmap targetBmp, int percent)
        {
            // Size is truncated by integer division: 801x601 at 50 percent gives 400x300, and a
            // percent small enough to round a side to 0 makes the Bitmap constructor throw; the
            // caller owns the returned bitmap.
            Bitmap outputBitmap = new Bitmap(targetBmp.Width * percent / 100, targetBmp.Height * percent / 100);

            Graphics g = Graphics.FromImage(outputBitmap);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.DrawImage(targetBmp, 0, 0, targetBmp.Width * percent / 100, targetBmp.Height * percent / 100);
            g.Dispose();
            return outputBitmap;
        }

        #endregion
    }
}
