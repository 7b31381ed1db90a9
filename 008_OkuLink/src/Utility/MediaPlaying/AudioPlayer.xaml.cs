/*
 * Plays an audio file in a WPF window, either from a cached contents file or after downloading the
 * URL into the temporary folder, then starts playback by simulating a press and release on
 * imgPlay. Playback runs through a Storyboard holding one MediaTimeline aimed at mediaElement;
 * mode tracks Stop, Playing and Pause, and storyboard is set by InitMediaElement and cleared by
 * MediaStop. The timeline's CurrentTimeInvalidated callback pushes the position into the slider
 * and time text, while slider drags, value changes and canvas clicks seek the storyboard. A
 * one-second timer collapses the control panel GridPlayVideo after more than three seconds without
 * input during playback, with KeepTimeStamp recording each input. The end image raises
 * CloseVoicePlayerA with the paused position or 0, then stops playback and closes the window.
 */
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace OkuLink.Utility.MediaPlaying
{
    /// <summary>
    /// AudioPlayer.xaml の相互作用ロジック
    /// </summary>
    public partial class AudioPlayer : Window
    {

        /// <summary>
        /// Stop means no storyboard is held; MediaPlay from Stop builds one, and MediaStop discards
        /// it and returns here.
        /// </summary>
        private enum PlayMode
        {
            Pause,
            Playing,
            Stop
        }

        /// <summary>
        /// Receives the slider position in milliseconds when the player is closed while paused,
        /// otherwise 0.
        /// </summary>
        public delegate void CloseVoicePlayer(double position);
        public event CloseVoicePlayer CloseVoicePlayerA;
        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private PlayMode mode;
        private string voiceId;
        private string mediaUrl;
        private string mediaFile;
        /// <summary>
        /// Start offset in milliseconds, applied once by seekfirstStartTime through
        /// seekMediaTimeLine, which reads it with TimeSpan.FromMilliseconds.
        /// </summary>
        private double firstStartTime;
        private bool isFirstStart;
        private Storyboard storyboard;
        private bool isThumbDraging;
        /// <summary>
        /// Captured in Window_Loaded after layout; ToggleMenu animates the panel up to this height
        /// when it is closed.
        /// </summary>
        private double FooterHeight;
        private DispatcherTimer changeUiTimer;
        private WebClient downloadClient;

        private double zoom_ratio;
        private double resolution_ratio;

        /// <summary>
        /// Last value the timeline callback wrote to the slider, so
        /// sliderMediaTimeLine_ValueChanged can recognise changes made by that callback; -1 until
        /// the first update.
        /// </summary>
        private double currentTimeLineValue = -1;
        /// <summary>
        /// Starting at MaxValue makes DateTime.Now minus this negative, so Timer_Tick cannot hide
        /// the panel before the first recorded input.
        /// </summary>
        private DateTime lastOperateTimeStamp = DateTime.MaxValue;
        private string licenseCode;

        private string totalTime;
        /// <summary>
        /// Image that got the last mouse down; Image_MouseUp acts only when the release lands on
        /// this same image.
        /// </summary>
        private Image ButtonImage;


        /// <summary>
        /// The timer starts at once, but Timer_Tick returns while GridPlayVideo has zero height,
        /// which the last line of the constructor sets.
        /// </summary>
        public AudioPlayer(string voiceId, string mediaUrl, double time, string licenseCode)
        {
            InitializeComponent();
            mode = PlayMode.Stop;
            this.voiceId = voiceId;
            this.mediaUrl = mediaUrl;
            this.firstStartTime = time;
            this.licenseCode = licenseCode;
            this.isFirstStart = true;
            this.downloadClient = new WebClient();
            // Handlers are attached before Window_Loaded can start a download through
            // DownloadMediaFile.
            downloadClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            downloadClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadPreogressChanged);
            changeUiTimer = new DispatcherTimer();
            changeUiTimer.Interval = new TimeSpan(0, 0, 1);
            changeUiTimer.Tick += new EventHandler(Timer_Tick);
            changeUiTimer.Start();
            GridPlayVideo.Height = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Must be read here, after layout, because ToggleMenu uses it as the open height.
            FooterHeight = GridRowFooter.ActualHeight;

            UiSizeChange();

            DownloadMediaFile();

        }

        /// <summary>
        /// Scales the menu ellipse and image by the window width over 1920; a 960 wide window gives
        /// 0.5, so a 60 wide ellipse becomes 30. Each call multiplies the sizes the controls
        /// currently hold.
        /// </summary>
        public void UiSizeChange()
        {
            zoom_ratio = Utility.GetZoomRatio();

            double w_ratio = this.ActualWidth / 1920;
            double h_ratio = this.ActualHeight / 1080;

            resolution_ratio = w_ratio;

            // Divides by the system zoom ratio, so a ratio of 1.25 gives a margin of 3.2.
            tbTime.Margin = new Thickness(4 / zoom_ratio);

            ellipseHamburgerMenu.Width = ellipseHamburgerMenu.Width * resolution_ratio;
            ellipseHamburgerMenu.Height = ellipseHamburgerMenu.Height * resolution_ratio;

            ellipseHamburgerMenu.Margin = new Thickness(
                    ellipseHamburgerMenu.Margin.Left * resolution_ratio);

            imgHamburgerMenu.Width = imgHamburgerMenu.Width * resolution_ratio;
            imgHamburgerMenu.Height = imgHamburgerMenu.Height * resolution_ratio;

            imgHamburgerMenu.Margin = new Thickness(
                imgHamburgerMenu.Margin.Left * resolution_ratio,
                imgHamburgerMenu.Margin.Top * resolution_ratio,
                0, 0);

            // Centres imgMike in a 380 by 380 area; a 1280 by 720 window gives side margins of 450
            // and top and bottom margins of 170.
            double margin_w = (this.ActualWidth - 380) / 2;
            double margin_h = (this.ActualHeight - 380) / 2;

            imgMike.Margin = new Thickness(margin_w, margin_h, margin_w, margin_h);
        }

        /// <summary>
        /// mediaファイルがキャッシュされているか確認してから動画をダウンロード
        /// </summary>
        private void DownloadMediaFile()
        {
            mediaFile = FileUtil.getContentsFolderPath(voiceId, 6, licenseCode);
            if (System.IO.File.Exists(mediaFile))
            {
                // Simulated press and release: MouseDown stores imgPlay in ButtonImage so
                // MouseUp's equality check passes. Neither handler reads the event args, so null
                // is accepted.
                Image_MouseDown(imgPlay, null);
                Image_MouseUp(imgPlay, null);
                return;
            }
            string savePath = FileUtil.getSystemTemporaryFolder() + voiceId;
            // mediaFile is switched to the download target so InitMediaElement opens the
            // downloaded copy.
            mediaFile = savePath;
            this.downloadClient.DownloadFileAsync(new Uri(this.mediaUrl, UriKind.Absolute), savePath);
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download is logged and playback is not started; otherwise the same
            // simulated play press as the cached path follows.
            if (e.Cancelled)
            {
                LOGGER.Debug("動画ファイルダウンロードに失敗しました。", e.Error);
                return;
            }
            Image_MouseDown(imgPlay, null);
            Image_MouseUp(imgPlay, null);
        }

        private void DownloadPreogressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Console.WriteLine(e.ProgressPercentage);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stores the image for comparison in Image_MouseUp and counts as an input for the
            // panel timer.
            ButtonImage = (Image)sender;
            KeepTimeStamp();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Image image = (Image)sender;

            if (!image.Equals(ButtonImage))
            {
                return;
            }

            // Dispatches by the XAML name; any other name returns without refreshing the buttons
            // or the timestamp.
            switch (image.Name)
            {
                case "imgPlay":
                    MediaPlay();
                    break;
                case "imgPause":
                    MediaPause();
                    break;
                case "imgEnd":
                    End();
                    break;
                default:
                    return;
            }
            ChangeUIVisibility();
            KeepTimeStamp();
        }

        /// <summary>
        /// 音声再生/継続
        /// </summary>
        private void MediaPlay()
        {
            //停止中
            if (mode == PlayMode.Stop)
            {
                // From Stop, a fresh storyboard is built and begun; otherwise the existing one is
                // resumed.
                InitMediaElement();
                return;
            }

            //一時停止中
            storyboard.Resume(this);
            mode = PlayMode.Playing;
        }

        /// <summary>
        /// 動画の一時停止
        /// </summary>
        private void MediaPause()
        {
            //再生中のみ可能
            if (mode == PlayMode.Playing)
            {
                storyboard.Pause(this);
                mode = PlayMode.Pause;
            }
        }

        /// <summary>
        /// 動画は終了して、VideoPlayerを閉じます。
        /// </summary>
        private void End()
        {
            // When paused, the slider position is reported so the caller can resume there; in
            // every other mode 0 is reported.
            if (mode == PlayMode.Pause)
            {
                this.CloseVoicePlayerA(sliderMediaTimeLine.Value);
            }
            else
            {
                //動画MediaElement 一時停止
                if (mode == PlayMode.Playing)
                {
                    MediaPause();
                }
                this.CloseVoicePlayerA(0);
            }
            MediaStop(); //loadedBehaviorが自動で再生されてしまう対策
            // Stopping the timer keeps Timer_Tick from calling ToggleMenu on a closed window.
            changeUiTimer.Stop();
            Close();
        }

        /// <summary>
        /// 動画停止 
        /// </summary>
        private void MediaStop()
        {
            // Only acts when a storyboard exists; clearing it to null makes later timeline
            // callbacks skip their work.
            if (mode == PlayMode.Playing || mode == PlayMode.Pause)
            {
                storyboard.Stop(this);
                storyboard.Children.Clear();
                storyboard = null;
                mode = PlayMode.Stop;
            }
        }

        /// <summary>
        /// MediaElementの初期化
        /// </summary>
        private void InitMediaElement()
        {
            MediaTimeline mediaTimeline = new MediaTimeline(new Uri(mediaFile));
            mediaTimeline.CurrentTimeInvalidated += new EventHandler(mediaTimeline_CurrentTimeInvalidated);
            // Resolved by name in this window's name scope, which is why Begin and the other calls
            // pass this.
            Storyboard.SetTargetName(mediaTimeline, mediaElement.Name);
            storyboard = new Storyboard();
            storyboard.Children.Add(mediaTimeline);
            // Begun as controllable so that Pause, Resume, Seek and Stop with the same containing
            // object can act on it later.
            storyboard.Begin(this, true);
            mode = PlayMode.Playing;
        }

        /// <summary>
        /// 動画オープン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                imgPlay.IsEnabled = true;
                // Formatted from the Minutes and Seconds components, so a 75 second file gives
                // 01:15.
                TimeSpan myTime = mediaElement.NaturalDuration.TimeSpan;
                StringBuilder sb = new StringBuilder();
                sb.Append(myTime.Minutes.ToString().PadLeft(2, '0'));
                sb.Append(":");
                sb.Append(myTime.Seconds.ToString().PadLeft(2, '0'));
                totalTime = sb.ToString();
                // 総再生時間を設定
                if (mediaElement.Clock.NaturalDuration.HasTimeSpan)
                {
                    // The slider runs in milliseconds, so that 75 second file gives a maximum of
                    // 75000, matching the values used by seeks.
                    sliderMediaTimeLine.Maximum =
                            mediaElement.Clock.NaturalDuration.TimeSpan.TotalMilliseconds;

                }
                seekfirstStartTime();
            }
            catch (Exception ex)
            {
                // NaturalDuration.TimeSpan throws when the duration has no time span; that and
                // other errors are only logged.
                LOGGER.Error(ex.Message, ex);
            }
        }

        private void MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            LOGGER.Error(e.ErrorException.Message, e.ErrorException);
        }

        /// <summary>
        /// 最初の再生時 午前時からスタートしたい場合があるので
        /// 最初のスタート時だけの処理
        /// </summary>
        private void seekfirstStartTime()
        {
            // Runs only once, on the first open. InitMediaElement has already set Playing, so the
            // seek pauses, seeks and resumes before MediaPlay resumes again.
            if (isFirstStart)
            {
                seekMediaTimeLine(firstStartTime); // 開始地点まで
                isFirstStart = false;
                MediaPlay(); // 再生開始
                Thread.Sleep(300); //シーンの頭に持っていくので、UIのチラツキを防止する為
                mediaElement.Visibility = Visibility.Visible;
                KeepTimeStamp();
                // The panel starts at zero height, so this toggle opens it, and KeepTimeStamp
                // gives the user three seconds before the timer hides it.
                ToggleMenu();
            }
        }

        /// <summary>
        /// 各フレームごとに起動 時刻表示の変更と、時刻シーク制御変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mediaTimeline_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            if (storyboard != null)
            {
                // 画流しシーク変更中つまみドラッグでの変更は、
                // ここでのシストの制御は無し
                if (isThumbDraging)
                {
                    return;
                }
                // CurrentTime is null while the clock is not active, and the steps below read its
                // value.
                if (mediaElement.Clock.CurrentTime == null)
                {
                    return;
                }
                // メディアの時刻をつまみに設定
                double value = mediaElement.Clock.CurrentTime.Value.TotalMilliseconds;
                sliderMediaTimeLine.Value = value;
                // Set after the slider assignment, so during the ValueChanged that assignment
                // raises, currentTimeLineValue still holds the previous update's value, which
                // equals OldValue.
                currentTimeLineValue = value;
                // 再生時間を表示
                if (mediaElement.Clock.CurrentTime.HasValue)
                {
                    if (mediaElement.Clock.NaturalDuration.HasTimeSpan)
                    {
                        setTimeText(mediaElement.Clock.CurrentTime.Value.Minutes,
                            mediaElement.Clock.CurrentTime.Value.Seconds);
                    }
                }
                // メディア終端に達した
                if (mediaElement.NaturalDuration.HasTimeSpan)
                {
                    // Exact equality with the duration in milliseconds detects the end; the
                    // storyboard is then released and the panel shown with the play button.
                    if (mediaElement.Clock.CurrentTime.Value.TotalMilliseconds == mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds)
                    {
                        MediaStop();
                        ShowHeaderAndFooter();
                        ChangeUIVisibility();
                    }
                }
            }
        }

        /// <summary>
        /// 残り再生時刻を更新する
        /// </summary>
        /// <param name="minutes">現時刻の「分」</param>
        /// <param name="seconds">現時刻の「秒」</param>
        private void setTimeText(int minutes, int seconds)
        {
            // Minutes 1 and seconds 5 with a total of 02:30 give 01:05/02:30.
            String currentTime =
                    minutes.ToString().PadLeft(2, '0') + ":" + seconds.ToString().PadLeft(2, '0');

            tbTime.Text = currentTime + "/" + totalTime;
        }

        /// <summary>
        /// つまみドラッグ開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderMediaTimeLine_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // オブジェクトのドラッグ操作が開始されたことを通知するイベント
            isThumbDraging = true;
        }

        /// <summary>
        /// つまみドラッグ終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sliderMediaTimeLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Seeks to the slider's final position; while the flag was set, the timeline callback
            // and ValueChanged left the slider alone.
            seekMediaTimeLine(sliderMediaTimeLine.Value);
            isThumbDraging = false;
        }

        /// <summary>
        /// スライダーの位置でメディアの再生位置を変更する
        /// </summary>
        /// <param name="value"></param>
        private void seekMediaTimeLine(double value)
        {
            // 再生停止時は、一旦見えないように再生を開始する
            if (mode == PlayMode.Stop)
            {
                // From Stop, MediaPlay builds the storyboard and MediaPause leaves it paused with
                // mode Pause, so no Resume follows the seek.
                MediaPlay();
                MediaPause();
            }
            else
            {
                storyboard.Pause(this);
            }
            // Offset measured from the timeline's start; a paused storyboard stays paused, a
            // playing one is resumed.
            storyboard.Seek(this, TimeSpan.FromMilliseconds(value), TimeSeekOrigin.BeginTime);
            if (mode == PlayMode.Playing)
            {
                storyboard.Resume(this);
            }
        }

        private void sliderMediaTimeLine_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (isThumbDraging)
            {
                return;
            }
            // 画像をシークした回数が不要、mediaTimeline_CurrentTimeInvalidatedと衝突しているのを防ぎたい。
            // つまみの移動による、OldValue NewValue　の差異のみ変更処理を行う
            if (e.OldValue == currentTimeLineValue && mode == PlayMode.Playing)
            {
                return;
            }
            if (mode == PlayMode.Playing)
            {
                seekMediaTimeLine(e.OldValue);
            }
            else
            {
                seekMediaTimeLine(e.NewValue);
            }
            KeepTimeStamp();
        }

        /// <summary>
        /// CanvasMouseDownした位置にシークする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(canvasSlider);
            // Leaves a 10 pixel inset at each end; a click at 210 on a 420 wide canvas gives 200
            // over 400, ratio 0.5, and with a maximum of 75000 a seek value of 37500. Clicks in
            // the left inset clamp to 0 and the ratio is capped at 1.
            double x = (p.X - (10) <= 0) ? 0 : p.X - (10);
            double width = canvasSlider.ActualWidth - (20);
            double width_ratio = x / width >= 1 ? 1 : (x / width);

            double seek_time = sliderMediaTimeLine.Maximum * width_ratio;

            // Setting the slider value hands the seek to sliderMediaTimeLine_ValueChanged.
            sliderMediaTimeLine.Value = seek_time;
            KeepTimeStamp();
        }


        /// <summary>
        /// 実機のシーンのチラツキを防止するために、動画のVisibleをこっちで設置する
        /// </summary>
        private void ChangeUIVisibility()
        {
            switch (mode)
            {
                case PlayMode.Pause:
                    // The play image is shown in every mode except Playing, where the pause image
                    // replaces it.
                    imgPlay.Visibility = Visibility.Visible;
                    imgPause.Visibility = Visibility.Collapsed;
                    break;
                case PlayMode.Playing:
                    imgPlay.Visibility = Visibility.Collapsed;
                    imgPause.Visibility = Visibility.Visible;
                    break;
                case PlayMode.Stop:
                    imgPlay.Visibility = Visibility.Visible;
                    imgPause.Visibility = Visibility.Collapsed;
                    break;
            }

            // ストーリーボードを再生
            if (mode == PlayMode.Playing)
            {
                btnPlay.PerformClick();
            }
            else
            {
                btnStop.PerformClick();
            }
        }

        /// <summary>
        /// ハンバーガーメニュー 表示非表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void flashArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleMenu();
        }

        /// <summary>
        /// ハンバーガーメニュー表示非表示
        /// </summary>
        private void ToggleMenu()
        {
            // An open or half-open panel collapses from its current height; only a fully closed
            // one opens, from 0 to FooterHeight, over 300 ms.
            double animationMillisec = 300;
            Duration duration = new Duration(TimeSpan.FromMilliseconds(animationMillisec));
            double height = GridPlayVideo.ActualHeight;
            DoubleAnimation heightAnimation;
            if (height == 0)
            {
                heightAnimation = new DoubleAnimation(0, FooterHeight, duration);
            }
            else
            {
                heightAnimation = new DoubleAnimation(height, 0, duration);
            }

            // The animation keeps its end value, overriding the Height of 0 set in the
            // constructor.
            GridPlayVideo.BeginAnimation(DockPanel.HeightProperty, heightAnimation);
            // Resetting the timestamp keeps Timer_Tick from toggling again while the 300 ms
            // collapse still leaves a nonzero height.
            KeepTimeStamp();
        }

        /// <summary>
        /// パネルが部分的でも表示されている場合=> true
        /// パネルが完全に消えているとき
        /// Header と Footer GridRowDifinition.Height -> 自動
        /// </summary>
        /// <returns></returns>
        private bool isPanelShowing()
        {
            return GridPlayVideo.ActualHeight > 0;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // パネルが出ていいない場合は、処理を行わない
            if (GridPlayVideo.ActualHeight <= 0)
            {
                return;
            }

            // タブレットを操作している時は、何もしない
            if (isThumbDraging) return;

            //循環再生中の場合、3秒何もしないで放置するとパネルを非表示にする
            if (mode == PlayMode.Playing)
            {
                // With the last input at 10.0 s, the ticks at 11, 12 and 13 s leave the panel, and
                // the tick at 14 s, four seconds later, hides it.
                if ((DateTime.Now - lastOperateTimeStamp).TotalSeconds > 3)
                {
                    //UIを元に戻す
                    ToggleMenu();
                }
            }
        }

        /// <summary>
        /// 最後のタップを記録 Timerとのタイミング競合を防ぐ
        /// </summary>
        private void KeepTimeStamp()
        {
            // Read by Timer_Tick to measure the idle time before hiding the panel.
            lastOperateTimeStamp = new DateTime(DateTime.Now.Ticks);
        }

        //再生を始める前に画面上部下部を表示しておく
        private void ShowHeaderAndFooter()
        {
            // Only ever opens the panel; a panel that is showing, even in part, is left as it is.
            if (isPanelShowing())
            {
                return;
            }
            ToggleMenu();
        }
    }
}
