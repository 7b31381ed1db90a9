/*
 * Records a voice clip, compresses it with an external ffmpeg process, plays it back for review
 * and, on confirmation, copies it to local folders, raises SendVoiceInfoToWebA and asks NetUtil to
 * register it. The vMode field is the shared state: handlers move it through Ready, Recording,
 * Pause, Playing and Stop, and ChangeUiVisibility derives panel and button visibility from it.
 * Stopping a recording runs encodeVoiceFile and then startVoicePlay. Playback is a controllable
 * Storyboard wrapping a MediaTimeline aimed at mediaElement, and MediaOpened marks it ready.
 * Screen-share icons follow App.launcherPipe flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Win32;
using log4net;
using System.Drawing.Imaging;

namespace OkuLink.Utility.Camera
{
    /// <summary>
    /// VoicePage.xaml の相互作用ロジック
    /// </summary>
    public partial class VoicePage : System.Windows.Controls.Page
    {
        /// <summary>ロガー</summary>
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>画面標準高さ</summary>
        private static double hfHeight = 120.0;

        /// <summary>ボタンサイズ</summary>
        private static double btnWidth = 164.0;

        /// <summary>録音された音声ファイルの拡張子</summary>
        private const string VOICE_EXT = ".wav";

        /// <summary>Windows用録音音声ファイルの拡張子</summary>
        private const string WMA_EXT = ".wma";

        /// <summary>
        /// Current state of the page; ChangeUiVisibility, getVisibility, the seek logic and every
        /// button action branch on it, so any new transition must leave it consistent with whether
        /// storyboard is null (it is null after StopPlay, so Stop mode means a new storyboard must
        /// be built).
        /// </summary>
        private VoiceControlMode vMode;

        /// <summary>音声ファイルの高さとアプリケーションウインドウ高さの比率</summary>
        private const double hfHeightRatio = 0.111;

        /// <summary>
        /// Fixed right-hand part of the recording label, e.g. "00:42/03:00"; it is only text and
        /// does not set the recording limit, which comes from sliderRecordTimeLine.Maximum.
        /// </summary>
        private string totalRecordTime = "03:00";

        /// <summary>
        /// Right-hand part of the playback label, rewritten by MediaOpened from the media's natural
        /// duration as mm:ss.
        /// </summary>
        private string totalPlayTime = "00:00";

        /// <summary>
        /// Once set by a photo or video transition, Grid_MouseDown, Image_MouseDown and
        /// Canvas_MouseDown ignore input for as long as it stays true.
        /// </summary>
        private bool isTransitioning = false;

        /// <summary>圧縮後の音声ファイル置場ファイルパス</summary>
        private string mediaFile;

        /// <summary>録音した後圧縮前の音声ファイル置場ファイルパス</summary>
        private string mediaTmpFile;

        /// <summary>
        /// Set only in MediaOpened and cleared by cancel; startPlay, cancel and ok do nothing while
        /// it is false, so nothing can be played or confirmed before the encoded file has opened.
        /// </summary>
        private bool isMediaPlayerReady = false;

        /// <summary>
        /// Lets MediaOpened reset the playback label to 00:00 only on the first open after each
        /// recording; reopening after a stop keeps the label as it is.
        /// </summary>
        private bool isFirstMediaOpen = true;

        /// <summary>
        /// Controllable storyboard holding the single MediaTimeline; created by InitMediaPlayer and
        /// set to null by StopPlay, so code that calls Pause, Resume or Seek on it relies on vMode
        /// not being Stop.
        /// </summary>
        private Storyboard storyboard = null;

        /// <summary>
        /// True while the user drags the slider thumb; it stops the timeline callback from moving
        /// the thumb and stops ValueChanged from seeking mid-drag.
        /// </summary>
        private bool isThumbDraging = false;

        /// <summary>共有ウィンドウ</summary>
        private OkuLink.Utility.Camera.CameraControl OwnerWindow = null;

        /// <summary>決定ボタンが押下可能かどうかを判定するフラグ True:押下可能</summary>
        private bool isCanPutMedia = false;

        /// <summary>ボタン多重起動防止用</summary>
        private bool isProcessingButton = false;

        /// <summary>ズーム率</summary>
        private double zoom_ratio = 1.0;

        /// <summary>解像度比</summary>
        private double resolution_ratio = 1.0;

        /// <summary>されている音声の再生位置</summary>
        private double currentTimeLineValue = -1;

        /// <summary>録音時間計測用タイマー</summary>
        private Stopwatch stopwatch;

        /// <summary>録音プログレスバー更新用タイマー</summary>
        private DispatcherTimer recordTimer;

        /// <summary>録音開始時の時刻</summary>
        private DateTime startTimeStamp;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VoicePage(OkuLink.Utility.Camera.CameraControl OwnerWindow)
        {
            // InitializeComponent must run first so the named XAML elements used below exist.
            InitializeComponent();
            this.OwnerWindow = OwnerWindow;

            this.flashArea.Opacity = 1.0;

            // 初期モード
            this.vMode = VoiceControlMode.Ready;
            // A 33 ms interval gives roughly 30 ticks per second for the recording progress bar
            // and label.
            recordTimer = new DispatcherTimer();
            recordTimer.Interval = TimeSpan.FromMilliseconds(33);
            recordTimer.Tick += new EventHandler(RecordTimer_Ticks);

            //画面共有の状態によりアイコンを切り替える
            bool screenState = false;
            bool screenLockState = false;
            // Without a launcher pipe both flags stay false, so the plain share icon is shown and
            // no change callback is registered.
            if (App.launcherPipe != null)
            {
                screenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                screenLockState = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // Registers ValueChangeEvent so later share-state changes from the pipe update the
                // three icons.
                App.launcherPipe.ValueChangeEvent(ValueChangeEvent);
            }
            // A teacher's icon follows only the share state, ignoring the lock; for a student the
            // lock takes precedence, and only an unlocked student sees the share/in-share choice.
            // Exactly one of the three icons ends up visible in every branch.
            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {
                if (screenState)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Visible;
                    imgShareLock.Visibility = Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = Visibility.Visible;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (screenLockState)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Visible;
                }
                else
                {
                    if (screenState)
                    {
                        imgShare.Visibility = Visibility.Hidden;
                        imgShareIn.Visibility = Visibility.Visible;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgShare.Visibility = Visibility.Visible;
                        imgShareIn.Visibility = Visibility.Hidden;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Sizes are recomputed on load because they depend on the owner window's actual size,
            // which is not known in the constructor.
            UiSizeChange();
        }

        /// <summary>
        /// 画面サイズ変更の処理。UI修正を行う。
        /// </summary>
        public void UiSizeChange()
        {
            // Everything below scales from the owner window's size, so this method is public for
            // the owner to call again after a resize.
            zoom_ratio = Utility.GetZoomRatio();
            // Width relative to a 1920-pixel reference; a 1280-wide window gives about 0.667.
            resolution_ratio = OwnerWindow.ActualWidth / 1920.0;

            // hfHeight and btnWidth are static, so this assignment changes them for every
            // instance; e.g. an owner 1080 high gives 1080 * 0.111 = 119.88.
            hfHeight = OwnerWindow.ActualHeight * hfHeightRatio;
            //粘土板の上下高さ
            GridHeaderRow.Height = new GridLength(hfHeight);
            GridFooterRow.Height = new GridLength(hfHeight);

            //粘土板の左上のボタンサイズ
            grdColCaptureArea.Width = new GridLength(hfHeight);
            grdColVideoArea.Width = new GridLength(hfHeight);
            grdColRecordArea.Width = new GridLength(hfHeight);

            //右側のボタン
            btnWidth = hfHeight * 1.83;
            // btnWidth is 1.83 times the header height, e.g. 119.88 * 1.83 ≈ 219.4, and the share
            // column gets three quarters of that, about 164.5.
            grdColAreaEnd.Width = new GridLength(btnWidth);
            grdColAreaShare.Width = new GridLength(btnWidth * 0.75);
            grdColAreaRetry.Width = new GridLength(btnWidth);
            grdColAreaOK.Width = new GridLength(btnWidth);

            // The 4-unit margin is divided by the zoom ratio, e.g. zoom 1.25 gives 3.2, so the
            // margin shrinks as zoom grows.
            tbRecordTimeFull.Margin = new Thickness(4.0/zoom_ratio);
            tbPlayTimeFull.Margin = new Thickness(4.0/zoom_ratio);
        }

        /// <summary>
        /// 別ページに遷移する。
        /// </summary>
        private void transitionToPhoto()
        {
            // Stops any recording or playback first, so the owner switches pages with no timer or
            // storyboard still running here.
            beforeEnd();
            OwnerWindow.transitionToPhoto();
        }

        /// <summary>
        /// 別ページに遷移する。
        /// </summary>
        private void transitionToVideo()
        {
            beforeEnd();
            OwnerWindow.transitionToVideo();
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        private void End()
        {
            // Order matters: active recording or playback is stopped, subscribers are told with
            // isCancel true and empty values, and only then is the owner window hidden rather than
            // closed.
            beforeEnd();
            this.SendVoiceInfoToWebA(null, null, 0.0, 0, true);
            this.OwnerWindow.Hide();
        }

        /// <summary>
        /// 撮影・動画撮影・音声録音画面の破棄前に行う処理
        /// </summary>
        private void beforeEnd()
        {
            // Recording is stopped with isEnd true, which skips encoding and playback setup;
            // Ready, Pause and Stop need no cleanup here.
            switch (vMode)
            {
                case VoiceControlMode.Recording:
                    stopRecord(true);
                    break;
                case VoiceControlMode.Playing:
                    StopPlay();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// マウスボタン押下で呼ばれるイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// <param name="e">e</param>
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double taps and taps during a transition are ignored; only the flashArea element
            // toggles the header and footer menu.
            if (ViewUtil.IsDoubleTap()) return;
            if (isTransitioning) return;
            string name = ((FrameworkElement)sender).Name;
            if (name == "flashArea")
            {
                ToggleMenu();
            }
        }

        /// <summary>
        /// マウスボタン押下で呼ばれるイベント
        /// <param name="sender">メッセージ送信者</param>
        /// <param name="e">イベント情報</param>
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Re-entry guard: a second tap arriving while an action is running (for example during
            // the blocking encode) is dropped, and the finally block clears the flag on every exit
            // path, including the early returns.
            if (isProcessingButton)  return;
            isProcessingButton = true;
            try
            {
            // These early returns still pass through the outer finally, so isProcessingButton is
            // reset.
            if (ViewUtil.IsDoubleTap()) return;

            if (isTransitioning) return;

            FrameworkElement element = (FrameworkElement)sender;
            try
            {
                // Dispatch is by the sender's XAML name, so a renamed image in the XAML silently
                // falls into default and does nothing.
                switch (element.Name)
                {
                    // Transition cases set isTransitioning before leaving and return without
                    // calling ChangeUiVisibility, since this page is being replaced.
                    case "imgPicture":
                        isTransitioning = true;
                        Utility.DoEvents();
                        transitionToPhoto();
                        return;
                    case "imgMovie":
                        isTransitioning = true;
                        Utility.DoEvents();
                        transitionToVideo();
                        return;
                    // End hides the owner window, so the UI refresh below is skipped by returning.
                    case "imgCancel":
                        End();
                        return;
                    case "imgStart":
                        startRecord();
                        break;
                    case "imgStop":
                        // false means a normal stop that encodes and prepares playback;
                        // stopRecordClicked may ignore the press if recording has run for 1000 ms
                        // or less.
                        stopRecordClicked(false);
                        break;
                    case "imgPlay":
                        startPlay();
                        break;
                    case "imgPause":
                        pausePlay();
                        break;
                    case "imgRetry":
                        cancel();
                        break;
                    case "imgOk":
                        ok();
                        break;
                    default:
                        break;
                }

            }
            catch (System.Exception ex)
            {
                // Exceptions from any action, such as a missing ffmpeg or source file in
                // encodeVoiceFile, are shown to the user, and the UI is still refreshed below from
                // whatever vMode the action left.
                MessageBox.Show(ex.Message);
            }

            // Visibility is derived only from vMode, so it is refreshed after every action that
            // may have changed it.
            ChangeUiVisibility();
            }
            finally
            {
                isProcessingButton = false;
            }
        }
        
     
        /// <summary>
        /// 画面共有ボタン押下で呼ばれる
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// <param name="e">e</param>
        /// </summary>
        private void shareImg(object sender, MouseButtonEventArgs e)
        {
            // Rapid repeated share taps are filtered out before any request is sent.
            if (ViewUtil.IsScreenSharTap()) return;

            bool screenState =false;
            bool screenLockState = false;
            if (App.launcherPipe != null)
            {
                screenLockState = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // A locked student may not toggle sharing; a teacher always can. The state is read
                // after the request, so the icon reflects the pipe's flag once the toggle call
                // returns.
                if (!screenLockState || OwnerWindow.baseWindow.loginDto.teacherFlag)
                {
                    App.launcherPipe.webSocket_ChangeScreenShareState();
                }
                screenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
            }
            // Same icon rules as in the constructor: teachers ignore the lock, students see the
            // lock icon whenever it is set.
            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {
                if (screenState)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Visible;
                    imgShareLock.Visibility = Visibility.Hidden;
                }
                else
                {
                    imgShare.Visibility = Visibility.Visible;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                if (screenLockState)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Visible;
                }
                else
                {
                    if (screenState)
                    {
                        imgShare.Visibility = Visibility.Hidden;
                        imgShareIn.Visibility = Visibility.Visible;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgShare.Visibility = Visibility.Visible;
                        imgShareIn.Visibility = Visibility.Hidden;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                }
            }
            //先生の場合のみSharePDFボタンの表示変更
            OwnerWindow.baseWindow.InvokeScriptScreenShar();
        }

        /// <summary>
        /// 再録音処理
        /// </summary>
        private void cancel()
        {
            // Nothing happens until MediaOpened has marked the player ready, so retry is
            // unavailable while the encoded file is still opening.
            if (!this.isMediaPlayerReady) return;

            if (vMode == VoiceControlMode.Playing)
            {
                // Pausing first puts Playing into Pause so StopPlay, which acts on Playing or
                // Pause, tears down the storyboard and sets Stop.
                pausePlay();
            }
            StopPlay();

            // Clearing mediaFile and returning to Ready means the next action must be a new
            // recording; the previous encoded file is no longer referenced here.
            this.mediaFile = null;

            this.isMediaPlayerReady = false;
            this.vMode = VoiceControlMode.Ready;
        }

        /// <summary>
        /// 決定ボタン押下時の処理
        /// </summary>
        private void ok()
        {
            // Both flags are required: the player must have opened the file, and isCanPutMedia is
            // cleared before any file work so a second press is ignored even if a copy below
            // throws.
            if (!this.isMediaPlayerReady) return;

            // 決定処理を行っても良いかどうかを判断
            if (!isCanPutMedia) return;
            isCanPutMedia = false;

            // A fresh GUID-based name with .mp3 is used for the copy sent to the server, separate
            // from the encoded file's own name.
            string mediaId = Utility.GetGuid(true) + ".mp3";

            // カメラロール用音声ファイル作成
            string newCameraRollMediaPath = FileUtil.getCameraRollNewVoiceFilePath();
            // Two copies are made from the same encoded file: one for the camera roll and one in
            // the contents folder that is later registered with the server.
            System.IO.File.Copy(this.mediaFile, newCameraRollMediaPath);

            // データ送信用音声ファイル作成
            string filepath = FileUtil.getContentsFolderPath(mediaId, 6, OwnerWindow.getLicenseCode());
            System.IO.File.Copy(this.mediaFile, filepath);

            // ファイル名取得
            string fileName = Path.GetFileNameWithoutExtension(this.mediaFile);

            // ファイルサイズ取得
            long fileSize = FileUtil.getFileSize(this.mediaFile);

            // The duration passed is the slider maximum, which MediaOpened set to the clip length
            // in milliseconds.
            this.SendVoiceInfoToWebA(mediaId, fileName, sliderMediaTimeLine.Maximum, fileSize, false);

            // サーバーファイル登録依頼
            string userAgent = UpdateUserAgent();
            // The user agent string carries the login and class details built by UpdateUserAgent.
            NetUtil.SaveContentsTableData(mediaId, "6", filepath, userAgent);

            // 撮影・録音・動画撮影画面終了
            End();
        }

        /// <summary>
        /// 録音処理を開始させる。
        /// </summary>
        private void startRecord()
        {
            LOGGER.Debug("録音処理を開始させる。");
            // Resetting this flag lets MediaOpened reset the playback label for the new take.
            isFirstMediaOpen = true;

            // 再生ラベルのリセット
            tbPlayTimeFull.Text = "00:00/00:00";

            // 録音データの保管ファイル
            this.mediaTmpFile = getTmpMediaFileName() + VOICE_EXT;

            // 録音開始音
            SoundUtil.PlayRecStartSound();

            // 録音開始
            VoiceRecorder.GetInstance().StartRecord();

            // 時間ラベル動作開始
            startTimeStamp = new DateTime(DateTime.Now.Ticks);
            // プログレスバー動作開始
            recordTimer.Start();

            //　最低録音時間制限処理用時間計測
            stopwatch = new Stopwatch();
            // A new stopwatch is created for each take, so the 1000 ms check in stopRecordClicked
            // measures only the current recording.
            stopwatch.Start();

            // 録音中モードに変更
            this.vMode = VoiceControlMode.Recording;
        }

        /// <summary>
        /// 録音処理を停止させる。
        /// </summary>
        private void stopRecordClicked(bool isEnd)
        {
            // Stop presses within the first 1000 ms are ignored and the page stays in Recording;
            // beforeEnd calls stopRecord directly and bypasses this minimum.
            LOGGER.Debug("録音処理を停止させる。");

            if (stopwatch.ElapsedMilliseconds <= 1000)
            {
                return;
            }
            
            stopRecord(isEnd);
        }

        /// <summary>
        /// 録音処理を停止させる。
        /// </summary>
        private void stopRecord(bool isEnd)
        {
            // The timer and stopwatch stop before the recorder writes mediaTmpFile, so no further
            // tick can call stopRecord a second time.
            recordTimer.Stop();
            stopwatch.Stop();
            VoiceRecorder.GetInstance().StopRecord(this.mediaTmpFile);          

            // 録音終了音
            SoundUtil.PlayRecEndSound();

            // 録音キャンセルかどうか
            if (!isEnd)
            {
                // 録音ファイルの圧縮
                this.encodeVoiceFile();
                // 決定ボタン押下処理を行って良い
                isCanPutMedia = true;

                // 再生準備
                startVoicePlay();
            }
                    
            // 録音完了一時停止モードに変更
            this.vMode = VoiceControlMode.Pause;
        }

        /// <summary>
        /// カウントアップ用タイマーイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void RecordTimer_Ticks(object sender, EventArgs e)
        {
            // 経過時間算出
            TimeSpan span = DateTime.Now - startTimeStamp;
            
            // 経過時間チェック
            if (span.TotalMilliseconds >= sliderRecordTimeLine.Maximum)
            {
                // 録音区間終了
                stopRecord(false);
                // 録音停止ボタン表示処理
                ChangeUiVisibility();
                // Returning here leaves the slider at its last tick's value rather than exactly at
                // the maximum.
                return;
            }

            // プログレスバー表示
            sliderRecordTimeLine.Value = span.TotalMilliseconds;
            // 経過時間ラベル表示　
            tbRecordTimeFull.Text = span.ToString(@"mm\:ss") + "/" + totalRecordTime;
        }

        /// <summary>
        /// 録音前の音声ファイル置場ファイル名を取得する。
        /// </summary>
        /// <returns>録音前の音声ファイル置場ファイル名</returns>
        private string getTmpMediaFileName()
        {
            // The file name comes from a timestamp, and the caller appends the .wav extension.
            return FileUtil.getSystemTemporaryFolder() + FileUtil.getTimeStampFileName();
        }

        /// <summary>
        /// 録音した音声ファイルを再生可能な形式に圧縮する。
        /// </summary>
        private void encodeVoiceFile()
        {
            // Waits for the recorder to produce the raw file, checking every 300 ms on the calling
            // thread; after 101 waits (about 30.3 seconds) the next failed check throws.
            int cnt = 0;
            while (!ExistsTmpFile())
            {
                if (cnt > 100)
                {
                    throw new System.Exception("音声ファイル圧縮に失敗しました。ソース音声ファイルが存在しません。");
                }
                cnt ++;
                System.Threading.Thread.Sleep(300);
            }
        

            // ffmpeg arguments: -y overwrites the output, -i names the raw input, -ac 1 downmixes
            // to mono, -ab 64k sets a 64 kbit/s audio bitrate; both paths are quoted so spaces in
            // folder names survive.
            string encodeParamTemplate = " -y -i \"{0}\" -ac 1 -ab 64k \"{1}\"";

            StringBuilder cmd = new StringBuilder();
            cmd.Append(FileUtil.getExecutingDirector());
            cmd.Append(@"\middle\ffmpeg\ffmpeg.exe");

            // The encoder is expected under middle\ffmpeg beside the executable; without it an
            // exception is thrown and mediaFile keeps its old value.
            if (!System.IO.File.Exists(cmd.ToString()))
            {
                throw new System.Exception("音声エンコードできません。エンコード用コマンドファイルが存在しません。");
            }


            string tmp = FileUtil.getTempNewVoiceFilePath();
            string encodeParam = string.Format(encodeParamTemplate, mediaTmpFile, tmp);
            
            LOGGER.Debug(string.Format("音声ファイル圧縮命令[{0}]", cmd));
            LOGGER.Debug(string.Format("音声ファイル圧縮引数[{0}]", encodeParam));

            ProcessStartInfo psInfo = new ProcessStartInfo(cmd.ToString(), encodeParam);

            // シェルのプロセスが立ち上がらないようにする
            psInfo.CreateNoWindow = true;                // CreateNoWindow prop プロンプト非表示
            // UseShellExecute must be false for the output streams to be redirected.
            psInfo.UseShellExecute = false;              // UseShellExecute prop
            psInfo.RedirectStandardOutput = true;        // RedirectStandardOutput prop
            psInfo.RedirectStandardError = true;         // RedirectStandardError prop

            // 圧縮処理実行
            LOGGER.Debug("音声圧縮コマンド実施");
            Process p = Process.Start(psInfo);
            StringBuilder errOutput = new StringBuilder();
            // Standard error is collected asynchronously into errOutput while standard output is
            // read synchronously below, so the two streams are drained by different mechanisms.
            p.ErrorDataReceived += (s, ev) => { if (ev.Data != null) errOutput.AppendLine(ev.Data); };
            p.BeginErrorReadLine();

            // 音響ファイル圧縮が終了するまで待機
            LOGGER.Debug("音声圧縮コマンド実行終了まで待機");
            // The first wait is bounded at 5000 ms; reading standard output to its end then blocks
            // until ffmpeg closes it, and the final unbounded wait also lets the asynchronous
            // error handler finish before errOutput is logged.
            p.WaitForExit(5000);
            LOGGER.Debug("音声圧縮コマンド実行完了");

            LOGGER.Debug("音声圧縮コマンドの標準出力内容を取得する");
            LOGGER.Debug(p.StandardOutput.ReadToEnd());
            p.WaitForExit();
            LOGGER.Debug("音声圧縮コマンドのエラー出力内容を取得する");
            // ffmpeg writes its progress and banner to standard error, so this text is logged at
            // error level on every run.
            LOGGER.Error(errOutput.ToString());

            // シェルが開いたプロセスを破棄し、終了
            LOGGER.Debug("音声圧縮コマンドプロセスを破棄する");
            // Close releases the process handle; the process has already exited after the
            // unbounded wait.
            p.Close();
            p.Dispose();
        
            LOGGER.Debug("音声圧縮ファイルパスを設定する");

            // 圧縮した音声ファイルの場所を格納する
            mediaFile = tmp;
        }

        private bool ExistsTmpFile()
        {
            return System.IO.File.Exists(this.mediaTmpFile);
        }

        /// <summary>
        /// 音声再生ボタン押下で呼ばれるイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void startPlay()
        {
            // Play is ignored until MediaOpened has run.
            if (!isMediaPlayerReady)
            {
                return;
            }

            // In Stop mode the storyboard was set to null by StopPlay, so a new one is built; it
            // starts from the beginning and MediaOpened calls back into startPlay when the file
            // reopens.
            if (vMode == VoiceControlMode.Stop)
            {
                InitMediaPlayer();
                return;
            }

            // In Pause or Playing the existing controllable storyboard is resumed from its current
            // position.
            storyboard.Resume(this);
            vMode = VoiceControlMode.Playing;
        }

        /// <summary>
        /// 音声再生一時停止ボタン押下で呼ばれるイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void pausePlay()
        {
            // Only Playing is paused; in any other mode this is a no-op, which cancel and
            // startVoicePlay rely on.
            if (vMode == VoiceControlMode.Playing)
            {
                storyboard.Pause(this);
                vMode = VoiceControlMode.Pause;
            }
        }

        /// <summary>
        /// 音声再生停止ボタン押下で呼ばれるイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void StopPlay()
        {
            // Only Playing or Pause can be stopped; a null storyboard leaves vMode unchanged.
            if (vMode == VoiceControlMode.Playing
                || vMode == VoiceControlMode.Pause)
            {
                if (storyboard == null)
                {
                    return;
                }
                storyboard.Stop(this);
                // Removing the timeline and dropping the storyboard means the next play or seek
                // must go through InitMediaPlayer.
                storyboard.Children.Clear();
                storyboard = null;
                vMode = VoiceControlMode.Stop;
            }
        }

        /// <summary>
        /// Builds the player for the freshly encoded file, makes sure the menu is visible and
        /// immediately pauses, leaving vMode at Pause so MediaOpened will not auto-start playback.
        /// </summary>
        private void startVoicePlay()
        {
            InitMediaPlayer();
            if (!IsShowMenu())
            {
                ToggleMenu();
            }
            pausePlay();
        }

        /// <summary>
        /// MediaPlayerコントロールを初期化する。
        /// </summary>
        private void InitMediaPlayer()
        {
            LOGGER.Debug("音声再生コントロールを初期化する");

            // The Uri is built from mediaFile, so mediaFile must hold an absolute path before this
            // is called.
            MediaTimeline mediaTimeline = new MediaTimeline(new Uri(mediaFile));
            mediaTimeline.CurrentTimeInvalidated += new EventHandler(mediaTimeline_CurrentTimeInvalidated);

            // The timeline is bound to mediaElement by name, which is resolved against this page
            // when the storyboard begins.
            Storyboard.SetTargetName(mediaTimeline, mediaElement.Name);
            storyboard = new Storyboard();

            storyboard.Children.Add(mediaTimeline);
            // Passing true makes the storyboard controllable, which Pause, Resume, Seek and Stop
            // with the same containing object (this) require.
            storyboard.Begin(this, true);

            // Playing here is what makes MediaOpened call startPlay when the file finishes
            // opening, unless pausePlay runs first.
            vMode = VoiceControlMode.Playing;
        }

        private void MediaOpened(object sender, RoutedEventArgs e)
        {
            LOGGER.Debug("音声読込完了イベント開始");

            this.imgPlay.IsEnabled = true;

            // 再生時間取得
            TimeSpan totalTime = TimeSpan.Zero;
            // Without a known duration the total stays zero, giving "00:00".
            if (mediaElement.NaturalDuration.HasTimeSpan)
            {
                totalTime = mediaElement.NaturalDuration.TimeSpan;
            }

            this.totalPlayTime = totalTime.ToString(@"mm\:ss");
            LOGGER.Debug(string.Format("総再生時間[{0}]を設定する", this.totalPlayTime));

            if (isFirstMediaOpen)
            {
                setTimeText(0, 0);
                isFirstMediaOpen = false;
            }

            // The slider range is the clip length in milliseconds, the same unit used by the
            // timeline callback, seeks and canvas clicks.
            if (this.mediaElement.Clock.NaturalDuration.HasTimeSpan)
            {
                this.sliderMediaTimeLine.Maximum = this.mediaElement.Clock.NaturalDuration.TimeSpan.TotalMilliseconds;
            }

            // From here on play, retry and confirm are accepted.
            this.isMediaPlayerReady = true;

            // startPlay resumes the storyboard, so a reopen that began in Playing continues
            // without another tap.
            if (this.vMode == VoiceControlMode.Playing)
            {
                startPlay();
            }

            LOGGER.Debug("音声読込完了イベント完了");
        }

        /// <summary>
        /// 音声再生カウントアップ用タイマーイベント
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void mediaTimeline_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            // Callbacks after StopPlay, when storyboard is null, are ignored.
            if (storyboard != null)
            {
                // While dragging, the thumb is left to the user and not moved by playback.
                if (isThumbDraging)
                {
                    return;
                }
                if (this.mediaElement.Clock.CurrentTime == null)
                {
                    return;
                }
                // The slider position and currentTimeLineValue are kept equal here so ValueChanged
                // can tell playback updates from user input.
                double value = this.mediaElement.Clock.CurrentTime.Value.TotalMilliseconds;
                // Order matters: ValueChanged fires during this assignment while
                // currentTimeLineValue still holds the previous tick's position, which equals
                // e.OldValue, so the handler treats it as playback rather than a user seek.
                sliderMediaTimeLine.Value = value;
                currentTimeLineValue = value;
                if (this.mediaElement.Clock.CurrentTime.HasValue)
                {
                    if (this.mediaElement.Clock.NaturalDuration.HasTimeSpan)
                    {
                        // 再生時間表示（途中）
                        setTimeText(this.mediaElement.Clock.CurrentTime.Value.Minutes,
                            this.mediaElement.Clock.CurrentTime.Value.Seconds);
                    }
                }

                // End of clip is detected by exact equality between current time and natural
                // duration in milliseconds.
                if (this.mediaElement.NaturalDuration.HasTimeSpan)
                {
                    if (this.mediaElement.Clock.CurrentTime.Value.TotalMilliseconds
                        == this.mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds)
                    {
                        // 再生完了
                        StopPlay();

                        if (!IsShowMenu())
                        {
                            ToggleMenu();
                        }

                        ChangeUiVisibility();
                    }
                }
            }
        }

        /// <summary>
        /// 再生時間表示ラベルを設定する。
        /// <param name="minutes">再生時間(分)</param>
        /// <param name="seconds">再生時間(秒)</param>
        /// </summary>
        private void setTimeText(int minutes, int seconds)
        {
            // Each part is padded to two digits, e.g. (1, 5) gives "01:05", followed by "/" and
            // the total.
            string currentTime = minutes.ToString().PadLeft(2, '0') + ":"
                + seconds.ToString().PadLeft(2, '0');

            tbPlayTimeFull.Text = currentTime + "/" + totalPlayTime;
        }

        /// <summary>
        /// 音声プログレスバーイベント取得＋設定
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void sliderMediaTimeLine_DragStarted(object sender, DragStartedEventArgs e)
        {
            isThumbDraging = true;
        }

        /// <summary>
        /// 音声プログレスバーイベント取得＋設定
        /// <param name="sender">イベント発行場所のコントロール</param>
        /// </summary>
        private void sliderMediaTimeLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The seek uses the thumb's final value; the flag is cleared only afterwards so the
            // ValueChanged events raised during the drag were skipped.
            seekMediaTimeLine(sliderMediaTimeLine.Value);
            isThumbDraging = false;
        }

        /// <summary>
        /// キャンバスクリック時にプログレスバーを動かす。
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isTransitioning)  return;

            // The slider inside the canvas is inset 10 units on each side, so 10 is subtracted
            // from X and 20 from the width before converting to a fraction.
            System.Windows.Point point = e.GetPosition(canvasSlider);

            double x = point.X -10;

            // Clicks left of the track clamp to 0 and clicks past its end clamp to 1.0. E.g. width
            // 220 and X 120 give x 110, fraction 110/200 = 0.55, and with a maximum of 30000 ms a
            // value of 16500.
            double xx = (x <= 0.0) ? 0.0 : x;
            double width = canvasSlider.ActualWidth -20;

            double y = xx / width;

            double yy = (y >= 1.0) ? 1.0 : y;

            double value = sliderMediaTimeLine.Maximum * yy;

            // Setting the value raises ValueChanged, which decides whether to seek.
            sliderMediaTimeLine.Value = value;
        }

        /// <summary>
        /// 音声プログレスバーイベント取得＋設定
        /// </summary>
        private void sliderMediaTimeLine_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Changes during a thumb drag are ignored; DragCompleted performs the seek.
            if (isThumbDraging)
            {
                return;
            }
            // When playing, a change whose old value is the last position written by the timeline
            // callback is treated as playback movement and not sought.
            if (e.OldValue == currentTimeLineValue && vMode == VoiceControlMode.Playing)
            {
                return;
            }
            if (vMode == VoiceControlMode.Playing)
            {
                seekMediaTimeLine(e.OldValue);
            }
            else
            {
                // In Pause or Stop any value change, such as a canvas click, seeks straight to the
                // new value.
                seekMediaTimeLine(e.NewValue);
            }
        }

        /// <summary>
        /// 音声再生のアニメーションシークを行う。
        /// </summary>
        /// <param name="value">再生位置</param>
        private void seekMediaTimeLine(double value)
        {
            // In Stop there is no storyboard, so one is built and paused first, which leaves vMode
            // at Pause and means playback does not resume after the seek.
            if (vMode == VoiceControlMode.Stop)
            {
                InitMediaPlayer();
                pausePlay();
            }
            else
            {
                storyboard.Pause(this);
            }
            // The position is taken from the start of the clip, in milliseconds, e.g. 16500 seeks
            // to 16.5 seconds.
            storyboard.Seek(this, TimeSpan.FromMilliseconds(value), TimeSeekOrigin.BeginTime);
            if (vMode == VoiceControlMode.Playing)
            {
                storyboard.Resume(this);
            }
        }

        /// <summary>
        /// 画面制御
        /// </summary>
        private void ChangeUiVisibility()
        {
            // Every visibility below is a pure function of vMode; getVisibility returns Hidden
            // rather than Collapsed, so hidden elements keep their layout space.
            mediaElement.Visibility = getVisibility(new List<VoiceControlMode>{
                    VoiceControlMode.Pause,
                    VoiceControlMode.Playing,
                    VoiceControlMode.Stop});
            
            // 画面上のボタン表示非表示
            HeaderGrid.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Ready });
            gridFooterPanel.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Ready });
            gridRecordPanel.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Recording});
            gridPlayPanel.Visibility = getVisibility(new List<VoiceControlMode>{
                    VoiceControlMode.Pause,
                    VoiceControlMode.Playing,
                    VoiceControlMode.Stop});
            imgStart.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Ready });
            imgStop.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Recording });
            imgPlay.Visibility = getVisibility(new List<VoiceControlMode>{
                    VoiceControlMode.Pause,
                    VoiceControlMode.Stop});
            imgPause.Visibility = getVisibility(new List<VoiceControlMode> { VoiceControlMode.Playing });
            
            // マイクアニメーション実行判別
            if (vMode == VoiceControlMode.Recording)
            {
                // Recording and Playing click the same button and every other mode clicks btnStop,
                // per the existing comment on the microphone animation.
                btnPlay.PerformClick(); 
            }
            else if (vMode == VoiceControlMode.Playing)
            {
                btnPlay.PerformClick();
            }
            else
            {
                btnStop.PerformClick(); ;
            }
        }

        // 録音中のみコントロールを見えない状態にする
        private Visibility getVisibility(List<VoiceControlMode> modeList)
        {
            // A control is shown only when the current mode is in the given list.
            if (modeList.Contains(vMode))
            {
                return System.Windows.Visibility.Visible;
            }
            return System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// メニューが表示中かどうかをtoggleさせる。
        /// </summary>
        private void ToggleMenu()
        {

            // 完結アニメーション速さ
            double duration = 300;

            // メニューの自然表示・非表示
            Duration d = new Duration(TimeSpan.FromMilliseconds(duration));
            // IsShowMenu is read before any animation starts, so both animations head the same
            // way: shown rows collapse from their grid row height to 0 and hidden ones grow back
            // over 300 ms.
            DoubleAnimation headerAnimation = this.IsShowMenu()
                ? new DoubleAnimation(GridHeaderRow.Height.Value, 0, d)
                : new DoubleAnimation(0, GridHeaderRow.Height.Value, d);
            DoubleAnimation footerAnimation = this.IsShowMenu()
                ? new DoubleAnimation(GridFooterRow.Height.Value, 0, d)
                : new DoubleAnimation(0, GridFooterRow.Height.Value, d);

            // 粘土板枠UIに適用
            HeaderGrid.BeginAnimation(
                System.Windows.Controls.Grid.HeightProperty, headerAnimation);
            // The footer animation object is shared by the footer and the play panel so both move
            // together.
            gridFooterPanel.BeginAnimation(
                System.Windows.Controls.Grid.HeightProperty, footerAnimation);
            // 再生パネルに適用
            gridPlayPanel.BeginAnimation(
                System.Windows.Controls.Grid.HeightProperty, footerAnimation);
        }

        /// <summary>
        /// 粘土板画面にメニューが表示されているかどうかを取得する。
        /// </summary>
        /// <returns>粘土板画面にメニューが表示されているかどうか</returns>
        private bool IsShowMenu()
        {
            // Reads the animated Height of HeaderGrid: it counts as hidden only at exactly 0, so
            // mid-animation or an unset height (NaN) counts as shown.
            return !(HeaderGrid.Height == 0);
        }

        /// <summary>
        /// UserAgentを作成する
        /// </summary>
        private string UpdateUserAgent()
        {
            OkuLink.Dto.LoginDto loginDto = OwnerWindow.baseWindow.GetLoginDto();
            // Tab-separated user id, token from SecurityLogic and selected class id; the result is
            // prefixed with a fixed product tag and another tab, giving four fields.
            string mesL = loginDto.loginUserId + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto) + "\t" + loginDto.selectedClassId;

            // ユーザエージェント
            return "OkuLink_FX" + "\t" + mesL;
        }

        /// <summary>
        /// 先生の変更を取得する。
        /// </summary>
        private void ValueChangeEvent()
        {
            // BeginInvoke queues the update on the page's dispatcher, so the pipe may call this
            // from any thread; the flags are read when the queued action runs, not when it was
            // queued.
            this.Dispatcher.BeginInvoke(new Action(
            () =>
            {
                bool screenState = false;
                bool screenLockState = false;
                if (App.launcherPipe != null)
                {
                    screenLockState = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                    screenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                }
                //先生の場合
                if (OwnerWindow.baseWindow.loginDto.teacherFlag)
                {
                    if (screenState)
                    {
                        imgShare.Visibility = Visibility.Hidden;
                        imgShareIn.Visibility = Visibility.Visible;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        imgShare.Visibility = Visibility.Visible;
                        imgShareIn.Visibility = Visibility.Hidden;
                        imgShareLock.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    if (screenLockState)
                    {
                        imgShare.Visibility = Visibility.Hidden;
                        imgShareIn.Visibility = Visibility.Hidden;
                        imgShareLock.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (screenState)
                        {
                            imgShare.Visibility = Visibility.Hidden;
                            imgShareIn.Visibility = Visibility.Visible;
                            imgShareLock.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            imgShare.Visibility = Visibility.Visible;
                            imgShareIn.Visibility = Visibility.Hidden;
                            imgShareLock.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }));
        }


        /// <summary>
        /// 音声メッセージを共有ウィンドウに送信するため、他ウィンドウから呼び出されるデリゲート。
        /// </summary>
        public delegate void SendVoiceInfoToWeb(string voiceId, string fileName, double totalTime, long fileSize, bool isCancel);
        /// <summary>
        /// 音声メッセージを共有ウィンドウに送信するイベント。
        /// </summary>
        public event SendVoiceInfoToWeb SendVoiceInfoToWebA;
        /// <summary>
        /// VoiceControlMode
        /// </summary>
        private enum VoiceControlMode
        {
            /// <summary>
            /// Ready is the initial state and the one cancel returns to; Recording runs from
            /// startRecord to stopRecord; Pause follows a stop or a pause; Playing is set by
            /// InitMediaPlayer and startPlay; Stop follows StopPlay and means no storyboard exists.
            /// </summary>
            Ready,
            Recording,
            Playing,
            Pause,
            Stop 
        }
    }
}
