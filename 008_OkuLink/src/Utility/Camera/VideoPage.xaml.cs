/*
 * Runs a WPF page that records a camera clip, lets the user review it and hands it on. Recording
 * goes through the CameraViewer with a capture profile sized by the chosen quality. Stopping
 * disconnects the camera and loads the raw clip into a storyboard-controlled MediaElement; on the
 * clip's first open, a BackgroundWorker runs ffmpeg to make an MP4. OK moves that MP4 into the
 * contents folder, makes a thumbnail, saves both through NetUtil, raises SendVideoInfoToWebA and
 * copies the video to the camera roll on a second worker. The field vMode is the shared state that
 * Image_MouseDown, the playback methods and ChangeUiVisibility read and write, while the share
 * icons follow flags from the launcher pipe.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using OkuLink.Base;
using OkuLink.Utility.Camera.WmvCapture;
using log4net;
using System.Collections.Generic;
using OkuLink.Dto;
using Size = System.Drawing.Size;

namespace OkuLink.Utility.Camera {
    public partial class VideoPage : Page {

        /// <summary>
        /// Raised by ok with the saved video's name, the thumbnail name, the temporary thumbnail
        /// path, the byte size as text, isCancel false and the duration. It is raised again by
        /// close with every string null and isCancel true.
        /// </summary>
        public event SendVideoInfoToWeb SendVideoInfoToWebA;
        public delegate void SendVideoInfoToWeb(string VideoId, string thumbnailId, string thumbnaleFilePath, string fileSize, bool isCancel ,string duration);

        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Ready holds before recording and Recording while the camera writes. Pause, Playing and
        /// Stop cover reviewing the clip, and retryRecording returns the page to Ready.
        /// </summary>
        private enum VideoControlMode { Ready, Recording, Playing, Pause ,Stop };
        /// <summary>
        /// Quality picks the stream width, the video bit rate and the time limit; the constructor
        /// starts in Low.
        /// </summary>
        private enum QualityMode { Low , High };

        private VideoControlMode vMode;
        private QualityMode qMode;
        private MessageWindow messageWindow;

        /// <summary>
        /// Passed to PrxProfile.change_video in startRecord: 600000 in High mode and 300000 in Low.
        /// </summary>
        private int VideoBitRate
        {
            get
            {
                if (qMode == QualityMode.High)
                {
                    return  600000;
                }
                else
                {
                    return  300000;
                }
            }
        }

        /// <summary>
        /// Audio rate handed to PrxProfile.change_audio, the same in both quality modes.
        /// </summary>
        private int VoiceBitRate
        {
            get
            {
                return  128040;
            }
        }

        private const string VIDEO_EXT = ".avi";
        private const string VOICE_EXT = ".wav";

        private bool isTransitioning;

        private CameraViewer playerWindow;
        private CameraControl OwnerWindow;
        /// <summary>
        /// The header and footer rows take this share of the owner window's height, see
        /// UiSizeChange.
        /// </summary>
        private const double hfHeightRatio = 0.111;
        /// <summary>
        /// Static, so a resize in one VideoPage changes the value that every instance sees.
        /// </summary>
        private static double hfHeight = 120;
        private static double btnWidth = 164;
        /// <summary>
        /// Wall-clock start that RecordTimer_Ticks uses for the shown elapsed time; stopwatch only
        /// gates the early stop in stopRecordClicked.
        /// </summary>
        private DateTime startRecordTimeStamp;
        private DispatcherTimer recordTimer;
        private Stopwatch stopwatch;
        /// <summary>
        /// Raw clip written by the camera. It is the source for playback, the ffmpeg input and the
        /// thumbnail.
        /// </summary>
        private string mediaFile;
        /// <summary>
        /// MP4 output of encodeVideoFile, set from the encode worker's thread once ffmpeg exits,
        /// and moved away by ok.
        /// </summary>
        private string mp4MediaFile;
        /// <summary>
        /// Set by ok before copyWorker starts; the worker then reads it on its own thread.
        /// </summary>
        private string videoSavePath;
        /// <summary>
        /// Set by MediaOpened. stopRecord waits until it becomes true, and retry and ok do nothing
        /// while it is false.
        /// </summary>
        private bool isMediaPlayerReady;
        private Storyboard storyboard;
        private string totalPlayTime = "00:00";
        /// <summary>
        /// Reset by each startRecord so that only the first MediaOpened for a recording resets the
        /// time text and starts encoding.
        /// </summary>
        private bool isFirstMediaOpen = true;
        private bool isThumbDraging;
        /// <summary>
        /// True from stopRecord until ok consumes it, so each recording can be submitted once.
        /// </summary>
        private bool isCanPutMedia;
        private double zoom_ratio = 1.0;
        private double resolution_ratio = 1.0;
        /// <summary>
        /// Overwritten by ChangeResoulution (300 for Low, 60 for High) during Page_Loaded, before
        /// any recording starts.
        /// </summary>
        private int totalSeconds = 180;
        /// <summary>
        /// Reentry guard for Image_MouseDown, cleared in its finally block.
        /// </summary>
        private bool isProcessingButton = false;

        /// <summary>
        /// encodeWorker runs encodeVideoFile after the first MediaOpened; copyWorker copies the
        /// saved video to the camera roll after ok.
        /// </summary>
        BackgroundWorker encodeWorker;
        BackgroundWorker copyWorker;

        /// <summary>
        /// Wires the 50 ms record timer and both workers, then sets the three share icons from the
        /// launcher pipe's flags. A teacher sees only the in-share icon or the share icon. Anyone
        /// else sees the lock icon when sharing is locked, otherwise that same pair. Without a
        /// launcher pipe both flags stay false, so the plain share icon shows.
        /// </summary>
        public VideoPage(CameraControl OwnerWindow, CameraViewer playerWindow) {
            InitializeComponent();
            qMode = QualityMode.Low;
            this.OwnerWindow = OwnerWindow;
            this.playerWindow = playerWindow;
            messageWindow = new MessageWindow();
            flashArea.Opacity = 1;
            recordTimer = new DispatcherTimer();
            recordTimer.Interval = TimeSpan.FromMilliseconds(50);
            recordTimer.Tick += RecordTimer_Ticks;
            vMode = VideoControlMode.Ready;
            encodeWorker = new BackgroundWorker();
            encodeWorker.DoWork += Worker_DoWork;
            encodeWorker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            copyWorker = new BackgroundWorker();
            copyWorker.DoWork += Worker_CopyWork;
            copyWorker.RunWorkerCompleted += Worker_CopyWorkerCompleted;

            bool sscheck_fx = false;
            bool lock_fx = false;
            if (App.launcherPipe != null)
            {
                sscheck_fx = App.launcherPipe.launcherLockFlgDto.screenShareState;
                lock_fx = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // Subscribes ValueChangeEvent so that later flag changes from the pipe refresh
                // these same icons.
                App.launcherPipe.ValueChangeEvent(new LauncherPipe.ValueChange(ValueChangeEvent));
            }
            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {
                if (sscheck_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                if (lock_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else if (sscheck_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Sizes the layout, sets the time limit for the current quality and asks the camera for
        /// 1280x720, then fades the flash overlay and shows the preview.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e) {
            UiSizeChange();
            startCameraCaptureing();
            FadeInFlashArea();
            playerWindow.ShowPreview();
        }

        /// <summary>
        /// Scales the layout from the owner window's actual size. Example: an owner 1080 px high
        /// gives rows and square columns of 1080 × 0.111 = 119.88 px and buttons of 119.88 × 1.83 ≈
        /// 219.4 px, with the share column at 0.75 of that. At a zoom ratio of 1.25 the change icon
        /// becomes 80 / 1.25 = 64 px.
        /// </summary>
        public void UiSizeChange() {
            this.zoom_ratio = Utility.GetZoomRatio();
            this.resolution_ratio = OwnerWindow.ActualWidth / 1920;
            VideoPage.hfHeight = OwnerWindow.ActualHeight * hfHeightRatio;
            this.GridHeaderRow.Height = new GridLength(hfHeight);
            this.GridFooterRow.Height = new GridLength(hfHeight);
            this.grdColCaptureArea.Width = new GridLength(hfHeight);
            this.grdColVideoArea.Width = new GridLength(hfHeight);
            this.grdColRecordArea.Width = new GridLength(hfHeight);
            this.gridColQualityHeader.Width = new GridLength(hfHeight);
            this.gridColQualityLow.Width = new GridLength(hfHeight);
            this.gridColQualityHigh.Width = new GridLength(hfHeight);
            VideoPage.btnWidth = VideoPage.hfHeight * 1.83;
            this.grdColAreaEnd.Width = new GridLength(VideoPage.btnWidth);
            this.grdColAreaShare.Width = new GridLength(VideoPage.btnWidth * 0.75);
            this.grdColAreaRetry.Width = new GridLength(VideoPage.btnWidth);
            this.grdColAreaOK.Width = new GridLength(VideoPage.btnWidth);
            this.imgChange.Width = 80 / zoom_ratio;
            this.imgChange.Height = 80 / zoom_ratio;
            this.tbRecordTimeFull.Margin = new Thickness((4 / zoom_ratio));
            this.tbPlayTimeFull.Margin = new Thickness((4 / zoom_ratio));
        }

        /// <summary>
        /// A running recording is stopped first, so leaving for photo mode goes through the same
        /// stop-and-load path as the stop button.
        /// </summary>
        private void transitionToPhoto() {
            playerWindow.HidePreview();
            if (vMode == VideoControlMode.Recording) {
                stopRecord();
            }
            OwnerWindow.transitionToPhoto();
        }

        /// <summary>
        /// Same steps as transitionToPhoto, but hands over to the voice page.
        /// </summary>
        private void transitionToVoice() {
            playerWindow.HidePreview();
            if (vMode == VideoControlMode.Recording) {
                stopRecord();
            }
            OwnerWindow.transitionToVoice();
        }

        /// <summary>
        /// Stops a running recording, tells listeners the page was cancelled, then hides the player
        /// and owner windows. ok also ends here, so its data notification is followed by this
        /// cancel notification.
        /// </summary>
        private void close() {
            if (vMode == VideoControlMode.Recording) {
                stopRecord();
            }
            SendVideoInfoToWebA(null, null, null, null,true,null);
            playerWindow.Hide();
            OwnerWindow.Hide();
        }

        private void startCameraCaptureing() {
            //Win7でサムネイル画像取得が低解像度になるので、サムネイル取得前に解像度を再度設定
            ChangeResoulution();
            // The 1280x720 request matches the size that ChangeDevice asks for when switching
            // cameras.
            playerWindow.SetCameraResolution(1280, 720);
        }
        /// <summary>
        /// Does nothing when the player reports that it cannot switch cameras.
        /// </summary>
        private void ChangeDevice() {
            if (!playerWindow.IsCanChangeCam) {
                return;
            }
            playerWindow.ChangeDevice(1280, 720);
        }
        /// <summary>
        /// Changing quality only updates the limit and its label; startRecord reads the stream size
        /// and bit rate later.
        /// </summary>
        private void ChangeQualityMode(QualityMode mode) {
            qMode = mode;
            ChangeResoulution();
        }
        /// <summary>
        /// Example: Low sets 300 s and the label "00:00/05:00"; High sets 60 s and "00:00/01:00".
        /// </summary>
        private void ChangeResoulution() {
            switch (qMode) {
                case QualityMode.Low:
                    totalSeconds = 300;
                    break;
                case QualityMode.High:
                    totalSeconds = 60;
                    break;
            }
            tbRecordTimeFull.Text = string.Format("00:00/{0}", TimeSpan.FromSeconds(totalSeconds).ToString(@"mm\:ss"));
        }
        /// <summary>
        /// A tap on the flash overlay toggles the header and footer menus. Double taps and taps
        /// during a page transition are ignored.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {

            if (ViewUtil.IsDoubleTap()) {
                return;
            }

            if (isTransitioning) {
                return;
            }

            string name = ((FrameworkElement)sender).Name;

            switch (name) {
                case "flashArea":
                    ToggleMenu();
                    break;
                default:
                    break;
          }
        }
        /// <summary>
        /// One dispatcher for every image button, keyed on the element's Name. The
        /// isProcessingButton flag drops clicks that arrive while a handler is still running, such
        /// as during the wait loops in startRecord and stopRecord that call Utility.DoEvents. The
        /// finally block clears the flag even on the early returns.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {

            if (isProcessingButton) {
                return;
            }

            this.isProcessingButton = true;

            try {

                if (ViewUtil.IsDoubleTap()) {
                    return;
                }

                if (isTransitioning) {
                    return;
                }

                FrameworkElement fe = (FrameworkElement)sender;

                try {
                    switch (fe.Name) {

                        case "imgPicture":
                            // Set before DoEvents so that clicks pumped during the switch are
                            // rejected by the isTransitioning check. It is not cleared here, and
                            // the early return skips ChangeUiVisibility.
                            isTransitioning = true;
                            Utility.DoEvents();
                            transitionToPhoto();
                            return;
                        case "imgVoice":
                            isTransitioning = true;
                            Utility.DoEvents();
                            transitionToVoice();
                            return;
                        case "imgCancel":
                            close();
                            return;
                        case "imgChange":
                            ChangeDevice();
                            break;
                        case "imgStart":
                            startRecord();
                            break;
                        case "imgStop":
                            //クリック誤動作防止で動画記録中背景クリックで停止SEが発生するのを
                            //阻止する。
                            stopRecordClicked();
                            break;
                        case "imgPlay":
                            startPlay();
                            break;
                        case "imgPause":
                            pausePlay();
                            break;
                        case "imgRetry":
                           retry();
                            break;
                        case "imgOk":
                            ok();
                            break;
                        case "imgQualityLow":
                            ChangeQualityMode(QualityMode.Low);
                            break;
                        case "imgQualityHigh":
                            ChangeQualityMode(QualityMode.High);
                            break;
                        default:
                            break;
                        }
                } catch (System.Exception ex) {
                    // Any exception from an action is logged and shown to the user, and the UI is
                    // still refreshed below.
                    LOGGER.Error(ex.Message, ex);
                    messageWindow.Show(ex.Message);
                }
                // Recomputes which panels and buttons show for the vMode the action left behind.
                ChangeUiVisibility();

            } finally {
                this.isProcessingButton = false;
            }
        }

        /// <summary>
        /// Ignored until the recorded clip has opened in the player.
        /// </summary>
        private void retry() {
            LOGGER.Info("撮り直しボタン押下");

            //まだ動画生成中
            if (!isMediaPlayerReady) { 
                return;
            }
            //動画再生中でなく再生準備完了なら撮り直す
            retryRecording();
        }

        /// <summary>
        /// Returns the page to Ready: restarts the camera preview if it was hidden, stops playback
        /// and forgets both clip paths, so the next startRecord begins clean. It is also the
        /// fallback when startRecord times out.
        /// </summary>
        private void retryRecording() {

            //カメラのプレビュー表示を再開する
            if (playerWindow.wfhPictureBox.Visibility == System.Windows.Visibility.Hidden) {
                playerWindow.CameraStartpreview();
                playerWindow.ShowPreview();
            }

            // Pausing first puts a playing storyboard into Pause, so StopPlay then stops and
            // discards it.
            if (vMode == VideoControlMode.Playing) {
                pausePlay();
            }
            StopPlay();
            mediaFile = null;
            mp4MediaFile = null;
            isMediaPlayerReady = false;
            vMode = VideoControlMode.Ready;
        }

        /// <summary>
        /// Handles a tap on the share icon. The state is toggled through the launcher pipe unless
        /// sharing is locked and the user is not a teacher. The state is then read back, the icons
        /// follow the constructor's rules, and the page script is notified.
        /// </summary>
        private void shareImg(object sender, MouseButtonEventArgs e)
        {
            if (ViewUtil.IsScreenSharTap())
            {
                return;
            }
            bool sscheck_fx = false;
            bool lock_fx = false;
            if (App.launcherPipe != null)
            {
                // The lock flag is read before toggling, so a locked non-teacher leaves the state
                // unchanged and sees the lock icon.
                lock_fx = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                if (!lock_fx || OwnerWindow.baseWindow.loginDto.teacherFlag)
                {
                    App.launcherPipe.webSocket_ChangeScreenShareState();
                }
                sscheck_fx = App.launcherPipe.launcherLockFlgDto.screenShareState;
            }
            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {
                if (sscheck_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                if (lock_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else if (sscheck_fx)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            this.OwnerWindow.baseWindow.InvokeScriptScreenShar();
        }

        /// <summary>
        /// Submits the recording once. It needs the player ready and isCanPutMedia set, which only
        /// stopRecord does, and clearing the flag at once blocks a second submit. The MP4 is moved
        /// rather than copied into the contents folder for type 5, so mp4MediaFile no longer exists
        /// afterwards.
        /// </summary>
        private void ok() {
            LOGGER.Info("OKボタン押下");

            //まだ動画生成中
            if (!isMediaPlayerReady) {
                return;
            }
            //これ以上の「コマキレ」は禁止
            if(!isCanPutMedia) {
                return;
            }
            isCanPutMedia = false;

            //拡張子は半角英字でないとNG
            string videoMaterialName = Utility.GetGuid(true) + ".mp4";
            videoSavePath = FileUtil.getContentsFolderPath(videoMaterialName, 5, OwnerWindow.getLicenseCode());
            // The MP4 exists by now because imgOk stays disabled from the first MediaOpened until
            // the encode worker completes.
            System.IO.File.Move(mp4MediaFile, videoSavePath);

            //カメラのプレビュー表示を再開する
            if (playerWindow.wfhPictureBox.Visibility == System.Windows.Visibility.Hidden) {
                playerWindow.CameraStartpreview();
                playerWindow.ShowPreview();
            }

            // サムネイルファイル名
            string thumbnailName = Utility.GetGuid(true);
            // サムネイルファイル仮保存先
            string tmpPath = GetThumbnailTmpFile();
            // サイズ取得
            Size cameraSize = getCameraFrameSize();

            // The camera resolution was read above while the camera was still connected; the
            // thumbnail is then made from the raw clip after disconnecting.
            VideoUtil vu = new VideoUtil();
            playerWindow.HidePreview();
            playerWindow.DisconnectCamera();
            vu.CreateVideoThumbnailInstance(mediaFile, cameraSize.Width, cameraSize.Height, 0, tmpPath);

            // The byte size comes from the moved MP4 and is sent as text together with the
            // duration.
            FileInfo fi = new FileInfo(videoSavePath);
            long size = fi.Length;

            // 動画の再生時間を取得
            string duration = FileUtil.getMP4Duration(videoSavePath);

            // Listeners get the temporary thumbnail path; the copy into the contents folder for
            // type 4 follows.
            SendVideoInfoToWebA(videoMaterialName, thumbnailName, tmpPath, size.ToString(), false, duration);
            string thumbnaleFilePath = FileUtil.getContentsFolderPath(thumbnailName, 4, OwnerWindow.getLicenseCode());
            System.IO.File.Copy(tmpPath, thumbnaleFilePath);

            // モバイル出力連携用
            string userAgent = UpdateUserAgent();

            // Both contents are recorded with the tab-separated string from UpdateUserAgent: the
            // thumbnail as "4" and the video as "5", matching the folder types used above.
            NetUtil.SaveContentsTableData(thumbnailName, "4", thumbnaleFilePath,userAgent );
            NetUtil.SaveContentsTableData(videoMaterialName, "5", videoSavePath, userAgent);

            // The camera-roll copy runs in the background and reads videoSavePath, which is
            // already set. close then hides the page without waiting for the copy.
            copyWorker.RunWorkerAsync();

            close();
        }

        /// <summary>
        /// Starts a recording. A new temporary path and a capture profile, sized from the camera
        /// resolution and quality, are handed to CameraStartRecord. The method then polls IsRunning
        /// up to 200 times with 50 ms sleeps, about 10 seconds. Once running, it starts the
        /// stopwatch, timestamp and timer and enters Recording. If the count runs out, it stops and
        /// resets through stopRecord and retryRecording.
        /// </summary>
        private void startRecord() {

            LOGGER.Info("録画ボタン押下");

            //多重制御をしたった許して
            imgStart.IsEnabled = false;
            imgStop.IsEnabled = true;

            isFirstMediaOpen = true;

            mediaFile = FileUtil.getTempNewVideoFilePath();

            //videoSize プロファイルの解像度をカメラの解像度に合わせる
            Size cameraResolution = playerWindow.GetCameraCurrentResolution();
            Size videoResolution = GetStreamFrameSize(cameraResolution);

            //プロファイルを作成する
            string profile = "";
            PrxProfile prxProfile = new PrxProfile();
            prxProfile.change_video(videoResolution.Width, videoResolution.Height, VideoBitRate);
            prxProfile.change_audio(VoiceBitRate);
            profile = prxProfile.ProfileData();

            //プログレスバーの上限を更新

            sliderRecordTimeLine.Maximum = ((totalSeconds * 1000) + 500);
            // The maximum set just above is the limit plus 500 ms, e.g. 300 × 1000 + 500 = 300500
            // for Low; RecordTimer_Ticks stops recording automatically there.
            sliderRecordTimeLine.Value = 0;

            playerWindow.HidePreview();
            SoundUtil.PlayRecStartSound();
            //撮影スタートSE再生中はプレビューが動かない場合があるため、再生後に再度Show
            playerWindow.ShowPreview();
            playerWindow.CameraStartRecord(mediaFile, profile);

            stopwatch = new Stopwatch();

            for (int i = 0, rc = 200; i < rc; ++i)
            {
                //Runningに変わるまで待機
                if (playerWindow.IsRunning)
                {
                    stopwatch.Start();
                    startRecordTimeStamp = new DateTime(DateTime.Now.Ticks);
                    recordTimer.Start();
                    vMode = VideoControlMode.Recording;
                    break;
                }
                else
                {
                    //待機処理時間過ぎたら
                    if (i >= rc - 1)
                    {
                        stopRecord();
                        retryRecording();
                        break;
                    }
                    else
                    {
                        Utility.DoEvents();
                        Thread.Sleep(50);
                    }
                }
            }


        }
        /// <summary>
        /// Scales the camera frame to a fixed width while keeping its aspect ratio: 640 in High,
        /// 320 in Low. Example: a 1280x720 camera in Low gives a ratio of 320 / 1280 = 0.25 and a
        /// 320x180 frame. The preset heights of 480 and 240 are always replaced by the scaled
        /// height.
        /// </summary>
        private Size GetStreamFrameSize(Size camSize) {

            int videoWidth = 640;
            int videoHeight = 480;

            if (qMode == QualityMode.Low) {
                videoWidth = 320;
                videoHeight = 240;
            }

            double resize_ratio;
            resize_ratio = videoWidth / (double)camSize.Width;
            videoWidth = (int)(camSize.Width * resize_ratio);
            videoHeight = (int)(camSize.Height * resize_ratio);

            return new Size(videoWidth, videoHeight);
        }
        /// <summary>
        /// Stop presses within the first 1000 ms on the stopwatch are dropped, so a click right
        /// after the start cannot end the clip.
        /// </summary>
        private void stopRecordClicked() {
            LOGGER.Info("録画停止ボタン押下");

            if (stopwatch.ElapsedMilliseconds <= 1000 ){
                // 録画開始後、１秒以内に停止が押下されたら何もしない
                return;
            }
            stopRecord();
        }

        /// <summary>
        /// Ends the recording and prepares review. The camera is disconnected, isCanPutMedia is
        /// set, and startVideoPlay loads the raw clip. The loop then pumps messages every 50 ms
        /// until MediaOpened sets isMediaPlayerReady, and only after that is vMode set to Pause.
        /// </summary>
        private void stopRecord() {

            //多重制御をしたった許して
            imgStop.IsEnabled = false;
            imgStart.IsEnabled = true;

            recordTimer.Stop();
            stopwatch.Stop();
            playerWindow.HidePreview();
            playerWindow.DisconnectCamera();
            SoundUtil.PlayRecEndSound();
            isCanPutMedia = true;

            //再生準備
            startVideoPlay();
            while (!isMediaPlayerReady) {
                Utility.DoEvents();
                Thread.Sleep(50);
            }
            vMode = VideoControlMode.Pause;
        }

        /// <summary>
        /// Converts the raw clip with the bundled ffmpeg under the executable's middle\ffmpeg
        /// folder: H.264 video with the ultrafast preset at 30 fps, one audio channel, overwrite of
        /// any existing target (-y), and ffmpeg's own logging off. It blocks until the process
        /// exits, which is why it runs on encodeWorker, and only then publishes the output path to
        /// mp4MediaFile. A missing ffmpeg.exe throws before any process starts.
        /// </summary>
        private void encodeVideoFile() {

            string argFormt = " -y -i \"{0}\" -loglevel quiet -c:v libx264 -ac 1 -preset ultrafast -r 30 \"{1}\"";
            //ベースファイルパス
            StringBuilder appPath = new StringBuilder();
            appPath.Append(FileUtil.getExecutingDirector());
            appPath.Append("\\middle\\ffmpeg\\ffmpeg.exe");
            if (!System.IO.File.Exists(appPath.ToString())) {
                throw new System.Exception("動画エンコードできません。エンコード用コマンドファイルが存在しません。");
            }

            string mp4MediaFile = FileUtil.getTempMp4VideoFilePath();

            //引数作成
            string args = string.Format(argFormt, mediaFile , mp4MediaFile);

            //コマンド起動ログ
            LOGGER.Debug(string.Format("動画ファイル圧縮命令[{0}]", appPath));
            LOGGER.Debug(string.Format("動画ファイル圧縮引数[{0}]", args));

            // Output and error are redirected and read asynchronously, so both pipes drain while
            // WaitForExit blocks.
            Process process = new Process
            {
                StartInfo = 
                {
                    FileName = appPath.ToString(),
                    Arguments = args
                    , CreateNoWindow = true
                    , UseShellExecute = false
                    , RedirectStandardOutput = true
                    , RedirectStandardError = true
                }
            };

            //ストリームにコマンド結果が入った場合にハンドルするイベント登録
            process.OutputDataReceived += new DataReceivedEventHandler(OutputHandler);
            process.ErrorDataReceived += new DataReceivedEventHandler(ErrorHandler);

            //コマンド起動ログ
            LOGGER.Debug("動画圧縮コマンド実施");

            //プロセスを実行する
            process.Start();

            //イベントを登録する
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            //コマンド開始ログ
            LOGGER.Debug("動画圧縮コマンド実行終了まで待機");

            //プロセスが終了まで待つ
            process.WaitForExit();

            //コマンド完了ログ
            LOGGER.Debug("動画圧縮コマンド実行完了");

            //コマンド完了ログ
            LOGGER.Debug("動画圧縮コマンドプロセスを破棄する");

            process.Close();
            process.Dispose();

            LOGGER.Debug("動画圧縮ファイルパスを設定する");

            this.mp4MediaFile = mp4MediaFile;

        }

        /// <summary>
        /// Lines ffmpeg writes to standard output go to the debug log.
        /// </summary>
        private static void OutputHandler(Object o, DataReceivedEventArgs args) {
            //コマンドの出力をログに記載
            LOGGER.Debug(args.Data);
        }

        /// <summary>
        /// Standard error lines are logged at error level; args.Data is null once the stream
        /// closes.
        /// </summary>
        private static void ErrorHandler(Object o, DataReceivedEventArgs args) {
            //コマンドのエラーをログに記載
            LOGGER.Error(args.Data);
        }

        /// <summary>
        /// Runs every 50 ms while recording. Elapsed wall time fills the label and the slider. When
        /// it reaches the slider maximum, the timer stops itself and a stop click is simulated
        /// through Image_MouseDown, so the same guards, stop path and UI refresh apply. Example: in
        /// High mode the stop fires once 60500 ms have passed.
        /// </summary>
        private void RecordTimer_Ticks(object sender, EventArgs e) {
            var ts = DateTime.Now - startRecordTimeStamp;
            tbRecordTimeFull.Text = getTimeString(ts);
            double second = ts.TotalMilliseconds;
            if (second < sliderRecordTimeLine.Maximum) {
                sliderRecordTimeLine.Value = second;
            } else {
                sliderRecordTimeLine.Value = sliderRecordTimeLine.Maximum;
                ((DispatcherTimer)sender).Stop();
                Image_MouseDown(imgStop, null);
            }
        }

        private Size getCameraFrameSize() {
            return playerWindow.GetCameraCurrentResolution();
        }


        /// <summary>
        /// Names the thumbnail after the raw clip's file name plus ".jpeg" in the system temporary
        /// folder; the folder string is joined without adding a separator.
        /// </summary>
        private string GetThumbnailTmpFile()
        {
            return FileUtil.getSystemTemporaryFolder() + Path.GetFileName(mediaFile) + ".jpeg";
        }

        /// <summary>
        /// Example: 65 s elapsed in Low mode gives "01:05/05:00".
        /// </summary>
        private string getTimeString(TimeSpan ts) {
            return ts.ToString(@"mm\:ss") + "/" + TimeSpan.FromSeconds(totalSeconds).ToString(@"mm\:ss");
        }

        /// <summary>
        /// From Stop the timeline is rebuilt from the start; otherwise the paused storyboard
        /// resumes. Either way, a visible camera preview is hidden and disconnected.
        /// </summary>
        private void startPlay() {

            if (vMode == VideoControlMode.Stop) {
                InitMediaPlayer();
            } else {
                storyboard.Resume(this);
                vMode = VideoControlMode.Playing;
            }

            if (playerWindow.wfhPictureBox.Visibility == System.Windows.Visibility.Visible)
            {
                playerWindow.HidePreview();
                playerWindow.DisconnectCamera();
            }
        }

        /// <summary>
        /// Only a Playing storyboard is paused; other states are left unchanged.
        /// </summary>
        private void pausePlay() {
            if (vMode == VideoControlMode.Playing) {
                storyboard.Pause(this);
                vMode = VideoControlMode.Pause;
            }
        }

        /// <summary>
        /// The storyboard is discarded, so the next play or seek from Stop must call
        /// InitMediaPlayer again.
        /// </summary>
        private void StopPlay() {
            if (vMode == VideoControlMode.Playing || vMode == VideoControlMode.Pause) {
                storyboard.Stop(this);
                storyboard.Children.Clear();
                storyboard = null;
                vMode = VideoControlMode.Stop;
            }
        }

        /// <summary>
        /// Loads the clip, shows the menus if they are hidden, and pauses at once, leaving the clip
        /// ready in Pause.
        /// </summary>
        private void startVideoPlay() {
            InitMediaPlayer();

            if (!IsShowMenu()) {
                ToggleMenu();
            }
            //動画準備してから録画まで一時停止しておく
            pausePlay();
        }
        /// <summary>
        /// Builds a MediaTimeline on mediaFile that targets mediaElement by name, and begins it as
        /// controllable on this page. That lets the later Pause, Resume, Seek and Stop calls act on
        /// it with the same containing object. It sets vMode to Playing.
        /// </summary>
        private void InitMediaPlayer() {
            LOGGER.Debug("動画再生コントロールを初期化する");

            MediaTimeline timeline = new MediaTimeline(new Uri(mediaFile));
            timeline.CurrentTimeInvalidated += mediaTimeline_CurrentTimeInvalidated;
            Storyboard.SetTargetName(timeline, mediaElement.Name);

            storyboard = new Storyboard();

            storyboard.Children.Add(timeline);
            storyboard.Begin(this, true);
            vMode = VideoControlMode.Playing;
        }
        

        /// <summary>
        /// Raised each time the MediaElement opens the clip, including after each InitMediaPlayer
        /// rebuild. It records the total length, sets the slider range and marks the player ready.
        /// Only on the first open after startRecord does it reset the time text, lock OK and Retry
        /// at half opacity, and start encodeWorker.
        /// </summary>
        private void MediaOpened(object sender, RoutedEventArgs e) {
            var openFirst = isFirstMediaOpen;

            LOGGER.Debug("動画読込完了イベント開始");

            imgPlay.IsEnabled = true;

            if (mediaElement.NaturalDuration.HasTimeSpan) {
                TimeSpan ts = mediaElement.NaturalDuration.TimeSpan;
                totalPlayTime = ts.ToString(@"mm\:ss");
            }

            if (isFirstMediaOpen)
            {
                setTimeText(0, 0);
                isFirstMediaOpen = false;
            }

            LOGGER.Debug(string.Format("総再生時間[{0}]を設定する", totalPlayTime));

            if (mediaElement.Clock.NaturalDuration.HasTimeSpan) {
                sliderMediaTimeLine.Maximum = mediaElement.Clock.NaturalDuration.TimeSpan.TotalMilliseconds;
            }
            isMediaPlayerReady = true;
            // If the page is still Playing, startPlay's non-Stop branch resumes the storyboard and
            // drops the camera preview.
            if (vMode == VideoControlMode.Playing) {
                startPlay();
            }

            LOGGER.Debug("動画読込完了イベント完了");

            if (openFirst)
            {
                LOGGER.Debug("動画変換イベント開始");
                //flashwindowを表示している間はボタンを操作できない
                //（多重起動させるとffmepgプロセスが複数起動して辛い）
                imgOk.Opacity = 0.5;
                imgOk.IsEnabled = false;

                imgRetry.Opacity = 0.5;
                imgRetry.IsEnabled = false;

                this.messageLabel.Visibility = Visibility.Visible;            

                //非同期処理でエンコードを開始する
                encodeWorker.RunWorkerAsync();
            }
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e){
            encodeVideoFile();
        }

        /// <summary>
        /// Runs after encodeVideoFile finishes or throws; it unlocks OK and Retry and hides the
        /// progress message.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e){
            imgOk.Opacity = 1;
            imgOk.IsEnabled = true;
            imgRetry.Opacity = 1;
            imgRetry.IsEnabled = true;
            this.messageLabel.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Copies the saved MP4 to a new camera-roll path on the worker thread; any exception
        /// surfaces as e.Error in the completion handler.
        /// </summary>
        private void Worker_CopyWork(object sender, DoWorkEventArgs e){
            LOGGER.Debug("非同期コピー　開始");

            string basePath = this.videoSavePath;
            string cameraRoll = FileUtil.getCameraRollNewVideoFilePath();

            LOGGER.Debug("basePath：" + basePath);
            LOGGER.Debug("cameraRoll：" + cameraRoll);

            System.IO.File.Copy(basePath, cameraRoll);
        }

        /// <summary>
        /// A failed copy is only logged.
        /// </summary>
        private void Worker_CopyWorkerCompleted(object sender, RunWorkerCompletedEventArgs e){

            if(e.Error != null) {
                LOGGER.Debug("非同期コピー　失敗");
                LOGGER.Error(e.Error.Message);
            } else { 
                LOGGER.Debug("非同期コピー　終了");
            }
        }

        /// <summary>
        /// Keeps the slider and time label in step with playback unless the thumb is being dragged.
        /// The value written is kept in currentTimeLineValue so that
        /// sliderMediaTimeLine_ValueChanged can tell this update from a user seek. When the current
        /// time equals the natural duration exactly, playback stops, the menus are shown and the UI
        /// is refreshed.
        /// </summary>
        private void mediaTimeline_CurrentTimeInvalidated(object sender, EventArgs e) {
            if (storyboard != null) {
                //ユーザ操作中は反応しない
                if (isThumbDraging) {
                    return;
                }

                if (mediaElement.Clock.CurrentTime == null) {
                    return;
                }
                double milliseconds = mediaElement.Clock.CurrentTime.Value.TotalMilliseconds;
                sliderMediaTimeLine.Value = milliseconds;
                currentTimeLineValue = milliseconds;
                if (mediaElement.Clock.CurrentTime != null) {
                    if (mediaElement.Clock.NaturalDuration.HasTimeSpan) {
                        setTimeText(mediaElement.Clock.CurrentTime.Value.Minutes, mediaElement.Clock.CurrentTime.Value.Seconds);
                    }
                }
                if (mediaElement.NaturalDuration.HasTimeSpan) {
                    if (mediaElement.Clock.CurrentTime.Value.TotalMilliseconds == mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds) {
                        StopPlay();
                        if (!IsShowMenu()) {
                            ToggleMenu();
                        }
                        ChangeUiVisibility();
                    }
                }
            }
        }
        /// <summary>
        /// Example: (1, 5) gives "01:05/" followed by the total play time, such as "01:05/02:30".
        /// </summary>
        private void setTimeText(int minutes, int seconds) {
            string current = minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');
            tbPlayTimeFull.Text = current + "/" + totalPlayTime;
        }
        /// <summary>
        /// Blocks timeline-driven slider updates and seeks while the thumb moves.
        /// </summary>
        private void sliderMediaTimeLine_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e) {
            isThumbDraging = true;
        }
        /// <summary>
        /// Seeks once, to the point where the thumb was released.
        /// </summary>
        private void sliderMediaTimeLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {
            seekMediaTimeLine(sliderMediaTimeLine.Value);
            isThumbDraging = false;
        }
        /// <summary>
        /// Maps a click on the canvas to a slider position. Ten pixels, half the thumb image, are
        /// trimmed at each end, and the ratio is clamped to 0..1. Example: ActualWidth 220 and X
        /// 110 give left 100, width 200, ratio 0.5 and half of Maximum; X 5 gives 0. Setting Value
        /// then triggers the seek in sliderMediaTimeLine_ValueChanged.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e) {
            //画像変換エンコード中は操作不能に
            if (isTransitioning) {
                return;
            }

            System.Windows.Point p = e.GetPosition(canvasSlider);
            //左端と右端はタイマーのサムネイルイメージの画像の半分を引いた表示にする。
            //イメージの半分は10px
            double left = (p.X - 10) <= 0 ? 0 : p.X - 10;
            double width = canvasSlider.ActualWidth - 20;
            double ratio = (left / width) >= 1 ? 1 : (left / width);
            double milliseconds = sliderMediaTimeLine.Maximum * ratio;
            sliderMediaTimeLine.Value = milliseconds;
        }

        /// <summary>
        /// Last slider value written by the timeline handler; it stays -1 until playback first
        /// updates it.
        /// </summary>
        private double currentTimeLineValue = -1;
        /// <summary>
        /// Seeks on slider changes, except while dragging or when the change is the timeline's own
        /// update during play. While Playing it seeks to the old value; otherwise it seeks to the
        /// new one.
        /// </summary>
        private void sliderMediaTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            if (isThumbDraging) {
                return;
            }
            //再生中にMediaTimeLine_CurrentTimeInvalidatedイベントで値が更新された場合は何もしない
            if (e.OldValue == currentTimeLineValue && vMode == VideoControlMode.Playing) {
                return;
            }
            if (vMode == VideoControlMode.Playing) {
                seekMediaTimeLine(e.OldValue);
            } else {
                seekMediaTimeLine(e.NewValue);
            }
        }
        /// <summary>
        /// Seeks the storyboard from its beginning. From Stop it rebuilds and pauses, leaving vMode
        /// at Pause. Otherwise it pauses first and resumes afterwards only when vMode is Playing.
        /// </summary>
        private void seekMediaTimeLine(double value) {
            if (vMode == VideoControlMode.Stop) {
                InitMediaPlayer();
                pausePlay();
            } else {
                storyboard.Pause(this);
            }
            storyboard.Seek(this, TimeSpan.FromMilliseconds(value), TimeSeekOrigin.BeginTime);
            if (vMode == VideoControlMode.Playing) {
                storyboard.Resume(this);
            }
        }

        /// <summary>
        /// Shows each control only in its listed modes: header, quality panel, camera switch and
        /// start in Ready; record panel and stop while Recording; media and play panel in Pause,
        /// Playing and Stop, with play in Pause or Stop and pause in Playing. The highlighted
        /// quality background follows qMode.
        /// </summary>
        private void ChangeUiVisibility() {

            mediaElement.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Pause, VideoControlMode.Playing, VideoControlMode.Stop });
            HeaderGrid.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Ready});
            gridQualityPanel.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Ready});
            gridRecordPanel.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Recording});
            gridPlayPanel.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Pause, VideoControlMode.Playing ,VideoControlMode.Stop});

            imgChange.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Ready });
            imgStart.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Ready });
            imgStop.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Recording });
            imgPlay.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Pause ,VideoControlMode.Stop});
            imgPause.Visibility = getVisibility(new List<VideoControlMode>() { VideoControlMode.Playing });
            imgQualityLowBg.Visibility = getQualityBgVisibility(QualityMode.Low);
            imgQualityHighBg.Visibility = getQualityBgVisibility(QualityMode.High);

        }
        private Visibility getQualityBgVisibility(QualityMode mode) {
            if (qMode == mode) {
                return Visibility.Visible;
            } else {
                return Visibility.Hidden;
            }
        }
        private Visibility getVisibility(List<VideoControlMode> modeList) {
            if (modeList.Contains(vMode)) {
                return Visibility.Visible;
            } else {
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Fades the flash overlay from opaque to transparent over one second.
        /// </summary>
        private void FadeInFlashArea() {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = TimeSpan.FromSeconds(1);
            flashArea.BeginAnimation(OpacityProperty, animation);
        }
        /// <summary>
        /// Animates the header, quality panel and play panel heights over 300 ms between 0 and the
        /// current row heights, closing them if shown and opening them if hidden.
        /// </summary>
        private void ToggleMenu() {
            double milli = 300;
            Duration duration = new Duration(TimeSpan.FromMilliseconds(milli));
            DoubleAnimation headerAnime = IsShowMenu() ? new DoubleAnimation(GridHeaderRow.Height.Value, 0, duration) : new DoubleAnimation(0, GridHeaderRow.Height.Value, duration);
            DoubleAnimation footerAnime = IsShowMenu() ? new DoubleAnimation(GridFooterRow.Height.Value, 0, duration) : new DoubleAnimation(0, GridFooterRow.Height.Value, duration);
            HeaderGrid.BeginAnimation(HeightProperty, headerAnime);
            gridQualityPanel.BeginAnimation(HeightProperty, footerAnime);
            gridPlayPanel.BeginAnimation(HeightProperty, footerAnime);
        }
        /// <summary>
        /// Any header height other than exactly 0 counts as shown; the height animation holds its
        /// end value on the property.
        /// </summary>
        private bool IsShowMenu() {
            return !(HeaderGrid.Height == 0);
        }

        /// <summary>
        /// Builds the tab-separated string "OkuLink_FX", user id, token and selected class id,
        /// which is sent with both saved contents.
        /// </summary>
        private string UpdateUserAgent() {
            var loginDto = OwnerWindow.baseWindow.GetLoginDto();
            string data = loginDto.loginUserId + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto) + "\t" + loginDto.selectedClassId;

            return "OkuLink_FX" + "\t" + data;
        }
        
        /// <summary>
        /// Called by the launcher pipe when its values change. The work is posted to the page's
        /// dispatcher so that the icons change on the UI thread, using the constructor's rules with
        /// flags read fresh from the pipe.
        /// </summary>
        private void ValueChangeEvent()
        {
            //スレッド間でやり取りする場合はこの書き方で
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                bool sscheck_fx = false;
                bool lock_fx = false;
                if (App.launcherPipe != null)
                {
                    lock_fx = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                    sscheck_fx = App.launcherPipe.launcherLockFlgDto.screenShareState;
                }
                if (OwnerWindow.baseWindow.loginDto.teacherFlag)
                {
                    if (sscheck_fx)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Hidden;
                        imgShareIn.Visibility = System.Windows.Visibility.Visible;
                        imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        imgShare.Visibility = System.Windows.Visibility.Visible;
                        imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                        imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
                else
                {
                    if (lock_fx)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Hidden;
                        imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                        imgShareLock.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (sscheck_fx)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Hidden;
                        imgShareIn.Visibility = System.Windows.Visibility.Visible;
                        imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        imgShare.Visibility = System.Windows.Visibility.Visible;
                        imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                        imgShareLock.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }));
        }
    }
}
