using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using OkuLink.Utility;
using OkuLink.Utility.Camera.Effect;
using Xunit;

namespace OkuLink.Tests
{
    /// <summary>The camera's picture effects, and the print item made from a picture's bytes.</summary>
    public class MediaConvertTests
    {
        [Fact]
        public void Sharpness_RaisesTheCentreAgainstItsFourNeighbours_AndKeepsTheBorder()
        {
            using (var bmp = new Bitmap(3, 3))
            {
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 3; x++)
                        bmp.SetPixel(x, y, Color.FromArgb(80, 80, 80));
                bmp.SetPixel(1, 1, Color.FromArgb(100, 100, 250));
                using (Bitmap sharp = ImageProcesser.AdjustSharpness(bmp, 0.5f))
                {
                    // 100 * (1 + 4 * 0.5) - 4 * 40 = 140; blue 250 * 3 - 160 is clamped to 255.
                    Assert.Equal(Color.FromArgb(140, 140, 255).ToArgb(), sharp.GetPixel(1, 1).ToArgb());
                    Assert.Equal(Color.FromArgb(80, 80, 80).ToArgb(), sharp.GetPixel(0, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void PrintItem_IsThePictureDecodedFromItsBytes()
        {
            using (var bmp = new Bitmap(4, 2))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                using (Image item = new PrintCardandBoard().getPrintItem(ms.ToArray()))
                {
                    Assert.Equal(new Size(4, 2), item.Size);
                }
            }
        }
    }
}
