/*
 * Applies picture effects with GDI+. AdjustSharpness runs a four-neighbour sharpening kernel over
 * raw 32bpp ARGB bytes, AdjustImage applies contrast, brightness and an optional colour negative
 * through a ColorMatrix driven by a PictureEffectList, and Negative produces an inverted grayscale
 * image pixel by pixel with help from ReverseColor. ConvertToBitmap bridges from a WPF
 * BitmapSource to a System.Drawing Bitmap and is how AdjustImage reads its input. AdjustSharpness
 * and AdjustImage return newly created bitmaps, while Negative returns the bitmap it was given
 * after overwriting its pixels.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

using WPFWin=System.Windows;

namespace OkuLink.Utility.Camera.Effect
{
    class ImageProcesser
    {


        /// <summary>
        /// 写真のシャープ化(非Assert版
        /// </summary>
        /// <param name="imgParam">被補正Bitmapイメージ</param>
        /// <param name="level">シャープレベル</param>
        /// <returns>補正したBitmapイメージ</returns>
        public static Bitmap AdjustSharpness(System.Drawing.Image imgParam, float level)
        {
            // Works on copies: bmpEffect is only read and bmpNew receives the result, so the input
            // image is never locked or changed.
            Bitmap bmpEffect = new Bitmap(imgParam);
            Bitmap bmpNew = new Bitmap(bmpEffect as Image);
            BitmapData bData1 = bmpEffect.LockBits(new System.Drawing.Rectangle(0, 0, bmpEffect.Width, bmpEffect.Height),
                ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Format32bppArgb rows are exactly Width * 4 bytes, so one array holds the whole
            // locked image with no padding.
            byte[] data1 = new byte[bmpEffect.Width * bmpEffect.Height * 4];
            Marshal.Copy(bData1.Scan0, data1, 0, data1.Length);
            BitmapData bData2 = bmpNew.LockBits(new System.Drawing.Rectangle(0, 0, bmpNew.Width, bmpNew.Height),
                ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            byte[] data2 = new byte[bmpNew.Width * bmpNew.Height * 4];
            Marshal.Copy(bData2.Scan0, data2, 0, data2.Length);
            // The loops skip the outer one-pixel border, whose bytes in data2 keep the values
            // copied from the source.
            for (int y = 1; y < bmpEffect.Height - 1; y++)
            {
                int n = (y - 1) * (bmpEffect.Width * 4);
                int p = y * (bmpEffect.Width * 4);
                int q = (y + 1) * (bmpEffect.Width * 4);
                for (int x = 1; x < bmpEffect.Width - 1; x++)
                {
                    int k = (x - 1) * 4;
                    int r = x * 4;
                    int m = (x + 1) * 4;
                    // Only bytes 0 to 2 of each pixel, blue, green and red in memory order, are
                    // filtered; alpha keeps its copied value.
                    for (int c = 0; c < 3; c++)
                    {
                        // Centre times (1 + 4 * level) minus each of the four direct neighbours
                        // times level, each term truncated to int; with level 0.5, a centre of 100
                        // and neighbours of 80 this gives 300 - 4 * 40 = 140, while flat areas
                        // stay unchanged up to truncation because the weights sum to 1.
                        int s = (int)(data1[p + r + c] * (1f + level*4f))
                                            - (int)(data1[n + r + c] * level)
                                            - (int)(data1[p + k + c] * level)
                                            - (int)(data1[p + m + c] * level)
                                            - (int)(data1[q + r + c] * level);
                        s = Math.Min(s, 255);
                        s = Math.Max(s, 0);	// マイナスになったときはゼロ
                        data2[p + r + c] = (byte)s;
                    }
                }
            }
            // The result is written back into bmpNew's locked buffer before UnlockBits so that the
            // changes reach the bitmap.
            Marshal.Copy(data2, 0, bData2.Scan0, data2.Length);
            bmpNew.UnlockBits(bData2);
            bmpEffect.UnlockBits(bData1);
            return bmpNew;
        }


        /// <summary>
        /// エフェクトを適用する
        /// </summary>
        /// <param name="original">元画像</param>
        /// <param name="list">エフェクトリスト</param>
        /// <returns>エフェクト適用画像</returns>
        public static Bitmap AdjustImage(System.Windows.Media.ImageSource original, PictureEffectList list)
        {
            // Input must be a BitmapSource; the cast throws for other ImageSource kinds.
            Bitmap img = ConvertToBitmap((WPFWin.Media.Imaging.BitmapSource)original);

            Bitmap bmpEffect = new Bitmap(img.Width, img.Height);
            Graphics gpEffect = Graphics.FromImage(bmpEffect);

            //コントラスト。-1.5～1.5(-100～100)
            float c = (list.Contrust + 100) / 100;
            // A Contrust of 38 gives 1.38, squared to about 1.904, and with Brightness 0.01 the
            // offset b becomes 0.5 * (1 - 1.904) + 0.01, about -0.442; the 0.5 * (1 - c) term
            // keeps mid-gray fixed, since 0.5 * c + 0.5 * (1 - c) = 0.5.
            c = c * c;

            //明るさ-1～1(-255～255)
            float b = 0.5f * (1 - c) + list.Brightness;

            //カラーマトリックス。色み、透過率、コントラスト、明るさを編集できる
            ColorMatrix colorMatrix = new ColorMatrix(new float[][]{
                new float[]{c, 0, 0, 0, 0}, 
                new float[]{0, c, 0, 0, 0}, 
                new float[]{0, 0, c, 0, 0}, 
                new float[]{0, 0, 0, 1, 0}, 
                new float[]{b, b, b, 0, 1}});

            // Any non-zero Negative flips the sign of the red, green and blue scales and sets the
            // whole last row to 1, so each channel becomes 1 - c * value, the Brightness offset is
            // dropped, and alpha gains 1, which clamps to fully opaque.
            if (list.Negative != 0)
            {
                colorMatrix.Matrix00 *= -1;
                colorMatrix.Matrix11 *= -1;
                colorMatrix.Matrix22 *= -1;
                colorMatrix.Matrix33 *= 1;
                colorMatrix.Matrix40 = colorMatrix.Matrix41 = colorMatrix.Matrix42 = colorMatrix.Matrix43 = 1;
            }

            //カラーマトリックスをセットしたイメージ属性情報をImageAttributesに設定
            ImageAttributes imageAttributes = new ImageAttributes();
            // Only Contrust, Brightness and Negative are read here; the list's other fields have
            // no effect in this method.
            imageAttributes.SetColorMatrix(colorMatrix);


            //上記設定したGraphicsオブジェクトのDrawImageメソッドを利用して
            //画像の再描画を行うことで、指定の調整が画像に施される
            gpEffect.DrawImage(img,
                new System.Drawing.Rectangle(0, 0, img.Width, img.Height),
                0, 0, img.Width, img.Height,
                GraphicsUnit.Pixel,
                imageAttributes);

            gpEffect.Dispose();

            // Both the Graphics and the converted source are disposed; the caller owns the
            // returned bitmap.
            img.Dispose();

            return bmpEffect;
        }

        /// <summary>
        /// WPFのイメージをGDI+に変換
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static Bitmap ConvertToBitmap(System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {
            if (bitmapSource.Format.BitsPerPixel != 32)
                bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Pbgra32, null, 0);
            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            // Sources that are not 32-bit are converted first, so the buffer can be read as
            // 32bppPArgb with every row 4-byte aligned.
            var stride = width * ((bitmapSource.Format.BitsPerPixel + 7) / 8);

            var ptrBuffer = IntPtr.Zero;

            try
            {
                // One unmanaged buffer of height * stride bytes receives the pixels; for example
                // 100 rows of 640 pixels take 256,000 bytes.
                ptrBuffer = Marshal.AllocHGlobal(height * stride);

                bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, 0, width, height), ptrBuffer, height * stride, stride);

                // The wrapping Bitmap only points at ptrBuffer, which the finally block frees, so
                // the returned copy must be made inside this using block.
                using (var bitmap = new Bitmap(width, height, stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, ptrBuffer))
                {
                    // from unmanaged memory to managed memory.
                    return new Bitmap(bitmap);
                }
            }
            finally
            {
                if (ptrBuffer != IntPtr.Zero) Marshal.FreeHGlobal(ptrBuffer);
            }
        }

        /// <summary>
        /// 白黒ネガ
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static Bitmap Negative(Bitmap item)
        {
            Bitmap MyBitmap;
            // MyBitmap and picture both refer to item, so the caller's bitmap is overwritten and
            // the same instance is returned.
            MyBitmap = item;

            Bitmap picture = item;
            // Averages R, G and B into a byte gray value, e.g. 200+100+50 = 350 becomes 116.
            byte[,] picture_data =
                new byte[item.Width, item.Height];
            byte[,] result_data;

            // First I create an black/white version of the bitmap
            // because it's easier to work with
            for (int y = 0; y < item.Height; y++)
                for (int x = 0; x < item.Width; x++)
                    picture_data[x, y] =
                        (byte)((item.GetPixel(x, y).R +
                               item.GetPixel(x, y).B +
                               item.GetPixel(x, y).G) / 3);

            // Each gray value g becomes 255 - g, so a gray of 116 is written back as 139 in all
            // three channels with full alpha.
            result_data = ReverseColor(picture_data);

            // Now I copy the result to the bitmap
            for (int y = 0; y < item.Height; y++)
                for (int x = 0; x < item.Width; x++)
                    MyBitmap.SetPixel(x, y,
                        System.Drawing.Color.FromArgb(result_data[x, y],
                            result_data[x, y], result_data[x, y]));

            // And return the result
            return picture;
        }

        /// <summary>
        /// 写真のシャープ化(Assert版)
        /// </summary>
        /// <param name="imgParam">被補正Bitmapイメージ</param>
        /// <param name="level">シャープレベル</param>
        /// <returns>補正したBitmapイメージ</returns>
        public static Bitmap AdjustSharpness(Bitmap imgParam, float level)
        {

            // Unlike the Image overload, this one locks imgParam itself for reading, so the
            // caller's bitmap must not already be locked; bmpEffect is the copy that receives the
            // result.
            Bitmap bmpEffect = new Bitmap(imgParam as Image);

            BitmapData bData1 = imgParam.LockBits(new System.Drawing.Rectangle(0, 0, imgParam.Width, imgParam.Height),
                ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            byte[] data1 = new byte[imgParam.Width * imgParam.Height * 4];
            Marshal.Copy(bData1.Scan0, data1, 0, data1.Length);

            BitmapData bData2 = bmpEffect.LockBits(new System.Drawing.Rectangle(0, 0, bmpEffect.Width, bmpEffect.Height),
                ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            byte[] data2 = new byte[bmpEffect.Width * bmpEffect.Height * 4];
            Marshal.Copy(bData2.Scan0, data2, 0, data2.Length);

            // Same kernel, border handling and channel range as the Image overload above.
            for (int y = 1; y < imgParam.Height - 1; y++)
            {
                int n = (y - 1) * (imgParam.Width * 4);
                int p = y * (imgParam.Width * 4);
                int q = (y + 1) * (imgParam.Width * 4);
                for (int x = 1; x < imgParam.Width - 1; x++)
                {

                    int k = (x - 1) * 4;
                    int r = x * 4;
                    int m = (x + 1) * 4;
                    for (int c = 0; c < 3; c++)
                    {
                        int s = (int)(data1[p + r + c] * (1f + level * 4f))
                                    - (int)(data1[n + r + c] * level)
                                    - (int)(data1[p + k + c] * level)
                                    - (int)(data1[p + m + c] * level)
                                    - (int)(data1[q + r + c] * level);

                        // マイナスになったときはゼロ
                        s = Math.Min(s, 255);
                        s = Math.Max(s, 0);
                        data2[p + r + c] = (byte)s;
                    }
                }
            }
            Marshal.Copy(data2, 0, bData2.Scan0, data2.Length);

            bmpEffect.UnlockBits(bData2);
            imgParam.UnlockBits(bData1);

            return bmpEffect;




        }

        /// <summary>
        /// カラーを反転
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static byte[,] ReverseColor(byte[,] data)
        {
            // Any exception inside yields null instead of an array.
            try
            {
                //ビットマップのサイズを一時変数に格納
                int width = data.GetLength(0);
                int height = data.GetLength(1);

                //反転したカラーを格納する用の変数
                byte[,] tmp = new byte[width, height];

                //すべてのピクセルのイテレート
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        //反転
                        tmp[x, y] = (byte)(255 - data[x, y]);
                    }
                }

                return tmp;
            }
            catch
            {
                return null;
            }
        }



    }
}
