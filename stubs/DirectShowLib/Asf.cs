// Stand-in for DirectShow's WM ASF Writer and WM ASF Reader, the async file reader and the DMO
// wrapper with its DMO enumeration (COM, Windows only). The writer takes its input pins from the
// Windows Media profile (WindowsMediaLib stand-in), gathers what arrives on them and at the end
// writes the ASF file with Debian's ffmpeg at the profile's size, frame rate and bit rates (WMV2 and
// WMA2, the Windows Media codecs ffmpeg can write). The reader opens any file ffprobe reads and
// delivers its streams decoded ("Raw Video N" / "Raw Audio N" by stream number), between the
// positions set through IMediaSeeking. The Windows Media decoder DMOs the reader feeds pass frames on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using WindowsMediaLib;

namespace DirectShowLib
{
    internal static class Ffmpeg
    {
        internal static Process Start(string program, string arguments, bool readOutput)
        {
            var psi = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = readOutput,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            var p = Process.Start(psi);
            // Drain the error output so the process never blocks on it.
            p.ErrorDataReceived += (s, e) => { };
            p.BeginErrorReadLine();
            return p;
        }

        internal static string Quote(string path) { return "\"" + path.Replace("\"", "\\\"") + "\""; }

        internal static string Num(double d) { return d.ToString(CultureInfo.InvariantCulture); }
    }

    internal class AsfWriter : DsFilter, IConfigAsfWriter, IFileSinkFilter
    {
        private readonly string fileName;
        private WMProfile profile;
        private readonly Dictionary<Pin, WMStream> streams = new Dictionary<Pin, WMStream>();
        private readonly Dictionary<Pin, FileStream> temp = new Dictionary<Pin, FileStream>();
        private readonly HashSet<Pin> ended = new HashSet<Pin>();

        internal AsfWriter(string fileName) { this.fileName = fileName; }

        /// <summary>One input pin per profile stream: "Video Input 01", "Audio Input 01", ...</summary>
        public void ConfigureFilterUsingProfile(IWMProfile pProfile)
        {
            var p = pProfile as WMProfile;
            if (p == null) throw new System.Runtime.InteropServices.COMException("No profile", Ds.E_POINTER);
            if (Pins.Any(x => x.Peer != null))
                throw new System.Runtime.InteropServices.COMException(Ds.Message(Ds.VFW_E_ALREADY_CONNECTED), Ds.VFW_E_ALREADY_CONNECTED);
            profile = p;
            Pins.Clear();
            streams.Clear();
            int video = 0, audio = 0;
            foreach (var s in p.Streams)
            {
                string name = s.IsVideo ? string.Format("Video Input {0:00}", ++video) : string.Format("Audio Input {0:00}", ++audio);
                var pin = new Pin(this, name, PinDirection.Input);
                Pins.Add(pin);
                streams[pin] = s;
            }
        }

        internal override Format Accept(Pin input, Format offered)
        {
            WMStream s;
            return streams.TryGetValue(input, out s) && s.IsVideo == offered.Video ? offered : null;
        }

        internal override void Run()
        {
            if (State == FilterState.Stopped)
            {
                lock (temp)
                {
                    ended.Clear();
                    foreach (var pin in Pins.Where(p => p.Peer != null))
                        temp[pin] = new FileStream(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".raw"), FileMode.Create);
                }
            }
            base.Run();
        }

        internal override void Receive(Pin input, Sample s)
        {
            lock (temp)
            {
                FileStream fs;
                if (State == FilterState.Running && temp.TryGetValue(input, out fs)) fs.Write(s.Data, 0, s.Length);
            }
        }

        internal override void EndOfStream(Pin input)
        {
            bool all;
            lock (temp)
            {
                ended.Add(input);
                all = temp.Count > 0 && temp.Keys.All(ended.Contains);
            }
            if (all)
            {
                Finish();
                Graph.SinkDone(this);
            }
        }

        internal override void Stop()
        {
            Finish();
            base.Stop();
        }

        /// <summary>Writes the ASF file from what arrived, with ffmpeg.</summary>
        private void Finish()
        {
            Dictionary<Pin, FileStream> files;
            lock (temp)
            {
                if (temp.Count == 0) return;
                files = new Dictionary<Pin, FileStream>(temp);
                temp.Clear();
            }
            foreach (var fs in files.Values) fs.Dispose();
            var inputs = new List<string>();
            var outputs = new List<string>();
            int n = 0;
            foreach (var kv in files)
            {
                Format f = kv.Key.Format;
                WMStream s = streams[kv.Key];
                string path = Ffmpeg.Quote(kv.Value.Name);
                if (f.Video)
                {
                    inputs.Add(string.Format("-f rawvideo -pix_fmt bgr24 -s {0}x{1} -framerate {2}/{3} -i {4}", f.Width, f.Height, 10000000, f.AvgTimePerFrame, path));
                    // Frames arrive bottom-up; WMV2 wants even sizes.
                    outputs.Add(string.Format("-map {0}:v -vf vflip,scale={1}:{2} -r {3}/{4} -c:v wmv2 -b:v {5}",
                        n, s.Width & ~1, s.Height & ~1, 10000000, Math.Max(1, s.AvgTimePerFrame), s.Bitrate));
                }
                else
                {
                    inputs.Add(string.Format("-f s16le -ar {0} -ac {1} -i {2}", f.SampleRate, f.Channels, path));
                    outputs.Add(string.Format("-map {0}:a -c:a wmav2 -b:a {1} -ar {2} -ac {3}", n, s.Bitrate, s.SamplesPerSec, s.Channels));
                }
                n++;
            }
            try
            {
                using (var p = Ffmpeg.Start("ffmpeg", "-y -v error " + string.Join(" ", inputs) + " " + string.Join(" ", outputs) + " -f asf " + Ffmpeg.Quote(fileName), false))
                {
                    p.WaitForExit();
                    if (p.ExitCode != 0) Graph.Notify(EventCode.ErrorAbort);
                }
            }
            finally
            {
                foreach (var fs in files.Values) File.Delete(fs.Name);
            }
        }
    }

    /// <summary>Opens a media file (any ffprobe reads) and delivers its streams decoded.</summary>
    public class WMAsfReader : DsFilter, IFileSourceFilter
    {
        private string fileName;
        private long duration;
        private long start, stop = long.MaxValue;
        private readonly List<Thread> threads = new List<Thread>();
        private readonly List<Process> processes = new List<Process>();

        internal override bool IsSource { get { return true; } }

        public int Load(string pszFileName, AMMediaType pmt)
        {
            if (!File.Exists(pszFileName)) return Ds.E_FILENOTFOUND;
            string info;
            using (var p = Ffmpeg.Start("ffprobe", "-v error -show_entries stream=codec_type,width,height,sample_rate,channels:format=duration -of compact=p=0:nk=0 " + Ffmpeg.Quote(pszFileName), true))
            {
                info = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) return Ds.VFW_E_INVALID_FILE_FORMAT;
            }
            fileName = pszFileName;
            Pins.Clear();
            int index = 0;
            foreach (string line in info.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = line.Trim().Split('|').Select(x => x.Split('=')).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);
                string type;
                if (kv.ContainsKey("duration"))
                {
                    double d;
                    if (double.TryParse(kv["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out d)) duration = (long)(d * 10000000);
                }
                if (!kv.TryGetValue("codec_type", out type)) continue;
                if (type == "video")
                    Pins.Add(new ReaderPin(this, "Raw Video " + index, index, new Format { Video = true, SubType = MediaSubType.RGB24, Width = int.Parse(kv["width"]), Height = int.Parse(kv["height"]) }));
                else if (type == "audio")
                    Pins.Add(new ReaderPin(this, "Raw Audio " + index, index, new Format { SubType = MediaSubType.PCM, SampleRate = int.Parse(kv["sample_rate"]), Channels = Math.Min(2, int.Parse(kv["channels"])) }));
                index++;
            }
            return Pins.Count == 0 ? Ds.VFW_E_INVALID_FILE_FORMAT : Ds.S_OK;
        }

        internal override void Run()
        {
            if (State == FilterState.Stopped)
            {
                foreach (ReaderPin pin in Pins.Where(p => p.Peer != null))
                {
                    ReaderPin pp = pin;
                    var t = new Thread(() => Stream(pp)) { IsBackground = true, Name = pin.Name };
                    threads.Add(t);
                }
                State = FilterState.Running;
                foreach (var t in threads) t.Start();
            }
            base.Run();
        }

        internal override void Stop()
        {
            lock (processes)
                foreach (var p in processes)
                    try { if (!p.HasExited) p.Kill(); } catch (InvalidOperationException) { }
            foreach (var t in threads) t.Join();
            threads.Clear();
            base.Stop();
        }

        private void Stream(ReaderPin pin)
        {
            Format f = pin.Format;
            string range = string.Format("-ss {0} ", Ffmpeg.Num(start / 10000000.0)) + (stop < duration ? string.Format("-to {0} ", Ffmpeg.Num(stop / 10000000.0)) : "");
            string args = "-v error " + range + "-i " + Ffmpeg.Quote(fileName) + " -map 0:" + pin.Stream + (f.Video
                ? string.Format(" -vf vflip -r {0}/{1} -f rawvideo -pix_fmt bgr24 -", 10000000, f.AvgTimePerFrame)
                : string.Format(" -f s16le -ar {0} -ac {1} -", f.SampleRate, f.Channels));
            Process p = Ffmpeg.Start("ffmpeg", args, true);
            lock (processes) processes.Add(p);
            int size = f.Video ? f.FrameBytes : f.SampleRate * f.Channels * 2 / 10;
            long period = f.Video ? f.AvgTimePerFrame : 1000000, time = 0;
            Stream output = p.StandardOutput.BaseStream;
            while (true)
            {
                var data = new byte[size];
                int got = 0, r;
                while (got < size && (r = output.Read(data, got, size - got)) > 0) got += r;
                if (got == 0 || (f.Video && got < size)) break;
                pin.Deliver(new Sample { Data = data, Length = got, Time = time });
                time += period;
            }
            p.WaitForExit();
            if (State == FilterState.Running) pin.DeliverEndOfStream();
        }

        private class ReaderPin : Pin, IMediaSeeking
        {
            internal readonly int Stream;
            private readonly WMAsfReader reader;

            internal ReaderPin(WMAsfReader owner, string name, int stream, Format format) : base(owner, name, PinDirection.Output)
            {
                reader = owner;
                Stream = stream;
                Format = format;
            }

            public int GetDuration(out long pDuration)
            {
                pDuration = reader.duration;
                return Ds.S_OK;
            }

            public int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags)
            {
                if (reader.State != FilterState.Stopped) return Ds.VFW_E_NOT_STOPPED;
                reader.start = Position(pCurrent, dwCurrentFlags, reader.start);
                reader.stop = Position(pStop, dwStopFlags, reader.stop);
                return Ds.S_OK;
            }

            private static long Position(DsLong value, AMSeekingSeekingFlags flags, long current)
            {
                if (value == null || (flags & (AMSeekingSeekingFlags.AbsolutePositioning | AMSeekingSeekingFlags.RelativePositioning)) == 0) return current;
                long v = value;
                if ((flags & AMSeekingSeekingFlags.RelativePositioning) != 0) v += current == long.MaxValue ? 0 : current;
                return Math.Max(0, v);
            }
        }
    }

    /// <summary>Reads a file and delivers its bytes on "Output".</summary>
    public class AsyncReader : DsFilter, IFileSourceFilter
    {
        private string fileName;

        public AsyncReader()
        {
            Pins.Add(new Pin(this, "Output", PinDirection.Output) { Format = new Format { SubType = MediaSubType.WAVE } });
        }

        internal override bool IsSource { get { return true; } }

        public int Load(string pszFileName, AMMediaType pmt)
        {
            if (!File.Exists(pszFileName)) return Ds.E_FILENOTFOUND;
            fileName = pszFileName;
            return Ds.S_OK;
        }

        internal override void Run()
        {
            bool wasStopped = State == FilterState.Stopped;
            base.Run();
            if (!wasStopped || fileName == null) return;
            Pin pin = Pins[0];
            byte[] all = File.ReadAllBytes(fileName);
            pin.Deliver(new Sample { Data = all, Length = all.Length });
            pin.DeliverEndOfStream();
        }
    }

    /// <summary>Holds a DMO; the stand-in Windows Media decoders pass the reader's decoded frames on.</summary>
    public class DMOWrapperFilter : DsFilter, IDMOWrapperFilter
    {
        private Pin input, output;

        public int Init(Guid clsidDMO, Guid catDMO)
        {
            if (DMO.DMOUtils.Find(clsidDMO, catDMO) == null) return Ds.CLASS_E_CLASSNOTAVAILABLE;
            Pins.Clear();
            Pins.Add(input = new Pin(this, "in0", PinDirection.Input));
            Pins.Add(output = new Pin(this, "out0", PinDirection.Output));
            return Ds.S_OK;
        }

        internal override Format Offer(Pin o) { return input.Format; }
        internal override void Receive(Pin i, Sample s) { output.Deliver(s); }
    }
}

namespace DirectShowLib.DMO
{
    public enum DMOEnumerator { None = 0, IncludeKeyed = 1 }
    public enum MPType { Begin = 0, Int = 1, Float = 2, Bool = 3, Enum = 4, Max = 5 }

    public struct DMOPartialMediatype
    {
        public Guid type, subtype;
    }

    public struct ParamInfo
    {
        public MPType mpType;
    }

    public struct MPData
    {
        public int vInt;
    }

    public interface IEnumDMO
    {
        int Next(int cItemsToFetch, Guid[] pCLSID, string[] Names, IntPtr pcItemsFetched);
    }

    public interface IMediaParamInfo
    {
        int GetParamCount(out int pdwParams);
        int GetParamInfo(int dwParamIndex, out ParamInfo pInfo);
        int GetParamText(int dwParamIndex, out IntPtr ppwchText);
        int GetCurrentTimeFormat(out Guid pguidTimeFormat, out int pTimeData);
        int GetSupportedTimeFormat(int dwFormatIndex, out Guid pguidTimeFormat);
    }

    public interface IMediaParams
    {
        int SetParam(int dwParamIndex, MPData value);
    }

    public static class DMOCategory
    {
        public static readonly Guid VideoDecoder = Ds.Named("DMOCategory.VideoDecoder");
        public static readonly Guid AudioDecoder = Ds.Named("DMOCategory.AudioDecoder");
    }

    public static class DMOError
    {
        public static void ThrowExceptionForHR(int hr) { DsError.ThrowExceptionForHR(hr); }
    }

    public static class DMOUtils
    {
        // The DMOs the stand-in has: (category, name).
        private static readonly string[][] Registered =
        {
            new[] { "DMOCategory.VideoDecoder", "WMVideo Decoder DMO" },
            new[] { "DMOCategory.AudioDecoder", "WMAudio Decoder DMO" },
        };

        public static int DMOEnum(Guid guidCategory, DMOEnumerator dwFlags, int cInTypes, DMOPartialMediatype[] pInTypes, int cOutTypes, DMOPartialMediatype[] pOutTypes, out IEnumDMO ppEnum)
        {
            ppEnum = new Enumerator(Registered.Where(r => Ds.Named(r[0]) == guidCategory).Select(r => r[1]).ToList());
            return Ds.S_OK;
        }

        internal static string Find(Guid clsid, Guid category)
        {
            return Registered.Where(r => Ds.Named(r[0]) == category && Ds.Named(r[1]) == clsid).Select(r => r[1]).FirstOrDefault();
        }

        private class Enumerator : IEnumDMO
        {
            private readonly List<string> names;
            private int next;

            internal Enumerator(List<string> names) { this.names = names; }

            public int Next(int cItemsToFetch, Guid[] pCLSID, string[] Names, IntPtr pcItemsFetched)
            {
                int n = 0;
                while (n < cItemsToFetch && next < names.Count)
                {
                    Names[n] = names[next];
                    pCLSID[n] = Ds.Named(names[next]);
                    n++; next++;
                }
                if (pcItemsFetched != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcItemsFetched, n);
                return n == cItemsToFetch ? Ds.S_OK : Ds.S_FALSE;
            }
        }
    }
}
