/*
 * Opens one downloaded content package in a hosted browser window, then manages a screenshot
 * feature, a screen-share toggle and closing the window. Show calls Init, which builds a fresh
 * browser, workers, downloader and helper windows from values in Application.Current.Properties.
 * Show then starts UseFlashWorker, which begins an asynchronous zip download and polls getFlashFlg
 * until DownloadFlashCompleted has extracted the archive. The worker's completion handler then
 * requires the extracted index page and an online state. After that it sets a WinINet cookie,
 * navigates to the remote copy of the page, shows the window and opens a TopMenuWindow that both
 * close paths later tear down. Share icons follow the launcher pipe's lock and state flags through
 * one rule, which Init, shareImg and ValueChangeEvent each apply.
 */
using Ionic.Zip;
using log4net;
using OkuLink.Base;
using OkuLink.Dto;
using OkuLink.Properties;
using OkuLink.Utility.FlashWebBrowserMenu.OriginalWindow;
using System;
using System.Net.NetworkInformation;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using HtmlElement = System.Windows.Forms.HtmlElement;
using Uri = System.Uri;
namespace OkuLink.Utility.WebBrowser
{
    public partial class OkuLink_FlashWebPage : Window
    {
        /// <summary>
        /// Code page used to read entry names when either extraction path opens a zip archive.
        /// </summary>
        private const string GET_ENCODING = "Shift_JIS";

        /// <summary>
        /// This file raises it with the captured image path and false after a capture, and with an
        /// empty path and true when a window with a pending capture is closed; the source is always
        /// SOURCE_FLASH here.
        /// </summary>
        public delegate void SetFilePath(string path, String source, bool bCancelflg);

        /// <summary>
        /// Raised by both close paths after bClose has been set.
        /// </summary>
        public delegate void WebBrowserEnd();

        private static string SOURCE_FLASH = "FLASH";

        /// <summary>
        /// Both events are invoked without a null check, so a handler must be attached before a
        /// capture or a close happens.
        /// </summary>
        public event SetFilePath setFilePath;
        public event WebBrowserEnd webbrowserend;

        ILog logger = LogManager.GetLogger(typeof(OkuLink_FlashWebPage));

        private MessageWindow messageWindow;
        /// <summary>
        /// Filled by Init from application properties; every value stays a string and is compared
        /// against the literals "false" or "true".
        /// </summary>
        public struct WebParam
        {
            public string FlashContentId;
            public string FileName;
            public string ShotFlag;
            public string PastBoardFlag;
        }

        /// <summary>
        /// Because this is a field, a property missing on a later Show leaves the value from the
        /// previous Show in place.
        /// </summary>
        public WebParam param;

        /// <summary>
        /// Set by the close paths before the browser is disposed, so that browser_Close does not
        /// start a second close; Init clears it on each Show.
        /// </summary>
        private bool bClose = false;
        /// <summary>
        /// Computed in WindowSizeChange and reused by ShowHeader, HideHeader and HeaderAnimation,
        /// so it holds zero until the window has loaded.
        /// </summary>
        private double iHeaderHeight;   //ヘッダーの高さ
        /// <summary>
        /// For example, a 1080-pixel-high screen at zoom 1.0 gives 1080 * 0.112 = 120.96, which
        /// becomes 120 after the int cast.
        /// </summary>
        private const double hfHeightRatio = 0.112;
        /// <summary>
        /// Only HeaderAnimation flips this; ShowHeader and HideHeader change the row height without
        /// updating it.
        /// </summary>
        private bool bHeaderVisible = true;

        public MainWindow baseWindow;

        // lessonId
        public string lessonId = string.Empty;

        // 解像度比
        private double resolution_ratio = 1.0;

        // 拡大比
        private double zoom_ratio = 1.0;

        // グリッド幅
        private double buttonColWidth = 164.0;

        // ナビゲート可能フラグ
        private bool navigateFlg = true;

        // サイトタイトル
        private string sSiteName = string.Empty;

        //ブラウザー
        public WebBrowser2 browser;

        //ScreenShotFlag
        private bool screenShotFlg = false;

        //プログレスwork
        private System.ComponentModel.BackgroundWorker Worker;

        //flash DLwork
        private System.ComponentModel.BackgroundWorker UseFlashWorker;

        //flash DL
        private WebClient flashDownload;
        /// <summary>
        /// Set true just before an asynchronous download starts and cleared in
        /// DownloadFlashCompleted; UseFlashWorker_DoWork waits on it.
        /// </summary>
        private bool getFlashFlg = false;

        //FLASHのコンテンツID
        private string flashContentId = string.Empty;

        //FLASHのZIPファイル名
        private string zipFileName = string.Empty;

        //プログレスウィンド
        private ProgressWindow progressWindow;

        //オフラインのトップメニューを追加
        private TopMenuWindow topMenuWindow;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="baseWindow"></param>
        public OkuLink_FlashWebPage(MainWindow baseWindow)
        {
            // The browser and workers are not created here but in Init, so each Show gets fresh
            // instances.
            InitializeComponent();
            // 親ウィンドウ
            this.baseWindow = baseWindow;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Init runs on every Show, so it rebuilds the browser, both workers, the WebClient and
            // the message and progress windows each time.
            bClose = false;

            //-ブラウザ生成
            browser = new WebBrowser2();

            //WebFormホスト
            formHost.Child = browser;
            // Each key is read only when present, so an absent key does not overwrite the current
            // value.
            if (System.Windows.Application.Current.Properties["FlashContentId"] != null)
            {
                param.FlashContentId = System.Windows.Application.Current.Properties["FlashContentId"].ToString();
            }
            if (System.Windows.Application.Current.Properties["FileName"] != null)
            {
                param.FileName = System.Windows.Application.Current.Properties["FileName"].ToString();
            }
            if (System.Windows.Application.Current.Properties["LessonId"] != null)
            {
                lessonId = System.Windows.Application.Current.Properties["LessonId"].ToString();
            }
            if (System.Windows.Application.Current.Properties["ShotFlag"] != null)
            {
                param.ShotFlag = System.Windows.Application.Current.Properties["ShotFlag"].ToString();
            }
            if (System.Windows.Application.Current.Properties["PastBoardFlag"] != null)
            {
                param.PastBoardFlag = System.Windows.Application.Current.Properties["PastBoardFlag"].ToString();
            }

            // ナビゲート・ナビゲート完了時イベントを作成
            browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigating);
            browser.Navigated += new WebBrowserNavigatedEventHandler(browser_Navigated);
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);
            browser.NewWindow += new System.ComponentModel.CancelEventHandler(browser_NewWindow);
            browser.NavigateError += new WebBrowserNavigateErrorEventHandler(browser_NavigateError);
            browser.BeforeNewWindow += new EventHandler<WebBrowserExtendedNavigatingEventArgs>(browser_BeforeNewWindow);
            browser.Closing += new ClosingEventHandler(this.browser_Close);
            // The context menu is disabled and script error dialogs are suppressed, so page
            // scripts cannot interrupt the user with dialogs.
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.ScriptErrorsSuppressed = true;
            browser.PreviewKeyDown += new PreviewKeyDownEventHandler(browser_PreviewKeyDown);

            //メッセージウィンドウ
            messageWindow = new MessageWindow();

            //worker
            Worker = new System.ComponentModel.BackgroundWorker();
            // Drives the screenshot sequence: its progress report hides the header, and its
            // completion takes the capture.
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(Worker_DoWork);
            Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(Worker_ProgressChanged);
            Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            //flsah用
            UseFlashWorker = new System.ComponentModel.BackgroundWorker();
            // Its DoWork waits for the download away from the UI thread, so the progress window
            // can stay responsive.
            UseFlashWorker.WorkerReportsProgress = true;
            UseFlashWorker.WorkerSupportsCancellation = true;
            UseFlashWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(UseFlashWorker_DoWork);
            UseFlashWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(UseFlashWorker_ProgressChanged);
            UseFlashWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(UseFlashWorker_RunWorkerCompleted);

            // A single WebClient is used per Show; its completion event extracts the archive and
            // releases the waiting worker.
            flashDownload = new WebClient();
            flashDownload.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(DownloadFlashCompleted);
            flashDownload.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadFlashPreogressChanged);

            // 通知ウィンドウを作成
            progressWindow = new ProgressWindow(baseWindow);

            // With no launcher pipe both flags stay false, which shows the plain share icon.
            bool screenShareState = false;
            bool screenShareLock = false;
            // ランチャーの画面共有状態を取得
            if (App.launcherPipe != null)
            {
                screenShareState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                screenShareLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // Registers for later lock or state changes so the icons follow the launcher after
                // the window opens.
                App.launcherPipe.ValueChangeEvent(new LauncherPipe.ValueChange(ValueChangeEvent));
            }
            // A teacher ignores the lock and sees share-in or plain share by state; a student sees
            // the lock icon when locked, otherwise share-in or plain share by state.
            if (baseWindow.loginDto.teacherFlag)
            {
                if (screenShareState)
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
                if (screenShareLock)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Visible;
                }
                else
                {
                    if (screenShareState)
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
            // Only the exact string "false" dims the button; null or any other value leaves it
            // fully opaque, and the click handler checks the same literal.
            if (param.ShotFlag == "false")
            {
                imgScreenShot.Opacity = 0.5;
            }
            else
            {
                imgScreenShot.Opacity = 100.0;
            }

            //控えフラグを使ってシェア制御する
            Shear.Visibility = Visibility.Visible;
            // Only the exact string "true" hides the share control; any other value, including
            // null, leaves it visible.
            if (param.PastBoardFlag == "true")
            {
                Shear.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// ウィンドウサイズ変更
        /// </summary>
        public void WindowSizeChange()
        {

            // Sizes the window to the screen it is on and scales the header and button columns
            // from a 1920-pixel-wide reference.
            System.Windows.Forms.Screen currentScreen = Utility.GetCurrentScreen(this);
            double screenWidth = currentScreen.Bounds.Width;	// 横解像度格納変数
            double screenHeight = currentScreen.Bounds.Height;	// 縦解像度格納変数

            zoom_ratio = Utility.GetZoomRatio();
            // Example: a 2560-pixel-wide screen gives 1.333; with a zoom of 1.25 the column ratio
            // is 1.0667, so each 164-wide column becomes about 174.9.
            resolution_ratio = screenWidth / 1920.0;

            // 拡大比率、解像度比
            double zoom_resolution_ratio = resolution_ratio / zoom_ratio;

            // The height uses the primary screen's width in integer arithmetic, so a
            // 1920-pixel-wide primary screen gives 1920 * 9 / 16 = 1080.
            int documentHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 9 / 16;

            this.Width = screenWidth;
            this.Height = screenHeight;
            browser.Top = 0;
            this.browser.SetBounds(0, 0, currentScreen.Bounds.Width, documentHeight);

            // The header height is divided by the zoom ratio, so on a 1080-pixel-high screen at
            // zoom 1.25 it is 120.96 / 1.25 = 96.768, cast to 96.
            iHeaderHeight = (int)(currentScreen.Bounds.Height * hfHeightRatio / zoom_ratio);
            GridHeaderRow.Height = new GridLength(iHeaderHeight);

            colEnd.Width = new GridLength(buttonColWidth * zoom_resolution_ratio);
            colShot.Width = new GridLength(buttonColWidth * zoom_resolution_ratio);
            colShare.Width = new GridLength(buttonColWidth * zoom_resolution_ratio);
        }

        /// <summary>
        /// Only Backspace and F5 are flagged. Backspace keeps its normal handling while an input or
        /// textarea element has focus. A missing active element counts as neither.
        /// </summary>
        private void browser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                var activeElement = browser.Document.ActiveElement;
                string tagName = activeElement != null ? activeElement.TagName.ToLower() : string.Empty;
                if (tagName != "input" && tagName != "textarea")
                {
                    //フォームの入力以外はバックキーを無効
                    e.IsInputKey = true;
                }
            }
            else if (e.KeyCode == Keys.F5)
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// シェアイメージタップ処理(タッチ)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShareImg_StylusOrTouchDown(object sender, InputEventArgs e)
        {
            // Marked handled after the toggle so the same touch does not reach other handlers and
            // toggle a second time.
            shareImg(sender, e);
            e.Handled = true;
        }
        /// <summary>
        /// シェアイメージタップ処理(ペン、マウス)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShareImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // stylusの場合はStylusDownでハンドルしているので、処理しない
            if (e.StylusDevice != null)
            {
                // Mouse events raised by a stylus are skipped because the stylus handler has
                // already toggled.
                return;
            }
            shareImg(sender, e);
        }

        private void shareImg(object sender, InputEventArgs e)
        {
            // When this check is true the tap is ignored completely, with no toggle request and no
            // script call.
            if (ViewUtil.IsScreenSharTap()) return;

            bool screenShareState = false;
            bool screenShareLock = false;
            if (App.launcherPipe != null)
            {
                screenShareLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // A toggle is requested only when sharing is unlocked or the user is a teacher; a
                // locked student gets no toggle, and the icons are just refreshed to the lock
                // image.
                if (!screenShareLock || baseWindow.loginDto.teacherFlag)
                {
                    App.launcherPipe.webSocket_ChangeScreenShareState();
                }
                // The state is read after the toggle request, and the icons below are set from
                // that value.
                screenShareState = App.launcherPipe.launcherLockFlgDto.screenShareState;
            }
            if (baseWindow.loginDto.teacherFlag)
            {
                if (screenShareState)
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
                if (screenShareLock)
                {
                    imgShare.Visibility = Visibility.Hidden;
                    imgShareIn.Visibility = Visibility.Hidden;
                    imgShareLock.Visibility = Visibility.Visible;
                }
                else
                {
                    if (screenShareState)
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
            // Runs on every tap that passes the first check, even when there is no launcher pipe
            // or the toggle was refused.
            baseWindow.InvokeScriptScreenShar();
        }

        #region Flash処理

        /// <summary>
        /// Flashファイルインポート
        /// </summary>
        private void importFlashFile()
        {

            // A Show that arrives while the worker is still busy neither shows progress nor starts
            // a second import.
            if (!UseFlashWorker.IsBusy)
            {
                // プログレス表示
                ShowProgress();

                // The window itself is displayed only later, by UseFlashWorker_RunWorkerCompleted.
                UseFlashWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// ファイルインポート処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseFlashWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // Sent to the server as the localContentsRoot query value of the download request.
            string loadingImagePath = System.IO.Directory.GetCurrentDirectory() + "/" + OkuLink.Properties.Resources.LOCAL_CONTENTS_ROOT;

            // These fields are set here and read again by ExtractToDirectory and the completion
            // handler, which rebuild the same folder path from them.
            flashContentId = param.FlashContentId;
            string localTempRoot = FileUtil.getSystemTemporaryFolder() + flashContentId;

            zipFileName = param.FileName;
            // The folder depends on the content id, the fixed argument 1 and the login's license
            // code, so a different login value gives a different folder.
            string flashContentDl = FileUtil.getContentsFolderPath(flashContentId, 1, getLicenseCode());
              // The index check later looks inside this subfolder, named after the zip file, while
              // extraction targets its parent folder.
              System.IO.Directory.CreateDirectory(flashContentDl + "/" + zipFileName);

            //ZIPのダウンロード 
            DownloadFlashZipFile(flashContentId, zipFileName, loadingImagePath, flashContentDl);

            // When a download has started, the flag is polled every 300 ms until
            // DownloadFlashCompleted clears it; when the zip already existed there is nothing to
            // wait for.
            if (getFlashFlg)
            {
                do
                {
                    System.Threading.Thread.Sleep(300);
                }
                while (getFlashFlg);

                // The progress handler is empty, so this report has no visible effect.
                UseFlashWorker.ReportProgress(0, "");
            }
            else
            {
                UseFlashWorker.ReportProgress(0, "");
            }
        }

        /// <summary>
        /// 進捗通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseFlashWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {

        }

        /// <summary>
        /// 処理終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseFlashWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            //このタイミングでファイルを解凍する
            string flashContentDl = FileUtil.getContentsFolderPath(flashContentId, 1, getLicenseCode());
            // Shadows the field to hold the full archive path.
            string zipFileName = flashContentDl + "/" + this.zipFileName + ".zip";
            // Example: folder F, zip name abc and content id 123 give F/abc/123.html as the page
            // that must exist after extraction.
            string index = flashContentDl + "/" + this.zipFileName + "/" + flashContentId + ".html";
            // Extracts again only when the index is missing and the archive is non-empty.
            // Extraction errors are swallowed, and the index check below decides whether it
            // worked.
            if (!System.IO.File.Exists(index) && System.IO.File.Exists(zipFileName) && new System.IO.FileInfo(zipFileName).Length > 0)
            {
                try
                {
                    //解凍
                    using (ZipFile zip = new ZipFile(System.Text.Encoding.GetEncoding(GET_ENCODING)))
                    {
                        /* 同じファイルが存在していたら、常に上書きする場合は、Trueを指定 */
                        zip.Initialize(zipFileName);
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        /* 全て解凍 */
                        ExtractEntriesInto(zip, flashContentDl);
                    }
                }
                catch (Exception) { }
            }

            // Without the index the archive is deleted so that the next Show downloads it again,
            // because DownloadFlashZipFile skips the download whenever the file exists.
            if (!System.IO.File.Exists(index))
            {
                messageWindow.Show(OkuLink.Properties.Resources.MSG_FLASH_DOWNLOAD_FAILED);
                // ダウンロードが中途で切れてしまっていたらzipファイルを削除して
                //次回起動時に取り直させる
                try
                {
                    System.IO.File.Delete(zipFileName);
                } catch (Exception) { }
                // Returns before base.Show, so on this path the window is never displayed.
                return;
            }
            else
            {
                // Even with a valid local index, the page is opened only while OfflineManager
                // reports the application online.
                if (!OfflineManager.GetInstance().IsOnline())
                {
                    //もしかしたら、サーバアクセスできない状態だったら、
                    //オンライン学習誘導処理はとりやめる
                    messageWindow.Show(OkuLink.Properties.Resources.MSG_FLASH_DOWNLOAD_FAILED);
                    return;
                }

                // The cookie is written before navigation so that the request for the remote page
                // carries it.
                SetRemoteContentAccessCookie();

                // The browser loads the server copy of the page; the local index only decides
                // whether navigation may happen.
                string resourceFullPath = CreateRemoteContentUrl(flashContentId);
                WebNavigation(resourceFullPath);
            }

            // Calls the base Show explicitly because this class hides Show with its own version.
            base.Show();
            this.Activate();
            HideProgress();

            // Both close paths use topMenuWindow, so they rely on this line having run.
            topMenuWindow = new TopMenuWindow(this);
            topMenuWindow.Show();
        }

        /// <summary>
        /// Extracts only those entries whose resolved full path stays inside targetDir. The base
        /// path gets a trailing separator so that a sibling folder sharing the same prefix does not
        /// match. Example: an entry "../x.txt" resolves above the base and is skipped without
        /// error.
        /// </summary>
        private static void ExtractEntriesInto(ZipFile zip, string targetDir)
        {
            string basePath = System.IO.Path.GetFullPath(targetDir);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            foreach (ZipEntry entry in zip)
            {
                string entryPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, entry.FileName));
                if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // Each remaining entry is written under targetDir using the archive's overwrite
                // setting.
                entry.Extract(targetDir, zip.ExtractExistingFile);
            }
        }

        private static void SetRemoteContentAccessCookie()
        {
            // The cookie is scoped to the server's authority root, for example A + "/" for
            // authority A.
            string authority = GetRemoteAuthorityUrl() + "/";
            string cookieName = OkuLink.Properties.Resources.REMOTE_CONTENT_ACCESS_COOKIE_NAME;
            string cookieValue = OkuLink.Properties.Resources.REMOTE_CONTENT_ACCESS_COOKIE_VALUE;
            InternetSetCookie(authority, cookieName, cookieValue);
        }

        private static string CreateRemoteContentUrl(string contentId)
        {
            string authority = GetRemoteAuthorityUrl();
            string dcDirectory = OkuLink.Properties.Resources.REMOTE_DIGITAL_CONTENT_DIRECTORY;
            // Example: authority A, directory D and content id 7 give A/D/7/7/7.html.
            return authority + "/" + dcDirectory + "/" + contentId + "/" + contentId + "/" + contentId + ".html";
        }

        private static string GetRemoteAuthorityUrl()
        {
            // GetLeftPart(UriPartial.Authority) keeps the scheme, host and port and drops any path
            // in the configured address.
            Uri outwardUri = new Uri(OkuLinkSettings.RemoteServerAddress());
            return outwardUri.GetLeftPart(UriPartial.Authority);
        }

        //flashDL
        private string DownloadFlashZipFile(string flashContentId, string zipFileName, string localContentsRoot, string flashContentDl)
        {
            // An existing file at this path, even an empty one, skips the download and leaves
            // getFlashFlg false.
            string name = flashContentDl + "/" + zipFileName + ".zip";
            if (System.IO.File.Exists(name))
            {
                return name;
            }

            // Set before the asynchronous call so the polling loop in the worker is sure to see a
            // download in progress.
            getFlashFlg = true;

            //ダウンロード用URLを作成
            string url = OkuLinkSettings.RemoteServerAddress() + "file/flashContents/saveFlashContent";
            url += "?flashContentId=" + flashContentId ;
            url += "&zipFileName=" + zipFileName;
            url += "&localContentsRoot=" + localContentsRoot;

            // The user agent carries the login's identity, token and class, and it is rebuilt for
            // every download.
            flashDownload.Headers[HttpRequestHeader.UserAgent] = UpdateUserAgent();
            // DownloadFileAsync returns at once; DownloadFlashCompleted runs when the transfer
            // ends.
            flashDownload.DownloadFileAsync(new System.Uri(url, UriKind.Absolute), name);
            return name;
        }

        // ダウンロード完了
        private void DownloadFlashCompleted(Object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Extraction runs before the flag is cleared, so by the time the worker finishes the
            // index usually exists and the completion handler skips its own extraction.
            ExtractToDirectory();
            getFlashFlg = false;
            bool cancel = e.Cancelled;  // ダウンロードがキャンセルされたら、True
        }

        // ダウンロード進行状況
        private void DownloadFlashPreogressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            //どのくらいダウンロードしたか
            Console.WriteLine(e.ProgressPercentage);
        }

        //解凍
        private void ExtractToDirectory()
        {
            // Same extraction as in the worker's completion handler, but without the index check,
            // so an existing non-empty archive is always extracted over the folder.
            string flashContentDl = FileUtil.getContentsFolderPath(flashContentId, 1, getLicenseCode());
            string zipFileName = flashContentDl + "/" + this.zipFileName + ".zip";
            if (System.IO.File.Exists(zipFileName) && new System.IO.FileInfo(zipFileName).Length > 0)
            {
                try
                {
                    //解凍
                    using (ZipFile zip = new ZipFile(System.Text.Encoding.GetEncoding(GET_ENCODING)))
                    {
                        /* 同じファイルが存在していたら、常に上書きする場合は、Trueを指定 */
                        zip.Initialize(zipFileName);
                        zip.ExtractExistingFile = ExtractExistingFileAction.OverwriteSilently;
                        /* 全て解凍 */
                        ExtractEntriesInto(zip, flashContentDl);
                    }
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region プログレスバー

        public void ShowProgress()
        {
            // Does nothing while this window is hidden or has no progress window; the owner is set
            // on every call so the progress window stays above this one.
            if (!IsVisible || progressWindow == null)
            {
                return;
            }
            progressWindow.Owner = this;
            progressWindow.Show();
        }

        public void HideProgress()
        {
            if (!IsVisible || progressWindow == null)
            {
                return;
            }
            progressWindow.Hide();
        }
        #endregion プログレスバー

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The size is applied after load because it depends on the screen the window ended up
            // on.
            this.Activate(); //前に出す
            WindowSizeChange();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The keyboard is closed asynchronously, so this method goes on without waiting for
            // it.
            CloseKeyBoard();
            if (screenShotFlg)
            {
                // ShotがあったらShotを削除
                setFilePath("", SOURCE_FLASH, true);
            }
            System.Threading.Thread.Sleep(100);

            // Set before webbrowserend and before the browser is disposed, so a browser Closing
            // event raised during teardown does not restart this method.
            bClose = true;
            webbrowserend();

            // Clears the pen drawings and puts the main menu back before the menu windows are
            // closed.
            topMenuWindow._penForm.allDelete();
            topMenuWindow.placeMainMenu();
            topMenuWindow._penForm.Close();
            topMenuWindow.Close();

            Hide();

            // グリッドへ戻る
            baseWindow.Activate();
            // The disposed browser stays in the field; the next Show replaces it in Init.
            browser.Dispose();
            screenShotFlg = false;
        }

        /// <summary>
        /// Performs the same shutdown as Cancel_MouseDown without clearing the pen drawings or
        /// placing the main menu, disposes the browser before activating the main window, and then
        /// sends the main window's browser to the home redirect page on ServerAddress.
        /// </summary>
        public void ShowGeckoBrowser()
        {
            CloseKeyBoard();
            if (screenShotFlg)
            {
                // ShotがあったらShotを削除
                setFilePath("", SOURCE_FLASH, true);
            }
            System.Threading.Thread.Sleep(100);

            bClose = true;
            webbrowserend();

            topMenuWindow._penForm.Close();
            topMenuWindow.Close();

            Hide();

            browser.Dispose();

            // グリッドへ戻る
            baseWindow.Activate();
            screenShotFlg = false;

            string url = OkuLinkSettings.ServerAddress();

            baseWindow.ieBrowser.Navigate(url + "home/homeRedirect/backTimeTable");

        }

        /// <summary>
        /// Hides Window.Show: Init must run before importFlashFile because the worker, browser and
        /// parameters are created there.
        /// </summary>
        public new void Show()
        {
            Init();
            importFlashFile();
        }

        #region スクリーンショット

        /// <summary>
        /// スクリーンショット
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgScreenShot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Ignored when shots are disabled by the exact string "false", on a double tap, or
            // while a capture is still running.
            if (param.ShotFlag == "false") return;
            if (ViewUtil.IsDoubleTap()) return;
            
            if (!Worker.IsBusy)
            {
                // ウィンドウのタイトルを取得
                sSiteName = browser.DocumentTitle;
                Worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Reports at once so the UI thread hides the header, then waits 500 ms so the layout has
        /// changed before the completion handler captures the screen.
        /// </summary>
        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            Worker.ReportProgress(0, null);
            System.Threading.Thread.Sleep(500);
        }

        /// <summary>
        /// ワーカースレッドで進捗が報告された時に発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the UI thread, where the header row and the pen form can be changed safely.
            CloseKeyBoard();
            HideHeader();
        }

        /// <summary>
        /// ワーカースレッドで処理が終了した時に発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs after the 500 ms wait, so the header is already hidden when the screen is
            // captured.
            GetScreen();
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// 画面を取得し、ファイルパスを通知
        /// </summary>
        private void GetScreen()
        {
            // Marks that a capture exists, so the close paths tell the subscriber to discard it.
            screenShotFlg = true;

            //fileNameを返す
            string filepath = ScreenCapture.ScreenShot(0, 0, (int)browser.Width, (int)browser.Height);

            // The subscriber receives the path of the resized copy, not the raw capture.
            filepath = ImageProcessing.CopyResizedFile(filepath);

            WebBrowser2 webBrowser = browser;
            String WebPageUri = ((Uri)webBrowser.Url).ToString();

            setFilePath(filepath, SOURCE_FLASH, false);

            // The header comes back only after the capture, so it never appears in the image.
            ShowHeader();

            //Shotic用のエフェクト
            ShowEffect();

        }

        /// <summary>
        /// シャッターエフェクト表示
        /// </summary>
        private void ShowEffect()
        {
            DummyWindow dw = new DummyWindow();
            // サイズ指定
            dw.Height = this.Height;
            dw.Width = this.Width;

            // ShowDialog blocks until the effect window closes, so GetScreen returns only after
            // that.
            dw.ShowDialog();
        }

        /// <summary>
        /// ヘッダー表示
        /// </summary>
        private void ShowHeader()
        {
            GridHeaderRow.Height = new GridLength(iHeaderHeight);
            // Clears the offset that HideHeader applies, lining the pen form up with the header
            // again.
            topMenuWindow._penForm.grid.Margin = new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// ヘッダー非表示
        /// </summary>
        private void HideHeader()
        {
            // ヘッダーのみ隠す
            GridHeaderRow.Height = new GridLength(0);

            // Shifts the pen form up by the header height so it stays over the page after the page
            // moves up; with a 120-pixel header the margin is top -120 and bottom 120.
            topMenuWindow._penForm.grid.Margin = new Thickness(0, -iHeaderHeight, 0, iHeaderHeight);
        }

        #endregion

        #region screenShot後

        /// <summary>
        /// Shot後メソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void getShotOver(object sender, EventArgs e)
        {
            // Re-enables every control in this window through Utility.enableAllControl.
            Utility.enableAllControl(this);
        }
        #endregion

        #region キーボード
        /// <summary>
        /// np_1306 キーボード表示処理を追記
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUrlSpace_TouchDown(object sender, TouchEventArgs e)
        {
            // Opens the on-screen keyboard when the URL area is touched.
            CallKeyBoard(0);
        }

        /// <summary>
        /// キーボード処理
        /// </summary>
        /// <param name="num"></param>
        public async void CallKeyBoard(int num)
        {
            if (KeyboardUtil.IsControlKeyboard())
            {
                // キーボードを開くため
                await Task.Run(() => KeyboardUtil.Show(0));
            }
        }

        /// <summary>
        /// async void as well, so close paths continue while the keyboard is still closing.
        /// </summary>
        public async void CloseKeyBoard()
        {
            if (KeyboardUtil.IsControlKeyboard())
            {
                // キーボードを閉じるため
                await Task.Run(() => KeyboardUtil.Close());
            }
        }

        /// <summary>
        /// Unlike CallKeyBoard, this opens the keyboard directly on the UI thread.
        /// </summary>
        private void imgKeyBorad_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!KeyboardUtil.IsControlKeyboard())
            {
                return;
            }
            KeyboardUtil.Show(0);
        }
        #endregion

        #region ヘッダーアニメーション
        /// <summary>
        /// ヘッダーアニメーション
        /// </summary>
        private void HeaderAnimation()
        {
            // ヘッダーが表示、非表示ボタン
            bHeaderVisible = !bHeaderVisible;
            // The flag is flipped first, so From is the old height and To the new one; hiding a
            // 120-pixel header animates from 120 to 0 over 300 ms.
            GridLengthAnimation gla = new GridLengthAnimation();
            gla.From = new GridLength(bHeaderVisible ? 0 : iHeaderHeight, GridUnitType.Pixel);
            gla.To = new GridLength(bHeaderVisible ? iHeaderHeight : 0, GridUnitType.Pixel);
            gla.Duration = new TimeSpan(0, 0, 0, 0, 300);

            //アニメーション開始
            GridHeaderRow.BeginAnimation(System.Windows.Controls.RowDefinition.HeightProperty, gla);
        }
        #endregion

        #region WebBrowser Event
        /// <summary>
        /// ブラウザ関係
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //ポップアップ広告などでのnewWindow抑止
            e.Cancel = true;
        }
        /// <summary>
        /// New windows are cancelled in browser_NewWindow, and their target URL is loaded in this
        /// same browser instead; an empty URL is ignored.
        /// </summary>
        private void browser_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {
            logger.Debug("browser_BeforeNewWindow - " + e.Url);

            if (e.Url != "")
            {
                WebNavigation(e.Url);
            }
        }
        private void browser_Close(object sender, EventArgs e)
        {
            logger.Debug("browser_close - ");
            // Handles a page that closes its own window by running the normal close path, unless a
            // close has already begun; the handler does not use its null arguments.
            if (!bClose)
            {
                Cancel_MouseDown(null, null);
            }
        }
        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Only logs the target URL; navigation is never cancelled here.
            logger.Debug("browser_BeforeNewWindow - " + e.Url);

        }
        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
        }

        private void browser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // For this status code, navigateFlg is cleared so that the next DocumentCompleted goes
            // back instead of wiring inputs, and the message depends on whether any network is
            // available.
            if (e.StatusCode == -2146697211)
            {
                navigateFlg = false;
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    messageWindow.Show(String.Format("指定されたアドレス \"{0}\" は存在しません。",e.Url));
                }
                else
                {
                    messageWindow.Show("インターネットに接続されていません。");
                }
            }
            // A missing page shows a not-found message and closes the whole window.
            if (e.StatusCode == 404)
            {
                messageWindow.Show(OkuLink.Properties.Resources.MSG_DIGITAL_CONTENT_NOT_FOUND);
                this.Cancel_MouseDown(null, null);
            }
        }

        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // After a normal load, text inputs are hooked up for the keyboard; after the error
            // above, the flag is reset and the browser goes back if it has history.
            if (navigateFlg)
            {
                WireUpButtonEvents();
            }
            else
            {
                navigateFlg = true;
                if (browser.CanGoBack)
                {
                    browser.GoBack();
                }
            }
        }

        protected void WireUpButtonEvents()
        {
            // Only inputs whose type attribute is "text" get a handler; radio, checkbox, button
            // and any other types are left alone.
            foreach (HtmlElement el in browser.Document.GetElementsByTagName("input"))
            {
                switch (el.GetAttribute("type"))
                {
                    case "radio":
                    case "checkbox":
                    case "button":
                        break;

                    case "text":
                        // Clicking a text field opens the on-screen keyboard through
                        // OnElementFocus.
                        el.AttachEventHandler("onclick", delegate
                        {
                            OnElementFocus(el, EventArgs.Empty);
                        });
                        break;
                }
            }


        }
        protected void OnElementFocus(object sender, EventArgs args)
        {
            // The keyboard opens only when keyboard control is enabled, as in
            // imgKeyBorad_MouseDown.
            if (!KeyboardUtil.IsControlKeyboard())
            {
                return;
            }
            KeyboardUtil.Show(0);
        }

        /// <summary>
        /// 再読込
        /// </summary>
        internal void Reload()
        {
            // Reloads the page while bypassing the browser cache.
            browser.Refresh(WebBrowserRefreshOption.Completely);
        }
        #endregion

        /// <summary>
        /// ウィンドウ閉じた後
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The null-conditional covers a window closed before Init ever created the browser.
            browser?.Dispose();
        }

        /// <summary>
        /// ナビゲート
        /// </summary>
        /// <param name="url"></param>
        private void WebNavigation(String url)
        {
            this.browser.Navigate(url);
        }

        /// <summary>
        /// ライセンスコード
        /// </summary>
        /// <returns></returns>
        private String getLicenseCode()
        {
            // This value becomes part of the contents folder path, so the download, extraction and
            // index check all depend on it.
            return baseWindow.GetLoginDto().forLoginUrlRandomString;
        }

        //useragent設定
        internal string UpdateUserAgent()
        {
            LoginDto loginDto = baseWindow.GetLoginDto();
            // The fields are joined with tabs, giving "OkuLink_FX", the user id, the token and the
            // class id separated by tabs.
            String valueCategory = loginDto.loginUserId + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto) + "\t" + loginDto.selectedClassId;
            string userAgent = "OkuLink_FX\t" + valueCategory;
            return userAgent;
        }

        /// <summary>
        /// The launcher pipe may call this off the UI thread, so the icon update is queued on the
        /// dispatcher. It applies the same teacher, lock and state rule as Init and never requests
        /// a toggle.
        /// </summary>
        private void ValueChangeEvent()
        {
            // 値が変化した時の処理
            Dispatcher.BeginInvoke(new Action(() => {
                bool screenShareState = false;
                bool screenShareLock = false;
                if (App.launcherPipe != null)
                {
                    screenShareLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                    screenShareState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                }
                if (baseWindow.loginDto.teacherFlag)
                {
                    if (screenShareState)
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
                    if (screenShareLock)
                    {
                        imgShare.Visibility = Visibility.Hidden;
                        imgShareIn.Visibility = Visibility.Hidden;
                        imgShareLock.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        if (screenShareState)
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
        /// WinINet holds the cookie store that the hosted WebBrowser control reads, which is why a
        /// cookie written here reaches the later navigation; the returned bool is not checked.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);
    }
}
