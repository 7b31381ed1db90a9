/*
 * Holds one original image and three processed variants as public ImageSource fields; Clear drops
 * all four references so they must be produced again.
 */
using System.Windows;
using System.Windows.Media;

namespace OkuLink.Utility.Camera.Effect
{
    class ImageCache
    {
        /// <summary>
        /// オリジナル画像
        /// </summary>
        public ImageSource OriginalPicture;

        /// <summary>
        /// タイプ1の画像
        /// </summary>
        public ImageSource PictureType1;

        /// <summary>
        /// タイプ2の画像
        /// </summary>
        public ImageSource PictureType2;

        /// <summary>
        /// タイプ3の画像
        /// </summary>
        public ImageSource PictureType3;

        public void Clear()
        {
            // Only the references are cleared; nothing is disposed.
            OriginalPicture = null;
            PictureType1 = null;
            PictureType2 = null;
            PictureType3 = null;
        }

    }
}
