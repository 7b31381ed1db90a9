using System.Drawing;
using OkuLink.Utility.Camera.Effect;
using Xunit;

namespace OkuLink.Tests
{
    /// <summary>The camera's picture effects.</summary>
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
    }
}
