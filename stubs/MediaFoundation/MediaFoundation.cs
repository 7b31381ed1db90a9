// Stand-in for MediaFoundation.NET, the Media Foundation interop library (COM, Windows only): the
// Enhanced Video Renderer as a DirectShow filter (the stand-in renderer of stubs/DirectShowLib) with
// its video display control service (window and position), presenter and stream configuration.
using System;
using System.Runtime.InteropServices;
using MediaFoundation.Misc;

namespace MediaFoundation
{
    public interface IMFGetService
    {
        int GetService(Guid guidService, Guid riid, out object ppvObject);
    }

    public interface IMFTransform { }
    public interface IMFVideoPresenter { }

    public static class MFServices
    {
        public static readonly Guid MR_VIDEO_RENDER_SERVICE = DirectShowLib.Ds.Named("MFServices.MR_VIDEO_RENDER_SERVICE");
    }

    public class MFVideoNormalizedRect
    {
        public float left, top, right, bottom;
    }
}

namespace MediaFoundation.Misc
{
    [StructLayout(LayoutKind.Sequential)]
    public class MFRect
    {
        public int left, top, right, bottom;

        public MFRect(int l, int t, int r, int b)
        {
            left = l; top = t; right = r; bottom = b;
        }
    }
}

namespace MediaFoundation.EVR
{
    public interface IMFVideoRenderer
    {
        int InitializeRenderer(IMFTransform pVideoMixer, IMFVideoPresenter pVideoPresenter);
    }

    public interface IMFVideoDisplayControl
    {
        int SetVideoWindow(IntPtr hwndVideo);
        int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest);
    }

    public interface IEVRFilterConfig
    {
        int SetNumberOfStreams(int dwMaxStreams);
    }

    public class EnhancedVideoRenderer : DirectShowLib.VideoRenderer, IMFGetService, IMFVideoRenderer, IEVRFilterConfig
    {
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int MF_E_UNSUPPORTED_SERVICE = unchecked((int)0xC00D36BA);
        private readonly DisplayControl display = new DisplayControl();
        internal IMFVideoPresenter Presenter;
        internal int Streams = 1;

        public int GetService(Guid guidService, Guid riid, out object ppvObject)
        {
            ppvObject = null;
            if (guidService != MFServices.MR_VIDEO_RENDER_SERVICE) return MF_E_UNSUPPORTED_SERVICE;
            if (riid != typeof(IMFVideoDisplayControl).GUID) return E_NOINTERFACE;
            ppvObject = display;
            return 0;
        }

        public int InitializeRenderer(IMFTransform pVideoMixer, IMFVideoPresenter pVideoPresenter)
        {
            Presenter = pVideoPresenter;
            return 0;
        }

        public int SetNumberOfStreams(int dwMaxStreams)
        {
            if (dwMaxStreams < 1 || dwMaxStreams > 16) return unchecked((int)0x80070057);
            Streams = dwMaxStreams;
            return 0;
        }

        private class DisplayControl : IMFVideoDisplayControl
        {
            internal IntPtr Window;
            internal MFRect Destination;

            public int SetVideoWindow(IntPtr hwndVideo)
            {
                Window = hwndVideo;
                return 0;
            }

            public int SetVideoPosition(MFVideoNormalizedRect pnrcSource, MFRect prcDest)
            {
                if (pnrcSource == null && prcDest == null) return unchecked((int)0x80004003);
                if (prcDest != null) Destination = prcDest;
                return 0;
            }
        }
    }
}
