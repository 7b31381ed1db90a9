using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using OkuLink.Utility.Camera.Effect;
using OkuLink.Utility.Camera.WmvCapture;
using Xunit;

namespace OkuLink.Tests
{
    /// <summary>WmConvert (the file picker's video import) and the camera's picture effects.</summary>
    public class MediaConvertTests
    {
        [Fact]
        public void WmConvert_ImportedVideo_IsWrittenAsWmvOfTheProfileSize_AndFullLength()
        {
            string dir = Path.Combine(Path.GetTempPath(), "okulink-conv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string input = Path.Combine(dir, "in.wmv"), output = Path.Combine(dir, "out.wmv");
                var make = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -f lavfi -i testsrc=size=640x360:rate=30:duration=2 -f lavfi -i sine=duration=2 -c:v wmv2 -c:a wmav2 \"" + input + "\"") { UseShellExecute = false });
                make.WaitForExit();
                Assert.Equal(0, make.ExitCode);

                // As OkuLink_FileExplorer imports a video: the profile at the new size, from 0 to the end.
                var pp = new PrxProfile();
                pp.change_video(480, 270, 300000);
                pp.change_audio(128040);
                WmConvert.Convert cv = null;
                try
                {
                    cv = new WmConvert.Convert(input, output, pp.ProfileData());
                    long pos;
                    cv.GetDuration(out pos);
                    Assert.InRange(pos, 19000000L, 21000000L);
                    long fn = 1800000000L;
                    if (fn > pos) fn = pos;
                    Assert.Equal(string.Empty, cv.Start(0, fn, 0));
                    cv.WaitComplete();
                }
                finally
                {
                    if (cv != null) cv.Dispose();
                }

                string info = MediaCaptureTests.Probe(output);
                Assert.Contains("width=480", info);
                Assert.Contains("height=270", info);
                Assert.Contains("codec_type=audio", info);
                double seconds = double.Parse(Regex.Match(info, @"duration=([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
                Assert.InRange(seconds, 1.8, 2.3);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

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
