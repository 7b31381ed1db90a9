/*
 * Builds and drives a DirectShow capture graph for one camera and one microphone. The camera's
 * capture pin feeds a Smart Tee: its Preview branch goes to a renderer picked from a setting, and
 * its Capture branch goes to an RGB24 sample grabber that serves still snapshots. The microphone
 * pin is left unconnected. Start stops the graph and, when given a file name, rewires the Smart
 * Tee capture pin and the microphone pin into an ASF writer configured from profile data, then
 * runs the graph. Snap raises a one-shot flag that BufferCB answers by copying one frame into an
 * unmanaged buffer and signalling an event. m_bRunning is true only while the writer is wired; it
 * gates Start and Snap. m_CapMedias is filled during construction and backs every resolution
 * query.
 */
using System;
using System.Linq;
using DirectShowLib;
using WindowsMediaLib;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Forms;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows;
using System.Drawing.Imaging;
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using MediaFoundation;
using OkuLink.Utility.Camera.Exception;

using log4net;
using log4net.Config;
using System.Reflection;

namespace OkuLink.Utility.Camera.WmvCapture
{
    /// <summary>
    /// Implements ISampleGrabberCB so the grabber built in SetupGraph can hand frames to BufferCB,
    /// and IDisposable so the graph, renderer and snapshot buffer are released in Dispose or in the
    /// finalizer.
    /// </summary>
    internal class Capture : ISampleGrabberCB, IDisposable
    {
        #region 定数定義

        public const int DefaultWidth = 1280;
        public const int DefaultHeight = 720;

        #endregion 定数定義

        #region DSデバイス関連

        /// <summary>
        /// Video input devices enumerated by the constructor; their array order defines the camera
        /// index passed in and the order returned by CapDevNames.
        /// </summary>
        private DsDevice[] capDevices;
        private DsDevice[] micDevices;
        /// <summary>
        /// One media type per stream capability of the camera's capture pin, filled by
        /// GetConfigParams. An index into this array is the config index used by SetConfigIndex,
        /// CapDevConfigs, GetCameraResolution and the resolution searches; each formatPtr is read
        /// as a VideoInfoHeader.
        /// </summary>
        private AMMediaType[] m_CapMedias;

        #endregion DSデバイス関連

        #region GraphBuilder関連

        /// <summary>
        /// Owns every filter of the capture graph; m_mediaCtrl, m_ivw and the cast in Pause all
        /// refer to this same object.
        /// </summary>
        private IFilterGraph2 m_FilterGraph;
        private IMediaControl m_mediaCtrl;
        // カメラ画像キャプチャ関連
        private ISampleGrabber m_sampGrabber;
        // 画像表示レンダラー
        private IBaseFilter m_pRenderer;
        // カメラRAWデータ
        private IPin m_pCamRaw;
        // カメラプレビュー
        private IPin m_pPreview;
        // カメラキャプチャ
        private IPin m_pCaptureOut;
        // GraphCapture
        private ICaptureGraphBuilder2 m_capGraph;
        // マイク音声キャプチャ
        private IPin m_pSnd;
        /// <summary>
        /// True only after Start has wired the ASF writer successfully; Pause and CloseInterfaces
        /// clear it. It is not the graph state: a running preview leaves it false, and IsRunning
        /// queries the real state.
        /// </summary>
        private bool m_bRunning;

        #endregion GraphBuilder関連

        /// <summary>
        /// When set, Snap uses it to trigger an immediate still on the capture pin; when null, Snap
        /// waits for the next streamed frame instead.
        /// </summary>
        private IAMVideoControl m_VidControl;
        /// <summary>
        /// Taken from the filter graph in SetupGraph or in ConfigVideoWindow; once it is non-null,
        /// ConfigVideoWindow makes no further window changes.
        /// </summary>
        private IVideoWindow m_ivw;
        /// <summary>
        /// Display control returned by InitializeEVR when the enhanced renderer is chosen; it stays
        /// null for the other renderers or when binding the window failed.
        /// </summary>
        private IMFVideoDisplayControl m_Disp = null;
        #region キャプチャ関連

        /// <summary>
        /// Manual-reset event: Snap resets it before a request and BufferCB sets it after copying a
        /// frame.
        /// </summary>
        private ManualResetEvent m_SnapReady;
        /// <summary>
        /// One-shot request flag shared between Snap on the caller's thread and BufferCB on the
        /// streaming thread.
        /// </summary>
        private bool m_snapWantOne = false;
        /// <summary>
        /// Frame size of the grabber's connected RGB24 type, set once by SaveSizeInfo; Snap sizes
        /// its buffer as stride times height.
        /// </summary>
        private int m_snapWidth;
        private int m_snapHeight;
        /// <summary>
        /// Bytes per row of a grabbed frame, rounded up to a multiple of four.
        /// </summary>
        private int m_snapStride;

        // キャプチャバッファ
        private IntPtr m_ipBuffer = IntPtr.Zero;

        #endregion キャプチャ関連

        #region Import

        /// <summary>
        /// RtlMoveMemory copies Length bytes from Source to Destination; BufferCB uses it to copy a
        /// frame into the snapshot buffer.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr Destination, IntPtr Source,
            [MarshalAs(UnmanagedType.U4)] int Length);

        [DllImport("Kernel32.dll", EntryPoint = "GetDisplayAutoRotationPreferences")]
        private static extern bool GetDisplayAutoRotationPreferences(
            IntPtr pOrientation);

        #endregion Import

        #region プロパティ

        /// <summary>
        /// Number of video input devices found when the object was constructed; 0 only if
        /// enumeration never assigned the array.
        /// </summary>
        public int CamCount
        {
            get
            {
                if (this.capDevices == null)
                {
                    return 0;
                }

                return this.capDevices.Length;
            }
        }

        /// <summary>
        /// CloseInterfaces runs first so the graph is stopped before the capture builder, renderer
        /// and window interfaces are released. Each field is nulled after release, so a second call
        /// skips objects already freed. Freeing m_ipBuffer here invalidates the pixel memory behind
        /// the last Bitmap returned by Snap.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            CloseInterfaces();

            if (m_capGraph != null)
            {
                ReleaseComObject(m_capGraph);
                m_capGraph = null;
            }

            if (m_pRenderer != null)
            {
                ReleaseComObject(m_pRenderer);
                m_pRenderer = null;
            }

            if (m_VidControl != null)
            {
                ReleaseComObject(m_VidControl);
                m_VidControl = null;
            }

            if (m_ivw != null)
            {
                ReleaseComObject(m_ivw);
                m_ivw = null;
            }

            if (m_ipBuffer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(m_ipBuffer);
                m_ipBuffer = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Runs the same release path when Dispose was never called; Dispose suppresses
        /// finalization so this does not run a second time.
        /// </summary>
        ~Capture()
        {
            Dispose();
        }
        // 対応するメディア形式
        private Guid[] supportMediaSubType = new Guid[]
            {
                MediaSubType.CLPL,
                MediaSubType.YUYV,
                MediaSubType.IYUV,
                MediaSubType.YVU9,
                MediaSubType.Y411,
                MediaSubType.Y41P,
                MediaSubType.YUY2,
                MediaSubType.YVYU,
                MediaSubType.UYVY,
                MediaSubType.Y211,
                MediaSubType.CLJR,
                MediaSubType.IF09,
                MediaSubType.CPLA,
                MediaSubType.MJPG,
                MediaSubType.TVMJ,
                MediaSubType.WAKE,
                MediaSubType.CFCC,
                MediaSubType.IJPG,
                MediaSubType.PLUM,
                MediaSubType.DVCS,
                MediaSubType.DVSD,
                MediaSubType.MDVF,
                MediaSubType.RGB1,
                MediaSubType.RGB4,
                MediaSubType.RGB8,
                MediaSubType.RGB565,
                MediaSubType.RGB555,
                MediaSubType.RGB24,
                MediaSubType.RGB32,
                MediaSubType.ARGB1555,
                MediaSubType.ARGB4444,
                MediaSubType.ARGB32,
                MediaSubType.A2R10G10B10,
                MediaSubType.A2B10G10R10,
                MediaSubType.AYUV,
                MediaSubType.AI44,
                MediaSubType.IA44,
                MediaSubType.RGB32_D3D_DX7_RT,
                MediaSubType.RGB16_D3D_DX7_RT,
                MediaSubType.ARGB32_D3D_DX7_RT,
                MediaSubType.ARGB4444_D3D_DX7_RT,
                MediaSubType.ARGB1555_D3D_DX7_RT,
                MediaSubType.RGB32_D3D_DX9_RT,
                MediaSubType.RGB16_D3D_DX9_RT,
                MediaSubType.ARGB32_D3D_DX9_RT,
                MediaSubType.ARGB4444_D3D_DX9_RT,
                MediaSubType.ARGB1555_D3D_DX9_RT,
                MediaSubType.YV12,
                MediaSubType.IMC1,
                MediaSubType.IMC2,
                MediaSubType.IMC3,
                MediaSubType.IMC4,
                MediaSubType.S340,
                MediaSubType.S342,
                MediaSubType.Overlay,
                MediaSubType.MPEG1Packet,
                MediaSubType.MPEG1Payload,
                MediaSubType.MPEG1AudioPayload,
                MediaSubType.MPEG1SystemStream,
                MediaSubType.MPEG1System,
                MediaSubType.MPEG1VideoCD,
                MediaSubType.MPEG1Video,
                MediaSubType.MPEG1Audio,
                MediaSubType.Avi,
                MediaSubType.Asf,
                MediaSubType.QTMovie,
                MediaSubType.QTRpza,
                MediaSubType.QTSmc,
                MediaSubType.QTRle,
                MediaSubType.QTJpeg,
                MediaSubType.PCMAudio_Obsolete,
                MediaSubType.PCM,
                MediaSubType.WAVE,
                MediaSubType.AU,
                MediaSubType.AIFF,
                MediaSubType.dvhd,
                MediaSubType.dvsl,
                MediaSubType.dv25,
                MediaSubType.dv50,
                MediaSubType.dvh1,
                MediaSubType.Line21_BytePair,
                MediaSubType.Line21_GOPPacket,
                MediaSubType.Line21_VBIRawData,
                MediaSubType.TELETEXT,
                MediaSubType.WSS,
                MediaSubType.VPS,
                MediaSubType.DRM_Audio,
                MediaSubType.IEEE_FLOAT,
                MediaSubType.DOLBY_AC3_SPDIF,
                MediaSubType.RAW_SPORT,
                MediaSubType.SPDIF_TAG_241h,
                MediaSubType.DssVideo,
                MediaSubType.DssAudio,
                MediaSubType.VPVideo,
                MediaSubType.VPVBI,
                MediaSubType.AnalogVideo_NTSC_M,
                MediaSubType.AnalogVideo_PAL_B,
                MediaSubType.AnalogVideo_PAL_D,
                MediaSubType.AnalogVideo_PAL_G,
                MediaSubType.AnalogVideo_PAL_H,
                MediaSubType.AnalogVideo_PAL_I,
                MediaSubType.AnalogVideo_PAL_M,
                MediaSubType.AnalogVideo_PAL_N,
                MediaSubType.AnalogVideo_PAL_N_COMBO,
                MediaSubType.AnalogVideo_SECAM_B,
                MediaSubType.AnalogVideo_SECAM_D,
                MediaSubType.AnalogVideo_SECAM_G,
                MediaSubType.AnalogVideo_SECAM_H,
                MediaSubType.AnalogVideo_SECAM_K,
                MediaSubType.AnalogVideo_SECAM_K1,
                MediaSubType.AnalogVideo_SECAM_L,
                MediaSubType.I420,
                MediaSubType.VideoImage,
                MediaSubType.Mpeg2Video,
                MediaSubType.WebStream,
                MediaSubType.Mpeg2Audio,
                MediaSubType.DolbyAC3,
                MediaSubType.DvbSI,
                MediaSubType.AtscSI,
                MediaSubType.Mpeg2Data,
                MediaSubType.Mpeg2Program,
                MediaSubType.Mpeg2Transport,
                MediaSubType.Mpeg2TransportStride,
                MediaSubType.None,
                MediaSubType.H264,
                MediaSubType.NV24,
                MediaSubType.Data708_608,
                MediaSubType.DtvCcData,
                MediaSubType.DVB_Subtitles,
                MediaSubType.ISDB_Captions,
                MediaSubType.ISDB_Superimpose,
                MediaSubType.NV11,
                MediaSubType.P208,
                MediaSubType.P210,
                MediaSubType.P216,
                MediaSubType.P010,
                MediaSubType.P016,
                MediaSubType.Y210,
                MediaSubType.Y216,
                MediaSubType.P408,
                MediaSubType.CC_Container,
                MediaSubType.VBI,
                MediaSubType.XDS,
                MediaSubType.ETDTFilter_Tagged,
                MediaSubType.CPFilters_Processed
            };

        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion プロパティ

        #region コンストラクタ

        /// <summary>
        /// prfidx is the config index into the camera's capability list, where 0 means pick the
        /// first entry with a supported subtype. A negative microphone index selects the first
        /// microphone. Out-of-range device indices throw CamException before any graph is built.
        /// </summary>
        public Capture(int iDeviceNumOfCam, int prfidx, int iDeviceNumOfMic, Control hCtrl)
        {
            // Both lists are re-enumerated on every construction, so indices are only meaningful
            // against this instance's CapDevNames and MicDevNames.
            capDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);
            micDevices = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);

            // Example: with 2 cameras the valid indices are 0 and 1; index 2 gives 3 > 2 and
            // throws.
            if (iDeviceNumOfCam + 1 > capDevices.Length)
            {
                throw new CamException("No video capture devices found at that index!");
            }

            if (iDeviceNumOfMic < 0)
            {
                // マイクが選択されてない場合は先頭のマイクを選択
                iDeviceNumOfMic = 0;
            }

            // With no microphone attached even the defaulted index 0 gives 1 > 0 and throws, so
            // construction needs at least one audio input device.
            if (iDeviceNumOfMic + 1 > micDevices.Length)
            {
                throw new CamException("No audio capture devices found at that index!");
            }

            try
            {
                SetupGraph(capDevices[iDeviceNumOfCam], prfidx, micDevices[iDeviceNumOfMic], hCtrl);
                // The graph is built but not run; StartPreview or StartRecord must be called
                // before frames flow.
                m_bRunning = false;
            }
            catch (System.Exception ex)
            {
                LOGGER.Error(ex);
                // Releases whatever SetupGraph created before it failed; the exception then
                // reaches the caller.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Does nothing while a recording is wired. An empty file name gives preview only, and any
        /// exception is logged and not rethrown, so callers learn the outcome from m_bRunning or
        /// IsRunning.
        /// </summary>
        public void Start(string szOutputFileName, string prxData)
        {
            if (!m_bRunning)
            {
                try
                {
                    // The graph is stopped first because SetupAsfWriter disconnects and reconnects
                    // pins, which DirectShow requires a stopped graph for.
                    m_mediaCtrl.Stop();
                    // SetupAsfWriter returns false for an empty name or a wiring error; only
                    // success marks the object as recording.
                    if (SetupAsfWriter(szOutputFileName, prxData))
                    {
                        m_bRunning = true;
                    }

                    // Run is attempted whether or not the writer was wired, so a failed recording
                    // setup still leaves the preview running.
                    Marshal.ThrowExceptionForHR(m_mediaCtrl.Run());
                }
                catch (System.Exception ex)
                {
                    LOGGER.Error(ex);
                }
            }
        }

        /// <summary>
        /// Acts only while recording: the graph is paused rather than stopped, and clearing the
        /// flag lets Snap work again and makes the next Start rebuild a writer.
        /// </summary>
        public void Pause()
        {
            if (m_bRunning)
            {
                Marshal.ThrowExceptionForHR(((IMediaControl)m_FilterGraph).Pause());
                m_bRunning = false;
            }
        }

        /// <summary>
        /// Waits up to 5000 ms for a pending state change; failure codes throw. Paused or Stopped
        /// both return false, and a running preview returns true even though m_bRunning is false.
        /// </summary>
        public bool IsRunning()
        {
            FilterState currentState;
            DsError.ThrowExceptionForHR(m_mediaCtrl.GetState(5000, out currentState));
            if (currentState == FilterState.Running)
            {
                return true;
            }

            return false;
        }

        #endregion コンストラクタ

        #region DirectShow系静的定義

        /// <summary>
        /// グラフを初期化し、capDevice の追加を行い、
        /// preview フィルタ を作成する
        /// </summary>
        /// <param name="dsv"></param>
        /// <param name="capidx"></param>
        /// <param name="dsa"></param>
        /// <param name="hControl"></param>
        private void SetupGraph(DsDevice dsv, int capidx, DsDevice dsa, Control hControl)
        {
            // capFilter, pOut and pOut2 are released in the finally block once the graph holds the
            // filters.
            IBaseFilter capFilter = null;
            IBaseFilter capFilterSnd = null;
            IPin pOut = null;
            IPin pIn = null;
            IPin pOut2 = null;
            // Make a new filter graph
            m_FilterGraph = (IFilterGraph2)new FilterGraph();

            // カメラ映像とマイク音声の出口を作成
            IBaseFilter pSmartTeeFilter = (IBaseFilter)new SmartTee();

            // レンダラーを作り、フィルターグラフに登録
            string rndfilter = OkuLinkSettings.VideoRenderer();
            // SetupGraph runs only from the constructor, where m_pRenderer is still null, so a
            // renderer is created from the setting string. Any unrecognized value falls to the
            // enhanced renderer.
            if(m_pRenderer == null)
                switch (rndfilter)
                {
                    case "VideoRendererDefault":
                        m_pRenderer = (IBaseFilter)(new VideoRendererDefault());
                        DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_pRenderer, "Renderer"));
                        break;
                    case "VideoMixingRenderer":
                        m_pRenderer = (IBaseFilter)(new VideoMixingRenderer());
                        DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_pRenderer, "Renderer"));
                        break;
                    case "VideoMixingRenderer9":
                        m_pRenderer = (IBaseFilter)(new VideoMixingRenderer9());
                        DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_pRenderer, "Renderer"));
                        break;
                    case "VideoRenderer":
                        m_pRenderer = (IBaseFilter)(new VideoRenderer());
                        DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_pRenderer, "Renderer"));
                        break;
                    // The enhanced renderer is bound to the control's window here through
                    // InitializeEVR; the other renderers get their window later through
                    // IVideoWindow.
                    default:
                        m_pRenderer = (IBaseFilter)(new MediaFoundation.EVR.EnhancedVideoRenderer());
                        DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_pRenderer, "EVR Renderer"));
                        // One stream is requested, so InitializeEVR skips SetNumberOfStreams;
                        // m_Disp is left null if binding the window failed.
                        InitializeEVR(m_pRenderer, 1, out m_Disp, hControl);
                        break;
                }

            // Failures from here on are logged and rethrown to the constructor's catch.
            try
            {
                // Get the Capture Graph Builder
                m_capGraph = (ICaptureGraphBuilder2)(new CaptureGraphBuilder2());

                // カメラ映像とマイク音声の入り口を作成
                Marshal.ThrowExceptionForHR(m_capGraph.SetFiltergraph(m_FilterGraph));
                // Source filters are created from the device monikers and named after the devices;
                // the microphone filter is added now but is only connected when recording starts.
                Marshal.ThrowExceptionForHR(m_FilterGraph.AddSourceFilterForMoniker(dsv.Mon, null, dsv.Name, out capFilter));
                Marshal.ThrowExceptionForHR(m_FilterGraph.AddSourceFilterForMoniker(dsa.Mon, null, dsa.Name, out capFilterSnd));

                DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(pSmartTeeFilter, "SmartTee"));

                // カメラ映像の入り口、スマートティーの開口部を取得する
                // RAWストリーム（オリジナルのままの映像）
                m_pCamRaw = DsFindPin.ByCategory(capFilter, PinCategory.Capture, 0);
                // SmartTeeの入口
                pIn = DsFindPin.ByDirection(pSmartTeeFilter, PinDirection.Input, 0);

                // Must run before SetConfigIndex, which indexes m_CapMedias, and before the camera
                // pin is connected, so the chosen format is in place when the connection is
                // negotiated.
                GetConfigParams(m_pCamRaw);

                // An index of 0 means automatic: GetSupportMediaIndex returns the first capability
                // with a listed subtype, or 0 again if none matches.
                if(capidx == 0)
                {
                    capidx = GetSupportMediaIndex();
                }

                // 解像度を更新
                SetConfigIndex(capidx, out int width, out int height, out short bpp);

                // カメラ映像をスマートティーの入口に繋ぐ
                DsError.ThrowExceptionForHR(m_FilterGraph.Connect(m_pCamRaw, pIn));

                // カメラ映像表示
                m_pPreview = DsFindPin.ByName(pSmartTeeFilter, "Preview");
                // カメラ映像キャプチャ
                m_pCaptureOut = DsFindPin.ByName(pSmartTeeFilter, "Capture");
                // Kept unconnected here; SetupAsfWriter connects it to the writer's audio input.
                m_pSnd = DsFindPin.ByCategory(capFilterSnd, PinCategory.Capture, 0);


                // Connect pPreview to the Renderer
                pOut = DsFindPin.ByDirection(m_pRenderer, PinDirection.Input, 0);
                // Connect may insert intermediate filters between the Smart Tee preview pin and
                // the renderer's first input pin.
                DsError.ThrowExceptionForHR(m_FilterGraph.Connect(m_pPreview, pOut));

                this.m_sampGrabber = (ISampleGrabber)new SampleGrabber();
                IBaseFilter sampFilter = (IBaseFilter)m_sampGrabber;

                // The grabber's RGB24 request is set before connecting, so the Connect below
                // negotiates RGB24 and lets the graph add a converter when the camera format
                // differs.
                ConfigureSampleGrabber(m_sampGrabber);
                pOut2 = DsFindPin.ByDirection(sampFilter, PinDirection.Input, 0);

                DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(sampFilter, "Ds.NET Grabber"));

                // Capture branch to the grabber provides frames for Snap; SetupAsfWriter later
                // replaces this connection with the ASF writer.
                Marshal.ThrowExceptionForHR(m_FilterGraph.Connect(m_pCaptureOut, pOut2));

                // Learn the video properties
                SaveSizeInfo(m_sampGrabber, out m_snapWidth, out m_snapHeight, out m_snapStride);

                // Create events
                m_SnapReady = new ManualResetEvent(false);


                // With no control, the renderer keeps its own window, sized to the configured
                // camera format; width and height are 0 when SetConfigIndex rejected the index.
                if (hControl == null)
                {
                    m_ivw = m_FilterGraph as IVideoWindow;
                    m_ivw.SetWindowPosition(0, 0, width, height);
                }
                else if (!(m_pRenderer is MediaFoundation.EVR.EnhancedVideoRenderer))
                {
                    // Configure the filter
                    ConfigVideoWindow(hControl);
                }
                // Assigned last, so it is only set when the whole graph was built.
                m_mediaCtrl = m_FilterGraph as IMediaControl;
            }
            catch (System.Exception ex)
            {
                LOGGER.Error(ex);
                throw;
            }
            finally
            {
                // Only local and field references are released; the filters remain in the graph.
                // The grabber's callback still reaches this object because it was registered on
                // the filter.
                if (capFilter != null)
                {
                    ReleaseComObject(capFilter);
                    capFilter = null;
                }
                if (m_sampGrabber != null)
                {
                    ReleaseComObject(m_sampGrabber);
                    m_sampGrabber = null;
                }
                if (pOut != null)
                {
                    ReleaseComObject(pOut);
                    pOut = null;
                }
                if (pOut2 != null)
                {
                    ReleaseComObject(pOut2);
                    pOut2 = null;
                }
            }
        }

        /// <summary>
        /// Returns false without touching the graph for an empty name, and false with a log entry
        /// when any step throws.
        /// </summary>
        private bool SetupAsfWriter(string szOutputFileName, string prxdat)
        {
            bool bStatus = true;
            IBaseFilter AsfWriter = null;
            if (szOutputFileName == "")
            {
                return false;
            }

            try
            {
                // Configure the ASF Writer
                AsfWriter = ConfigAsf(m_capGraph, szOutputFileName, prxdat);
                // The writer's input pins come from the profile, which must provide one video and
                // one audio stream; otherwise ByName finds no pin, Connect fails and the method
                // returns false.
                IPin ipin0 = DsFindPin.ByName(AsfWriter, "Video Input 01");
                IPin ipin1 = DsFindPin.ByName(AsfWriter, "Audio Input 01");

                // The capture pin is disconnected from the grabber or from an earlier writer
                // before it is reconnected, because a connected pin cannot be connected again.
                // While the writer holds the pin, the grabber receives no frames.
                DsError.ThrowExceptionForHR(m_FilterGraph.Disconnect(m_pCaptureOut));
                Marshal.ThrowExceptionForHR(m_FilterGraph.Connect(m_pCaptureOut, ipin0));
                // The microphone pin gets the same disconnect-then-connect treatment, which also
                // covers a writer left connected by an earlier recording.
                DsError.ThrowExceptionForHR(m_FilterGraph.Disconnect(m_pSnd));
                Marshal.ThrowExceptionForHR(m_FilterGraph.Connect(m_pSnd, ipin1));
            }
            catch (System.Exception ex)
            {
                LOGGER.Error(ex);
                bStatus = false;
            }
            finally
            {
                // Only this local reference is released; the writer stays in the graph where
                // SetOutputFileName placed it.
                if (AsfWriter != null)
                {
                    ReleaseComObject(AsfWriter);
                    AsfWriter = null;
                }
            }

            return bStatus;
        }

        /// <summary>
        /// SetOutputFileName with the ASF subtype creates the ASF writer filter, adds it to the
        /// capture graph and sets its output file. The profile is then parsed from prxData and
        /// applied. The returned filter belongs to the caller, who releases it.
        /// </summary>
        private IBaseFilter ConfigAsf(ICaptureGraphBuilder2 capGraph,
            string szOutputFileName, string prxData)
        {
            IFileSinkFilter FileSink = null;
            IBaseFilter asf;

            Marshal.ThrowExceptionForHR(capGraph.SetOutputFileName(MediaSubType.Asf, szOutputFileName, out asf, out FileSink));
            try
            {
                WindowsMediaLib.IConfigAsfWriter iconfig = asf as WindowsMediaLib.IConfigAsfWriter;
                IWMProfileManager wmpMgr = null;
                WMUtils.WMCreateProfileManager(out wmpMgr);
                IWMProfile profile = null;
                wmpMgr.LoadProfileByData(prxData, out profile);
                iconfig.ConfigureFilterUsingProfile(profile);
            }
            finally
            {
                // The file sink interface is only needed by SetOutputFileName and is released
                // whether or not configuration succeeded.
                ReleaseComObject(FileSink);
            }

            return asf;
        }

        /// <summary>
        /// Stops the graph and releases the video control, the graph and the preview pin. Errors
        /// are logged and not rethrown, so Dispose always goes on to its own releases.
        /// </summary>
        private void CloseInterfaces()
        {
            // Stop the graph
            try
            {
                if (m_mediaCtrl != null)
                {
                    // Stopping comes before the graph is released so no streaming callback is
                    // running when the filters are torn down.
                    m_mediaCtrl.Stop();
                    this.m_bRunning = false;
                }
                if (m_VidControl != null)
                {
                    ReleaseComObject(m_VidControl);
                    m_VidControl = null;
                }
                if (m_FilterGraph != null)
                {
                    ReleaseComObject(m_FilterGraph);
                    m_FilterGraph = null;
                }
                if (m_pPreview != null)
                {
                    ReleaseComObject(m_pPreview);
                    m_pPreview = null;
                }
            }
            catch (System.Exception ex)
            {
                LOGGER.Error(ex);
            }
        }

        #endregion DirectShow系静的定義
        #region 設定値用関数・プロパティ

        /// <summary>
        /// カメラ名称一覧
        /// </summary>
        /// <returns></returns>
        public string[] CapDevNames()
        {

            // Names in enumeration order; position i is the camera index to pass to the
            // constructor.
            string[] sarry = new string[capDevices.Length];

            for (int i = 0; i < sarry.Length; i++)
            {
                sarry[i] = capDevices[i].Name;
            }
            return sarry;
        }

        /// <summary>
        /// カメラ設定一覧
        /// </summary>
        /// <returns></returns>
        public string[] CapDevConfigs()
        {

            // One label per capability entry, in the same order used by SetConfigIndex. Example: a
            // YUY2 entry of 1280x720 gives "width:1280 height:720 MediaSubType:YUY2", and any
            // subtype other than NV12, YUY2 or RGB24 is labelled "unknown".
            string[] sarry = new string[m_CapMedias.Length];
            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
            VideoStreamConfigCaps videoStreamConfigCaps = new VideoStreamConfigCaps();

            for (int i = 0; i < sarry.Length; i++)
            {
                string stype = "unknown";
                if (m_CapMedias[i].subType == MediaSubType.NV12)
                {
                    stype = "NV12";
                }
                if (m_CapMedias[i].subType == MediaSubType.YUY2)
                {
                    stype = "YUY2";
                }
                if (m_CapMedias[i].subType == MediaSubType.RGB24)
                {
                    stype = "RGB24";
                }
                // The entry's format block is read as a VideoInfoHeader to get the width and
                // height.
                Marshal.PtrToStructure(m_CapMedias[i].formatPtr, videoInfoHeader);
                sarry[i] = string.Format("width:{0} height:{1} MediaSubType:{2}", videoInfoHeader.BmiHeader.Width, videoInfoHeader.BmiHeader.Height, stype);

            }
            return sarry;
        }

        /// <summary>
        /// Names in enumeration order; position i is the microphone index to pass to the
        /// constructor.
        /// </summary>
        public string[] MicDevNames()
        {
            string[] sarry = new string[micDevices.Length];

            for (int i = 0; i < sarry.Length; i++)
            {
                sarry[i] = micDevices[i].Name;
            }
            return sarry;
        }

        /// <summary>
        /// Enhanced Video Renderer (EVR).
        /// </summary>
        /// <param name="pEVR"></param>
        /// <param name="dwStreams"></param>
        /// <param name="ppDisplay"></param>
        /// <param name="m_hwndVideo"></param>
        private void InitializeEVR(
            IBaseFilter pEVR,
            int dwStreams,
            out IMFVideoDisplayControl ppDisplay,
            Control m_hwndVideo
            )
        {
            // A custom presenter is created only when m_clsidPresenter is set. The display control
            // is then fetched from the renderer and bound to the control's window and client area.
            IMFVideoDisplayControl displayControl;
            if (this.m_clsidPresenter != Guid.Empty)
            {
                IMFVideoPresenter presenter = (IMFVideoPresenter)
                    Activator.CreateInstance(Type.GetTypeFromCLSID(m_clsidPresenter));
                ((IMFVideoRenderer)pEVR).InitializeRenderer(null, presenter);
            }

            // The display control is obtained as a service of the renderer.
            object o;
            ((IMFGetService)pEVR).GetService(
                MFServices.MR_VIDEO_RENDER_SERVICE,
                typeof(IMFVideoDisplayControl).GUID,
                out o
                );
            // If the returned object is not a display control, its reference is released before
            // the cast error propagates.
            try
            {
                displayControl = (IMFVideoDisplayControl)o;
            }
            catch
            {
                ReleaseComObject(o);
                throw;
            }

            // Errors while binding the window are logged, not thrown: ppDisplay becomes null and
            // the renderer stays in the graph.
            try
            {
                displayControl.SetVideoWindow(m_hwndVideo.Handle);

                if (dwStreams > 1)
                    ((IEVRFilterConfig)pEVR).SetNumberOfStreams(dwStreams);

                // The destination rectangle is the control's whole client area; a 640x480 client
                // gives (0, 0, 640, 480).
                System.Drawing.Rectangle rc = m_hwndVideo.ClientRectangle;
                MFRect rcDest = new MFRect(rc.Left, rc.Top, rc.Right, rc.Bottom);
                displayControl.SetVideoPosition(null, rcDest);

                ppDisplay = displayControl;
            }
            catch (System.Exception ex)
            {
                LOGGER.Error(ex.Message, ex);
                ppDisplay = null;
            }
        }

        #endregion 設定値用関数・プロパティ

        /// <summary>
        /// Guid.Empty leaves the enhanced renderer with its default presenter.
        /// </summary>
        private Guid m_clsidPresenter = Guid.Empty;

        /// <summary>
        /// Releases the reference of a COM object; a filter that is no COM object (the managed
        /// stand-ins) holds none.
        /// </summary>
        internal static void ReleaseComObject(object o)
        {
            if (Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }


        /// <summary>
        /// フィルタグラフ内のビデオ ビデオウィンドウのプロパティに対する重要な呼び出し
        /// </summary>
        /// <param name="hCtrl"></param>
        /// <returns></returns>
        private bool ConfigVideoWindow(Control hCtrl)
        {
            // Returns true, changing nothing, once a window interface exists, and false after
            // configuring one; SetupGraph ignores the result.
            if (m_ivw != null)
            {
                return true;
            }

            m_ivw = m_FilterGraph as IVideoWindow;

            // The video window becomes a clipped child of the control and is placed at its origin,
            // filling the client area.
            DsError.ThrowExceptionForHR(m_ivw.put_Owner(hCtrl.Handle));
            DsError.ThrowExceptionForHR(m_ivw.put_WindowStyle(DirectShowLib.WindowStyle.Child | DirectShowLib.WindowStyle.ClipSiblings | DirectShowLib.WindowStyle.ClipChildren));
            DsError.ThrowExceptionForHR(m_ivw.put_Visible(OABool.True));

            System.Drawing.Rectangle rc = hCtrl.ClientRectangle;
            DsError.ThrowExceptionForHR(m_ivw.SetWindowPosition(0, 0, rc.Right, rc.Bottom));

            return false;
        }

        /// <summary>
        /// カメラから自身でサポートしている機能を取得
        /// </summary>
        /// <param name="pCamRaw"></param>
        private void GetConfigParams(IPin pCamRaw)
        {
            // Reads every stream capability of the camera pin and keeps only the media types.
            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
            VideoStreamConfigCaps videoStreamConfigCaps = new VideoStreamConfigCaps();
            AMMediaType amMediaType;

            //カメラのマニュアルコントロール
            IAMStreamConfig iscc
              = pCamRaw as IAMStreamConfig;

            int c, i;
            // 配列サイズを取得
            iscc.GetNumberOfCapabilities(out c, out i);
            // A buffer of the reported capability size is reused for every GetStreamCaps call; the
            // capability data written into it is not kept.
            IntPtr ptr = Marshal.AllocHGlobal(i);

            // 配列を初期化
            m_CapMedias = new AMMediaType[c];
            // Entry j keeps its media type and format block, which the index-based methods read
            // later.
            for (int j = 0; j < c; j++)
            {
                DsError.ThrowExceptionForHR(iscc.GetStreamCaps(j, out amMediaType, ptr));
                m_CapMedias[j] = amMediaType;
            }
        }

        /// <summary>
        /// カメラに設定値を適用する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="iWidth"></param>
        /// <param name="iHeight"></param>
        /// <param name="iBPP"></param>
        /// <returns></returns>
        public bool SetConfigIndex(int index, out int iWidth, out int iHeight, out short iBPP)
        {
            // An out-of-range index returns false with all outputs 0 and leaves the camera format
            // unchanged.
            if (index < 0 || index >= m_CapMedias.Length)
            {
                short b = iBPP = 0;
                iWidth = iHeight = b;
                return false;
            }
            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
            // The outputs come from the chosen entry's header, including its bit count.
            Marshal.PtrToStructure(m_CapMedias[index].formatPtr, (object)videoInfoHeader);
            iWidth = videoInfoHeader.BmiHeader.Width;
            iHeight = videoInfoHeader.BmiHeader.Height;
            iBPP = videoInfoHeader.BmiHeader.BitCount;

            //カメラのマニュアルコントロール
            IAMStreamConfig iscc
              = this.m_pCamRaw as IAMStreamConfig;

            // Applies the whole capability entry to the camera pin.
            iscc.SetFormat(m_CapMedias[index]);
            return true;
        }

        /// <summary>
        /// Must run after the grabber is connected, because it reads the negotiated type. Any
        /// format block other than VideoInfo throws NotSupportedException.
        /// </summary>
        private void SaveSizeInfo(ISampleGrabber sampGrabber, out int width, out int height, out int stride)
        {
            // Caputure media info
            AMMediaType media = new AMMediaType();

            // 上記グラフ構築で接続フィルタを通じて接続済みのメディアタイプを
            // キャプチャフィルタが取得
            DsError.ThrowExceptionForHR(sampGrabber.GetConnectedMediaType(media));

            // Format Check
            if (media.formatType != FormatType.VideoInfo || media.formatPtr == IntPtr.Zero)
            {
                throw new NotSupportedException("Unknown Grabber Media Format");
            }

            // Header
            VideoInfoHeader header = (VideoInfoHeader)Marshal.PtrToStructure(media.formatPtr, typeof(VideoInfoHeader));
            // A width that is not a multiple of four pads each row: 642 x 3 = 1926, plus 3 is
            // 1929, and masking gives 1928.
            width = header.BmiHeader.Width;
            height = header.BmiHeader.Height;
            // Bytes per row from the connected RGB24 type, rounded up to a multiple of four bytes.
            // For example, 1280 wide x 24/8 = 3840.
            stride = ((width * (header.BmiHeader.BitCount / 8)) + 3) & ~3;

            // The connected type's format block is freed once its values are copied.
            DsUtils.FreeAMMediaType(media);
            media = null;
        }

        /// <summary>
        /// Only major type, subtype and format type are set, with no size, so the grabber accepts
        /// RGB24 video of any resolution.
        /// </summary>
        private void ConfigureSampleGrabber(ISampleGrabber sampGrabr)
        {
            // プレビュー出力用のコンバーターを設定
            AMMediaType media = new AMMediaType();
            media.majorType = MediaType.Video;      // Set "video" media
            media.subType = MediaSubType.RGB24;    // Request RGB 24Bit Format
            media.formatType = FormatType.VideoInfo; // video type 指定

            // フィルタのキャプチャフォーマットを設定
            DsError.ThrowExceptionForHR(sampGrabr.SetMediaType(media));
            // The local media type is freed after the grabber has been given it.
            DsUtils.FreeAMMediaType(media);
            media = null;

            // BufferCB でコールバックを受ける
            DsError.ThrowExceptionForHR(sampGrabr.SetCallback(this, 1));
        }

        /// <summary>
        /// カメラのマニュアルコントロールから設定を適用する
        /// </summary>
        /// <param name="pCamRaw"></param>
        /// <param name="iWidth"></param>
        /// <param name="iHeight"></param>
        /// <param name="iBPP"></param>
        private void SetConfigParms(IPin pCamRaw, int iWidth, int iHeight, short iBPP)
        {

            // Reads the pin's current format, overrides only the positive arguments, writes the
            // header back and applies it. Example: a current 1280x720 format with arguments (640,
            // 0, 0) becomes 640x720 with the bit count unchanged.
            AMMediaType media;
            VideoInfoHeader videoInfoHeader;

            //カメラのマニュアルコントロール
            IAMStreamConfig iscc
              = pCamRaw as IAMStreamConfig;

            DsError.ThrowExceptionForHR(iscc.GetFormat(out media));

            try
            {
                videoInfoHeader = new VideoInfoHeader();
                Marshal.PtrToStructure(media.formatPtr, (object)videoInfoHeader);
                if (iWidth > 0)
                {
                    videoInfoHeader.BmiHeader.Width = iWidth;
                }
                if (iHeight > 0)
                {
                    videoInfoHeader.BmiHeader.Height = iHeight;
                }
                if (iBPP > 0)
                {
                    videoInfoHeader.BmiHeader.BitCount = iBPP;
                }

                // false leaves the existing block in place; the header is written over it without
                // freeing anything.
                Marshal.StructureToPtr(videoInfoHeader, media.formatPtr, false);
                DsError.ThrowExceptionForHR(iscc.SetFormat(media));
            }
            finally
            {
                // The format is freed whether SetFormat succeeded or threw.
                DsUtils.FreeAMMediaType(media);
                media = null;
            }
        }

        /// <summary>
        /// Releases the sample reference it is handed and reports success.
        /// </summary>
        int ISampleGrabberCB.SampleCB(double SampleTime, IMediaSample pSample)
        {
            ReleaseComObject(pSample);
            return 0;
        }

        /// <summary>
        /// Called on the graph's streaming thread for each grabbed frame; it copies a frame only
        /// when Snap has asked for one.
        /// </summary>
        int ISampleGrabberCB.BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen)
        {
            if (m_snapWantOne)
            {
                // Cleared before copying, so exactly one frame answers each request and later
                // frames are ignored.
                m_snapWantOne = false;

                // Copy when data is valid
                CopyMemory(m_ipBuffer, pBuffer, BufferLen);

                // Set event
                m_SnapReady.Set();
            }

            // Returns 0 so the grabber continues streaming.
            return 0;
        }

        /// <summary>
        /// Returns null while recording. The returned Bitmap reads its pixels from m_ipBuffer,
        /// which this object owns and frees on the next Snap or on Dispose, so the Bitmap is only
        /// valid until then.
        /// </summary>
        public Bitmap Snap()
        {
            if (this.m_bRunning)
            {
                return null;
            }

            // Frees the previous snapshot buffer, which also backs the previously returned Bitmap.
            if (m_ipBuffer != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(m_ipBuffer);
                m_ipBuffer = IntPtr.Zero;
            }
            // The event is reset before the request flag is raised, so a stale signal cannot
            // satisfy this wait.
            m_SnapReady.Reset();
            // Example: a stride of 3840 and a height of 720 allocate 2,764,800 bytes, which
            // BufferCB fills from one frame.
            m_ipBuffer = Marshal.AllocCoTaskMem(Math.Abs(m_snapStride) * m_snapHeight);

            try
            {
                // The flag is raised only after the buffer exists, so the callback never copies
                // into an unallocated pointer.
                m_snapWantOne = true;

                // Without a video control, the request is served by the next frame that reaches
                // the grabber.
                if (m_VidControl != null)
                    DsError.ThrowExceptionForHR(
                        m_VidControl.SetMode(m_pCaptureOut, VideoControlFlags.Trigger) // Starts an immediate image capture
                        );

                // Wait for completion
                if (!m_SnapReady.WaitOne(9000, false))
                {
                    // After 9 seconds with no frame, the request fails with CamException.
                    throw new CamException("Timeout waiting to get picture");
                }
            }
            catch
            {
                // On failure the request is withdrawn and the buffer freed before rethrowing.
                m_snapWantOne = false;
                Marshal.FreeCoTaskMem(m_ipBuffer);
                m_ipBuffer = IntPtr.Zero;
                throw;
            }

            // Create the bitmap
            return new Bitmap(m_snapWidth, m_snapHeight, m_snapStride,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb, m_ipBuffer);
        }

        /// <summary>
        /// An empty name wires no writer, so the preview and the grabber run and m_bRunning stays
        /// false, which lets Snap work.
        /// </summary>
        public void StartPreview()
        {
            this.Start(string.Empty, null);
        }

        /// <summary>
        /// Throws only when a named recording did not get wired. If a recording is already running,
        /// Start returns at once and no exception is raised.
        /// </summary>
        public void StartRecord(string szOutputFileName, string prxData)
        {
            this.Start(szOutputFileName, prxData);
            if (!this.m_bRunning && szOutputFileName != "")
            {
                throw new CamException("Failed to start recording");
            }
        }

        /// <summary>
        /// 指定インデックスの解像度を取得する
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Size GetCameraResolution(int index) { 
            // No bounds check: index must be a valid position in the capability list.
            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();
            Marshal.PtrToStructure(this.m_CapMedias[index].formatPtr, (object)videoInfoHeader);
            int iWidth = videoInfoHeader.BmiHeader.Width;
            int iHeight = videoInfoHeader.BmiHeader.Height;
            return new System.Drawing.Size(iWidth, iHeight);
        }

        /// <summary>
        /// 幅、高さを指定して iIndex の最適解像度を求める
        /// </summary>
        /// <returns></returns>
        public int GetResolutionIndex(int limitWidth, int limitHeight)
        {
            // Picks the capability that fits inside the limits, raising width and then height.
            // Example with limits 1280x720 and entries 640x480, 1280x720, 1920x1080: entry 0 is
            // selected, then entry 1 replaces it, and 1920 exceeds the limit, so the result is 1.
            // Returns -1 for an empty list or when nothing fits.
            int iWidth = 0;
            int iHeight = 0;
            int iIndex = -1;

            if (this.m_CapMedias == null || this.m_CapMedias.Length == 0)
                return iIndex;

            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();

            for (int i = 0; i < this.m_CapMedias.Length; i++)
            {
                // Entries whose subtype is not in supportMediaSubType are skipped.
                if(supportMediaSubType.Contains(m_CapMedias[i].subType)){
                    Marshal.PtrToStructure(this.m_CapMedias[i].formatPtr, (object)videoInfoHeader);
                    int tmpwidth = videoInfoHeader.BmiHeader.Width;
                    int tmpheight = videoInfoHeader.BmiHeader.Height;
                    LOGGER.Debug(string.Format("カメラ最適解像度取得中：インデックス[{0}]、横[{1}]、縦[{2}]", i, tmpwidth, tmpheight));
                    LOGGER.Debug(string.Format("カメラ最適解像度取得中：SubType[{0}]", m_CapMedias[i].subType));
                    // The running width rises even when the height check then fails. Because the
                    // height test is strict, a duplicate size, such as a second 1280x720 entry,
                    // keeps the earlier index.
                    if (iWidth <= tmpwidth && tmpwidth <= limitWidth)
                    {
                        iWidth = tmpwidth;
                        if (iHeight < tmpheight && tmpheight <= limitHeight)
                        {
                            iHeight = tmpheight;
                            iIndex = i;
                        }
                    }
                }
            }

            LOGGER.Debug(string.Format("カメラ最適解像度取得結果：インデックス[{0}]", iIndex));

            return iIndex;
        }

        /// <summary>
        /// Returns the first capability whose subtype is listed, and 0 both for an empty or missing
        /// list and when nothing matches. NV12 is not in supportMediaSubType, so NV12 entries are
        /// never chosen here or by the resolution searches.
        /// </summary>
        public int GetSupportMediaIndex()
        {
            if(this.m_CapMedias == null)
            {
                return 0;
            }
            for (int i = 0; i < this.m_CapMedias.Length; i++)
            {
                if (supportMediaSubType.Contains(m_CapMedias[i].subType))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// 対応状況から最小解像度
        /// </summary>
        /// <returns></returns>
        public int GetMinResolutionIndex()
        {
            // 9999 acts as the starting minimum, so an entry 9999 or more wide is never selected.
            int iWidth = 9999;
            int iHeight = 9999;
            int iIndex = -1;

            if (this.m_CapMedias == null || this.m_CapMedias.Length == 0)
                return iIndex;

            VideoInfoHeader videoInfoHeader = new VideoInfoHeader();

            // サポートしていないカメラがあるため対応しているカメラだけを扱う
            for (int i = 0; i < this.m_CapMedias.Length; i++)
            {
                if (supportMediaSubType.Contains(m_CapMedias[i].subType))
                {
                    Marshal.PtrToStructure(this.m_CapMedias[i].formatPtr, (object)videoInfoHeader);
                    int tmpwidth = videoInfoHeader.BmiHeader.Width;
                    int tmpheight = videoInfoHeader.BmiHeader.Height;
                    // Width must strictly shrink before height is tested, so equal widths keep the
                    // earlier entry. Example with 1280x720, 640x480 and 320x240: the index moves
                    // 0, then 1, then 2, so 2 is returned, or -1 when nothing qualifies.
                    if (iWidth > tmpwidth)
                    {
                        iWidth = tmpwidth;
                        if (iHeight > tmpheight)
                        {
                            iHeight = tmpheight;
                            iIndex = i;
                        }
                    }

                }
            }

            LOGGER.Debug(string.Format("カメラ最小解像度取得結果：インデックス[{0}]", iIndex));

            return iIndex;
        }
    }
}
