// Stand-in for WindowsMediaLib, the interop library of the Windows Media Format SDK (COM, Windows only).
// The profile manager reads a profile from its XML text (the <profile> / <streamconfig> form the
// callers build) into its streams: kind, bit rate, picture size and frame time for video, channels and
// sample rate for audio. IConfigAsfWriter is what an ASF writer filter takes the profile through.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace WindowsMediaLib
{
    public interface IWMProfile
    {
    }

    public interface IWMProfileManager
    {
        void LoadProfileByData(string pwszProfile, out IWMProfile ppProfile);
    }

    public interface IConfigAsfWriter
    {
        void ConfigureFilterUsingProfile(IWMProfile pProfile);
    }

    public static class WMUtils
    {
        public static void WMCreateProfileManager(out IWMProfileManager ppProfileManager)
        {
            ppProfileManager = new ProfileManager();
        }
    }

    /// <summary>One stream of a profile.</summary>
    internal class WMStream
    {
        internal bool IsVideo;
        internal int Number;
        internal int Bitrate;
        internal int Width;
        internal int Height;
        /// <summary>Frame time in 100 ns units (video).</summary>
        internal long AvgTimePerFrame;
        internal int Channels;
        internal int SamplesPerSec;
    }

    internal class WMProfile : IWMProfile
    {
        internal string Name;
        internal readonly List<WMStream> Streams = new List<WMStream>();
    }

    internal class ProfileManager : IWMProfileManager
    {
        // Major types of a stream: the FOURCCs "vids" and "auds" in the media-type GUID form.
        private const string VIDEO = "73646976-0000-0010-8000-00aa00389b71";
        private const string AUDIO = "73647561-0000-0010-8000-00aa00389b71";
        // NS_E_INVALID_PROFILE-like failure for text that is no usable profile.
        private const int E_INVALID_PROFILE = unchecked((int)0xC00D0BC6);

        public void LoadProfileByData(string pwszProfile, out IWMProfile ppProfile)
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(pwszProfile);
            }
            catch (XmlException e)
            {
                throw new COMException("Invalid profile: " + e.Message, E_INVALID_PROFILE);
            }
            var profile = new WMProfile { Name = doc.DocumentElement.GetAttribute("name") };
            foreach (XmlElement sc in doc.DocumentElement.GetElementsByTagName("streamconfig"))
            {
                string major = sc.GetAttribute("majortype").Trim('{', '}').ToLowerInvariant();
                var s = new WMStream
                {
                    IsVideo = major == VIDEO,
                    Number = Int(sc, "streamnumber"),
                    Bitrate = Int(sc, "bitrate"),
                };
                if (!s.IsVideo && major != AUDIO)
                    throw new COMException("Unknown stream type " + major, E_INVALID_PROFILE);
                if (s.IsVideo)
                {
                    var vih = (XmlElement)sc.GetElementsByTagName("videoinfoheader")[0];
                    var bih = (XmlElement)sc.GetElementsByTagName("bitmapinfoheader")[0];
                    if (vih == null || bih == null)
                        throw new COMException("Video stream without its format", E_INVALID_PROFILE);
                    s.AvgTimePerFrame = long.Parse(vih.GetAttribute("avgtimeperframe"), CultureInfo.InvariantCulture);
                    s.Width = Int(bih, "biwidth");
                    s.Height = Int(bih, "biheight");
                }
                else
                {
                    var wfx = (XmlElement)sc.GetElementsByTagName("waveformatex")[0];
                    if (wfx == null)
                        throw new COMException("Audio stream without its format", E_INVALID_PROFILE);
                    s.Channels = Int(wfx, "nChannels");
                    s.SamplesPerSec = Int(wfx, "nSamplesPerSec");
                }
                profile.Streams.Add(s);
            }
            if (profile.Streams.Count == 0)
                throw new COMException("Profile without streams", E_INVALID_PROFILE);
            ppProfile = profile;
        }

        private static int Int(XmlElement e, string name)
        {
            int v;
            if (!int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                throw new COMException("Bad value of " + name + ": \"" + e.GetAttribute(name) + "\"", E_INVALID_PROFILE);
            return v;
        }
    }
}
