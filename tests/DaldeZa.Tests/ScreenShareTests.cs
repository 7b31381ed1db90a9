using DaldeZa.Dto;
using DaldeZa.Endpoint;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using WebSocket4Net;
using Xunit;

namespace DaldeZa.Tests
{
    /// <summary>
    /// Waits for a condition (no fixed sleeps): the test fails when it is not met in time.
    /// </summary>
    internal static class Until
    {
        public static void met(Func<bool> condition, string what, int timeoutMillis = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < timeoutMillis, "timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        public static Bitmap solid(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }

        public static Bitmap decode(byte[] data, int offset)
        {
            return new Bitmap(new MemoryStream(data, offset, data.Length - offset));
        }
    }

    /// <summary>
    /// A raw viewer of a screen-share or monitoring server: records text and binary frames.
    /// </summary>
    internal class RawViewer : IDisposable
    {
        public WebSocket ws;
        public ConcurrentQueue<string> texts = new ConcurrentQueue<string>();
        public ConcurrentQueue<byte[]> frames = new ConcurrentQueue<byte[]>();
        public volatile bool closed = false;

        public RawViewer(int port)
        {
            ws = new WebSocket("ws://127.0.0.1:" + port + "/");
            ws.MessageReceived += (s, e) => texts.Enqueue(e.Message);
            ws.DataReceived += (s, e) => frames.Enqueue(e.Data);
            ws.Closed += (s, e) => closed = true;
            ws.Open();
            Until.met(() => ws.State == WebSocketState.Open, "viewer open");
        }

        public void Dispose()
        {
            ws.Close();
        }
    }

    /// <summary>
    /// The sharer's server with a given screen instead of a capture.
    /// </summary>
    internal class GivenScreenShareServerEndpoint : ScreenShareServerEndpoint
    {
        public volatile Bitmap screen = Until.solid(200, 100, Color.Red);

        protected override Bitmap captureScreen()
        {
            return new Bitmap(screen);
        }
    }

    public class ScreenShareTests
    {
        private static List<(int row, int col)> cellsOf(IEnumerable<byte[]> frames)
        {
            return frames.Select(f => (BitConverter.ToInt32(f, 0), BitConverter.ToInt32(f, 4))).ToList();
        }

        [Fact]
        public void ViewerGetsDisplaySizeAndAllCellsAndIsClosedWhenTheShareEnds()
        {
            var server = new GivenScreenShareServerEndpoint();
            using (var viewer = new RawViewer(server.getPort()))
            {
                Until.met(() => viewer.frames.Count >= ScreenShareServerEndpoint.CELL_ROWS * ScreenShareServerEndpoint.CELL_COLS, "all cells");

                Assert.True(DisplaySizeMessage.equalKind(viewer.texts.First()));
                var size = JsonConvert.DeserializeObject<DisplaySizeMessage>(viewer.texts.First());
                Assert.Equal(200, size.width);
                Assert.Equal(100, size.height);
                Assert.Equal(16, cellsOf(viewer.frames).Distinct().Count());
                using (Bitmap cell = Until.decode(viewer.frames.First(), 8))
                {
                    Assert.Equal(50, cell.Width);
                    Assert.Equal(25, cell.Height);
                    Color color = cell.GetPixel(25, 12);
                    Assert.True(color.R > 200 && color.G < 60 && color.B < 60, "red cell: " + color);
                }

                server.stop();
                Until.met(() => viewer.closed, "viewer closed");
            }
        }

        [Fact]
        public void OnlyChangedCellsAreResentAndALateViewerGetsTheCurrentScreen()
        {
            var server = new GivenScreenShareServerEndpoint();
            try
            {
                using (var viewer = new RawViewer(server.getPort()))
                {
                    Until.met(() => viewer.frames.Count >= 16, "all cells");

                    // bottom-right cell turns blue, then the cell at row 0, col 1
                    Bitmap changed = Until.solid(200, 100, Color.Red);
                    using (Graphics graphics = Graphics.FromImage(changed))
                    {
                        graphics.FillRectangle(Brushes.Blue, 150, 75, 50, 25);
                    }
                    server.screen = changed;
                    Until.met(() => viewer.frames.Count >= 17, "changed cell");
                    Bitmap changedAgain = new Bitmap(changed);
                    using (Graphics graphics = Graphics.FromImage(changedAgain))
                    {
                        graphics.FillRectangle(Brushes.Blue, 50, 0, 50, 25);
                    }
                    server.screen = changedAgain;
                    Until.met(() => viewer.frames.Count >= 18, "second changed cell");

                    Assert.Equal(new List<(int, int)> { (3, 3), (0, 1) }, cellsOf(viewer.frames.Skip(16)));
                    Assert.Single(viewer.texts);

                    using (var lateViewer = new RawViewer(server.getPort()))
                    {
                        Until.met(() => lateViewer.frames.Count >= 16, "late viewer's cells");
                        Assert.True(DisplaySizeMessage.equalKind(lateViewer.texts.First()));
                        byte[] blue = lateViewer.frames.First(f => BitConverter.ToInt32(f, 0) == 3 && BitConverter.ToInt32(f, 4) == 3);
                        using (Bitmap cell = Until.decode(blue, 8))
                        {
                            Color color = cell.GetPixel(25, 12);
                            Assert.True(color.B > 200 && color.R < 60, "blue cell: " + color);
                        }
                    }
                }
            }
            finally
            {
                server.stop();
            }
        }
    }
}
