/*
 * Plays voice clips through a WPF MediaPlayer owned by a singleton that is created on first
 * request. play fetches the file through NetUtil when the clip id changes, reopens the player for
 * a new clip or after a stop, then seeks and starts a 100 ms timer that reports the position
 * through PlayingAudioA. pause reports the paused position and stop reports 0 through
 * CloseVoicePlayerA. Reaching the end of the media calls stop.
 */
using log4net;
using System;
using System.Net;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Threading;

namespace OkuLink.Utility.MediaPlaying
{
    class VoicePlayer
    {
        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private enum PlayMode { Pause, Playing, Stop };

        public delegate void CloseVoicePlayer(double position);
        public event CloseVoicePlayer CloseVoicePlayerA;

        public delegate void PlayingAudio(double position);
        public event PlayingAudio PlayingAudioA;

        PlayMode mode;

        private static VoicePlayer INSTANCE;

        private System.Windows.Media.MediaPlayer player;

        private String voiceId;

        private String mediaFile;

        private double position;

        private DispatcherTimer playTimer;

        private WebClient downloadClient;

        private String licenseCode;

        private bool isDownloading;
        private bool isLoading = false;

        private VoicePlayer(CloseVoicePlayer CloseVoicePlayerA, PlayingAudio PlayingAudioA)
        {
            this.CloseVoicePlayerA += CloseVoicePlayerA;
            this.PlayingAudioA += PlayingAudioA;

            playTimer = new DispatcherTimer();
            playTimer.Tick += new EventHandler(PlayTimer_Ticks);
            playTimer.Interval = TimeSpan.FromMilliseconds(100);
            mode = PlayMode.Stop;

            downloadClient = new WebClient();
            downloadClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFileCompleted);
        }

        /// <summary>
        /// The callbacks are attached only when the instance is first created. Later calls return
        /// that same instance and ignore their arguments.
        /// </summary>
        public static VoicePlayer GetInstance(CloseVoicePlayer CloseVoicePlayerA, PlayingAudio PlayingAudioA)
        {
            if (INSTANCE == null)
            {
                INSTANCE = new VoicePlayer(CloseVoicePlayerA, PlayingAudioA);
            }
            return INSTANCE;
        }

        /// <summary>
        /// Stops and closes any previous player before replacing it. Open works asynchronously, so
        /// MediaOpened clears isLoading later.
        /// </summary>
        private void InitMediaElement()
        {
            this.isLoading = true;

            if (player != null)
            {
                player.Stop();
                player.Close();
            }
            player = new System.Windows.Media.MediaPlayer();
            player.ScrubbingEnabled = false;
            player.MediaOpened += new EventHandler(MediaOpened);
            player.MediaEnded += new EventHandler(MediaEnd);
            player.Open(new Uri(this.mediaFile, UriKind.Absolute));
        }

        private void MediaOpened(Object sender, EventArgs e)
        {
            this.isLoading = false;
        }

        /// <summary>
        /// Records the end position, then stop reports 0 through CloseVoicePlayerA.
        /// </summary>
        private void MediaEnd(object sender, EventArgs e)
        {
            position = player.Position.TotalMilliseconds;
            stop();
        }

        /// <summary>
        /// A new voiceId starts a fetch. If the fetch throws, voiceId is reset so the next call
        /// tries again, and the exception is rethrown.
        /// </summary>
        public void play(string voiceId, string mediaUrl, double position, string licenseCode)
        {
            bool isNew = false;

            this.licenseCode = licenseCode;

            if (this.voiceId != voiceId)
            {
                this.voiceId = voiceId;
                this.isDownloading = true;
                try
                {
                    DownloadMediaFile();
                }
                catch
                {
                    this.voiceId = null;
                    this.isDownloading = false;
                    throw;
                }
                isNew = true;
            }

            // DownloadMediaFile clears isDownloading after NetUtil returns. Until then,
            // Utility.DoEvents keeps the UI pumping.
            while (this.isDownloading)
            {
                Utility.DoEvents();
            }

            // For the same clip while paused, the open player is reused and only repositioned.
            // After Stop a new player is needed because stop sets player to null.
            if ((isNew) || (mode == PlayMode.Stop))
            {
                InitMediaElement();
            }

            play(position);

        }

        /// <summary>
        /// position is in milliseconds and is set before Play, so playback starts there.
        /// </summary>
        private void play(double position)
        {
            LOGGER.Debug(String.Format("音声再生開始、開始位置[{0}]ミリ秒", position));
            player.Position = TimeSpan.FromMilliseconds(position);
            player.Play();

            playTimer.Start();
            mode = PlayMode.Playing;
        }

        /// <summary>
        /// Works only while Playing. Stopping the timer first ends PlayingAudioA reports, then the
        /// paused position is kept and passed to CloseVoicePlayerA.
        /// </summary>
        public void pause()
        {
            if (mode != PlayMode.Playing)
            {
                return;
            }
            LOGGER.Debug("音声再生一時停止。");
            playTimer.Stop();

            player.Pause();
            position = player.Position.TotalMilliseconds;

            LOGGER.Debug(string.Format("一時停止位置[{0}]ミリ秒", position));
            CloseVoicePlayerA(position);
            mode = PlayMode.Pause;
        }

        /// <summary>
        /// Reports 0 only when a player existed; mode becomes Stop in either case.
        /// </summary>
        public void stop()
        {
            LOGGER.Debug(string.Format("音声再生停止。"));
            playTimer.Stop();

            if (player != null)
            {
                player.Stop();
                player.Close();
                player = null;
                CloseVoicePlayerA(0);
            }
            mode = PlayMode.Stop;
        }

        private void DownloadMediaFile()
        {
            this.mediaFile = NetUtil.DownloadContents(6, voiceId, licenseCode);
            isDownloading = false;
        }

        /// <summary>
        /// Clears isDownloading whether or not the download was cancelled, which ends the wait loop
        /// in play.
        /// </summary>
        private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                LOGGER.Debug("音声ファイルダウンロードに失敗しました。", e.Error);
            }
            isDownloading = false;
        }

        /// <summary>
        /// Every 100 ms while playing, sends the current position in milliseconds to PlayingAudioA.
        /// </summary>
        private void PlayTimer_Ticks(object sender, EventArgs e)
        {
            this.position = player.Position.TotalMilliseconds;
            PlayingAudioA(position);
        }

    }
}
