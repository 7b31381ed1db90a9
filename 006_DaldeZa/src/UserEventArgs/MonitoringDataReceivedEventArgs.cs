/*
 * Carries one received monitoring image as a BitmapSource, set by the constructor and read by
 * handlers from a public field.
 */
using System;
using System.Windows.Media.Imaging;

namespace DaldeZa.UserEventArgs
{
    /// <summary>
    /// モニタリング情報の受信
    /// </summary>
    public class MonitoringDataReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// 描画情報
        /// </summary>
        public BitmapSource displayImage;

        public MonitoringDataReceivedEventArgs(BitmapSource displayImage)
        {
            this.displayImage = displayImage;
        }
    }
}
