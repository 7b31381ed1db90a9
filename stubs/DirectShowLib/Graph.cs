// Stand-in for DirectShow's filter graph manager, capture graph builder, Smart Tee, Sample Grabber
// and video renderers (COM, Windows only), managed: the graph connects pins after checking the
// rules DirectShow keeps (filters in the graph, output to input, graph stopped, a media type both
// ends take), runs its source filters on threads of their own and reports Complete once every
// renderer or writer has had the end of its streams.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace DirectShowLib
{
    /// <summary>What travels over a connection.</summary>
    internal class Format
    {
        internal bool Video;
        internal Guid SubType;
        internal int Width, Height;
        /// <summary>100 ns units per frame.</summary>
        internal long AvgTimePerFrame = 333333;
        internal int Channels, SampleRate;

        internal int FrameBytes { get { return Width * Height * 3; } }

        internal Format Copy() { return (Format)MemberwiseClone(); }

        /// <summary>The video media type of this format (RGB24 frames), its VideoInfoHeader in CoTaskMem.</summary>
        internal AMMediaType ToMediaType()
        {
            var vih = new VideoInfoHeader { AvgTimePerFrame = AvgTimePerFrame };
            vih.BmiHeader.Size = Marshal.SizeOf(typeof(BitmapInfoHeader));
            vih.BmiHeader.Width = Width;
            vih.BmiHeader.Height = Height;
            vih.BmiHeader.Planes = 1;
            vih.BmiHeader.BitCount = 24;
            vih.BmiHeader.ImageSize = FrameBytes;
            var mt = new AMMediaType
            {
                majorType = MediaType.Video,
                subType = SubType,
                formatType = FormatType.VideoInfo,
                formatSize = Marshal.SizeOf(typeof(VideoInfoHeader)),
            };
            mt.formatPtr = Marshal.AllocCoTaskMem(mt.formatSize);
            Marshal.StructureToPtr(vih, mt.formatPtr, false);
            return mt;
        }
    }

    internal class Sample
    {
        internal byte[] Data;
        internal int Length;
        /// <summary>Start time in 100 ns units.</summary>
        internal long Time;
    }

    internal class Pin : IPin
    {
        internal readonly DsFilter Owner;
        internal readonly string Name;
        internal readonly PinDirection Direction;
        internal readonly Guid Category;
        internal Pin Peer;
        internal Format Format;

        internal Pin(DsFilter owner, string name, PinDirection direction, Guid category = default(Guid))
        {
            Owner = owner; Name = name; Direction = direction; Category = category;
        }

        internal void Deliver(Sample s)
        {
            Pin p = Peer;
            if (p != null) p.Owner.Receive(p, s);
        }

        internal void DeliverEndOfStream()
        {
            Pin p = Peer;
            if (p != null) p.Owner.EndOfStream(p);
        }
    }

    /// <summary>Base of the stand-in filters (a DirectShow filter: pins, state, streaming).</summary>
    public abstract class DsFilter : IBaseFilter
    {
        internal FilterGraph Graph;
        internal string FilterName;
        internal readonly List<Pin> Pins = new List<Pin>();
        internal FilterState State;

        internal virtual bool IsSource { get { return false; } }

        /// <summary>The format an output pin offers, or null when it has none yet.</summary>
        internal virtual Format Offer(Pin output) { return output.Format; }

        /// <summary>Whether an input pin takes the format; it may change what it stores (a converter).</summary>
        internal virtual Format Accept(Pin input, Format offered) { return offered; }

        internal virtual void Connected(Pin input) { }
        internal virtual void Receive(Pin input, Sample s) { }

        internal virtual void EndOfStream(Pin input)
        {
            bool any = false;
            foreach (var p in Pins)
                if (p.Direction == PinDirection.Output && p.Peer != null) { p.DeliverEndOfStream(); any = true; }
            if (!any && Graph != null) Graph.SinkDone(this);
        }

        internal virtual void Run() { State = FilterState.Running; }
        internal virtual void Pause() { State = FilterState.Paused; }
        internal virtual void Stop() { State = FilterState.Stopped; }

        internal bool HasConnectedOutput { get { return Pins.Any(p => p.Direction == PinDirection.Output && p.Peer != null); } }
        internal bool HasConnectedInput { get { return Pins.Any(p => p.Direction == PinDirection.Input && p.Peer != null); } }
    }

    public class FilterGraph : IFilterGraph2, IMediaControl, IVideoWindow, IMediaEventEx
    {
        private readonly List<DsFilter> filters = new List<DsFilter>();
        private readonly Queue<EventCode> events = new Queue<EventCode>();
        private readonly HashSet<DsFilter> sinksDone = new HashSet<DsFilter>();
        private FilterState state = FilterState.Stopped;
        private bool completeSent;

        internal IntPtr Owner;
        internal WindowStyle Style;
        internal bool Visible;
        internal int WindowLeft, WindowTop, WindowWidth, WindowHeight;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            var f = pFilter as DsFilter;
            if (f == null) return Ds.E_POINTER;
            lock (filters)
            {
                if (f.Graph == this) return Ds.S_OK;
                if (f.Graph != null) return Ds.E_INVALIDARG;
                f.Graph = this;
                f.FilterName = pName;
                filters.Add(f);
            }
            return Ds.S_OK;
        }

        public int AddSourceFilterForMoniker(DsMoniker pMoniker, System.Runtime.InteropServices.ComTypes.IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = null;
            if (pMoniker == null) return Ds.E_POINTER;
            DsFilter f = pMoniker.Device.CreateFilter();
            ppFilter = f;
            return AddFilter(f, lpcwstrFilterName);
        }

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            var o = ppinOut as Pin;
            var i = ppinIn as Pin;
            if (o == null || i == null) return Ds.E_POINTER;
            if (o.Owner.Graph != this || i.Owner.Graph != this) return Ds.VFW_E_NOT_IN_GRAPH;
            if (o.Direction != PinDirection.Output || i.Direction != PinDirection.Input) return Ds.VFW_E_INVALID_DIRECTION;
            if (state != FilterState.Stopped) return Ds.VFW_E_NOT_STOPPED;
            if (o.Peer != null || i.Peer != null) return Ds.VFW_E_ALREADY_CONNECTED;
            Format offered = o.Owner.Offer(o);
            if (offered == null) return Ds.VFW_E_NO_ACCEPTABLE_TYPES;
            Format taken = i.Owner.Accept(i, offered.Copy());
            if (taken == null) return Ds.VFW_E_NO_ACCEPTABLE_TYPES;
            o.Format = offered;
            i.Format = taken;
            o.Peer = i;
            i.Peer = o;
            i.Owner.Connected(i);
            return Ds.S_OK;
        }

        public int Disconnect(IPin ppin)
        {
            var p = ppin as Pin;
            if (p == null) return Ds.E_POINTER;
            if (state != FilterState.Stopped) return Ds.VFW_E_NOT_STOPPED;
            if (p.Peer == null) return Ds.S_FALSE;
            p.Peer.Peer = null;
            p.Peer = null;
            return Ds.S_OK;
        }

        public int Run()
        {
            if (state == FilterState.Running) return Ds.S_OK;
            DsFilter[] all;
            lock (filters)
            {
                all = filters.ToArray();
                sinksDone.Clear();
                completeSent = false;
            }
            state = FilterState.Running;
            foreach (var f in all.Where(f => !f.IsSource)) f.Run();
            foreach (var f in all.Where(f => f.IsSource)) f.Run();
            return Ds.S_OK;
        }

        public int Pause()
        {
            DsFilter[] all;
            lock (filters) all = filters.ToArray();
            foreach (var f in all.Where(f => f.IsSource)) f.Pause();
            foreach (var f in all.Where(f => !f.IsSource)) f.Pause();
            state = FilterState.Paused;
            return Ds.S_OK;
        }

        public int Stop()
        {
            DsFilter[] all;
            lock (filters) all = filters.ToArray();
            // Sources first, so nothing is delivered to a filter that has stopped.
            foreach (var f in all.Where(f => f.IsSource)) f.Stop();
            foreach (var f in all.Where(f => !f.IsSource)) f.Stop();
            state = FilterState.Stopped;
            return Ds.S_OK;
        }

        public int GetState(int msTimeout, out FilterState pfs)
        {
            pfs = state;
            return Ds.S_OK;
        }

        public int put_Owner(IntPtr Owner) { this.Owner = Owner; return Ds.S_OK; }
        public int put_WindowStyle(WindowStyle WindowStyle) { Style = WindowStyle; return Ds.S_OK; }
        public int put_Visible(OABool Visible) { this.Visible = Visible == OABool.True; return Ds.S_OK; }

        public int SetWindowPosition(int Left, int Top, int Width, int Height)
        {
            WindowLeft = Left; WindowTop = Top; WindowWidth = Width; WindowHeight = Height;
            return Ds.S_OK;
        }

        public int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout)
        {
            lParam1 = lParam2 = IntPtr.Zero;
            lock (events)
            {
                if (events.Count == 0 && msTimeout != 0)
                    Monitor.Wait(events, msTimeout < 0 ? Timeout.Infinite : msTimeout);
                if (events.Count == 0)
                {
                    lEventCode = 0;
                    return Ds.E_ABORT;
                }
                lEventCode = events.Dequeue();
                return Ds.S_OK;
            }
        }

        public int FreeEventParams(EventCode lEventCode, IntPtr lParam1, IntPtr lParam2) { return Ds.S_OK; }

        internal void Notify(EventCode code)
        {
            lock (events)
            {
                events.Enqueue(code);
                Monitor.PulseAll(events);
            }
        }

        /// <summary>A renderer or writer has had the end of all its streams: Complete once all have.</summary>
        internal void SinkDone(DsFilter sink)
        {
            bool complete;
            lock (filters)
            {
                sinksDone.Add(sink);
                complete = !completeSent && filters.Where(f => f.HasConnectedInput && !f.HasConnectedOutput).All(sinksDone.Contains);
                if (complete) completeSent = true;
            }
            if (complete) Notify(EventCode.Complete);
        }
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        private FilterGraph graph;

        public int SetFiltergraph(IFilterGraph2 pfg)
        {
            graph = pfg as FilterGraph;
            return graph == null ? Ds.E_POINTER : Ds.S_OK;
        }

        /// <summary>Adds a writer for the file to the graph; only ASF is offered.</summary>
        public int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink)
        {
            ppbf = null; ppSink = null;
            if (graph == null) return Ds.E_FAIL;
            if (pType != MediaSubType.Asf || string.IsNullOrEmpty(lpstrFile)) return Ds.E_INVALIDARG;
            var writer = new AsfWriter(lpstrFile);
            ppbf = writer;
            ppSink = writer;
            return graph.AddFilter(writer, "WM ASF Writer");
        }
    }

    /// <summary>Splits one video stream into a Capture and a Preview output.</summary>
    public class SmartTee : DsFilter
    {
        private readonly Pin input, capture, preview;

        public SmartTee()
        {
            Pins.Add(input = new Pin(this, "Input", PinDirection.Input));
            Pins.Add(capture = new Pin(this, "Capture", PinDirection.Output, PinCategory.Capture));
            Pins.Add(preview = new Pin(this, "Preview", PinDirection.Output, PinCategory.Preview));
        }

        internal override Format Accept(Pin i, Format offered) { return offered.Video ? offered : null; }
        internal override Format Offer(Pin output) { return input.Format; }

        internal override void Receive(Pin i, Sample s)
        {
            capture.Deliver(s);
            preview.Deliver(s);
        }
    }

    public class SampleGrabber : DsFilter, ISampleGrabber
    {
        private readonly Pin input, output;
        private AMMediaType wanted;
        private ISampleGrabberCB callback;
        private int whichMethod;

        public SampleGrabber()
        {
            Pins.Add(input = new Pin(this, "Input", PinDirection.Input));
            Pins.Add(output = new Pin(this, "Output", PinDirection.Output));
        }

        public int SetMediaType(AMMediaType pmt)
        {
            if (pmt == null) return Ds.E_POINTER;
            wanted = new AMMediaType { majorType = pmt.majorType, subType = pmt.subType, formatType = pmt.formatType };
            return Ds.S_OK;
        }

        public int GetConnectedMediaType(AMMediaType pmt)
        {
            if (input.Peer == null) return Ds.VFW_E_NOT_CONNECTED;
            AMMediaType mt = input.Format.ToMediaType();
            pmt.majorType = mt.majorType;
            pmt.subType = mt.subType;
            pmt.formatType = mt.formatType;
            pmt.formatSize = mt.formatSize;
            pmt.formatPtr = mt.formatPtr;
            return Ds.S_OK;
        }

        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            if (WhichMethodToCallback != 0 && WhichMethodToCallback != 1) return Ds.E_INVALIDARG;
            callback = pCallback;
            whichMethod = WhichMethodToCallback;
            return Ds.S_OK;
        }

        /// <summary>Takes video of the wanted major type; frames are converted to the wanted subtype (RGB24).</summary>
        internal override Format Accept(Pin i, Format offered)
        {
            if (wanted != null && wanted.majorType != Guid.Empty && wanted.majorType != (offered.Video ? MediaType.Video : MediaType.Audio))
                return null;
            if (wanted != null && wanted.subType != Guid.Empty) offered.SubType = wanted.subType;
            return offered;
        }

        internal override Format Offer(Pin o) { return input.Format; }

        internal override void Receive(Pin i, Sample s)
        {
            ISampleGrabberCB cb = callback;
            if (cb != null)
            {
                double seconds = s.Time / 10000000.0;
                if (whichMethod == 1)
                {
                    GCHandle h = GCHandle.Alloc(s.Data, GCHandleType.Pinned);
                    try { cb.BufferCB(seconds, h.AddrOfPinnedObject(), s.Length); }
                    finally { h.Free(); }
                }
                else
                {
                    cb.SampleCB(seconds, new MediaSampleBuffer(s));
                }
            }
            output.Deliver(s);
        }
    }

    internal class MediaSampleBuffer : IMediaSample
    {
        internal readonly Sample Sample;
        internal MediaSampleBuffer(Sample s) { Sample = s; }
    }

    /// <summary>The stand-in video renderers: each shows the frames it gets by keeping the latest.</summary>
    public class VideoRenderer : DsFilter
    {
        private readonly Pin input;
        internal long FramesRendered;
        internal byte[] LastFrame;

        public VideoRenderer()
        {
            Pins.Add(input = new Pin(this, "Input", PinDirection.Input));
        }

        internal override Format Accept(Pin i, Format offered) { return offered.Video ? offered : null; }

        internal override void Receive(Pin i, Sample s)
        {
            if (State != FilterState.Running) return;
            var copy = new byte[s.Length];
            Buffer.BlockCopy(s.Data, 0, copy, 0, s.Length);
            LastFrame = copy;
            Interlocked.Increment(ref FramesRendered);
        }
    }

    public class VideoRendererDefault : VideoRenderer { }
    public class VideoMixingRenderer : VideoRenderer { }
    public class VideoMixingRenderer9 : VideoRenderer { }
}
