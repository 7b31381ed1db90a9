using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using OkuLink.Utility;
using OkuLink.Utility.Camera.Exception;
using OkuLink.Utility.Camera.WmvCapture;
using Xunit;

namespace OkuLink.Tests
{
    /// <summary>
    /// The camera's DirectShow graph (WmvCapture.Capture) as CameraViewer drives it, on the stand-in
    /// camera and microphone (stubs/DirectShowLib). One class: the device counts are process-wide.
    /// </summary>
    public class MediaCaptureTests
    {
        public MediaCaptureTests()
        {
            OkuLinkSettings.Init();
        }

        [Fact]
        public void Preview_AutomaticFormat_IsTheFirstListedOne_AndSnapGivesItsFrame()
        {
            // Index 0 means automatic: the stand-in's first format (NV12) is not in OkuLink's list.
            // The preview goes to a picture box, as in CameraViewer (the ini's renderer: EVR).
            using (var box = new System.Windows.Forms.PictureBox { Width = 640, Height = 360 })
            using (var camera = new Capture(0, 0, 0, box))
            {
                camera.StartPreview();
                Assert.True(camera.IsRunning());
                Snap(camera, new Size(640, 480));
            }
        }

        private static void Snap(Capture camera, Size size)
        {
            using (Bitmap photo = camera.Snap())
            {
                Assert.Equal(size, photo.Size);
            }
        }

        [Fact]
        public void Resolution_ForPhoto_IsTheLargestWithin1280x720_AndTheCaptureDeliversIt()
        {
            int index, min;
            using (var camera = new Capture(0, 0, 0, null))
            {
                index = camera.GetResolutionIndex(1280, 720);
                min = camera.GetMinResolutionIndex();
                Assert.Equal(new Size(1280, 720), camera.GetCameraResolution(index));
                Assert.Equal(new Size(320, 240), camera.GetCameraResolution(min));
            }
            using (var camera = new Capture(0, index, 0, null))
            {
                camera.StartPreview();
                Snap(camera, new Size(1280, 720));
            }
        }

        [Fact]
        public void NoMicrophone_IsACameraError_EvenForPhotos()
        {
            Environment.SetEnvironmentVariable("GARRONIA_MICS", "0");
            try
            {
                Assert.Throws<CamException>(() => new Capture(0, 0, 0, null));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GARRONIA_MICS", null);
            }
        }

        [Fact]
        public void Record_WritesTheAsfOfTheProfile_AndSnapIsRefusedMeanwhile()
        {
            string file = Path.Combine(Path.GetTempPath(), "okulink-rec-" + Guid.NewGuid().ToString("N") + ".asf");
            try
            {
                using (var camera = new Capture(0, 0, 0, null))
                {
                    camera.StartPreview();
                    // VideoPage's low quality: 320 px wide at 300 kbps.
                    var profile = new PrxProfile();
                    profile.change_video(320, 240, 300000);
                    profile.change_audio(128040);
                    camera.Start(file, profile.ProfileData());
                    Assert.Null(camera.Snap());
                    Thread.Sleep(1500);
                }
                string info = Probe(file);
                Assert.Contains("codec_type=video", info);
                Assert.Contains("width=320", info);
                Assert.Contains("height=240", info);
                Assert.Contains("codec_type=audio", info);
                Assert.Contains("channels=2", info);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void VoiceRecorder_RecordsAWavAsLongAsItRan_AndIgnoresASecondStart()
        {
            // The voice page's recorder (winmm MCI; stubs/winmm under mono): 16 kHz mono 16-bit.
            string file = Path.Combine(Path.GetTempPath(), "okulink-voice-" + Guid.NewGuid().ToString("N") + ".wav");
            try
            {
                var recorder = OkuLink.Utility.Camera.VoiceRecorder.GetInstance();
                var watch = Stopwatch.StartNew();
                recorder.StartRecord();
                recorder.StartRecord();
                Thread.Sleep(1000);
                // Quotes in the name are dropped, as the MCI save command quotes it.
                recorder.StopRecord(file.Replace("okulink-", "okulink\"-"));
                double ran = watch.Elapsed.TotalSeconds;
                byte[] wav = File.ReadAllBytes(file);
                Assert.Equal(1, BitConverter.ToInt16(wav, 22));
                Assert.Equal(16000, BitConverter.ToInt32(wav, 24));
                Assert.Equal(16, BitConverter.ToInt16(wav, 34));
                double seconds = BitConverter.ToInt32(wav, 40) / 32000.0;
                Assert.InRange(seconds, 0.9, ran);
            }
            finally
            {
                File.Delete(file);
            }
        }

        internal static string Probe(string file)
        {
            Assert.True(File.Exists(file), file);
            var psi = new ProcessStartInfo("ffprobe", "-v error -show_entries stream=codec_type,width,height,channels:format=duration -of default=nw=1 \"" + file + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
