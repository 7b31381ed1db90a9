/*
 * Builds an XML stream profile with one video and one audio stream by filling placeholders in a
 * fixed template. The video width, height and bitrate and the audio bitrate are instance fields
 * with defaults; change_video and change_audio overwrite them, and ProfileData substitutes their
 * current values, so the setters must be called before ProfileData for their values to appear.
 */
using System.Drawing.Imaging;
using OkuLink.Utility.Camera.Exception;
using System.Windows;
using System;


namespace OkuLink.Utility.Camera.WmvCapture
{
    class PrxProfile
    {
        //プロファイル要素
        private int VID_BITRATE = 8000000;
        /// <summary>
        /// Width and height fill the rcsource and rctarget right and bottom values and the biwidth
        /// and biheight of the video header; the defaults give a 720 by 400 frame.
        /// </summary>
        private int VID_WIDTH = 720;
        private int VID_HEIGHT = 400;
        /// <summary>
        /// Fills the audio streamconfig bitrate; the video bitrate fills both the video
        /// streamconfig bitrate and dwbitrate.
        /// </summary>
        private int AUD_BITRATE = 128040;

        //テンプレート
        private string template = @"<profile version=""589824"" storageformat=""1"" name=""TabletSmall"" description=""""> 
              <streamconfig majortype=""{73646976-0000-0010-8000-00AA00389B71}"" streamnumber=""1""
                 streamname=""EncodeProfileVideoStream"" inputname=""EncodeProfileVideoPin"" 
                 bitrate=""${VID_BITRATE}"" bufferwindow=""5000"" reliabletransport=""0"" 
                 decodercomplexity="""" rfc1766langid=""ja"" >
                     <videomediaprops maxkeyframespacing=""40000000"" quality=""85""/> 
                <wmmediatype subtype=""{33564D57-0000-0010-8000-00AA00389B71}""  
                   bfixedsizesamples=""0"" btemporalcompression=""1"" lsamplesize=""0""> 
                  <videoinfoheader dwbitrate=""${VID_BITRATE}""  dwbiterrorrate=""0""  avgtimeperframe=""333333""> 
                    <rcsource left=""0""  top=""0""  right=""${VID_WIDTH}""   bottom=""${VID_HEIGHT}""/> 
                    <rctarget left=""0""  top=""0""  right=""${VID_WIDTH}""   bottom=""${VID_HEIGHT}""/> 
                    <bitmapinfoheader              biwidth=""${VID_WIDTH}"" biheight=""${VID_HEIGHT}"" 
                              biplanes=""1""  bibitcount=""24"" 
                              bicompression=""WMV3""  bisizeimage=""0""  bixpelspermeter=""0"" 
                              biypelspermeter=""0""   biclrused=""0""    biclrimportant=""0""/> 
                  </videoinfoheader>
                </wmmediatype>
              </streamconfig>
              <streamconfig majortype=""{73647561-0000-0010-8000-00AA00389B71}"" streamnumber=""2"" 
                 streamname=""EncodeProfileAudioStream"" inputname=""EncodeProfileAudioPin"" 
                 bitrate=""${AUD_BITRATE}""   bufferwindow=""5000"" 
                   reliabletransport=""0"" 
                   decodercomplexity="""" 
                   rfc1766langid=""ja"" > 
             <wmmediatype subtype=""{00000162-0000-0010-8000-00AA00389B71}""  
                   bfixedsizesamples=""1"" 
                   btemporalcompression=""0"" 
                   lsamplesize=""0""> 
             <waveformatex wFormatTag=""354"" 
                         nChannels=""2"" 
                         nSamplesPerSec=""44100"" 
                         nAvgBytesPerSec=""16005"" 
                         nBlockAlign=""2973"" 
                         wBitsPerSample=""24"" 
                         codecdata=""1800030000000000000000000000E0000000""/> 
            </wmmediatype>
            </streamconfig>
          </profile> ";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrxProfile()
        {
        }

        /// <summary>
        /// 映像連結情報を変更
        /// </summary>
        /// <param name="w">解像度：横幅</param>
        /// <param name="h">解像度：縦幅
        /// </param>
        /// <param name="br">ビットレート</param>
        public void change_video(int w, int h, int br)
        {
            // Values are stored as given and appear in the XML unchanged; for example
            // change_video(1280, 720, 4000000) yields right="1280" and bottom="720".
            VID_WIDTH = w;
            VID_HEIGHT = h;
            VID_BITRATE = br;
        }


        /// <summary>
        /// 音声連結情報を変更
        /// </summary>
        /// <param name="br">ビットレート</param>
        public void change_audio(int br)
        {
            // Only the audio bitrate changes; the other audio attributes in the template stay
            // fixed.
            AUD_BITRATE = br;
        }

        /// <summary>
        /// プロファイルデータ取得
        /// </summary>
        /// <returns>プロファイルデータ</returns>
        public string ProfileData()
        {
            // String.Replace substitutes every occurrence, so each repeated placeholder gets the
            // same value; the template itself is left unchanged, so ProfileData can be called
            // again after further changes.
            return template.Replace("${VID_BITRATE}", VID_BITRATE.ToString())
              .Replace("${VID_WIDTH}", VID_WIDTH.ToString())
                   .Replace("${VID_HEIGHT}", VID_HEIGHT.ToString())
                   .Replace("${AUD_BITRATE}", AUD_BITRATE.ToString());
        }
    }
}
