/*
 * Saves a System.Drawing Bitmap as a JPEG at a chosen quality, finding the JPEG encoder among the
 * installed GDI+ encoders by MIME type; a second lookup finds an encoder by ImageFormat.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using OkuLink.Utility.Camera.Exception;
using System.Windows.Media;
using System.Windows.Shapes;

namespace OkuLink.Utility.Camera.WmvCapture
{
    class SaveImage
    {
        #region "Jpegの圧縮率を指定して保存する"

        /// <summary> 
        /// Jpegの圧縮率を指定して保存する 
        /// </summary> 
        /// <param name="saveName">保存名</param> 
        /// <param name="quality">圧縮率 0～100</param> 
        public static void SaveJpegFile(string saveName, int quality, Bitmap bmp)
        {
            //圧縮パラメータ 
            EncoderParameters encParams = new EncoderParameters(1);
            //圧縮率の設定 
            EncoderParameter encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            // A single parameter sets the JPEG quality level, typically 0 to 100.
            encParams.Param[0] = encParam;
            //保存時の形式を設定 （Jpeg指定）
            ImageCodecInfo encInfo = GetEncoderInfo("image/jpeg");

            string ext = System.IO.Path.GetExtension(encInfo.FilenameExtension.Split(';')[0]).ToLower();

            //jpeg形式で保存
            bmp.Save(saveName, encInfo, encParams);

            // The bitmap is disposed here, so the caller hands over ownership and must not use it
            // after the call.
            bmp.Dispose();
            encParams.Dispose();
        }

        #endregion

        #region "イメージエンコーダ情報を取得する"

        /// <summary> 
        /// MimeTypeで指定されたImageCodecInfoを探して返す 
        /// </summary> 
        /// <param name="mineType">MimeType</param> 
        /// <returns>指定されたImageCodecInfo 見つからなければnull</returns> 
        private static ImageCodecInfo GetEncoderInfo(string mineType)
        {
            foreach (ImageCodecInfo enc in ImageCodecInfo.GetImageEncoders())
            {
                // Matching is an exact, case-sensitive string comparison, and the first match
                // wins.
                if (enc.MimeType == mineType) return enc;
            }
            return null;
        }

        /// <summary> 
        /// ImageFormatで指定されたImageCodecInfoを探して返す 
        /// </summary> 
        /// <param name="f"></param> 
        /// <returns></returns> 
        private static ImageCodecInfo GetEncoderInfo(ImageFormat f)
        {
            foreach (ImageCodecInfo enc in ImageCodecInfo.GetImageEncoders())
            {
                // Compares the encoder's FormatID with the format's Guid, so ImageFormat.Jpeg
                // finds the same encoder as "image/jpeg".
                if (enc.FormatID == f.Guid) return enc;
            }
            // Null here means no installed encoder handles the format.
            return null;
        }

        #endregion



    }
}
