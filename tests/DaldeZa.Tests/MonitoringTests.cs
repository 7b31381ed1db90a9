using DaldeZa.Endpoint;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using WebSocket4Net;
using Xunit;

namespace DaldeZa.Tests
{
    /// <summary>
    /// The pupil's monitoring server with a given screen; counts its captures.
    /// </summary>
    internal class GivenMonitoringServerEndpoint : MonitoringServerEndpoint
    {
        public int captureCount = 0;

        protected override Bitmap captureScreen()
        {
            Interlocked.Increment(ref captureCount);
            return Until.solid(200, 100, Color.Green);
        }
    }

    /// <summary>
    /// The teacher's tile endpoint; records the frames instead of turning them into WPF images.
    /// </summary>
    internal class RecordingMonitoringClientEndpoint : MonitoringClientEndpoint
    {
        public ConcurrentQueue<byte[]> frames = new ConcurrentQueue<byte[]>();

        public RecordingMonitoringClientEndpoint(string ipAddress, int port) : base(ipAddress, port)
        {
        }

        protected override void onDataReceived(object sender, DataReceivedEventArgs e)
        {
            frames.Enqueue(e.Data);
        }
    }

    public class MonitoringTests
    {
        [Fact]
        public void TileReceivesThePupilsScreenInTheQualityItSetsAndClosingStopsTheServer()
        {
            var server = new GivenMonitoringServerEndpoint();
            bool allClosed = false;
            server.onAllClientClosed += (s, e) => allClosed = true;
            try
            {
                var client = new RecordingMonitoringClientEndpoint("127.0.0.1", server.getPort());
                bool closed = false;
                client.onCloseEvent += (s, e) => closed = true;
                // the endpoint connects in its constructor; ChildDispGrid adds its open handler after that
                Until.met(() => client.isOpen(), "tile connected");
                bool opened = false;
                client.onOpenEvent += (s, e) => opened = true;
                Assert.True(opened, "an open handler added after the open is still told");

                client.setQuality(50);
                client.setDisplayUpdateMillis(100);
                client.setCompressPercentage(50);
                Until.met(() => { byte[] f; return client.frames.TryPeek(out f) && frameWidth(lastFrame(client)) == 100; }, "half-size frame");
                using (Bitmap frame = Until.decode(lastFrame(client), 0))
                {
                    Color color = frame.GetPixel(50, 25);
                    Assert.True(color.G > 100 && color.R < 60, "green screen: " + color);
                }

                client.close();
                Until.met(() => closed && allClosed, "tile and server told of the close");
            }
            finally
            {
                server.stop();
            }
        }

        [Fact]
        public void StopReceivePausesCapturesAndStartReceiveResumesThem()
        {
            var server = new GivenMonitoringServerEndpoint();
            try
            {
                var client = new RecordingMonitoringClientEndpoint("127.0.0.1", server.getPort());
                Until.met(() => client.isOpen(), "tile connected");
                client.setDisplayUpdateMillis(100);
                Until.met(() => client.frames.Count >= 2, "frames");

                client.stopReceive();
                // the capture count stays the same for a second once the server has the stop
                int last = -1;
                System.Diagnostics.Stopwatch stable = System.Diagnostics.Stopwatch.StartNew();
                Until.met(() =>
                {
                    int now = server.captureCount;
                    if (now != last)
                    {
                        last = now;
                        stable.Restart();
                    }
                    return stable.ElapsedMilliseconds > 1000;
                }, "captures to stop");
                int framesWhenStopped = client.frames.Count;

                client.startReceive();
                Until.met(() => client.frames.Count >= framesWhenStopped + 2, "frames after start");
                client.close();
            }
            finally
            {
                server.stop();
            }
        }

        private static byte[] lastFrame(RecordingMonitoringClientEndpoint client)
        {
            return client.frames.ToArray()[client.frames.Count - 1];
        }

        private static int frameWidth(byte[] frame)
        {
            using (Bitmap bitmap = Until.decode(frame, 0))
            {
                return bitmap.Width;
            }
        }
    }
}
