/*
 * A WPF window that plays one video, from the local contents file or from a copy downloaded to the
 * temp folder, through a Storyboard whose MediaTimeline targets mediaElement. The mode field
 * (Stop, Playing, Pause) decides what play, pause, seek and stop do: InitMediaElement builds a
 * fresh storyboard and MediaStop throws it away. When the media opens, playback seeks to the
 * requested start time, the picture is rotated and the footer panel slides open. Clock ticks drive
 * the slider and time text, and a one-second timer hides the panel after more than three idle
 * seconds of playback. Closing raises CloseVideoPlayerA with the position and, when paused, a
 * thumbnail path.
 */
using log4net;
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace OkuLink.Utility.MediaPlaying
{
    public partial class MediaPlayer : Window
    {
        private enum PlayMode { Pause, Playing, Stop };
        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised by End just before the window closes. When paused it passes the slider position
        /// in milliseconds and a temp JPEG path, otherwise 0 and an empty string.
        /// </summary>
        public delegate void CloseVideoPlayer(double position, String filename);
        public event CloseVideoPlayer CloseVideoPlayerA;

        /// <summary>
        /// Starts as Stop. It is changed only by InitMediaElement, the resume branch of MediaPlay,
        /// MediaPause and MediaStop.
        /// </summary>
        private PlayMode mode;
        private String thumbId;
        private String videoId;
        private String mediaUrl;
        private String mediaFile;

        private double playerAngle;
        /// <summary>
        /// Start position in milliseconds, applied once by seekfirstStartTime. isFirstStart then
        /// turns false so that no later MediaOpened seeks again.
        /// </summary>
        private double firstStartTime;
        private bool isFirstStart;

        private Storyboard storyboard;
        private bool isThumbDraging;
        /// <summary>
        /// Height of the footer row, read at load. ToggleMenu animates GridPlayVideo between 0 and
        /// this value.
        /// </summary>
        private double FooterHeight;
        /// <summary>
        /// Last slider value written from the media clock, which sliderMediaTimeLine_ValueChanged
        /// uses to tell clock updates from user changes. It starts at -1, so no slider value can
        /// match it before playback.
        /// </summary>
        private double currentTimeLineValue = -1;
        /// <summary>
        /// Image that got the last mouse-down. Image_MouseUp acts only when the button is released
        /// on this same image, so dragging off a button cancels the press.
        /// </summary>
        private System.Windows.Controls.Image ButtonImage;
        private DispatcherTimer changeUiTimer;
        private WebClient downloadClient;

        private double zoom_ratio;
        private double resolution_ratio;

        private String licenseCode;

        private String totalTime;
        /// <summary>
        /// Stays MaxValue until the first KeepTimeStamp call. Now minus MaxValue is negative, so
        /// the auto-hide check in Timer_Tick cannot pass before then.
        /// </summary>
        private DateTime lastOperateTimeStamp = DateTime.MaxValue;

        public MediaPlayer(String thumbId, String videoId, String mediaUrl, double time, double angle, String licenseCode)
        {
            InitializeComponent();

            this.mode = PlayMode.Stop;

            this.thumbId = thumbId;
            this.videoId = videoId;
            this.mediaUrl = mediaUrl;

            this.firstStartTime = time;
            this.playerAngle = angle;

            this.licenseCode = licenseCode;

            this.isFirstStart = true;

            downloadClient = new WebClient();
            downloadClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
            downloadClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(DownloadPreogressChanged);

            // The timer ticks on the UI thread every second for the whole life of the window and
            // is stopped only in End.
            changeUiTimer = new System.Windows.Threading.DispatcherTimer();
            changeUiTimer.Interval = new System.TimeSpan(0, 0, 1);
            changeUiTimer.Tick += new System.EventHandler(Timer_Tick);
            changeUiTimer.Start();

            // The panel starts collapsed, so the first ToggleMenu call sees height 0 and slides it
            // open.
            GridPlayVideo.Height = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualHeight is only known after layout, so it is read here rather than in the
            // constructor.
            this.FooterHeight = GridRowFooter.ActualHeight;

            UiSizeChange();

            DownloadMediaFile();
        }

        /// <summary>
        /// Scales fixed-size elements by window width against a 1920-pixel design width: at 1280
        /// wide the ratio is about 0.667, so a 60-wide ellipse becomes 40. The sizes are multiplied
        /// in place, so each call scales the current values, not the XAML ones. The time margin is
        /// 4 divided by the zoom ratio, for example 2 at zoom 2.
        /// </summary>
        public void UiSizeChange()
        {
            zoom_ratio = Utility.GetZoomRatio();
            resolution_ratio = this.ActualWidth / 1920;

            tbTime.Margin = new Thickness((4 / zoom_ratio));

            ellipseHamburgerMenu.Width = ellipseHamburgerMenu.Width * resolution_ratio;
            ellipseHamburgerMenu.Height = ellipseHamburgerMenu.Height * resolution_ratio;
            // Only the left margin is read, and it is applied to all four sides.
            ellipseHamburgerMenu.Margin = new Thickness(ellipseHamburgerMenu.Margin.Left * resolution_ratio);

            imgHamburgerMenu.Width = imgHamburgerMenu.Width * resolution_ratio;
            imgHamburgerMenu.Height = imgHamburgerMenu.Height * resolution_ratio;
            imgHamburgerMenu.Margin = new Thickness(imgHamburgerMenu.Margin.Left * resolution_ratio, imgHamburgerMenu.Margin.Top * resolution_ratio, 0, 0);

        }

        /// <summary>
        /// If the local contents file exists it is opened at once. Otherwise it is downloaded
        /// asynchronously and the media is opened from DownloadFileCompleted.
        /// </summary>
        private void DownloadMediaFile()
        {
            mediaFile = FileUtil.getContentsFolderPath(videoId, 5, licenseCode);

            if (System.IO.File.Exists(mediaFile))
            {
                InitMediaElement();
            }
            else
            {
                // No separator is added, so the temp folder path and videoId are joined as they
                // are.
                String t = FileUtil.getSystemTemporaryFolder() + videoId;
                // The download goes to the temp folder, and InitMediaElement opens it from there.
                mediaFile = t;
                downloadClient.DownloadFileAsync(new Uri(mediaUrl, UriKind.Absolute), t);
            }
        }

        /// <summary>
        /// Runs when the async download ends. A cancelled download is logged and nothing plays;
        /// otherwise the temp file set in DownloadMediaFile is opened.
        /// </summary>
        private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                LOGGER.Error("動画ファイルダウンロードに失敗しました。", e.Error);
            }
            else
            {
                InitMediaElement();
            }
        }

        private void DownloadPreogressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Console.WriteLine(e.ProgressPercentage);
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.ButtonImage = (System.Windows.Controls.Image)sender;
            KeepTimeStamp();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Image i = (System.Windows.Controls.Image)sender;
            if(!i.Equals(this.ButtonImage))
            {
                return;
            }

            // The cases match the XAML image names. Any other image returns before the UI update
            // and the timestamp.
            switch (i.Name)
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
        /// From Stop this builds a new storyboard and starts from the beginning, and
        /// InitMediaElement sets Playing. From Pause or Playing it resumes the existing storyboard.
        /// </summary>
        private void MediaPlay()
        {
            if( this.mode == PlayMode.Stop)
            {
                InitMediaElement();
            }
            else
            {
                storyboard.Resume(this);
                this.mode = PlayMode.Playing;
            }
           
        }

        /// <summary>
        /// Acts only while Playing, so pausing when already paused or stopped does nothing.
        /// </summary>
        private void MediaPause()
        {
            if (this.mode == PlayMode.Playing)
            {
                storyboard.Pause(this);
                this.mode = PlayMode.Pause;
            }
        }
        /// <summary>
        /// Rotates by playerAngle. For angles that are not a multiple of 180, such as 90, width and
        /// height swap on screen, so the frame is scaled by height/width times zoom_ratio: a
        /// 1920x1080 video at zoom 1 is scaled to 0.5625. NaturalVideoWidth is only known once the
        /// media is open, which is why this runs from seekfirstStartTime.
        /// </summary>
        private void TransformRotate()
        {
            TransformGroup tg = new TransformGroup();

            RotateTransform rotateTransform = new RotateTransform(playerAngle);
            tg.Children.Add(rotateTransform);

            ScaleTransform st = new ScaleTransform();
            if (playerAngle % 180 == 0)
            {
                st.ScaleX = 1;
                st.ScaleY = 1;
            }
            else
            {
                double zoomRatio =  ((double)this.mediaElement.NaturalVideoHeight / (double)this.mediaElement.NaturalVideoWidth) * zoom_ratio;
                st.ScaleX = zoomRatio;
                st.ScaleY = zoomRatio;
            }
            tg.Children.Add(st);

            this.mediaElement.RenderTransform = tg;
        }
        /// <summary>
        /// The event is raised before MediaStop drops the storyboard and before the window closes.
        /// When Playing, the video is paused first and the position is reported as 0.
        /// </summary>
        private void End()
        {
            if (mode == PlayMode.Pause)
            {
                String tempFileName = GetNowThumbnailToWeb();
                CloseVideoPlayerA(this.sliderMediaTimeLine.Value, tempFileName);
            }
            else
            {
                if (mode == PlayMode.Playing)
                {
                    MediaPause();
                }
                CloseVideoPlayerA(0, string.Empty);
            }
            MediaStop();
            changeUiTimer.Stop();
            this.Close();
        }

        /// <summary>
        /// Builds a timestamped .jpeg path in the temp folder and has VideoUtil write the frame at
        /// the slider position, in milliseconds, at the video's natural size. The path goes back to
        /// End for the close event.
        /// </summary>
        private String GetNowThumbnailToWeb()
        {
            String tempFileName = FileUtil.getSystemTemporaryFolder() + FileUtil.getTimeStampFileName() + ".jpeg";

            VideoUtil.CreateVideoThumbnail(mediaFile, mediaElement.NaturalVideoWidth, mediaElement.NaturalVideoHeight, sliderMediaTimeLine.Value, tempFileName);

            return tempFileName;  
        }

        /// <summary>
        /// Tears down only when a storyboard exists (Playing or Pause). Setting storyboard to null
        /// means the next play must go through InitMediaElement.
        /// </summary>
        private void MediaStop()
        {
            if((mode == PlayMode.Playing) || (mode == PlayMode.Pause))
            {
                storyboard.Stop(this);
                storyboard.Children.Clear();
                storyboard = null;
                mode = PlayMode.Stop;
            }
        }

        /// <summary>
        /// Begins the storyboard as controllable (the true argument) with this window as the
        /// containing object, so the later Pause, Resume, Seek and Stop calls work on it. mode
        /// becomes Playing at once, before MediaOpened fires.
        /// </summary>
        private void InitMediaElement()
        {
            MediaTimeline mediaTimeline = new MediaTimeline(new Uri(mediaFile));
            mediaTimeline.CurrentTimeInvalidated += new System.EventHandler(mediaTimeline_CurrentTimeInvalidated);

            Storyboard.SetTargetName(mediaTimeline, this.mediaElement.Name);
            this.storyboard = new Storyboard();
            this.storyboard.Children.Add(mediaTimeline);
            this.storyboard.Begin(this, true);

            this.mode = PlayMode.Playing;
        }

        /// <summary>
        /// Enables play, formats the length as mm:ss into totalTime and sets the slider maximum in
        /// milliseconds, then does the first-start work. Only Minutes and Seconds are used, so
        /// 1h05m30s shows as 05:30. Any exception, such as NaturalDuration having no TimeSpan, is
        /// logged at debug level and swallowed.
        /// </summary>
        private void MediaOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                this.imgPlay.IsEnabled = true;

                TimeSpan totalDuration = mediaElement.NaturalDuration.TimeSpan;
                StringBuilder builder = new StringBuilder();
                builder.Append(totalDuration.Minutes.ToString().PadLeft(2, '0'));
                builder.Append(":");
                builder.Append(totalDuration.Seconds.ToString().PadLeft(2, '0'));
                this.totalTime = builder.ToString();

                if (mediaElement.Clock.NaturalDuration.HasTimeSpan)
                {
                    this.sliderMediaTimeLine.Maximum = mediaElement.Clock.NaturalDuration.TimeSpan.TotalMilliseconds;
                }
                seekfirstStartTime();
                ChangeUIVisibility();
            }
            catch(Exception ex)
            {
                LOGGER.Debug(ex.Message, ex);
            }
        }

        private void MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            LOGGER.Debug(e.ErrorException.Message, e.ErrorException);
        }

        /// <summary>
        /// Runs only on the first open. mode is already Playing, so the seek pauses, seeks and
        /// resumes, and MediaPlay resumes again. The 300 ms Sleep blocks the UI thread before the
        /// video is shown. After that, the idle clock is reset, rotation is applied and the panel
        /// is opened from height 0.
        /// </summary>
        private void seekfirstStartTime()
        {
            if (isFirstStart)
            {
                seekMediaTimeLine(this.firstStartTime);
                isFirstStart = false;

                MediaPlay();
                System.Threading.Thread.Sleep(300);
                mediaElement.Visibility = Visibility.Visible;

                KeepTimeStamp();
                TransformRotate();

                ToggleMenu();
            }
        }

        /// <summary>
        /// Copies the clock position into the slider unless the thumb is being dragged, so the two
        /// do not fight. The clock position is treated as the end only when it equals the natural
        /// duration exactly; then the storyboard is dropped, the panel is shown and the play button
        /// returns.
        /// </summary>
        private void mediaTimeline_CurrentTimeInvalidated(System.Object sender, System.EventArgs e)
        {
            if (storyboard != null)
            {
                if (this.isThumbDraging)
                {
                    return;
                }

                // CurrentTime is a nullable TimeSpan, and it is null while the clock is not
                // active.
                if (this.mediaElement.Clock.CurrentTime == null)
                {
                    return;
                }
                double value = this.mediaElement.Clock.CurrentTime.Value.TotalMilliseconds;
                sliderMediaTimeLine.Value = value;
                this.currentTimeLineValue = value;

                if (this.mediaElement.Clock.CurrentTime.HasValue)
                {
                    if (this.mediaElement.Clock.NaturalDuration.HasTimeSpan)
                    {
                        setTimeText(this.mediaElement.Clock.CurrentTime.Value.Minutes, this.mediaElement.Clock.CurrentTime.Value.Seconds);
                    }
                }

                if (this.mediaElement.NaturalDuration.HasTimeSpan)
                {
                    if (this.mediaElement.Clock.CurrentTime.Value.TotalMilliseconds == this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds)
                    {
                        MediaStop();
                        ShowHeaderAndFooter();
                        ChangeUIVisibility();
                    }
                }
            }
        }

        private void setTimeText(int minutes, int seconds)
        {
            tbTime.Text = minutes.ToString().PadLeft(2, '0') +":"+ seconds.ToString().PadLeft(2, '0') + "/" + this.totalTime;
        }

        private void sliderMediaTimeLine_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            this.isThumbDraging = true;
        }

        /// <summary>
        /// Seeks to where the thumb was dropped, then clears the flag that held off clock updates
        /// and ValueChanged seeks during the drag.
        /// </summary>
        private void sliderMediaTimeLine_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.seekMediaTimeLine(sliderMediaTimeLine.Value);
            this.isThumbDraging = false;
        }

        /// <summary>
        /// Value is in milliseconds, so 90000 seeks to 1:30. From Stop this builds a storyboard and
        /// pauses it, leaving mode as Pause, so the seek lands on a still frame. Otherwise it
        /// pauses, seeks from the begin time and resumes only when mode is Playing.
        /// </summary>
        private void seekMediaTimeLine(double value)
        {
            if (this.mode == PlayMode.Stop)
            {
                InitMediaElement();
                MediaPause();
            }
            else
            {
                storyboard.Pause(this);
            }

            storyboard.Seek(this, TimeSpan.FromMilliseconds(value), TimeSeekOrigin.BeginTime);
            if (this.mode == PlayMode.Playing)
            {
                storyboard.Resume(this);
            }
        }

        /// <summary>
        /// A clock update sets the slider Value before it stores currentTimeLineValue, so in that
        /// event OldValue equals the stored value. While Playing such a change returns here. Any
        /// other change seeks: to e.OldValue while Playing, otherwise to e.NewValue.
        /// </summary>
        private void sliderMediaTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.isThumbDraging)
            {
                return;
            }

            if ((e.OldValue == this.currentTimeLineValue) && (this.mode == PlayMode.Playing))
            {
                return;
            }
            if ((this.mode == PlayMode.Playing))
            {
                this.seekMediaTimeLine(e.OldValue);
            }
            else
            {
                this.seekMediaTimeLine(e.NewValue);
            }
            KeepTimeStamp();
        }

        /// <summary>
        /// Maps a click on the canvas to a slider value, treating 10 pixels at each end as inset.
        /// On a 520-wide canvas a click at x=260 gives d=250, w=500 and ratio 0.5, so half of
        /// Maximum. Clicks left of the inset clamp to 0 and past the end clamp to 1. Setting Value
        /// then goes through ValueChanged.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(canvasSlider);
            double d = mousePoint.X - 10 <= 0 ? 0 : mousePoint.X - 10;
            double w = canvasSlider.ActualWidth - 20;
            double ratio = d / w >= 1 ? 1 : d / w;
            double value = (sliderMediaTimeLine.Maximum * ratio);

            sliderMediaTimeLine.Value = value;
            KeepTimeStamp();
        }

        /// <summary>
        /// Pause and Stop both show the play image, and Playing shows the pause image.
        /// </summary>
        private void ChangeUIVisibility()
        {
            switch (this.mode)
            {
                case PlayMode.Playing:
                    this.imgPlay.Visibility = Visibility.Hidden;
                    this.imgPause.Visibility = Visibility.Visible;
                    break;
                case PlayMode.Pause:
                    this.imgPlay.Visibility = Visibility.Visible;
                    this.imgPause.Visibility = Visibility.Hidden;
                    break;
                case PlayMode.Stop:
                    this.imgPlay.Visibility = Visibility.Visible;
                    this.imgPause.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void flashArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToggleMenu();
        }

        /// <summary>
        /// Over 300 ms the panel opens from 0 to FooterHeight when its height is 0, and otherwise
        /// closes from its current height to 0. During an animation the height is nonzero, so
        /// toggling then closes it. The local named storyboard is a DoubleAnimation, not the
        /// playback field.
        /// </summary>
        private void ToggleMenu()
        {
            double time = 300;

            Duration duration = new Duration(TimeSpan.FromMilliseconds(time));

            double x = GridPlayVideo.ActualHeight;
            var storyboard = (x == 0) ? 
                new DoubleAnimation(0, this.FooterHeight, duration):
                new DoubleAnimation(x, 0, duration);
            GridPlayVideo.BeginAnimation(FrameworkElement.HeightProperty, storyboard);

            KeepTimeStamp();
        }

        private bool isPanelShowing()
        {
            return (GridPlayVideo.ActualHeight > 0);
        }

        /// <summary>
        /// While Playing, with the panel open and no thumb drag, the panel closes once the last
        /// KeepTimeStamp is more than 3 seconds old. A tick 3.5 s after the last input closes it; a
        /// tick at 2.9 s does not.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (GridPlayVideo.ActualHeight <= 0)
            {
                return;
            }
            if (this.isThumbDraging)
            {
                return;
            }
            if (this.mode != PlayMode.Playing)
            {
                return;
            }
            var nowDatetime = DateTime.Now;
            var result = nowDatetime - lastOperateTimeStamp;
            if (result.TotalSeconds>3)
            {
                ToggleMenu();
            }
        }
        /// <summary>
        /// Records the time of the last user or player action, which Timer_Tick measures from.
        /// </summary>
        private void KeepTimeStamp()
        {
            lastOperateTimeStamp = new DateTime(DateTime.Now.Ticks);
        }
        /// <summary>
        /// Opens the panel only when it is closed. It is used when playback reaches the end.
        /// </summary>
        private void ShowHeaderAndFooter()
        {
            if (isPanelShowing())
            {
                return;
            }
            ToggleMenu();
        }
    }
}
