using System;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Windows;
using CustomControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OkuLink.Utility;
using OkuLink.Utility.Attachments;
using OkuLink.Utility.Camera;
using OkuLink.Utility.File;
using OkuLink.Utility.MediaPlaying;
using OkuLink.Utility.ScreenShot;
using OkuLink.Utility.WebBrowser;
using TelnoTix;

namespace OkuLink.Base
{
    /// <summary>
    /// メイン画面。Gecko ブラウザでポータルサーバーのページを表示し、ページからの要求でツール画面を開く
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>アップデーター</summary>
        private const string UPDATE_EXE = @"..\AppUpdate\OkuLinkUpdate.exe";

        public MainWindow(LoadingWindow loadingWindow)
        {
            InitializeComponent();
            this.loadingWindow = loadingWindow;
            // メインウィンドウを閉じたらアプリを終了する（終了処理は App.Application_Exit）
            Closed += (s, e) => Application.Current.Shutdown();

            // ブラウザ：Gecko（表示）、IE 2つ（非表示）
            formHost.Child = browser;
            ieBrowser = new IEWebBrowser(this) { Visibility = Visibility.Collapsed };
            ieSubBrowser = new IEWebBrowser(this) { Visibility = Visibility.Collapsed };
            browserBase.Children.Add(ieBrowser);
            browserBase.Children.Add(ieSubBrowser);

            // ログイン情報バー
            UserLoginInfo.CloseEvent += new CloseEventHandler(UserLoginInfo_CloseEvent);
            UserLoginInfo.MinEvent += new MinEventHandler(UserLoginInfo_MinEvent);
            UserLoginInfo.UpdateEvent += new UpdateEventHandler(UserLoginInfo_UpdateEvent);
            UserLoginInfo.QaEvent += new QaEventHandler(UserLoginInfo_QaEvent);

            // 新しいバージョン（",1" 付きはバージョンアップまで強制オフライン）
            try
            {
                string version = VersionUtil.GetVersionFromVersionInfoExe();
                if (version != "")
                {
                    UserLoginInfo.ShowVersionInfo(version);
                }
            }
            catch (Exception e)
            {
                LOGGER.Error("バージョン情報の取得に失敗しました。", e);
            }

            // jetty（ローカルのポータルサーバー）起動
            App.jettyProc = JettyUtil.StartJetty(OkuLinkSettings.ServerPort(), OkuLinkSettings.ServerPort());

            // オンライン監視
            OfflineManager.Init(this);
        }

        #region ログイン情報バーのイベント
        private void UserLoginInfo_CloseEvent(object sender, EventArgs e)
        {
            CloseWindow("");
        }

        private void UserLoginInfo_MinEvent(object sender, EventArgs e)
        {
            MinimizeWindow("");
        }

        /// <summary>
        /// バージョンアップ：アップデーターを起動して終了する
        /// </summary>
        private void UserLoginInfo_UpdateEvent(object sender, EventArgs e)
        {
            if (!UserLoginInfo.versionUpFlg && !UserLoginInfo.forceOfflineFlg)
            {
                return;
            }
            LOGGER.Info("アップデーター起動");
            Process.Start(new ProcessStartInfo(UPDATE_EXE) { WorkingDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(UPDATE_EXE)) });
            CloseWindow("");
        }

        private void UserLoginInfo_QaEvent(object sender, EventArgs e)
        {
            // 質問の受付はページ側（$.DotNet.showAfterClassQaChildConfirm）で行う
            LOGGER.Debug("QaEvent");
        }
        #endregion

        #region オンライン状態
        /// <summary>
        /// オンライン状態を設定する（"true" / "false"）
        /// </summary>
        public void SetOnlineStatus(string isOnline)
        {
            bool online = bool.Parse(isOnline);
            if (OfflineManager.GetInstance() != null)
            {
                OfflineManager.GetInstance().SetOnline(online);
            }
            UserLoginInfo.SetOnline(online);
        }

        /// <summary>
        /// 強制オフラインを jetty に設定する
        /// </summary>
        public void SetForceOfflineToJetty()
        {
            JettyUtil.SetForceOffline(GetForceOfflineStatus());
        }

        public bool GetForceOfflineStatus()
        {
            return UserLoginInfo.forceOfflineFlg;
        }
        #endregion

        /// <summary>
        /// ページへ結果を返す（$.DotNet.関数名(引数JSON, ...)）
        /// </summary>
        private void CallPage(string function, params object[] args)
        {
            string script = "if($.DotNet)$.DotNet." + function + "(" + string.Join(",", args.Select(a => JsonConvert.SerializeObject(a))) + ")";
            Dispatcher.BeginInvoke(new Action(() => InvokeScript(script)));
        }

        private string getLicenseCode()
        {
            return loginDto.forLoginUrlRandomString;
        }

        /// <summary>
        /// ページの要求でツール画面を開く。arg は JSON：{"window": 画面名, 画面ごとの値}
        /// </summary>
        public override void ShowControlWindow(String arg)
        {
            JObject param = JObject.Parse(arg);
            string window = (string)param["window"];
            LOGGER.Info("ShowControlWindow " + window);

            // 画面が読む Application.Current.Properties
            foreach (string key in new[] { "HomeKey", "PastBoardFlag", "OpenFileFolder", "FlashContentId", "FileName", "LessonId", "ShotFlag" })
            {
                Application.Current.Properties[key] = param[key] == null ? null : (string)param[key];
            }

            switch (window)
            {
                case "fileExplorer":
                    {
                        // ファイル選択
                        OkuLink_FileExplorer w = new OkuLink_FileExplorer(this);
                        w.SetPictureFileNameA += (file, source, cancel) => CallPage("setPictureFileName", file, source, cancel);
                        w.SendVideoInfoToWebA += (videoId, thumbnailId, thumbPath, size, source, cancel, duration) => CallPage("sendVideoInfo", videoId, thumbnailId, thumbPath, size, source, cancel, duration);
                        w.SendVoiceInfoToWebA += (voiceId, fileName, totalTime, size, source, cancel) => CallPage("sendVoiceInfo", voiceId, fileName, totalTime, size, source, cancel);
                        w.SendFlashInfoToWebA += (flashFile, flashContentId, zipFileName, materialName, cancel) => CallPage("sendFlashInfo", flashFile, flashContentId, zipFileName, materialName, cancel);
                        w.SendOtherInfoToWebA += (contentsId, fileName, extension, cancel) => CallPage("sendOtherInfo", contentsId, fileName, extension, cancel);
                        w.Show();
                        break;
                    }
                case "webPage":
                    {
                        // Webページ
                        OkuLink_WebPage w = new OkuLink_WebPage(this);
                        w.setvisit += (file, url, siteName, cancel) => CallPage("setVisitSite", file, url, siteName, cancel);
                        w.webbrowserend += () => CallPage("webBrowserEnd");
                        w.Show();
                        break;
                    }
                case "flashWebPage":
                    {
                        // デジタル教材
                        OkuLink_FlashWebPage w = new OkuLink_FlashWebPage(this);
                        w.setFilePath += (path, source, cancel) => CallPage("setFilePath", path, source, cancel);
                        w.webbrowserend += () => CallPage("webBrowserEnd");
                        w.Show();
                        break;
                    }
                case "screenShot":
                    {
                        // スクリーンショット
                        OkuLink_ScreenShot w = new OkuLink_ScreenShot();
                        w.setpicture += (file, source, cancel) => CallPage("setPictureFileName", file, source, cancel);
                        w.screenshotend += () => CallPage("screenShotEnd");
                        w.Show();
                        break;
                    }
                case "attachments":
                    {
                        // 添付ファイルの編集
                        OkuLink_PlayAttachments w = new OkuLink_PlayAttachments(this, (string)param["contentsId"], (string)param["isAllowScreenShot"]);
                        w.setFilePath += (file, source, cancel) => CallPage("setPictureFileName", file, source, cancel);
                        w.updateAttachedFile += (oldId, newId) => CallPage("updateAttachedFile", oldId, newId);
                        // ダウンロード後に隠されたメインウィンドウを、編集の終了で元の状態に戻す
                        WindowState state = this.WindowState;
                        w.screenShotEnd += () => { this.Visibility = Visibility.Visible; this.WindowState = state; CallPage("screenShotEnd"); };
                        w.Show();
                        break;
                    }
                case "camera":
                    {
                        // カメラ（写真・動画・音声）
                        CameraControl w = new CameraControl(this);
                        w.SetPictureFileNameA += (file, source, cancel) => CallPage("setPictureFileName", file, source, cancel);
                        w.SendVideoInfoToWebA += (videoId, thumbnailId, thumbPath, size, source, cancel, duration) => CallPage("sendVideoInfo", videoId, thumbnailId, thumbPath, size, source, cancel, duration);
                        w.SendVoiceInfoToWebA += (voiceId, fileName, totalTime, size, source, cancel) => CallPage("sendVoiceInfo", voiceId, fileName, totalTime, size, source, cancel);
                        w.Show();
                        break;
                    }
                case "audioPlayer":
                    {
                        // 音声プレイヤー
                        AudioPlayer w = new AudioPlayer((string)param["voiceId"], (string)param["mediaUrl"], (double)param["time"], getLicenseCode());
                        w.CloseVoicePlayerA += (position) => CallPage("closeVoicePlayer", position);
                        w.Show();
                        break;
                    }
                case "videoPlayer":
                    {
                        // 動画プレイヤー
                        MediaPlayer w = new MediaPlayer((string)param["thumbId"], (string)param["videoId"], (string)param["mediaUrl"], (double)param["time"], (double)param["angle"], getLicenseCode());
                        w.CloseVideoPlayerA += (position, file) => CallPage("closeVideoPlayer", position, file);
                        w.Show();
                        break;
                    }
                case "voicePlayer":
                    {
                        // 画面なしの音声再生（play / pause / stop）
                        VoicePlayer player = VoicePlayer.GetInstance(
                            (position) => CallPage("closeVoicePlayer", position),
                            (position) => CallPage("playingVoice", position));
                        switch ((string)param["action"])
                        {
                            case "play": player.play((string)param["voiceId"], (string)param["mediaUrl"], (double)param["time"], getLicenseCode()); break;
                            case "pause": player.pause(); break;
                            default: player.stop(); break;
                        }
                        break;
                    }
                default:
                    LOGGER.Error("不明な画面：" + window);
                    break;
            }
        }

        /// <summary>
        /// 印刷（browser_CallEvent_Print から）。arg は JSON：{"boardName", "userName", "images": [Base64画像, ...]}
        /// </summary>
        public void PrintBoard(String arg)
        {
            JObject param = JObject.Parse(arg);
            string[] images = param["images"].Select(i => (string)i).ToArray();

            PrinterUtil printer = new PrinterUtil(PageMediaSizeName.ISOA4);
            if (!printer.ShowPrintDialog())
            {
                return;
            }
            for (int i = 0; i < images.Length; i++)
            {
                printer.NewPage();
                printer.addImage(images[i]);
                printer.addBoardName((string)param["boardName"]);
                printer.addUserName((string)param["userName"]);
                printer.addPageNo(i + 1, images.Length);
                printer.AddPage();
            }
            printer.Print();
        }
    }
}
