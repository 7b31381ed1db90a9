/*
 * Hosts a Gecko browser and two IE browser objects in an abstract full-screen WPF window, and lets
 * the loaded pages call back into that window. Pages trigger a call either by navigating to a URL
 * whose host is "app" or by posting a "callEvent" or "browser_CallEvent_Print" message; both paths
 * resolve the name by reflection to a public method taking one string, so every such method below
 * can be called from the page. Script runs the other way through InvokeScript, which targets
 * whichever browser is visible. Login data from the page feeds a user agent string that carries a
 * token, refreshed on a timer, and on first use starts the launcher pipe and a WebService thread.
 * A progress window is shown when a navigation starts and hidden when it ends, and follows this
 * window's position and size.
 */
using System;
using System.Web;
using System.Windows;
using System.Threading;
using Gecko;
using Gecko.Events;
using OkuLink.Utility;
using OkuLink.Dto;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Media;
using OkuLink.WebService;
using System.Diagnostics;
using System.Collections;
using System.Reflection;

namespace OkuLink.Base
{
    /// <summary>
    /// BaseWindow.xaml の相互作用ロジック
    /// </summary>
    public abstract class BaseWindow : Window
    {
        //IE用のブラウザオブジェクト
        public IEWebBrowser ieBrowser;

        //IE用のブラウザオブジェクト　追加ブラウザ
        public IEWebBrowser ieSubBrowser;

        /// <summary>
        /// 進捗インジケータウィンドウ
        /// </summary>
        public ProgressWindow progressWindow;
        /// <summary>
        /// Second progress overlay, shown and hidden on its own through the Sub and JsSub methods;
        /// it follows the window exactly like progressWindow.
        /// </summary>
        public ProgressSubWindow progressSubWindow;

        /// <summary>
        /// メッセージウィンドウ
        /// </summary>
        private MessageWindow messageWindow;

        /// <summary>
        /// ベースURL
        /// </summary>
        protected String mBaseUrl;

        //マウス操作
        private System.Drawing.Point beginLocation = new System.Drawing.Point(0, 0);

        /// <summary>
        /// ウィンドウ移動中
        /// </summary>
        private bool mMoving;

        /// <summary>
        /// 前回のマウス位置
        /// </summary>
        private Point? mPrevPoint;

        /// <summary>
        /// 終了確認中
        /// </summary>
        private bool mIsConfirmUnload;

        /// <summary>
        /// 終了確認URL
        /// </summary>
        private Uri unloadUri;

        /// <summary>
        /// WebService
        /// </summary>
        private WebService.WebService webServis;
        //ログ用
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Thread running WebService.Run; it is started once by startWebServis and never restarted.
        /// </summary>
        private Thread serviceThread;

        //セッション情報
        public LoginDto loginDto;

        //User-Agent用タイマー
        private DispatcherTimer userAgentTimer = new DispatcherTimer(DispatcherPriority.Normal);

        /// <summary>
        /// Last IE user agent string built by UpdateUserAgent, in the form "OkuLink_IE", tab, user
        /// id, tab, token, tab, class id.
        /// </summary>
        public string userAgent = "";

        /// <summary>
        /// Closed and cleared in mBrowser_NavigatedEventListener, so a loading window set by a
        /// subclass lasts only until the next navigation completes.
        /// </summary>
        protected LoadingWindow loadingWindow;

        //オフライン
        public bool offlineLoginFlg { get; set; }

        /// <summary>
        /// Class id from the previous setLoginInfo call; 0 means no login info has been received
        /// yet, which suppresses the class-change notice on the first call.
        /// </summary>
        private int oldClassId = 0;
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseWindow()
        {
            // The handlers are attached before the browser exists, but none of them can fire until
            // the window is shown, by which time the constructor has finished.
            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow コンストラクタ Start"));
            Loaded += Window_Loaded;
            Closed += Window_Closed;
            LocationChanged += Window_LocationChanged;
            SizeChanged += Window_SizeChanged;

            // Captured once here, so relative URLs passed to Navigate use the server address
            // current at construction.
            mBaseUrl = App.serverAddress;

            //GeckoWebBrowserインスタンス作成
            this.browser = new GeckoWebBrowser();

            // Black backdrop behind the Gecko control while a page is loading.
            browser.BackColor = System.Drawing.Color.Black;


            //メッセージウィンドウ
            this.messageWindow = new MessageWindow();

            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow コンストラクタ End"));

            //セッション情報
            this.loginDto = new LoginDto();

            //UserAgent更新用タイマー
            userAgentTimer.Interval = new TimeSpan(0, 0, 30);
            // ieBrowser and ieSubBrowser are not created here, so a subclass must assign both
            // before the first tick 30 seconds later; UpdateUserAgent dereferences them.
            userAgentTimer.Tick += UpdateUserAgent;
            userAgentTimer.Start();
        }
        #endregion

        #region UserAgent更新
        /// <summary>
        /// Rebuilds the token from the current loginDto on every tick, so a new login or class
        /// selection reaches the request headers within one interval, or at once when setLoginInfo
        /// calls this directly.
        /// </summary>
        private void UpdateUserAgent(object sender, EventArgs e)
        {
            // Tab-separated user id, token and selected class id; Gecko gets this with an
            // "OkuLink_FX" prefix and the IE browsers with "OkuLink_IE".
            String token = loginDto.loginUserId + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto) + "\t" + loginDto.selectedClassId;

            //Firefox
            Gecko.GeckoPreferences.User["general.useragent.override"] = "OkuLink_FX" + "\t" + token;

            //Internet Explorer
            ieBrowser.ChangeUserAgent("OkuLink_IE" + "\t" + token);
            ieSubBrowser.ChangeUserAgent("OkuLink_IE" + "\t" + token);
            userAgent = "OkuLink_IE" + "\t" + token;
        }
        #endregion

        #region WebService起動
        /// <summary>
        /// Starts the service at most once: a second call returns early because webServis is
        /// already set. The service receives the LoginDto object current at that moment and this
        /// window, and runs on its own thread, not the UI thread.
        /// </summary>
        private void startWebServis()
        {
            if (webServis != null)
            {
                return;
            }
            webServis = new WebService.WebService(loginDto, this);
            serviceThread = new Thread(new ThreadStart(webServis.Run));
            serviceThread.Start();
        }
        #endregion

        #region ウィンドウイベント
        #region ロードイベント
        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers that need the Gecko control are attached here rather than in the
            // constructor, together with the progress windows and the first zoom calculation.
            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow Window_Loaded Start"));

            Activate();

            browser.ShowContextMenu += new EventHandler<GeckoContextMenuEventArgs>(this.mBrowser_ShowContextMenu);
            browser.PreviewKeyDown += new PreviewKeyDownEventHandler(this.button1_PreviewKeyDown);

            // Raises the whole process to High priority class while this window is loaded.
            Process current = Process.GetCurrentProcess();
            current.PriorityClass = ProcessPriorityClass.High;

            LauncherDialog.Download += LauncherDialog_Download;

            //ナビゲートイベント
            browser.Navigating += new EventHandler<GeckoNavigatingEventArgs>(this.mBrowser_NavigatingEventListener);
            browser.Navigated += new EventHandler<GeckoNavigatedEventArgs>(this.mBrowser_NavigatedEventListener);
            browser.NavigationError += new EventHandler<GeckoNavigationErrorEventArgs>(this.browser_NavigationError);
            browser.DocumentCompleted += DocumentCompleted;

            browser.JavascriptError += browser_JavascriptError;
            // Messages posted from page script under these two names go to the same reflection
            // dispatch as "app" URLs; the print variant skips URL decoding of the argument.
            browser.AddMessageEventListener("callEvent", (p) => browser_CallEvent(p));
            browser.AddMessageEventListener("browser_CallEvent_Print", (p) => browser_CallEvent_Print(p));

            //進捗ウィンドウのオーナーを自分に設定
            progressWindow = new ProgressWindow(this);
            // Both progress windows are created only here, so ShowProgress and the other show and
            // hide calls do nothing before the window has loaded, because of their null checks.
            progressSubWindow = new ProgressSubWindow(this);

            WindowSizeChange();

            // A failure here is shown to the user in a message box with the full exception text
            // and does not stop loading.
            try
            {
                Utility.Utility.executeLimitCancellation();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }

            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow Window_Loaded End"));
        }

        /// <summary>
        /// クローズイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            Console.WriteLine("BaseWindow Window_Closed");

            // Disposes the Gecko control first, then closes the auxiliary windows and stops the
            // timer so UpdateUserAgent no longer runs after close.
            this.browser.Dispose();

            if (progressWindow != null)
            {
                progressWindow.Close();
            }
            if (progressSubWindow != null)
            {
                progressSubWindow.Close();
            }
            if (messageWindow != null)
            {
                messageWindow.Close();
            }
            userAgentTimer.Stop();
        }
        #endregion

        #region ウィンドウ操作
        /// <summary>
        /// ウィンドウサイズ変更
        /// </summary>
        public void WindowSizeChange()
        {

            //Screenのハンドルを取得する
            Screen currentScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            // Sizes the window to the full bounds of the screen that holds it and scales content
            // from a 1920x1080 design. Example: a 2560x1440 screen at 120 dpi gives a dpi factor
            // of 1.25; 2560/1920/1.25 is about 1.067, which floors to 1.06 for both axes, so the
            // Gecko zoom is 1.06.
            float width = currentScreen.Bounds.Width;
            float height = currentScreen.Bounds.Height;

            this.Width = width;
            this.Height = height;

            double currentDpi = GetMonitorDpi();
            double currentDpi_Y = GetMonitorDpi_Y();
            double result = 1;

            // Ratio of the screen to the 1920x1080 design, divided by the dpi factor; the floor
            // below cuts each ratio to two decimals, and the smaller of the two becomes the zoom,
            // so content fits in both directions.
            double jyugaanw = width / 1920d / currentDpi;
            double yugaanw = height / 1080d / currentDpi_Y;

            double result_width = Math.Floor(jyugaanw * 100) / 100;
            double result_height = Math.Floor(yugaanw * 100) / 100;

            if (result_width < result_height)
            {
                result = result_width;
            }
            else
            {
                result = result_height;
            }


            this.browser.GetMarkupDocumentViewer().SetFullZoomAttribute((float)result);
            // The IE zoom is a whole percentage that multiplies by the dpi factor instead of
            // dividing by it: in the 2560 wide, 1.25 example this is floor(166.67) = 166. Both IE
            // browsers always get the same value.
            ieBrowser.zoomScale = Convert.ToInt32(Math.Floor(100d * width / 1920d * currentDpi));
            ieSubBrowser.zoomScale = Convert.ToInt32(Math.Floor(100d * width / 1920d * currentDpi));

            // The Gecko control width is the screen width divided by the unfloored ratio, then
            // scaled by the floored one, so about 2400 × 1.06 = 2544 in the example; the height is
            // the screen height less 30.
            int inWidth = (int)(Math.Floor(width / jyugaanw) * result_width);
            int inHeight = (int)(height) - 30;

            this.browser.Width = inWidth;
            this.browser.Height = inHeight;
        }
        /// <summary>
        /// ウィンドウ移動
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            Console.WriteLine("LocationChanged");
           
            //ウィンドウ移動
            if (progressWindow != null)
            {
                // Keeps the progress overlays pinned to this window's top left corner whenever it
                // moves.
                RECT rect = WindowLogic.GetWindowRect(this);
                progressWindow.Top = rect.Top;
                progressWindow.Left = rect.Left;
            }
            //ウィンドウ移動
            if (progressSubWindow != null)
            {
                RECT rect = WindowLogic.GetWindowRect(this);
                progressSubWindow.Top = rect.Top;
                progressSubWindow.Left = rect.Left;
            }

            // Moving can place the window on another screen, so size and zoom are recomputed, then
            // focus is returned to the browser.
            WindowSizeChange();
            this.Activate();
            browser.Focus();
        }

        /// <summary>
        /// ウィンドウサイズ変更
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Console.WriteLine("SizeChanged");

            //ウィンドウサイズ変更
            if (progressWindow != null)
            {
                // Besides position, the overlays take the new size, so they keep covering the
                // whole window.
                RECT rect = WindowLogic.GetWindowRect(this);
                progressWindow.Top = rect.Top;
                progressWindow.Left = rect.Left;
                progressWindow.Width = e.NewSize.Width;
                progressWindow.Height = e.NewSize.Height;
            }
            //ウィンドウサイズ変更
            if (progressSubWindow != null)
            {
                RECT rect = WindowLogic.GetWindowRect(this);
                progressSubWindow.Top = rect.Top;
                progressSubWindow.Left = rect.Left;
                progressSubWindow.Width = e.NewSize.Width;
                progressSubWindow.Height = e.NewSize.Height;
            }

            // WindowSizeChange sets Width and Height again, which can raise SizeChanged once more;
            // when the size is unchanged no further event follows.
            WindowSizeChange();
            this.Activate();
            browser.Focus();
        }

        /// <summary>
        /// 状態変更イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void BaseWindow_StateChanged(object sender, EventArgs e)
        {
            Console.WriteLine("StateChanged");
        }

        #endregion
        #endregion

        /// <summary>
        /// Empty hook for subclasses; since it is public and takes one string, pages can call it
        /// through the reflection dispatch.
        /// </summary>
        public virtual void ShowControlWindow(String arg)
        {

        }

        private float GetMonitorDpi()
        {
            // DpiX is cut to an integer before dividing by 96, giving a factor such as 1.0 for 96,
            // 1.25 for 120 or 1.5 for 144.
            return (float)(int)System.Drawing.Graphics.FromHwnd(
                new System.Windows.Interop.WindowInteropHelper(this).Handle).DpiX / 96;

        }
        private float GetMonitorDpi_Y()
        {
            return (float)(int)System.Drawing.Graphics.FromHwnd(
                new System.Windows.Interop.WindowInteropHelper(this).Handle).DpiY / 96;

        }

        /// <summary>
        /// The Gecko control that hosts the pages; it is created in the constructor and disposed
        /// when the window closes.
        /// </summary>
        public GeckoWebBrowser browser;

        /// <summary>
        /// Script errors in Gecko pages are only logged at debug level; the page is not
        /// interrupted.
        /// </summary>
        private void browser_JavascriptError(object sender, JavascriptErrorEventArgs e)
        {
            LOGGER.Debug(String.Format("Javascriptエラー発生：「{0}」", e.Message));
            LOGGER.Debug(String.Format("Javascriptエラー詳細：ErrorNumber「{0}」、Filename「{1}」、Line「{2}」、Pos「{3}」", e.ErrorNumber, e.Filename, e.Line, e.Pos));
        }


        #region ナビゲート
        /// <summary>
        /// ナビゲート
        /// </summary>
        /// <param name="url">遷移先URI</param>
        public void Navigate(String url)
        {
            if (url.StartsWith("/"))
            {
                url = mBaseUrl + url;
            }
            browser.Navigate(url);
        }
        #endregion

        #region JavaScript呼出
        /// <summary>
        /// JavaScript呼出
        /// </summary>
        /// <param name="script">JavaScript</param>
        public void InvokeScript(String script)
        {
            // Targets the first visible browser in the order ieBrowser, ieSubBrowser, then Gecko.
            // Only the Gecko path catches exceptions; it logs them and discards the script's
            // return value.
            if (ieBrowser.Visibility == Visibility.Visible)
            {
                ieBrowser.InvokeScript(script);
                return;
            }
            if (ieSubBrowser.Visibility == Visibility.Visible)
            {
                ieSubBrowser.InvokeScript(script);
                return;
            }
            try
            {
                //スクリプト実行
                using (var context = new AutoJSContext(browser.Window.JSContext))
                {
                    string retVal;
                    context.EvaluateScript(script, (nsISupports)browser.Window.DomWindow, out retVal);
                }
            }
            catch (Exception e)
            {
                LOGGER.Debug(e);
            }
        }

        /// <summary>
        /// Runs only when one of the IE browsers is visible, and always on ieBrowser, even when
        /// only ieSubBrowser is visible.
        /// </summary>
        public void InvokeScriptForceIE(String script)
        {
            //for IE
            if (ieBrowser.Visibility == Visibility.Visible || ieSubBrowser.Visibility == Visibility.Visible)
                ieBrowser.InvokeScript(script);
        }

        //画面共有
        public void InvokeScriptScreenShar()
        {

            String b = null;
            String p = null;

            // Without a launcher pipe there is no share state to report, so the page's share
            // button is left untouched.
            if(App.launcherPipe == null)
            {
                return;
            }

            if (App.launcherPipe.launcherLockFlgDto.screenShareState)
            {
                //画面共有ON
                b = "true";

            }
            else
            {
                //画面共有OFF
                b = "false";
            }

            if (App.launcherPipe.launcherLockFlgDto.screenShareLock)
            {
                //画面共有ロック
                p = "true";
            }
            else
            {
                //画面共有ロック解除
                p = "false";
            }

            // Example: sharing on and not locked gives "Common.initShareBtnEvent(true,false)".
            String executeJs = "Common.initShareBtnEvent(" + b + "," + p + ")";

            // Posted to the dispatcher so that callers on other threads can use it; the script
            // runs later on the UI thread, on the visible IE browser or else as a javascript: URL
            // in Gecko.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (ieBrowser.Visibility == Visibility.Visible)
                    ieBrowser.InvokeScript(executeJs);
                else if (ieSubBrowser.Visibility == Visibility.Visible)
                    ieSubBrowser.InvokeScript(executeJs);
                else
                    browser.Navigate("javascript:" + executeJs);

              
            }), null);
            
        }

        #endregion
        /// <summary>
        /// ブラウザナビゲートイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void mBrowser_NavigatingEventListener(object sender, GeckoNavigatingEventArgs e)
        {
            // Splits navigations into three cases: calls to the window, javascript: URLs, and real
            // page loads.
            String Url = e.Uri.ToString();

            if (e.Uri.Host.Equals("app"))
            {
                e.Cancel = true;
                String functionName = e.Uri.AbsolutePath.Substring(1);
                String arg = Url.Substring(Url.IndexOf("?") + 1);
                arg = HttpUtility.UrlDecode(arg);
                MethodInfo method = GetPageMethod(functionName);
                if (method != null)
                {
                    method.Invoke(this, new object[] { arg });
                }
            }
            else if (Url.StartsWith("javascript:"))
            {
                // javascript: URLs are cancelled at this point before Gecko loads them as a
                // navigation.
                e.Cancel = true;
            }
            else
            {
                // While unload confirmation is on, the target is held in unloadUri and the page
                // decides through its callback; the page can then call NavigateUnloadUrl or
                // CancelUnloadConfirm.
                if (mIsConfirmUnload)
                {
                    e.Cancel = true;
                    unloadUri = e.Uri;
                    InvokeScript("$.DotNet.callbackUnloadConfirm()");
                }
                else
                {
                    LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow ShowProgress Start"));
                    ShowProgress();
                }
            }
        }

        /// <summary>
        /// After every completed document, hides the progress window and pushes the current forced
        /// offline, online and offline login states to the page. The casts require the concrete
        /// window to be a MainWindow.
        /// </summary>
        private void DocumentCompleted(object sender, EventArgs e)
        {
            HideProgress();

            // Any document whose URL does not start with the configured server address marks the
            // status online.
            if (!browser.Url.ToString().StartsWith(OkuLinkSettings.ServerAddress()))
            {
                ((MainWindow)this).SetOnlineStatus("true");
            }
            if (((MainWindow)this).GetForceOfflineStatus())
            {
                InvokeScript("$.DotNet.setForceOffline(true)");
            }
            // The "if($.DotNet)" guard makes these calls do nothing on pages that do not define
            // that object.
            if (OfflineManager.GetInstance().IsOnline())
                InvokeScript("if($.DotNet)$.DotNet.setOffline(false)");
            else
                InvokeScript("if($.DotNet)$.DotNet.setOffline(true)");

            if (offlineLoginFlg == true)
                InvokeScript("if($.DotNet)$.DotNet.setOfflineLogin(true)");
            else
                InvokeScript("if($.DotNet)$.DotNet.setOfflineLogin(false)");
        }

        /// <summary>
        /// ブラウザナビゲート完了イベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        protected virtual void mBrowser_NavigatedEventListener(object sender, GeckoNavigatedEventArgs e)
        {
            // Subclasses that override this should call the base version, or the progress and
            // loading windows stay open after navigation.
            HideProgress();

            if (loadingWindow != null)
            {
                loadingWindow.Close();
                loadingWindow = null;
            }
        }

        /// <summary>
        /// ブラウザナビゲートエラーイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void browser_NavigationError(object sender, GeckoNavigationErrorEventArgs e)
        {
            HideProgress();

            // Stops any remaining loading before handling the error; the progress window is
            // already hidden.
            browser.Stop();
            // Only these two error codes show the network message and notify the page; any other
            // error just hides progress and stops.
            if (e.ErrorCode == -2142568428 || e.ErrorCode == -2142568435)
            {
                messageWindow.Show(OkuLink.Properties.Resources.MSG_NETWORK_ERROR);
                // A failed URL outside the server address marks the status offline, mirroring the
                // online check in DocumentCompleted.
                if (!e.Uri.StartsWith(OkuLinkSettings.ServerAddress()))
                {
                    ((MainWindow)this).SetOnlineStatus("false");
                }
                InvokeScript("if(onNavigationError)onNavigationError()");//IE無し用
            }
        }

        /// <summary>
        /// ダウンロードイベント
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントパラメータ</param>
        private void LauncherDialog_Download(object sender, LauncherDialogEvent e)
        {
            // Handles Gecko download requests: the user chooses a target in a save dialog, then
            // the XPCOM download manager and browser persist component save the source URL to that
            // file.
            nsILocalFile file = Xpcom.CreateInstance<nsILocalFile>("@mozilla.org/file/local;1");

            using (nsAString temptemplate = new nsAString(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\temp.tmp"))
            {
                file.InitWithPath(temptemplate);
            }
            //save file dialog
            System.Windows.Forms.SaveFileDialog sfd;
            sfd = new System.Windows.Forms.SaveFileDialog();
            //some filters it's not critical
            sfd.Filter = "All files (*.*)|*.*";
            sfd.FilterIndex = 2;
            //obtain more file infos from the helper & class properties
            sfd.RestoreDirectory = true;
            sfd.FileName = e.Filename;
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Stream writer;
                // OpenFile opens the chosen path, creating the file, before the download is set
                // up; the stream is closed after SaveURI has been called.
                if ((writer = sfd.OpenFile()) != null)
                {
                    nsIURI source = IOService.CreateNsIUri(e.Url);
                    nsIURI localfile = IOService.CreateNsIUri(new Uri(sfd.FileName).AbsoluteUri);

                    nsAString displayname = new nsAString(Path.GetFileName(sfd.FileName));

                    nsIWebBrowserPersist persist = Xpcom.CreateInstance<nsIWebBrowserPersist>("@mozilla.org/embedding/browser/nsWebBrowserPersist;1");

                    // The download entry acts as the progress listener for the persist object; if
                    // the manager returns null, nothing is saved and only the stream is closed.
                    nsIDownload download = Xpcom.CreateInstance<nsIDownloadManager>("@mozilla.org/download-manager;1").
                        AddDownload(0,
                                    source,
                                    localfile,
                                    displayname,
                                    e.Mime,
                                    0L,
                                    null,
                                    persist,
                                    false);

                    if (download != null)
                    {
                        // Applies content conversion, bypasses the cache and overwrites an
                        // existing file, which the file just created by OpenFile requires.
                        persist.SetPersistFlagsAttribute((uint)(nsIWebBrowserPersistConsts.PERSIST_FLAGS_AUTODETECT_APPLY_CONVERSION
                                                        | nsIWebBrowserPersistConsts.PERSIST_FLAGS_BYPASS_CACHE
                                                        | nsIWebBrowserPersistConsts.PERSIST_FLAGS_REPLACE_EXISTING_FILES));
                        persist.SetProgressListenerAttribute(download);
                        persist.SaveURI(source, null, null, null, null, localfile, null);
                    }

                    writer.Close();
                }
            }
        }

        private void mBrowser_ShowContextMenu(object sender, GeckoContextMenuEventArgs e)
        {
            // Setting ContextMenu to null stops Gecko from showing a right-click menu.
            e.ContextMenu = null;
            Console.WriteLine("イベント名 = {0}");
        }

        private void button1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            Keys key = e.KeyCode;
        }

        #region 画面イベント
        /// <summary>
        /// ウィンドウ再読込
        /// </summary>
        /// <param name="s">値</param>
        public virtual void ReloadWindow(String s)
        {
            // Reloads the visible browser, in the same order as InvokeScript.
            if (ieBrowser.Visibility == Visibility.Visible)
            {
                ieBrowser.Reload();
                return;
            }
            if (ieSubBrowser.Visibility == Visibility.Visible)
            {
                ieSubBrowser.Reload();
                return;
            }
            browser.Reload();
        }

        /// <summary>
        /// ウィンドウを閉じる処理
        /// </summary>
        /// <param name="s">値</param>
        public void CloseWindow(String s)
        {
            // LoginDtoの設定
            LoginDto loginDto = new LoginDto();
            //　コンテンツアップロード用ユーザを作成
            loginDto.loginUserId = "OKULINKTASK";
            // Builds a separate LoginDto for the fixed task account instead of using the logged-in
            // user; it shares only forLoginUrlRandomString with the current session, and its class
            // id is fixed at 1.
            loginDto.privatePassword = OkuLinkSettings.TaskAccountPassword();
            loginDto.selectedClassId = 1;
            loginDto.forLoginUrlRandomString = this.loginDto.forLoginUrlRandomString;

            // Same tab-separated layout as the IE user agent from UpdateUserAgent, but for the
            // task account.
            String token = "OkuLink_IE" + "\t" + loginDto.loginUserId + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto) + "\t" + loginDto.selectedClassId;
            // エラーログファイルアップロードの前に、コンテンツファイルを削除
            NetUtil.DeleteContentsFile(token);

            // エラーログファイルのアップロード
            NetUtil.UploadErrorLogFile(token);

            // WebBrowserの破棄処理
            browser.Dispose();
            
            // The content file is deleted before the error log upload, then the browser is
            // disposed and the window closed, which also runs Window_Closed.
            this.Close();
        }

        /// <summary>
        /// 最大化
        /// </summary>
        /// <param name="s">値</param>
        public void MaximizeWindow(String s)
        {
            WindowState = WindowState.Maximized;
            Activate();
            // Topmost keeps the maximized window above other windows, which is why MinimizeWindow
            // is needed to get it out of the way.
            Topmost = true;

            // 画面共有の初期化
            InvokeScriptScreenShar();
        }

        /// <summary>
        /// 最小化イベント
        /// </summary>
        /// <param name="s">値</param>
        public void MinimizeWindow(String s)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 移動開始イベント
        /// </summary>
        /// <param name="s">値</param>
        public void MoveWindowStart(String s)
        {
            Console.WriteLine("MoveWindowStart");
            mMoving = true;
            // Captures the mouse so moves keep reaching Window_MouseMove while the pointer leaves
            // the window; the first move records the grab point.
            System.Windows.Input.Mouse.Capture(this);
            Console.WriteLine(System.Windows.Input.Mouse.GetPosition(this));
        }

        /// <summary>
        /// 移動終了イベント
        /// </summary>
        /// <param name="s">値</param>
        public void MoveWindowEnd(String s)
        {
            Console.WriteLine("MoveWindowEnd");
            // Releases capture but leaves mMoving set; only Window_MouseUp clears both the flag
            // and the stored grab point.
            System.Windows.Input.Mouse.Capture(null);
        }

        protected void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Console.WriteLine("Window_MouseMove");
            if (mMoving)
            {
                // The first move while dragging stores where inside the window the pointer grabbed
                // it; later moves place the window so that point stays under the cursor.
                if (!mPrevPoint.HasValue)
                {
                    mPrevPoint = e.GetPosition(this);
                    return;
                }
                Point p2 = e.GetPosition(this);
                Point p3 = PointToScreen(p2);
                // Example: grabbed at (100, 20) and cursor now at screen (600, 300) gives Left 500
                // and Top 280.
                Left = p3.X - mPrevPoint.Value.X;
                Top = p3.Y - mPrevPoint.Value.Y;
            }
        }

        protected void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Console.WriteLine("Window_MouseDown");
        }

        protected void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Console.WriteLine("Window_MouseUp");
            mMoving = false;
            // Clearing the grab point makes the next drag record a new offset instead of reusing
            // this one.
            mPrevPoint = null;
            System.Windows.Input.Mouse.Capture(null);
        }

        /// <summary>
        /// 親ウィンドウ遷移イベント
        /// </summary>
        /// <param name="s">遷移先URL</param>
        public void LocateParent(String url)
        {
            ((BaseWindow)Owner).Navigate(url);
        }

        /// <summary>
        /// 終了確認イベント
        /// </summary>
        /// <param name="message">終了確認メッセージ</param>
        public void SetUnloadConfirm(String message)
        {
            // The message argument is ignored; only the flag is set, and the next ordinary
            // navigation is held back for confirmation.
            mIsConfirmUnload = true;
        }

        /// <summary>
        /// 終了確認キャンセイベント
        /// </summary>
        /// <param name="message">終了確認メッセージ</param>
        public void CancelUnloadConfirm(String message)
        {
            mIsConfirmUnload = false;
        }

        /// <summary>
        /// 終了確認URL遷移イベント
        /// </summary>
        /// <param name="message">終了確認メッセージ</param>
        public void NavigateUnloadUrl(String message)
        {
            // The flag is cleared before navigating so that the Navigating handler lets this
            // navigation through instead of holding it back again. A navigation must have been
            // held back first, because unloadUri is otherwise null.
            mIsConfirmUnload = false;
            Navigate(unloadUri.ToString());
        }

        /// <summary>
        /// ブラウザ起動イベント
        /// </summary>
        /// <param name="url">遷移先URL</param>
        public void OpenBrowser(String url)
        {
            Uri uri;
            // Only absolute http or https URLs are handed to the operating system to open;
            // anything else is ignored without notice.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(url);
            }
        }

        #endregion

        /// <summary>
        /// Expects "Name?argument"; a message without "?" makes Substring throw, because IndexOf
        /// returns -1.
        /// </summary>
        public void browser_CallEvent(string p)
        {
            string functionName = p.Substring(0, p.IndexOf("?"));
            string arg = p.Substring(p.IndexOf("?") + 1);
            arg = HttpUtility.UrlDecode(arg);
            MethodInfo method = GetPageMethod(functionName);
            if (method != null)
            {
                method.Invoke(this, new object[] { arg });
            }
        }

        public void browser_CallEvent_Print(string p)
        {
            // Same dispatch as browser_CallEvent except that the argument is passed without URL
            // decoding.
            string functionName = p.Substring(0, p.IndexOf("?"));
            string arg = p.Substring(p.IndexOf("?") + 1);
            MethodInfo method = GetPageMethod(functionName);
            if (method != null)
            {
                method.Invoke(this, new object[] { arg });
            }
        }

        /// <summary>
        /// ページから呼び出すメソッドを取得
        /// </summary>
        /// <param name="functionName">メソッド名</param>
        /// <returns>このウィンドウ自身の、文字列1つを取る公開メソッド。それ以外の名前はnull</returns>
        private MethodInfo GetPageMethod(String functionName)
        {
            // Finds a public method on the concrete type with exactly one String parameter. The
            // declaring type check rejects methods from Window and its base classes, so only
            // members of BaseWindow and its subclasses are callable from pages.
            MethodInfo method = this.GetType().GetMethod(functionName, new Type[] { typeof(String) });
            if (method == null || !typeof(BaseWindow).IsAssignableFrom(method.DeclaringType))
            {
                return null;
            }
            return method;
        }

        #region 進捗ウィンドウ
        /// <summary>
        /// 進捗インジケータウィンドウ表示
        /// </summary>
        public void ShowProgress()
        {
            // Does nothing while the window is hidden or before Window_Loaded has created the
            // progress window; the Owner is set on each show to keep the overlay above this
            // window.
            if (!this.IsVisible || progressWindow == null)
            {
                return;
            }
            //進捗ウィンドウのオーナーを自分に設定
            progressWindow.Owner = this;
            progressWindow.Show();
            
        }

        /// <summary>
        /// 進捗インジケータウィンドウ非表示
        /// </summary>
        public void HideProgress()
        {
            // Shares the show method's guard, so a hide is also skipped while this window is not
            // visible.
            if (!this.IsVisible || progressWindow == null)
            {
                return;
            }
            progressWindow.Hide();
            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow ShowProgress End"));
            
        }


        /// <summary>
        /// Takes no argument, so it can be called only from code, not from pages; ShowJsSubProgress
        /// is the page-callable version.
        /// </summary>
        public void ShowSubProgress()
        {
            if (!this.IsVisible || progressSubWindow == null)
            {
                return;
            }
            //進捗ウィンドウのオーナーを自分に設定
            progressSubWindow.Owner = this;
            progressSubWindow.Show();

        }

        /// <summary>
        /// The string argument exists only so pages can reach this through the reflection dispatch;
        /// its value is ignored.
        /// </summary>
        public void ShowJsSubProgress(string str)
        {
            if (!this.IsVisible || progressSubWindow == null)
            {
                return;
            }
            //進捗ウィンドウのオーナーを自分に設定
            progressSubWindow.Owner = this;
            progressSubWindow.Show();

        }

        public void HideSubProgress()
        {
            if (!this.IsVisible || progressSubWindow == null)
            {
                return;
            }
            progressSubWindow.Hide();
            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow ShowProgress End"));

        }

        /// <summary>
        /// Page-callable version of HideSubProgress; the argument is ignored.
        /// </summary>
        public void HideJsSubProgress(string str)
        {
            if (!this.IsVisible || progressSubWindow == null)
            {
                return;
            }
            progressSubWindow.Hide();
            LOGGER.Debug(LogAssister.GetLogMessage("BaseWindow ShowProgress End"));
        }

        #endregion

        #region メッセージウィンドウ
        /// <summary>
        /// メッセージウィンドウ表示
        /// </summary>
        /// <param name="message">表示メッセージ</param>
        public void ShowAlertMessage(String message)
        {
            messageWindow.Show(message);
        }

        public void SynchronizationLockInfo(String str)
        {
            // Needs the WebService, which is started only by setLoginInfo; the top menu window is
            // refreshed only if it exists.
            webServis.sendLockInfo();
            if (App._topMenuWindow != null)
            {
                App._topMenuWindow.GetLessonLockInfo();
            }
        }

        /// <summary>
        /// The first call opens the launcher pipe to the portal's launcher port; later calls reuse
        /// it.
        /// </summary>
        public void setLoginInfo(String str)
        {
            if (App.launcherPipe == null)
            {
                App.launcherPipe = new LauncherPipe();
                App.launcherPipe.ConnectPortal(this, App.portalPipe.launcherPortNo);
            }
            // Populate fills members missing from the JSON with their declared default values. The
            // field gets a new object each call, so earlier references keep the old data.
            loginDto = JsonConvert.DeserializeObject<LoginDto>(str,
                new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            ((MainWindow)this).UserLoginInfo.setLoginInfo(loginDto.loginUserName);

            //サーバーと通信できる場合、授業選択中の授業IDが変わるとWebSocketサーバにも授業IDの切り替えを行う。
            //授業一覧画面は、スタート画面を開いた際にログイン情報が設定されないためチェックが必要
            if (oldClassId != 0 && oldClassId != loginDto.selectedClassId)
            {
                // Example: previous class 3 and new class 5 sends "5"; on the first call
                // oldClassId is 0, so nothing is sent.
                SendChangeClassId(loginDto.selectedClassId.ToString());
            }oldClassId = loginDto.selectedClassId;

            // Refreshes the user agent at once instead of waiting for the next timer tick, then
            // starts the service if it is not yet running.
            UpdateUserAgent(null, null);
            startWebServis();
        }

        public LoginDto GetLoginDto()
        {
            // Returns the current object, not a copy, so changes made by the caller are visible
            // here.
            return this.loginDto;
        }

        /// <summary>
        /// Named string values kept for the life of the window and shared by all pages loaded in
        /// it, through GetAppSession and SetAppSession.
        /// </summary>
        Hashtable appSession = new Hashtable();
        public void GetAppSession(String param)
        {
            // Expects a JSON object with "name", "callback" and "defaultValue"; a missing name
            // makes ContainsKey throw on the null key.
            var data = JsonConvert.DeserializeObject(param);
            JObject jsonData = (JObject)data;
            string name = (string)jsonData["name"];
            string callback = (string)jsonData["callback"];
            string defaultValue = (string)jsonData["defaultValue"];
            string value;
            if (appSession.ContainsKey(name))
            {
                value = (string)appSession[name];
            }
            else
            {
                value = defaultValue;
            }

            // The value is inserted as written, without quotes: the stored value 1 with callback
            // "cb" runs "cb(1)", and a null value runs "cb()". A string therefore has to be stored
            // with its own quotes.
            InvokeScript(String.Format("{0}({1})", callback, value));
        }

        public void SetAppSession(String param)
        {
            var data = JsonConvert.DeserializeObject(param);
            JObject jsonData = (JObject)data;
            string name = (string)jsonData["name"];
            string value = (string)jsonData["value"];
            // Overwrites any previous value of the same name; a value missing from the JSON stores
            // null.
            appSession[name] = value;
        }

        /// <summary>
        /// 授業IDの切替を通知するイベント。
        /// </summary>
        /// <param name="str"></param>
        public void SendChangeClassId(String str)
        {
            // Does nothing when no launcher pipe exists, that is, before setLoginInfo has first
            // been called.
            if (App.launcherPipe != null)
            {
                //メッセージ通知
                App.launcherPipe.webSocket_SendChangeClassId(str);
            }
        }
        #endregion

        /// <summary>
        /// ウェブソケットのメッセージ送信を送る
        /// </summary>
        /// <param name="str"></param>
        public void SendMonitoringStart(String str)
        {


            // Nothing is sent without a launcher pipe, but the wait and the minimize still happen.
            if (App.launcherPipe != null)
            {

                App.launcherPipe.webSocket_SendMonitoringStart();
                

            }

            // Blocks the calling thread for half a second before minimizing; called through the
            // "app" URL path, that is the UI thread.
            Thread.Sleep(500);

            MinimizeWindow("");

        }

        public void SendDigitalBoardMirroringStart(String str)
        {


            if (App.launcherPipe != null)
            {

                App.launcherPipe.webSocket_SendDigitalBoardMirroringStart();

            }

            // Same half-second wait, but the window stays as it is.
            Thread.Sleep(500);

        }

        public void getDigitalBoardState(String str)
        {

           

            // Only the flag value "1" counts as in use; any other value, including null, means not
            // in use.
            bool digitalBoardUse = App.digitalBardUseFlg == "1" ? true : false ;
            // Both states are read on the calling thread, then the page is told on the UI thread,
            // where mirroring reports true only when the board is also in use.
            bool digitalBoardState = App._isDuringMirroring;


            this.Dispatcher.BeginInvoke(new Action(() =>
            {

                if (digitalBoardUse == true)
                {
                    if (digitalBoardState == true)
                        InvokeScript("Native.csSaveInitMirrorState(true, true)");
                    else
                        InvokeScript("Native.csSaveInitMirrorState(true, false)");
                }
                else
                    InvokeScript("Native.csSaveInitMirrorState(false, false)");

                // Also refreshes the page's share button, which posts another dispatcher call of
                // its own.
                InvokeScriptScreenShar();

            }), null);

        }

        public void ChangeChildDisplayLock(String str)
        {
            if (App.launcherPipe != null)
            {
                // The argument is ignored; the change is only forwarded through the launcher pipe
                // when one exists.
                App.launcherPipe.webSocket_ChangeChildDisplayLock();
            }
        }

        public void ChangeScreenShareLock(String str)
        {
            if (App.launcherPipe != null)
            {
                // Forwarded like the display lock; nothing happens without a launcher pipe.
                App.launcherPipe.webSocket_ChangeScreenShareLock();
            }
        }

        public void ChangeScreenShareState(String str)
        {
            if (App.launcherPipe != null)
            {
                // Forwarded like the display lock; nothing happens without a launcher pipe.
                App.launcherPipe.webSocket_ChangeScreenShareState();
            }
        }
    }
}
