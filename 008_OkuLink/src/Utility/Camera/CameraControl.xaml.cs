/*
 * Hosts the camera feature as a window laid over the main window and paired with a separate
 * CameraViewer window, switching its content frame among photo, video, voice and blank pages. Show
 * sizes the window, shows the viewer, makes the viewer its owner and opens the photo page. Hide
 * blanks the frame, hides the viewer and then hides itself after a short pause. Each page's
 * completion event is passed through one of the Root methods, which adds the "CAMERA" source tag
 * before raising this window's public event. The PastBoardFlag value read in Show decides whether
 * each page's share area is hidden.
 */
using OkuLink.Base;
using log4net;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Reflection;
using OkuLink.Utility.Camera.Exception;

namespace OkuLink.Utility.Camera
{
    /// <summary>
    /// CameraControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CameraControl : Window
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CameraViewer playerWindow;
        public MainWindow baseWindow;
        private MessageWindow messageWindow;
        private double zoom_ratio;
        private NavigationService navi;
        private Page page;
        private CameraMode mode;

        private static string SOURCE_CAMERA = "CAMERA";

        public struct WebParam
        {
            public string PastBoardFlag;
        }

        /// <summary>
        /// Show fills this from the application-wide "PastBoardFlag" property; when that property
        /// is absent the previous value is kept, so the flag stays null until a value has been set
        /// once.
        /// </summary>
        public WebParam param;

        /// <summary>
        /// The frame's navigation service and the viewer are created once here and reused by every
        /// mode switch; the viewer receives this window so it can call back into it.
        /// </summary>
        public CameraControl(MainWindow baseWindow)
        {
            LOGGER.Info("カメラ機能開始");
            InitializeComponent();

            messageWindow = new MessageWindow();
            navi = FrameMain.NavigationService;
            this.baseWindow = baseWindow;
            this.Activate();
            ShowInTaskbar = false;
            playerWindow = new CameraViewer(this);
            mode = CameraMode.Photo;
            SoundUtil.Initialize();
        }

        /// <summary>
        /// Makes the window cover the main window's area: the size is copied from baseWindow and
        /// the window is pinned at the top-left corner. The zoom ratio is only stored and logged
        /// here.
        /// </summary>
        public void WindowSizeChange()
        {
            double wid = baseWindow.Width;
            double hei = baseWindow.Height;

            zoom_ratio = Utility.GetZoomRatio();
            LOGGER.Debug(string.Format("画面拡縮倍率：[{0}]", zoom_ratio));

            this.Width = wid;
            this.Height = hei;
            LOGGER.Debug(string.Format("カメラ画面ウィンドウサイズ：横[{0}]、縦[{1}]", this.Width, this.Height));
            this.Top = 0;
            this.Left = 0;
        }

        /// <summary>
        /// Declared with new rather than as an override, so a call made through a Window-typed
        /// reference runs Window.Show and skips this setup.
        /// </summary>
        public new void Show()
        {
            try
            {
                if (Application.Current.Properties["PastBoardFlag"] != null)
                {
                    param.PastBoardFlag = Application.Current.Properties["PastBoardFlag"].ToString();
                }
                this.WindowSizeChange();
                this.Topmost = false;
                this.Opacity = 1;

                // The viewer is shown before Owner is set, making this window an owned window of
                // the viewer, which keeps the controls above the camera picture.
                playerWindow.Show();
                playerWindow.Topmost = false;
                this.Owner = playerWindow;

                base.Show();

                transitionToPhoto();
                Activate();
            }
            catch (CamException e)
            {
                // A CamException from any of the steps above is reported as no camera device
                // found; any other exception gets a generic message. Both cases hide the window
                // again.
                LOGGER.Debug(e.Message, e);
                this.messageWindow.Show("カメラ装置が見つかりません。");
                this.Hide();
            }
            catch (System.Exception e)
            {
                LOGGER.Debug(e.Message, e);
                this.messageWindow.Show("想定外のエラーが発生しました。");
                this.Hide();
            }
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await, so the caller cannot wait
        /// for the rest or catch its exceptions.
        /// </summary>
        public async new void Hide()
        {
            // The frame switches to the blank page and pending UI work is processed before the
            // viewer hides, so the old page is not left showing.
            transitionToBlack();

            Utility.DoEvents();

            this.playerWindow.Hide();

            //１００ミリ秒だけSleep（画面のちらつきが発生しないように）
            await Task.Run(() =>
            {
                // The wait blocks a pool thread instead of the UI thread; the await then resumes
                // on the UI thread, where the window is hidden and focus is returned to the main
                // window.
                Task.WaitAll(Task.Delay(TimeSpan.FromMilliseconds(100)));
            });

            base.Hide();
            baseWindow.Activate();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            LOGGER.Info("カメラ機能終了");
            // The viewer is a separate window, so it must be closed explicitly when this one
            // closes.
            playerWindow.Close();
        }

        /// <summary>
        /// Every mode switch follows the same order: drop the newest back-history entry, build a
        /// fresh page, hook its event, hide its share area when PastBoardFlag is exactly "true",
        /// then navigate and record the mode.
        /// </summary>
        public void transitionToPhoto()
        {
            LOGGER.Debug("写真モード切り替え");
            // Removing one entry for each navigation keeps the frame's back history from building
            // up as modes are switched.
            navi.RemoveBackEntry();
            PhotoPage photo = new PhotoPage(this, playerWindow);
            photo.SetPictureFileNameA += this.SetPictureFileNameARoot;
            photo.AreaShare.Visibility = Visibility.Visible;
            if (param.PastBoardFlag == "true")
            {
                photo.AreaShare.Visibility = Visibility.Hidden;
            }
            page = photo;
            navi.Navigate(photo);
            mode = CameraMode.Photo;
        }

        public void transitionToVideo()
        {
            LOGGER.Debug("録画モード切り替え");
            navi.RemoveBackEntry();
            VideoPage video = new VideoPage(this, playerWindow);
            video.SendVideoInfoToWebA += this.SendVideoInfoToWebARoot;
            video.AreaShare.Visibility = Visibility.Visible;
            if (param.PastBoardFlag == "true")
            {
                video.AreaShare.Visibility = Visibility.Hidden;
            }
            page = video;
            navi.Navigate(video);
            mode = CameraMode.Video;
        }

        public void transitionToVoice()
        {
            LOGGER.Debug("録音モード切り替え");
            navi.RemoveBackEntry();
            VoicePage voice = new VoicePage(this);
            voice.SendVoiceInfoToWebA += this.SendVoiceInfoToWebARoot;
            voice.AreaShare.Visibility = Visibility.Visible;
            if (param.PastBoardFlag == "true")
            {
                voice.AreaShare.Visibility = Visibility.Hidden;
            }
            page = voice;
            navi.Navigate(voice);
            mode = CameraMode.Voice;
        }

        /// <summary>
        /// The blank page used while hiding has no event to hook and sets mode to None.
        /// </summary>
        public void transitionToBlack()
        {
            navi.RemoveBackEntry();
            BlackPage black = new BlackPage();
            page = black;
            navi.Navigate(black);
            mode = CameraMode.None;
        }

        public delegate void SetPictureFileName(string filename, string source, bool cancel);
        public event SetPictureFileName SetPictureFileNameA;
        /// <summary>
        /// A handler must already be attached to SetPictureFileNameA when the photo page reports a
        /// file, because the event is invoked directly.
        /// </summary>
        private void SetPictureFileNameARoot(string filename, bool cancel)
        {
            SetPictureFileNameA(filename, SOURCE_CAMERA, cancel);
        }

        public delegate void SendVideoInfoToWeb(string videoId, string thumbnailId, string thumbnaleFilePath, string fileSize, string source, bool isCancel, string duration);
        public event SendVideoInfoToWeb SendVideoInfoToWebA;
        /// <summary>
        /// Works like the picture relay: the video page's arguments pass through unchanged, with
        /// "CAMERA" inserted as the source.
        /// </summary>
        public void SendVideoInfoToWebARoot(string videoId, string thumbnailId, string thumbnaleFilePath, string fileSize, bool isCancel, string duration)
        {
            SendVideoInfoToWebA(videoId, thumbnailId, thumbnaleFilePath, fileSize, SOURCE_CAMERA, isCancel, duration);
        }

        public delegate void SendVoiceInfoToWeb(string voiceId, string fileName, double totalTime, long fileSize, string source, bool isCancel);
        public event SendVoiceInfoToWeb SendVoiceInfoToWebA;
        public void SendVoiceInfoToWebARoot(string voiceId, string fileName, double totalTime, long fileSize, bool isCancel)
        {
            SendVoiceInfoToWebA(voiceId, fileName, totalTime, fileSize, SOURCE_CAMERA, isCancel);
        }

        /// <summary>
        /// Reads forLoginUrlRandomString from the main window's login data on every call.
        /// </summary>
        public string getLicenseCode()
        {
            return baseWindow.GetLoginDto().forLoginUrlRandomString;
        }
    }
}
