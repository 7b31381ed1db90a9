// Stand-in for DirectShowLib, the DirectShow interop library (COM, Windows only): the interfaces,
// structures, enums, GUIDs and helper classes OkuLink calls. The filters behind them are managed
// (Graph.cs, Devices.cs, Asf.cs); video travels as bottom-up 24-bit BGR frames (the DIB layout),
// audio as 16-bit PCM. GUIDs: FOURCC media types as DirectShow forms them, every other one made
// from its name (Ds.Named).
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace DirectShowLib
{
    public interface IBaseFilter { }
    public interface IPin { }
    public interface IMediaSample { }
    public interface IFileSinkFilter { }

    public interface IFileSourceFilter
    {
        int Load(string pszFileName, AMMediaType pmt);
    }

    public interface IFilterGraph2
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int AddSourceFilterForMoniker(DsMoniker pMoniker, System.Runtime.InteropServices.ComTypes.IBindCtx pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
        int Connect(IPin ppinOut, IPin ppinIn);
        int Disconnect(IPin ppin);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int Stop();
        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface IMediaEvent
    {
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, int msTimeout);
        int FreeEventParams(EventCode lEventCode, IntPtr lParam1, IntPtr lParam2);
    }

    public interface IMediaEventEx : IMediaEvent { }

    public interface IMediaSeeking
    {
        int GetDuration(out long pDuration);
        int SetPositions(DsLong pCurrent, AMSeekingSeekingFlags dwCurrentFlags, DsLong pStop, AMSeekingSeekingFlags dwStopFlags);
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr Owner);
        int put_WindowStyle(WindowStyle WindowStyle);
        int put_Visible(OABool Visible);
        int SetWindowPosition(int Left, int Top, int Width, int Height);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IFilterGraph2 pfg);
        int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink);
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    public interface ISampleGrabber
    {
        int SetMediaType(AMMediaType pmt);
        int GetConnectedMediaType(AMMediaType pmt);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);
        int GetFormat(out AMMediaType pmt);
        int GetNumberOfCapabilities(out int piCount, out int piSize);
        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    public interface IAMVideoControl
    {
        int SetMode(IPin pPin, VideoControlFlags Mode);
    }

    public interface IDMOWrapperFilter
    {
        int Init(Guid clsidDMO, Guid catDMO);
    }

    public enum FilterState { Stopped = 0, Paused = 1, Running = 2 }
    public enum PinDirection { Input = 0, Output = 1 }
    public enum OABool { False = 0, True = -1 }
    public enum EventCode { Complete = 0x01, UserAbort = 0x02, ErrorAbort = 0x03 }

    [Flags]
    public enum VideoControlFlags { None = 0, FlipHorizontal = 0x1, FlipVertical = 0x2, ExternalTriggerEnable = 0x4, Trigger = 0x8 }

    [Flags]
    public enum WindowStyle { Child = 0x40000000, ClipSiblings = 0x04000000, ClipChildren = 0x02000000 }

    [Flags]
    public enum AMSeekingSeekingFlags { NoPositioning = 0, AbsolutePositioning = 1, RelativePositioning = 2 }

    /// <summary>A media type; formatPtr holds the format block (a VideoInfoHeader for video) in CoTaskMem.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DsRect
    {
        public int left, top, right, bottom;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public DsRect SrcRect;
        public DsRect TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    /// <summary>What a capture pin can deliver (written by GetStreamCaps).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoStreamConfigCaps
    {
        public Guid guid;
        public int MinOutputWidth, MinOutputHeight, MaxOutputWidth, MaxOutputHeight;
        public long MinFrameInterval, MaxFrameInterval;
    }

    /// <summary>A 64-bit time or position in 100 ns units, passed where null means "none".</summary>
    public class DsLong
    {
        private readonly long value;
        public DsLong(long value) { this.value = value; }
        public static implicit operator long(DsLong l) { return l.value; }
        public static implicit operator DsLong(long l) { return new DsLong(l); }
        public override string ToString() { return value.ToString(); }
    }

    public static class MediaType
    {
        public static readonly Guid Video = Ds.FourCC("vids");
        public static readonly Guid Audio = Ds.FourCC("auds");
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = Ds.Named("FormatType.VideoInfo");
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = Ds.Named("FilterCategory.VideoInputDevice");
        public static readonly Guid AudioInputDevice = Ds.Named("FilterCategory.AudioInputDevice");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = Ds.Named("PinCategory.Capture");
        public static readonly Guid Preview = Ds.Named("PinCategory.Preview");
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                throw new COMException(Ds.Message(hr), hr);
        }
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType == null) return;
            if (mediaType.formatPtr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(mediaType.formatPtr);
                mediaType.formatPtr = IntPtr.Zero;
            }
            mediaType.formatSize = 0;
        }
    }

    public static class DsFindPin
    {
        public static IPin ByDirection(IBaseFilter vSource, PinDirection vDir, int iIndex)
        {
            return Find(vSource, p => p.Direction == vDir, iIndex);
        }

        public static IPin ByName(IBaseFilter vSource, string vPinName)
        {
            return Find(vSource, p => p.Name == vPinName, 0);
        }

        public static IPin ByCategory(IBaseFilter vSource, Guid PinCategory, int iIndex)
        {
            return Find(vSource, p => p.Category == PinCategory, iIndex);
        }

        private static IPin Find(IBaseFilter filter, Func<Pin, bool> match, int index)
        {
            foreach (var p in ((DsFilter)filter).Pins)
                if (match(p) && index-- == 0) return p;
            return null;
        }
    }

    /// <summary>HRESULTs the stand-in returns, and the GUID helpers.</summary>
    internal static class Ds
    {
        internal const int S_OK = 0, S_FALSE = 1;
        internal const int E_POINTER = unchecked((int)0x80004003);
        internal const int E_ABORT = unchecked((int)0x80004004);
        internal const int E_FAIL = unchecked((int)0x80004005);
        internal const int E_INVALIDARG = unchecked((int)0x80070057);
        internal const int E_FILENOTFOUND = unchecked((int)0x80070002);
        internal const int CLASS_E_CLASSNOTAVAILABLE = unchecked((int)0x80040111);
        internal const int VFW_E_INVALIDMEDIATYPE = unchecked((int)0x80040200);
        internal const int VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        internal const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);
        internal const int VFW_E_NO_ACCEPTABLE_TYPES = unchecked((int)0x80040207);
        internal const int VFW_E_NOT_STOPPED = unchecked((int)0x80040224);
        internal const int VFW_E_INVALID_FILE_FORMAT = unchecked((int)0x8004022F);
        internal const int VFW_E_NOT_IN_GRAPH = unchecked((int)0x8004025F);
        internal const int VFW_E_INVALID_DIRECTION = unchecked((int)0x80040208);

        internal static string Message(int hr)
        {
            switch (hr)
            {
                case VFW_E_INVALIDMEDIATYPE: return "The specified media type is invalid.";
                case VFW_E_ALREADY_CONNECTED: return "The pin is already connected.";
                case VFW_E_NOT_CONNECTED: return "The pin is not connected.";
                case VFW_E_NO_ACCEPTABLE_TYPES: return "No media type the pins agree on.";
                case VFW_E_NOT_STOPPED: return "The graph is not stopped.";
                case VFW_E_INVALID_FILE_FORMAT: return "The file format is invalid.";
                case VFW_E_NOT_IN_GRAPH: return "The filter is not in the graph.";
                case VFW_E_INVALID_DIRECTION: return "The pin directions do not fit.";
                case E_FILENOTFOUND: return "The file was not found.";
                default: return string.Format("HRESULT 0x{0:X8}", hr);
            }
        }

        /// <summary>The media-type GUID of a FOURCC: {FOURCC-0000-0010-8000-00AA00389B71}.</summary>
        internal static Guid FourCC(string fcc)
        {
            byte[] b = Encoding.ASCII.GetBytes(fcc);
            return new Guid(BitConverter.ToInt32(b, 0), 0x0000, 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
        }

        /// <summary>A GUID made from a name (for the stand-in's own values).</summary>
        internal static Guid Named(string name)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("DirectShowLib stand-in " + name)));
        }
    }
}
