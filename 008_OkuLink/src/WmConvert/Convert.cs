namespace WmConvert
{
    using DirectShowLib;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using WindowsMediaLib;

    /// <summary>
    /// Owns one DirectShow graph that decodes a Windows Media or WAV source and either writes it to
    /// ASF through a profile or renders the video. Call Dispose to stop and release the graph.
    /// </summary>
    internal class Convert : IDisposable
    {
        private DirectShowLib.DMO.IMediaParams m_param;

        // DirectShowLib interfaces
        private IFilterGraph2 m_FilterGraph = null;
        private IMediaControl m_mediaCtrl = null;

        #region	Member variables

        // Application-state variables
        private bool m_bRunning = false;

        private bool seek_with_sample = false;
        private IBaseFilter asfWriter;
        private IPin pfVidOut = null, pfAudOut = null;
        private IPin m_wmaOut = null;

        // Media player interface
        private IMediaSeeking m_MediaSeek = null;
        #endregion

        /// <summary>
        /// Finalization is suppressed first, so the finalizer will not run CloseInterfaces a second
        /// time after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            CloseInterfaces();
        }

        ~Convert()
        {
            Dispose();
        }

        /// <summary>
        /// Reset to zero each time a run actually starts.
        /// </summary>
        DsLong timeRec = 0;

        /// <summary>
        /// If setup throws, the graph is released before the exception is rethrown, so the caller
        /// never gets a half-built instance.
        /// </summary>
        public Convert(string szInputFileName, string szOutputFileName, string prxData)
        {
            try
            {
                SetupGraph(szInputFileName, szOutputFileName, prxData);
                m_bRunning = false;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Dispose();
                throw;
            }
        }
        public bool GetState(out FilterState ssFs)
        {
            int hr;
            IMediaControl mediaControl = m_FilterGraph as IMediaControl;

            // GetState only fails if you pass in a bogus second parameter.  Just
            // in case, though, check to make sure the return is S_OK or S_State.
            hr = mediaControl.GetState(0, out ssFs);
            // VFW_S_STATE_INTERMEDIATE means the transition has not finished yet. The loop polls
            // every 5 ms until another code comes back.
            while (hr == HResults.VFW_S_STATE_INTERMEDIATE)
            {
                hr = mediaControl.GetState(0, out ssFs);
                if (hr == HResults.S_OK)
                {
                    break;
                }
                System.Threading.Thread.Sleep(5);
            }

            return true;
        }
        public void GetDuration(out long dur)
        {
            IMediaSeeking seeker = (IMediaSeeking)pfVidOut;
            if (seeker == null) seeker = (IMediaSeeking)pfAudOut;
            if (seeker == null)
            {
                seeker = (IMediaSeeking)m_wmaOut;
                seek_with_sample = true;
            }
            else seek_with_sample = true;
            seeker.GetDuration(out dur);
        }


        public string Start(DsLong start, DsLong stop, uint samplhz)
        {
            string msg = "";
            if (!m_bRunning)
            {
                try
                {
                    FilterState fs;
                    IMediaControl mediaControl = m_FilterGraph as IMediaControl;
                    GetState(out fs);
                    if (fs != FilterState.Running)
                    {
                        // Seeking prefers the pin chosen during setup, then the ASF audio pin, and
                        // only falls back to the WAV parser output when neither exists.
                        IMediaSeeking seeker = m_MediaSeek;

                        if (seeker == null) seeker = (IMediaSeeking)pfAudOut;

                        if (seeker != null)
                        {
                            // Start and stop are set in two separate calls, each leaving the other
                            // position untouched through NoPositioning.
                            DsError.ThrowExceptionForHR(seeker.SetPositions(start, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning));
                            DsError.ThrowExceptionForHR(seeker.SetPositions(null, AMSeekingSeekingFlags.NoPositioning, stop, AMSeekingSeekingFlags.AbsolutePositioning));
                        }
                        else
                        {
                            seeker = (IMediaSeeking)m_wmaOut;
                            // The parser output pin is positioned in sample units, so the incoming
                            // times are scaled by the sample rate. For example, start = 20000 at
                            // 44100 Hz gives 20000 * 44100 / 10000 = 88200. The multiply happens
                            // before the divide so no fraction is lost, and the product must fit
                            // in a long.
                            start = start * samplhz / 10000;
                            stop = stop * samplhz / 10000;
                            DsError.ThrowExceptionForHR(seeker.SetPositions(start, AMSeekingSeekingFlags.AbsolutePositioning, null, AMSeekingSeekingFlags.NoPositioning));
                            DsError.ThrowExceptionForHR(seeker.SetPositions(null, AMSeekingSeekingFlags.NoPositioning, stop, AMSeekingSeekingFlags.AbsolutePositioning));
                        }

                        Marshal.ThrowExceptionForHR(mediaControl.Run());

                        // m_bRunning is set only once the graph reports Running, so later calls to
                        // Start are no-ops while it runs.
                        GetState(out fs);
                        if (fs == FilterState.Running)
                        {
                            m_bRunning = true;
                            timeRec = 0;
                        }
                    }
                }
                catch (Exception e)
                {
                    msg = e.Message;
                }
            }
            return msg;
        }

        public void Stop()
        {
            ((IMediaControl)m_FilterGraph).Stop();
            m_bRunning = false;
        }

        public void WaitComplete()
        {
            bool bDone;
            IMediaEvent mediaEvent = (IMediaEvent)m_FilterGraph;

            // Wait for completion
            bDone = false;
            while (!bDone)
            {
                EventCode evCode;
                IntPtr evParam1, evParam2;
                int hr;

                System.Threading.Thread.Sleep(500);

                Console.Write(".");

                // A timeout of 0 returns immediately when the queue is empty, so the 500 ms sleep
                // sets the polling rate. Each pass prints one progress dot.
                hr = mediaEvent.GetEvent(out evCode, out evParam1, out evParam2, 0);
                if (hr == 0)
                {
                    // If the media file finished playing
                    if ((evCode == EventCode.Complete) || (evCode == EventCode.UserAbort))
                    {
                        Console.WriteLine("Done!");
                        bDone = true;
                    }

                    // If there are any errors, we are done.
                    else if (evCode == EventCode.ErrorAbort)
                    {
                        Console.WriteLine("An error occured: HRESULT={0:X}", evParam1);
                        Stop();
                        bDone = true;
                    }

                    // Every event taken from the queue must have its parameters freed, including
                    // events this loop ignores.
                    mediaEvent.FreeEventParams(evCode, evParam1, evParam2);
                }
            }
        }


        /// <summary>
        /// Hands out the graph's event interface so a caller can wait for events itself instead of
        /// using WaitComplete.
        /// </summary>
        public IMediaEventEx GetMediaEventEx()
        {
            return (IMediaEventEx)m_FilterGraph;
        }

        /// <summary>
        /// Find the first DMO filter of the specified name and category
        /// </summary>
        /// <param name="gn">name of the DMO filter</param>
        /// <param name="cat">category</param>
        /// <returns>found Guid</returns>
        private Guid FindGuid(string gn, Guid cat)
        {
            int hr;
            DirectShowLib.DMO.IEnumDMO pEnum;
            Guid[] g = new Guid[1];
            string[] s = new string[1];

            hr = DirectShowLib.DMO.DMOUtils.DMOEnum(
                cat,
                DirectShowLib.DMO.DMOEnumerator.None,
                0,
                null,
                0,
                null,
                out pEnum);
            DirectShowLib.DMO.DMOError.ThrowExceptionForHR(hr);

            try
            {
                do
                {
                    // Pulls one entry at a time until the friendly name matches. At the end of the
                    // list Next returns a non-zero success code such as S_FALSE, which
                    // ThrowExceptionForHR lets through, so the explicit check below raises the
                    // error.
                    hr = pEnum.Next(1, g, s, IntPtr.Zero);
                } while ((hr == 0) && (s[0] != gn));
                DirectShowLib.DMO.DMOError.ThrowExceptionForHR(hr);
                if (hr != 0)
                {
                    throw new Exception("Cannot find " + gn);
                }
            }
            finally
            {
                OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(pEnum);
            }
            return g[0];
        }

        private void SetDMOParams(IBaseFilter dmoWrapperFilter)
        {
            Guid g;
            int nCurrent, hr, nParamCount;
            DirectShowLib.DMO.ParamInfo pInfo;

            DirectShowLib.DMO.IMediaParamInfo ipiInfo = (dmoWrapperFilter as DirectShowLib.DMO.IMediaParamInfo);
            DirectShowLib.DMO.DMOError.ThrowExceptionForHR(ipiInfo.GetParamCount(out nParamCount));

            IntPtr pItemStrings;

            for (int i = 0; i < nParamCount; i++)
            {
                DirectShowLib.DMO.DMOError.ThrowExceptionForHR(ipiInfo.GetParamInfo(i, out pInfo));
                // GetParamText allocates the text block with CoTaskMem, so it is freed in the
                // finally even when parsing throws.
                DirectShowLib.DMO.DMOError.ThrowExceptionForHR(ipiInfo.GetParamText(0, out pItemStrings));
                try
                {
                    string ParamName, ParamUnits;
                    string[] pItemStrArray;

                    ParseParamText(pItemStrings, out ParamName, out ParamUnits, out pItemStrArray);

                    if (pInfo.mpType == DirectShowLib.DMO.MPType.Enum)
                    {
                        for (int k = 0; k < pItemStrArray.Length; k++)
                        {
                        }
                    }
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pItemStrings);
                }
            }

            DirectShowLib.DMO.DMOError.ThrowExceptionForHR(ipiInfo.GetCurrentTimeFormat(out g, out nCurrent));

            DirectShowLib.DMO.DMOError.ThrowExceptionForHR(ipiInfo.GetSupportedTimeFormat(0, out g));

            DirectShowLib.DMO.MPData d = new DirectShowLib.DMO.MPData();
            // The DMO wrapper filter exposes IMediaParams directly. The reference is kept in
            // m_param after this method returns.
            m_param = (dmoWrapperFilter as DirectShowLib.DMO.IMediaParams);
            d.vInt = 0;
            DirectShowLib.DMO.DMOError.ThrowExceptionForHR(m_param.SetParam(0, d));
        }

        /// <summary>
        /// Splits a DMO parameter text block laid out as name\0units\0item\0item\0...\0. The item
        /// list ends at the first empty string, that is, a lone 16-bit zero.
        /// </summary>
        private void ParseParamText(IntPtr ip, out string ParamName, out string ParamUnits, out string[] ParamEnum)
        {
            int n = 0;
            ParamName = Marshal.PtrToStringUni(ip);
            // Steps past the string and its null terminator at 2 bytes per UTF-16 char. For
            // example, "Gain" advances (4 + 1) * 2 = 10 bytes.
            ip = (IntPtr)(ip.ToInt32() + (ParamName.Length + 1) * 2);

            ParamUnits = Marshal.PtrToStringUni(ip);
            ip = (IntPtr)(ip.ToInt32() + (ParamUnits.Length + 1) * 2);

            string sPtrItem;
            IntPtr ip2;

            // The first pass only counts items so the array can be sized. The second pass reads
            // them from the saved start pointer.
            ip2 = ip;
            while (Marshal.ReadInt16(ip2) != 0)
            {
                sPtrItem = Marshal.PtrToStringUni(ip2);
                ip2 = (IntPtr)(ip2.ToInt32() + (sPtrItem.Length + 1) * 2);
                n++;
            }
            ParamEnum = new string[n];

            for (int j = 0; j < n; j++)
            {
                ParamEnum[j] = Marshal.PtrToStringUni(ip);
                ip = (IntPtr)(ip.ToInt32() + (ParamEnum[j].Length + 1) * 2);
            }
        }

        #region Setup 

        /// <summary>
        /// Set up the capture/convert graph
        /// </summary>
        /// <param name="szInputFileName">Full path to the input file</param>
        /// <param name="szOutputFileName">Full path to the output file</param>
        private void SetupGraph(string szInputFileName, string szOutputFileName, string prxData)
        {
            ICaptureGraphBuilder2 capGraph = null;
            IPin vidDecOut = null;
            IBaseFilter asfReader = null;

            // Make a new filter graph
            m_FilterGraph = (IFilterGraph2)new FilterGraph();

            // Make a DMOWrapper filter to hold the wmv decoder DMO
            IBaseFilter dmoWrapperV = (IBaseFilter)new DMOWrapperFilter();

            // Make a DMOWrapper filter to hold the wma decoder DMO
            IBaseFilter dmoWrapperA = (IBaseFilter)new DMOWrapperFilter();

            IDMOWrapperFilter dmoWrapV = (IDMOWrapperFilter)dmoWrapperV;
            IDMOWrapperFilter dmoWrapA = (IDMOWrapperFilter)dmoWrapperA;


            try
            {
                // Get the ICaptureGraphBuilder2
                capGraph = (ICaptureGraphBuilder2)new CaptureGraphBuilder2();

                // Initialize the Capture Graph Builder
                Marshal.ThrowExceptionForHR(capGraph.SetFiltergraph(m_FilterGraph));

                if (szInputFileName.ToLower().EndsWith(".wav"))
                {
                    var reader = (IBaseFilter)new AsyncReader();
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(reader, "Reader"));
                    DsError.ThrowExceptionForHR(((IFileSourceFilter)reader).Load(szInputFileName, null));
                    // The filter created from this CLSID is connected between the async file
                    // reader's "Output" pin and its own "input pin".
                    var wavparser = (IBaseFilter)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{D51BD5A1-7548-11CF-A520-0080C77EF58A}")));
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(wavparser, "parser"));
                    DsError.ThrowExceptionForHR(m_FilterGraph.Connect(
                        DsFindPin.ByName(reader, "Output"),
                        DsFindPin.ByName(wavparser, "input pin")
                    ));
                    m_wmaOut = DsFindPin.ByName(wavparser, "output");
                }
                else
                {
                    // We need to use ASFReaders because we need to get to the audio and
                    // video output pins of the ASF reader filter.  If you use DMORenderer
                    // filters, you can specify a window handle at which the frames are
                    // displayed for the video decoder, but you don't have access to the
                    // video output pin of the ASF reader filter
                    asfReader = ConfigAsfReader(m_FilterGraph, szInputFileName);

                    // Add the source filter to the graph.
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(asfReader, "WM ASF Reader"));

                    // Find the video output pin from the ASFReader
                    pfVidOut = DsFindPin.ByName(asfReader, "Raw Video 0");
                    // Pin names follow stream order. When "Raw Video 0" is missing, the audio
                    // stream is stream 0, and any video stream would be stream 1.
                    if (pfVidOut == null)
                    {
                        //audio input only
                        pfAudOut = DsFindPin.ByName(asfReader, "Raw Audio 0");
                        // Seeking goes through the first stream's pin, so Start positions the
                        // graph on whichever stream the file lists first.
                        m_MediaSeek = (IMediaSeeking)pfAudOut;
                        pfVidOut = DsFindPin.ByName(asfReader, "Raw Video 1");
                    }
                    else
                    {
                        m_MediaSeek = (IMediaSeeking)pfVidOut;
                        // Find the audio output pin from the ASFReader
                        pfAudOut = DsFindPin.ByName(asfReader, "Raw Audio 1");
                    }


                }

                // These are the DMO GUIDs that we use to initialize the DMOWrapperFilter
                DirectShowLib.DMO.DMOError.ThrowExceptionForHR(dmoWrapV.Init(
                    FindGuid("WMVideo Decoder DMO", DirectShowLib.DMO.DMOCategory.VideoDecoder),
                    DirectShowLib.DMO.DMOCategory.VideoDecoder
                    ));

                DirectShowLib.DMO.DMOError.ThrowExceptionForHR(dmoWrapA.Init(
                    FindGuid("WMAudio Decoder DMO", DirectShowLib.DMO.DMOCategory.AudioDecoder),
                    DirectShowLib.DMO.DMOCategory.AudioDecoder
                    ));

                if (pfVidOut != null)
                {
                    // Add the WMVideo Decoder filter
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(dmoWrapperV, "WMVideo Decoder DMO"));

                    // The wrapper's input pin is looked up by direction and index, because its
                    // name depends on the wrapped DMO.
                    IPin l_DMOIn = DsFindPin.ByDirection(dmoWrapperV, PinDirection.Input, 0);

                    // Connect the video decoder into the ASF Reader
                    DsError.ThrowExceptionForHR(m_FilterGraph.Connect(pfVidOut, l_DMOIn));

                    vidDecOut = DsFindPin.ByName(dmoWrapperV, "out0");
                }

                // For WAV input m_wmaOut is already the parser's output, so the WMA decoder is
                // never inserted.
                if ((pfAudOut != null) && (m_wmaOut == null))
                {
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(dmoWrapperA, "WMAudio Decoder DMO"));
                    IPin l_DMOIn = DsFindPin.ByDirection(dmoWrapperA, PinDirection.Input, 0);
                    DsError.ThrowExceptionForHR(m_FilterGraph.Connect(pfAudOut, l_DMOIn));
                    m_wmaOut = DsFindPin.ByName(dmoWrapperA, "out0");
                }
                // An empty output name means preview only: decoded video goes to a renderer and no
                // ASF writer is created.
                if (szOutputFileName != "")
                {
                    asfWriter = ConfigAsf(capGraph, szOutputFileName, prxData);


                    if (vidDecOut != null)
                    {
                        // Pin names come from the profile's stream layout, so the profile needs a
                        // video stream for this pin to exist.
                        IPin pINVid = DsFindPin.ByName(asfWriter, "Video Input 01");
                        Marshal.ThrowExceptionForHR(m_FilterGraph.Connect(vidDecOut, pINVid));
                    }
                    if (m_wmaOut != null)
                    {
                        IPin pINAud = DsFindPin.ByName(asfWriter, "Audio Input 01");
                        Marshal.ThrowExceptionForHR(m_FilterGraph.Connect(m_wmaOut, pINAud));
                    }
                }
                else
                {
                    IPin pINCBuild = null;
                    IBaseFilter m_VideoRenderer;

                    m_VideoRenderer = new DirectShowLib.VideoRendererDefault() as IBaseFilter;
                    DsError.ThrowExceptionForHR(m_FilterGraph.AddFilter(m_VideoRenderer, "Renderer"));
                    pINCBuild = DsFindPin.ByDirection(m_VideoRenderer, PinDirection.Input, 0);
                    DsError.ThrowExceptionForHR(m_FilterGraph.Connect(vidDecOut, pINCBuild));
                }
                m_mediaCtrl = m_FilterGraph as IMediaControl;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
            finally
            {
                // Release COM objects (DMO wrapper filters are released when FilterGraph is released)
                if (asfReader != null)
                {
                    OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(asfReader);
                    asfReader = null;
                }
                if (asfWriter != null)
                {
                    OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(asfWriter);
                    asfWriter = null;
                }
                if (capGraph != null)
                {
                    OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(capGraph);
                    capGraph = null;
                }

            }

        }


        /// <summary>
        /// Configure an ASF Reader filter
        /// </summary>
        /// <param name="_graphBuilder" type="DirectShowLib.IFilterGraph2">The filter graph</param>
        /// <param name="szInputFileName" type="System.String">Filename of the content to be read</param>
        /// <returns type="DirectShowLib.IBaseFilter">A reference to the ASF Reader filter</returns>
        private IBaseFilter ConfigAsfReader(IFilterGraph2 _graphBuilder, string szInputFileName)
        {
            IBaseFilter asfReader = new WMAsfReader() as IBaseFilter;
            Marshal.ThrowExceptionForHR(((IFileSourceFilter)asfReader).Load(szInputFileName, null));
            return asfReader;
        }


        /// <summary>
        /// Configure an ASF writer filter
        /// </summary>
        /// <param name="capGraph">Capture the ICaptureGraphBuilder2 so hr have access to all the methods on this interface</param>
        /// <param name="szOutputFileName">Target filename of the asf file</param>
        /// <returns>Reference to the ASFWriter filter</returns>
        private IBaseFilter ConfigAsf(
            ICaptureGraphBuilder2 capGraph,
            string szOutputFileName,
            string prxData
            )
        {
            IFileSinkFilter asfFileSink = null;
            IBaseFilter asfWriter = null;

            // Add the ASF writer
            Marshal.ThrowExceptionForHR(capGraph.SetOutputFileName(MediaSubType.Asf, szOutputFileName, out asfWriter, out asfFileSink));

            try
            {
                var config = asfWriter as WindowsMediaLib.IConfigAsfWriter;
                IWMProfileManager manager = null;
                WMUtils.WMCreateProfileManager(out manager);

                IWMProfile profile = null;
                manager.LoadProfileByData(prxData, out profile);

                // The profile is built from the profile XML text in prxData. It must be applied
                // before any input pins are connected, since the writer's input pins come from the
                // profile.
                config.ConfigureFilterUsingProfile(profile);
            }
            finally
            {
                // Only the file sink is released here. The writer reference is returned to the
                // caller.
                OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(asfFileSink);
            }
            return asfWriter;
        }
        #endregion

        // Private utility functions

        #region Utility

        /// <summary>
        /// Close the filter graph and release the interfaces we have.
        /// Should always be called so that we are sure we don't still have the 
        /// filter graph around.
        /// </summary>
        private void CloseInterfaces()
        {
            try
            {
                // Stop the graph, just in case we haven't
                if (m_mediaCtrl != null)
                {
                    m_mediaCtrl.Stop();
                    m_bRunning = false;
                }

                if (m_FilterGraph != null)
                {
                    OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(m_FilterGraph);
                    m_FilterGraph = null;
                }
            }
            catch
            {
            }

            if (m_FilterGraph != null)
            {
                OkuLink.Utility.Camera.WmvCapture.Capture.ReleaseComObject(m_FilterGraph);
                m_FilterGraph = null;
            }
        }
        #endregion

        // http://msdn.microsoft.com/en-us/library/aa908016.aspx
        // The HRESULT is an integer value, and as a format that is subdivided into the following four fields, 
        // which are specified in order from least to most significant bits:

        // The lower 16 bits (bits 0 through 15) contain the error code.
        // The next 11 bits (bits 16 through 26) specify the ID of the facility that raised the error code.
        // Bits 27 through 28 are always zero.
        // The most significant bit (bit 31) specifies the severity of the code. 

        internal sealed class HResults
        {
            // Success Codes
            internal const int S_OK = 0x00000000;

            // Standard COM HRESULT Values
            internal const int E_NOTIMPL = unchecked((int)0x80004001);
            internal const int E_POINTER = unchecked((int)0x80004003);
            internal const int E_FAIL = unchecked((int)0x80004005);

            // Standard Win32 Error Codes (HRESULT_FROM_WIN32)
            internal const int E_FILENOTFOUND = unchecked((int)0x80070002);
            internal const int E_PATHNOTFOUND = unchecked((int)0x80070003);
            internal const int E_ACCESSDENIED = unchecked((int)0x80070005);
            internal const int E_INVALID_DATA = unchecked((int)0x8007000D);
            internal const int E_OUTOFMEMORY = unchecked((int)0x8007000E);
            internal const int E_INVALIDARG = unchecked((int)0x80070057);
            internal const int E_INSUFFICIENT_BUFFER = unchecked((int)0x8007007A);
            internal const int WSAECONNABORTED = unchecked((int)0x80072745);
            internal const int WSAECONNRESET = unchecked((int)0x80072746);
            internal const int ERROR_TOO_MANY_CMDS = unchecked((int)0x80070038);
            internal const int ERROR_NOT_SUPPORTED = unchecked((int)0x80070032);

            /// <summary>
            /// A positive value, so the severity bit is clear: this is a success code, not an
            /// error.
            /// </summary>
            internal const int VFW_S_STATE_INTERMEDIATE = unchecked((int)0x00040237);
            internal const int VFW_S_CANT_CUE = unchecked((int)0x00040268);

            private HResults() { }
        }

        public uint analyze_wav(string filepath)
        {
            using (System.IO.FileStream fs = System.IO.File.OpenRead(filepath))
            {
                Byte[] buf = new byte[36];
                for (int i = 0; i < buf.Length; i++)
                {
                    // ReadByte returns -1 past the end of the stream, so a file shorter than 36
                    // bytes fills the remaining slots with 0xFF.
                    buf[i] = (byte)fs.ReadByte();
                }
                // Reads the 32-bit little-endian sample rate at byte offset 24. That offset holds
                // only for the canonical RIFF layout, where the "fmt " chunk directly follows the
                // 12-byte RIFF header. For example, 44100 Hz is stored as 0x44 0xAC 0x00 0x00,
                // giving 0x44 | 0xAC << 8 = 44100.
                return (uint)(buf[24] | buf[25] << 8 | buf[26] << 16 | buf[27] << 24);
            }
        }
    }
};
