// Stand-in for the DirectShow capture devices (cameras and microphones, reached through the system
// device enumerator and their monikers). How many there are comes from the environment:
// GARRONIA_CAMERAS and GARRONIA_MICS (default 1 each). A stand-in camera offers a fixed list of
// formats; its frames are computed from the format it is set to, its number and the frame count
// (colour gradients with a bar that moves a step each frame), 30 per second. A stand-in microphone
// gives 16-bit stereo PCM at 44.1 kHz, a tone whose pitch follows its number.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectShowLib
{
    public class DsDevice
    {
        private readonly bool video;
        private readonly int number;

        private DsDevice(bool video, int number)
        {
            this.video = video;
            this.number = number;
            Name = (video ? "Stand-in Camera " : "Stand-in Microphone ") + (number + 1);
            Mon = new DsMoniker(this);
        }

        public string Name { get; private set; }
        public DsMoniker Mon { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
        {
            bool video = FilterCategory == DirectShowLib.FilterCategory.VideoInputDevice;
            if (!video && FilterCategory != DirectShowLib.FilterCategory.AudioInputDevice)
                return new DsDevice[0];
            int n = Count(video ? "GARRONIA_CAMERAS" : "GARRONIA_MICS");
            var list = new DsDevice[n];
            for (int i = 0; i < n; i++) list[i] = new DsDevice(video, i);
            return list;
        }

        private static int Count(string variable)
        {
            int n;
            return int.TryParse(Environment.GetEnvironmentVariable(variable), out n) && n >= 0 ? n : 1;
        }

        internal DsFilter CreateFilter()
        {
            return video ? (DsFilter)new CameraFilter(number) : new MicrophoneFilter(number);
        }
    }

    /// <summary>The moniker a device is bound through (AddSourceFilterForMoniker).</summary>
    public class DsMoniker
    {
        internal readonly DsDevice Device;
        internal DsMoniker(DsDevice device) { Device = device; }
    }

    /// <summary>A source filter that delivers on a thread paced by the wall clock while the graph runs.</summary>
    internal abstract class LiveSource : DsFilter
    {
        private Thread thread;
        private volatile bool running;
        /// <summary>Stream time already delivered (100 ns), kept across pauses.</summary>
        protected long streamTime;

        internal override bool IsSource { get { return true; } }

        /// <summary>Length of one delivery in 100 ns units.</summary>
        protected abstract long Period { get; }
        protected abstract void DeliverOne(long time);

        internal override void Run()
        {
            base.Run();
            if (thread != null) return;
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = FilterName };
            thread.Start();
        }

        internal override void Pause() { Halt(); base.Pause(); }

        internal override void Stop()
        {
            Halt();
            base.Stop();
            streamTime = 0;
        }

        private void Halt()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
            thread = null;
        }

        private void Loop()
        {
            var clock = Stopwatch.StartNew();
            long start = streamTime;
            while (running)
            {
                long due = (streamTime - start) / 10000;
                long wait = due - clock.ElapsedMilliseconds;
                if (wait > 0) { Thread.Sleep((int)Math.Min(wait, 20)); continue; }
                DeliverOne(streamTime);
                streamTime += Period;
            }
        }
    }

    internal class CameraFilter : LiveSource
    {
        // The formats the stand-in camera offers (the first in a subtype OkuLink does not list).
        private static readonly object[][] Caps =
        {
            new object[] { 640, 480, MediaSubType.NV12 },
            new object[] { 640, 480, MediaSubType.YUY2 },
            new object[] { 1280, 720, MediaSubType.MJPG },
            new object[] { 1280, 960, MediaSubType.YUY2 },
            new object[] { 320, 240, MediaSubType.YUY2 },
            new object[] { 1920, 1080, MediaSubType.MJPG },
        };

        private readonly int number;
        private readonly CameraPin pin;
        private byte[] background;
        private long frame;

        internal CameraFilter(int number)
        {
            this.number = number;
            Pins.Add(pin = new CameraPin(this));
            pin.Current = FormatOf(0);
        }

        internal static int CapCount { get { return Caps.Length; } }

        internal static Format FormatOf(int index)
        {
            return new Format { Video = true, Width = (int)Caps[index][0], Height = (int)Caps[index][1], SubType = (Guid)Caps[index][2] };
        }

        internal override Format Offer(Pin output) { return pin.Current.Copy(); }

        protected override long Period { get { return pin.Current.AvgTimePerFrame; } }

        /// <summary>
        /// Bottom-up BGR: blue grows left to right, green top to bottom, red is the camera's number
        /// times 64; a white bar 8 pixels wide moves 8 pixels right each frame.
        /// </summary>
        protected override void DeliverOne(long time)
        {
            Format f = pin.Format ?? pin.Current;
            int w = f.Width, h = f.Height, stride = w * 3;
            if (background == null || background.Length != f.FrameBytes)
            {
                background = new byte[f.FrameBytes];
                for (int row = 0; row < h; row++)
                {
                    int y = h - 1 - row;
                    for (int x = 0; x < w; x++)
                    {
                        int o = row * stride + x * 3;
                        background[o] = (byte)(x * 255 / Math.Max(1, w - 1));
                        background[o + 1] = (byte)(y * 255 / Math.Max(1, h - 1));
                        background[o + 2] = (byte)(number * 64);
                    }
                }
            }
            var data = (byte[])background.Clone();
            int bar = (int)(frame * 8 % w);
            for (int row = 0; row < h; row++)
                for (int x = bar; x < Math.Min(w, bar + 8); x++)
                {
                    int o = row * stride + x * 3;
                    data[o] = data[o + 1] = data[o + 2] = 255;
                }
            frame++;
            pin.Deliver(new Sample { Data = data, Length = data.Length, Time = time });
        }

        private class CameraPin : Pin, IAMStreamConfig
        {
            internal Format Current;

            internal CameraPin(CameraFilter owner) : base(owner, "Capture", PinDirection.Output, PinCategory.Capture) { }

            public int GetNumberOfCapabilities(out int piCount, out int piSize)
            {
                piCount = CapCount;
                piSize = Marshal.SizeOf(typeof(VideoStreamConfigCaps));
                return Ds.S_OK;
            }

            public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
            {
                ppmt = null;
                if (iIndex < 0 || iIndex >= CapCount) return Ds.S_FALSE;
                Format f = FormatOf(iIndex);
                ppmt = f.ToMediaType();
                if (pSCC != IntPtr.Zero)
                {
                    var caps = new VideoStreamConfigCaps
                    {
                        guid = FormatType.VideoInfo,
                        MinOutputWidth = f.Width, MaxOutputWidth = f.Width,
                        MinOutputHeight = f.Height, MaxOutputHeight = f.Height,
                        MinFrameInterval = f.AvgTimePerFrame, MaxFrameInterval = f.AvgTimePerFrame,
                    };
                    Marshal.StructureToPtr(caps, pSCC, false);
                }
                return Ds.S_OK;
            }

            public int GetFormat(out AMMediaType pmt)
            {
                pmt = Current.ToMediaType();
                return Ds.S_OK;
            }

            /// <summary>Takes one of the offered formats (size and subtype), while unconnected.</summary>
            public int SetFormat(AMMediaType pmt)
            {
                if (pmt == null || pmt.formatPtr == IntPtr.Zero) return Ds.E_POINTER;
                if (Peer != null) return Ds.VFW_E_ALREADY_CONNECTED;
                var vih = (VideoInfoHeader)Marshal.PtrToStructure(pmt.formatPtr, typeof(VideoInfoHeader));
                for (int i = 0; i < CapCount; i++)
                {
                    Format f = FormatOf(i);
                    if (f.Width == vih.BmiHeader.Width && f.Height == vih.BmiHeader.Height && f.SubType == pmt.subType)
                    {
                        Current = f;
                        return Ds.S_OK;
                    }
                }
                return Ds.VFW_E_INVALIDMEDIATYPE;
            }
        }
    }

    internal class MicrophoneFilter : LiveSource
    {
        private const int Rate = 44100, Channels = 2;
        private readonly Pin pin;
        private readonly double pitch;
        private long sampleIndex;

        internal MicrophoneFilter(int number)
        {
            pitch = 440.0 * (number + 1);
            Pins.Add(pin = new Pin(this, "Capture", PinDirection.Output, PinCategory.Capture));
        }

        internal override Format Offer(Pin output) { return new Format { Video = false, SubType = MediaSubType.PCM, Channels = Channels, SampleRate = Rate }; }

        /// <summary>100 ms per buffer.</summary>
        protected override long Period { get { return 1000000; } }

        protected override void DeliverOne(long time)
        {
            const int frames = Rate / 10;
            var data = new byte[frames * Channels * 2];
            for (int i = 0; i < frames; i++, sampleIndex++)
            {
                short v = (short)(8000 * Math.Sin(2 * Math.PI * pitch * sampleIndex / Rate));
                for (int c = 0; c < Channels; c++)
                {
                    data[(i * Channels + c) * 2] = (byte)v;
                    data[(i * Channels + c) * 2 + 1] = (byte)(v >> 8);
                }
            }
            pin.Deliver(new Sample { Data = data, Length = data.Length, Time = time });
        }
    }
}
