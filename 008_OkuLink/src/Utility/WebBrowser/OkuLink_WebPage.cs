/*
 * Hosts a web browser in a full-screen window whose header holds home, back, forward, close,
 * screenshot and share buttons, plus a box that takes a URL or search words. Show is the entry
 * point: it runs Init, which builds a new WebBrowser2, reads settings from
 * Application.Current.Properties and wires browser, worker and launcher events, then it navigates
 * and shows the window. A screenshot press runs a BackgroundWorker that hides the header, captures
 * the browser area, reports it through setvisit and then closes through Cancel_MouseDown. Closing
 * raises setvisit with the cancel flag and then webbrowserend, hides the window and disposes the
 * browser, so each Show builds a fresh one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using OkuLink.Base;
using System.Windows.Threading;
using OkuLink.Utility.File;
using System.ComponentModel ;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using log4net;
using log4net.Config;
using System.Globalization;
using OkuLink.Utility;

namespace OkuLink.Utility.WebBrowser
{
    /// <summary>
    /// OkuLinkWebPage.xaml の相互作用ロジック
    /// </summary>

    public partial class OkuLink_WebPage : System.Windows.Window
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(OkuLink_WebPage));

        /// <summary>
        /// Created in Init; it shows the offline and unknown-address messages from WebNavigation
        /// and browser_NavigateError.
        /// </summary>
        private MessageWindow messageWindow;

        /// <summary>
        /// setvisit is raised with the capture path, URL, page title and false after a screenshot,
        /// and with empty strings and true on close. It is invoked directly, so a handler must be
        /// attached before either path runs.
        /// </summary>
        public delegate void SetVisitSiteName(string filename, string url,string sitename,bool bCancelflg);
        public event SetVisitSiteName setvisit;

        public delegate void WebBrowserEnd();
        /// <summary>
        /// Raised on every close, including the close that follows a screenshot, after setvisit has
        /// reported the cancel.
        /// </summary>
        public event WebBrowserEnd webbrowserend;

		/// <summary>
		/// One delegate instance is shared by all text inputs, so DetachEventHandler can remove an
		/// earlier attachment of the same delegate before it is attached again.
		/// </summary>
		private EventHandler keyboardHandler;

        /// <summary>
        /// HomeNavigation is the target of the Home button and the fallback URL. PastBoardFlag
        /// stays null unless the application property is set.
        /// </summary>
        struct WebParam
        {
            public string HomeNavigation;
            public string PastBoardFlag;
        }
        WebParam param;
        private Boolean bClose;

        /// <summary>
        /// The full header row height in pixels. WindowSizeChange computes it, and ShowHeader and
        /// HeaderAnimation restore it after the row has been collapsed to zero.
        /// </summary>
        private double iHeaderHeight;
        /// <summary>
        /// Fraction of the screen height used for the header. Example: 1080 × 0.112 = 120.96; with
        /// a zoom ratio of 1.25 that gives 96.768, which the int cast makes 96.
        /// </summary>
        private const double hfHeightRatio = 0.112;

        private Boolean bHeaderVisible = true;
        /// <summary>
        /// resolution_ratio is the current screen width divided by 1920, and zoom_ratio comes from
        /// Utility.GetZoomRatio. WindowSizeChange sets both.
        /// </summary>
        double resolution_ratio = 1;
        double zoom_ratio = 1;

        /// <summary>
        /// Width of each header button column on a 1920-wide screen at zoom 1; WindowSizeChange
        /// scales it by resolution_ratio / zoom_ratio.
        /// </summary>
        double buttonColWidth = 164;


        /// <summary>
        /// ブラウザ
        /// </summary>
        public OkuLink.Base.MainWindow baseWindow;
        public WebBrowser2 browser;
        /// <summary>
        /// Set just before GoBack or GoForward and cleared in browser_Navigated. This makes a
        /// history move end in a full Reload.
        /// </summary>
        private Boolean historyBtnFlg;
        /// <summary>
        /// Cleared only by the handled navigate error. The next DocumentCompleted then steps back
        /// instead of wiring the page, and sets the flag again.
        /// </summary>
        private Boolean navigateFlg = true;

        /// <summary>
        /// The page title taken when the screenshot button is pressed; GetScreen passes it to
        /// setvisit.
        /// </summary>
        private string sSiteName = string.Empty ;
        private BackgroundWorker Worker;


        /// <summary>
        /// Only the XAML and the owner window are set here. The browser and all handlers are
        /// created later by Init, through Show.
        /// </summary>
        public OkuLink_WebPage(OkuLink.Base.MainWindow baseWindow)
        {
            InitializeComponent();
            this.baseWindow = baseWindow;
        }

        /// <summary>
        /// Runs on every Show. A new browser is needed each time because closing disposes the
        /// previous one.
        /// </summary>
        private void Init()
        {
            browser = new WebBrowser2();
            formHost.Child =  browser;

            if (Application.Current.Properties["HomeKey"] != null)
            {
                param.HomeNavigation = Application.Current.Properties["HomeKey"].ToString();
            }
            else
            {
                param.HomeNavigation = OkuLinkSettings.DefaultHomeUrl();
            }

            if (Application.Current.Properties["PastBoardFlag"] != null)
            {
                param.PastBoardFlag = Application.Current.Properties["PastBoardFlag"].ToString();
            }

            // The box keeps its text after the window is hidden, so a later Show reopens the last
            // URL. The home URL is used only while the box is empty.
            if (txtUrlSpace.Text == "")
            {
                txtUrlSpace.Text = param.HomeNavigation;
            }
            //event setting
            browser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(browser_Navigating);
            browser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(browser_Navigated);
            browser.CanGoBackChanged += new EventHandler(browser_CanGoBackChanged);
            browser.CanGoForwardChanged += new EventHandler(browser_CanGoForwardChanged);
            browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);
            browser.NewWindow += new System.ComponentModel.CancelEventHandler(browser_NewWindow);
            browser.NavigateError += new WebBrowserNavigateErrorEventHandler(browser_NavigateError);
            browser.BeforeNewWindow += new EventHandler<WebBrowserExtendedNavigatingEventArgs>(browser_BeforeNewWindow);
            browser.Closing += new ClosingEventHandler(browser_Close);
            // The page's own context menu is turned off, and script error dialogs are suppressed
            // so they do not interrupt the user.
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.ScriptErrorsSuppressed = true;
            browser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(browser_PreviewKeyDown);

            messageWindow = new MessageWindow();

            this.Worker = new BackgroundWorker();
            this.Worker.WorkerReportsProgress = true;
            this.Worker.WorkerSupportsCancellation = true;
            this.Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            this.Worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            this.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            // Both flags default to false, so without a launcher pipe the plain share icon is
            // shown. For a teacher, only the share state matters; for anyone else, a lock shows
            // the lock icon before the share state is considered.
            bool bScreenState = false;
            bool teacherLock = false;

            if (App.launcherPipe != null)
            {
                bScreenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                teacherLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                // Registers ValueChangeEvent, so later changes in the launcher's share state or
                // lock redraw these icons.
                App.launcherPipe.ValueChangeEvent(ValueChangeEvent);   
            }

            if (baseWindow.loginDto.teacherFlag)
            {
                if (bScreenState)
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
                if (teacherLock)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else if (bScreenState)
                {
                    //ロックされていない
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

            ((SHDocVw.WebBrowser)browser.ActiveXInstance).RegisterAsDropTarget = false;

            // The control is collapsed only when the flag string is exactly "true"; a missing or
            // differently cased value leaves it visible.
            Shear.Visibility = System.Windows.Visibility.Visible;
            if (param.PastBoardFlag == "true")
            {
                Shear.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ウィンドウリサイズ
        /// </summary>
        public void WindowSizeChange()
        {
            // Sizes the window to the screen it is on and scales the header to that screen's
            // resolution and the zoom ratio.
            System.Windows.Forms.Screen displaySize = Utility.GetCurrentScreen(this);

            double dScreenWidth_org = displaySize.Bounds.Width;
            double dScreenHeight_org = displaySize.Bounds.Height;

            zoom_ratio = Utility.GetZoomRatio();

            // Example: a 2560-wide screen gives 1.333. With a zoom of 1.25, a_ratio is 1.0667, so
            // each button column is 164 × 1.0667 ≈ 174.9.
            resolution_ratio = dScreenWidth_org / 1920d;
            double a_ratio = (resolution_ratio / zoom_ratio);
            // Uses the primary screen's width with integer arithmetic in a 16:9 ratio, for example
            // 1920 × 9 / 16 = 1080, rather than the current screen's height.
            int height = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * 9 / 16);

            //解像度に合わせて高さ、幅、フォントサイズを調整
            this.Width = dScreenWidth_org;
            this.Height = dScreenHeight_org;

            // This multiplies the current size, so each call scales the font again instead of
            // setting it from a base value.
            txtUrlSpace.FontSize *= resolution_ratio;
            browser.Top = 0;
            browser.SetBounds(0, 0, displaySize.Bounds.Width, height, System.Windows.Forms.BoundsSpecified.All);
            iHeaderHeight = (int)(displaySize.Bounds.Height * hfHeightRatio / zoom_ratio);
            GridHeaderRow.Height = new GridLength(iHeaderHeight);

            colHome.Width = new GridLength(buttonColWidth * a_ratio);
            colBack.Width = new GridLength(buttonColWidth * a_ratio);
            colForward.Width = new GridLength(buttonColWidth * a_ratio);
            colEnd.Width = new GridLength(buttonColWidth * a_ratio);
            colShot.Width = new GridLength(buttonColWidth * a_ratio);
            colShare.Width = new GridLength(buttonColWidth * a_ratio);
        }

        #region events

        /// <summary>
        /// ブラウザのキー入力処理
        /// </summary>
        private void browser_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            // テキストエリアでないならBackSpace入力で戻らない
            if (e.KeyCode == System.Windows.Forms.Keys.Back)
            {
                // テキスト入力エレメントを監視
                var activeElement = browser.Document.ActiveElement;
                // The tag name is lowercased before the comparison, so only INPUT and TEXTAREA
                // elements in any case keep Backspace as normal typing.
                string tagName = activeElement != null ? activeElement.TagName.ToLower() : string.Empty;
                if (tagName != "input" && tagName != "textarea")
                {
                    // ActiveElement can be null on a page with no focusable element, and then
                    // Backspace is claimed as well.
                    e.IsInputKey = true;
                }
            }
            // 再読み込み不可(F5)
            else if (e.KeyCode == System.Windows.Forms.Keys.F5)
            {
                // F5はキー入力無視
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Loaded fires after Show has run Init, so the browser exists when WindowSizeChange sets
        /// its bounds.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate();
            WindowSizeChange();
        }

        /// <summary>
        /// [ホーム]ボタン押下処理
        /// </summary>
        private void Home_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebNavigation(param.HomeNavigation);
        }

        /// <summary>
        /// ブラウザの戻るボタン処理
        /// </summary> 
        private void Back_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is set only when a history move really starts, so browser_Navigated does
            // not reload after an ordinary navigation.
            if (browser.CanGoBack)
            {
                historyBtnFlg = true;
                browser.GoBack();
            }
        }


        /// <summary>
        /// 進むボタン処理
        /// </summary>
        private void Front_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (browser.CanGoForward)
            {
                historyBtnFlg = true;
                browser.GoForward();
            }
        }

        /// <summary>
        /// キャンセルボタン処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Also called with null arguments at the end of a screenshot, so in that path setvisit
            // is raised twice: first with the capture, then with the cancel flag.
            CloseKeyBoard();

            setvisit("", "","", true);

            System.Threading.Thread.Sleep(100);


            bClose = true;

            webbrowserend();

            this.Hide();

            baseWindow.Activate();
            // Returns back and forward to their inactive images, to match the fresh browser, with
            // no history, that the next Show creates.
            imgBack.Visibility = System.Windows.Visibility.Visible;
            imgBack_on.Visibility = System.Windows.Visibility.Collapsed;
            imgNext.Visibility = System.Windows.Visibility.Visible;
            imgNext_on.Visibility = System.Windows.Visibility.Collapsed;

            // The window stays alive after Hide, but this browser is finished. Init replaces it,
            // and Window_Closed disposes whatever browser is current.
            browser.Dispose();
        }


        /// <summary>
        /// defaultページを表示
        /// </summary>
        public void Show()
        {
            Init();
            // Navigation starts before the window appears; the URL box then already holds the home
            // or last URL.
            WebNavigation(txtUrlSpace.Text);//webBrowser_Navigated
            base.Show();
            this.Activate();

        }

        /// <summary>
        /// 共有ボタン押した時の動き
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shareImg(object sender, MouseButtonEventArgs e)
        {
            if (ViewUtil.IsScreenSharTap()) {
                return;
            }

            bool bScreenState = false;
            bool teacherLock = false;

            if (App.launcherPipe != null)
            {
                teacherLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;

                // The toggle request is sent unless a student is locked out; a teacher can always
                // toggle. The share state is read after the request.
                if (!teacherLock || baseWindow.loginDto.teacherFlag)
                {
                    App.launcherPipe.webSocket_ChangeScreenShareState();
                }

                bScreenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
            }

            if (baseWindow.loginDto.teacherFlag)
            {
                if (bScreenState)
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
                if (teacherLock)
                {
                    imgShare.Visibility = System.Windows.Visibility.Hidden;
                    imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else if (bScreenState)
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

            // The main window is told about the share press on every tap that gets past the
            // ViewUtil check, whether or not a toggle was sent.
            baseWindow.InvokeScriptScreenShar();
        }

        /// <summary>
        /// 撮影ボタン押した時の動き
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgScreenShot_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The title is taken before the busy check, so a press during a running capture still
            // replaces the title that capture will report.
            sSiteName = browser.DocumentTitle;

            // Allows only one capture at a time; a press while the worker runs is otherwise
            // ignored.
            if (Worker.IsBusy)
            {
                return;
            }

            this.Worker.RunWorkerAsync();
        }

        #region BackgroundWorker
        /// <summary>
        /// BackgroundWorkerの別スレッドで処理される関数
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // ReportProgress moves the header and keyboard hiding onto the UI thread through
            // Worker_ProgressChanged. RunWorkerCompleted, which captures the screen, runs after
            // this method returns and after the sleep.
            this.Worker.ReportProgress(0, null);

            // WebPage時にブラウザウィンドウを隠したいので、非同期で動作させる為にSleepを入れる必要あり
            System.Threading.Thread.Sleep(50);
        }

        /// <summary>
        /// 進捗報告時に呼ばれる関数
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CloseKeyBoard();
            this.HideHeader();
        }

        /// <summary>
        /// このクラスで重い処理が完了した時に呼び出されるメソッド
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントデータ</param>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the header is hidden. The capture comes first, and the
            // window is then closed with the same steps as the close button.
            GetScreen();
            Cancel_MouseDown(null, null);
        }
        #endregion

        private void GetScreen()
        {
            // Captures the rectangle at screen origin (0, 0) with the browser's size. The image
            // matches the page only while the window sits at the screen's top-left with the header
            // hidden.
            string path = ScreenCapture.ScreenShot(0, 0, this.browser.Width, this.browser.Height);
            path = ImageProcessing.CopyResizedFile(path);

            string url = string.Empty;
            // Only URLs starting with "http" (case-sensitive) are reported and copied into the
            // box; any other scheme is reported as an empty URL.
            if (this.browser.Url != null && this.browser.Url.OriginalString.StartsWith("http"))
            {
                url = this.browser.Url.OriginalString;
                this.txtUrlSpace.Text = this.browser.Url.OriginalString;
            }

            setvisit(path, url, sSiteName,false);

            ShowEffect();
        }

        /// <summary>
        /// ShowDialog blocks until the effect window closes; only then is the header restored and
        /// the close in Worker_RunWorkerCompleted carried out.
        /// </summary>
        private void ShowEffect()
        {
            DummyWindow displayEffect = new DummyWindow();
            displayEffect.Height = this.Height;
            displayEffect.Width = this.Width;
            displayEffect.ShowDialog();

            ShowHeader();
        }

        private void ShowHeader()
        {
            GridHeaderRow.Height = new GridLength(iHeaderHeight);
        }

        private void HideHeader()
        {
            GridHeaderRow.Height = new GridLength(0);
        }

        private void getShotOver(object sender, EventArgs e)
        {
            Utility.enableAllControl(this);
        }

        private void txtUrlSpace_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // A touch on the URL box opens the keyboard with option 0, which is bottom-aligned.
            CallKeyBoard(0);
        }

        /// <summary>
        /// 検索画面で文字を入力し最後に改行が押された時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtUrlSpace_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Text that starts with "http" in any case is opened as typed; anything else is
            // URL-encoded and appended to the search URL. For example, "cats dogs" is sent as
            // "cats+dogs", and "example.com" is searched rather than opened.
            if (e.Key == Key.Return)
            {
                CloseKeyBoard();
                if (txtUrlSpace.Text.StartsWith("http", true, CultureInfo.CurrentCulture))
                {
                    WebNavigation(txtUrlSpace.Text);
                }
                else
                {
                    string searchUrl = OkuLinkSettings.SearchWordUrl();
                    string message = System.Web.HttpUtility.UrlEncode(txtUrlSpace.Text);
                    WebNavigation(searchUrl + message);
                }
            }
        }

        /// <summary>
        /// キーボードを表示する
        /// </summary>
        /// <param name="num">0:下揃え 1:センター</param>
        public async void CallKeyBoard(int num)
        {
            // 作動状態によってはキーボードを立ち上げない
            if (KeyboardUtil.IsControlKeyboard())
            {
                await Task.Run(() => KeyboardUtil.Show(num));
            }
        }

        /// <summary>
        /// キーボードを閉じる
        /// </summary>
        public async void CloseKeyBoard()
        {
            // 作動状態によってはキーボードを立ち上げていない
            if (KeyboardUtil.IsControlKeyboard())
            {
                await Task.Run(() => KeyboardUtil.Close());
            }
        }

        /// <summary>
        /// キーボード画像を押した時の動き
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgKeyBorad_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (KeyboardUtil.IsControlKeyboard())
            {
                // Unlike CallKeyBoard, this calls KeyboardUtil.Show directly on the UI thread.
                KeyboardUtil.Show(0);
            }
        }

        /// <summary>
        /// ヘッダーのスライドイン・スライドアウト
        /// </summary>
        private void HeaderAnimation()
        {
            // The flag is flipped first, so the animation runs from the old height to the new one
            // (0 or iHeaderHeight) over 300 ms.
            bHeaderVisible = !bHeaderVisible;
            GridLengthAnimation animation = new GridLengthAnimation();
            animation.From = new GridLength(bHeaderVisible ? 0 : iHeaderHeight, GridUnitType.Pixel);
            animation.To = new GridLength(bHeaderVisible ? iHeaderHeight : 0, GridUnitType.Pixel);
            animation.Duration = new TimeSpan(0, 0, 0, 0, 300);
            GridHeaderRow.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        /// <summary>
        /// 戻るイベント
        /// </summary>
        private void browser_CanGoBackChanged(object sender, EventArgs e)
        {
            // The "_on" image marks an enabled button; it is shown only while the history allows
            // that move. The forward handler below follows the same rule.
            if (browser.CanGoBack)
            {
                imgBack.Visibility = System.Windows.Visibility.Hidden;
                imgBack_on.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgBack.Visibility = System.Windows.Visibility.Visible;
                imgBack_on.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// 進むイベント
        /// </summary> 
        private void browser_CanGoForwardChanged(object sender, EventArgs e)
        {
            if (browser.CanGoForward)
            {
                imgNext.Visibility = System.Windows.Visibility.Hidden;
                imgNext_on.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgNext.Visibility = System.Windows.Visibility.Visible;
                imgNext_on.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every new window is cancelled; browser_BeforeNewWindow instead loads a target URL in
            // this same browser.
            e.Cancel = true;
        }

        private void browser_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {
            logger.Debug("browser_BeforeNewWindow - " + e.Url);
            // An empty target URL is only logged, and the current page stays.
            if (e.Url != "")
            {
                WebNavigation(e.Url);
            }
        }

        private void browser_Close(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// StatusText値の変化を受けて、遷移のステータスを表示する
        /// </summary>
        private void browser_Navigating(object sender,
            System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            // The loading indicator is shown by giving it a height and hidden by setting the
            // height to 0, in Navigated and DocumentCompleted.
            loadingImage.Height = 30;
        }

        private void browser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            // If the URL is empty, the indicator stays visible until DocumentCompleted hides it.
            if (e.Url.OriginalString != "")
            {
                if (browser.Url.OriginalString.StartsWith("http"))
                {
                    this.txtUrlSpace.Text = browser.Url.OriginalString;
                }
                loadingImage.Height = 0;
            }
            // After a back or forward move, Reload forces a full refresh and waits for it to
            // finish before returning.
            if (historyBtnFlg)
            {
                historyBtnFlg = false;
                Reload();
            }
        }


        private void browser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            // Only this status code is handled. Any other error leaves navigateFlg set, so the
            // error page is wired like a normal page.
            if (e.StatusCode == -2146697211)
            {
                navigateFlg = false;
                // GetIsNetworkAvailable tells an offline machine apart from an address that could
                // not be found.
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    messageWindow.Show(string.Format("指定されたアドレス \"{0}\" は存在しません。", e.Url));
                }
                else
                {
                    messageWindow.Show("インターネットに接続されていません。");
                }
            }
        }

        private void browser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            if (navigateFlg)
            {
                // Setting Style replaces the body's inline style with this single declaration, so
                // the page can scroll.
                browser.Document.Body.Style = "overflow: auto;";
                WireUpButtonEvents();
            }
            else
            {
                navigateFlg = true;
                if (browser.CanGoBack) browser.GoBack();
            }
            loadingImage.Height = 0;
        }

        /// <summary>
        /// フォームイベント設定
        /// </summary>
        protected void WireUpButtonEvents()
        {
            // Only inputs whose type attribute is "text" get the keyboard handler. Radio, checkbox
            // and button are skipped on purpose, and any other type value falls through the switch
            // with no handler.
            var inputs = browser.Document.GetElementsByTagName("input");
            for (int i = 0; i < inputs.Count; i++)
            {
                var el = inputs[i];
                switch (el.GetAttribute("type"))
                {
                    case "radio":
                    case "checkbox":
                    case "button":
                        break;
                    case "text":
                        if (keyboardHandler == null)
                        {
                            keyboardHandler = (sender, args) => this.OnElementFocus(el, EventArgs.Empty);
                        }
                        // Detaching first keeps one handler per element, even though this runs
                        // after every completed document and after every Reload.
                        el.DetachEventHandler("onclick", keyboardHandler);
                        el.AttachEventHandler("onclick", keyboardHandler);
                        break;
                }
            }
        }

        /// <summary>
        /// フォーム部分タッチ時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void OnElementFocus(object sender, EventArgs args)
        {
            // 作動状態によってはキーボードを立ち上げない
            if (KeyboardUtil.IsControlKeyboard())
            {
                KeyboardUtil.Show(0);
            }
        }

        /// <summary>
        /// リロード動作
        /// </summary>
        internal void Reload()
        {
            // Blocks the UI thread: it sleeps 500 ms, checks the state, then pumps messages with
            // Utility.DoEvents so the browser can progress. The loop ends only when the browser is
            // idle and its ReadyState is Complete, and then the inputs are wired.
            browser.Refresh(System.Windows.Forms.WebBrowserRefreshOption.Completely);
            while (true)
            {
                System.Threading.Thread.Sleep(500);
                if (!browser.IsBusy && browser.ReadyState == System.Windows.Forms.WebBrowserReadyState.Complete)
                {
                    WireUpButtonEvents();
                    break;
                }
                Utility.DoEvents();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // browser is null when the window is closed without Show ever having run Init.
            if (browser != null)
            {
                browser.Dispose();
            }
        }
        #endregion

        #region 独自メソッド
        /// <summary>
        /// 指定したパスの文書をブラウザに表示する
        /// </summary>        
        private void WebNavigation(string url)
        {
            // GetIsNetworkAvailable only reports whether some network interface is up; it does not
            // check that the URL can be reached.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                browser.Navigate(url);
            }
            else
            {
                messageWindow.Show("インターネットに接続されていません。");
            }
        }

        private void ValueChangeEvent()
        {
            // BeginInvoke queues the update on the window's dispatcher, so the pipe can raise this
            // event from any thread. The icons follow the same teacher, lock and share rules as
            // Init and shareImg.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                bool bScreenState = false;
                bool teacherLock = false;

                if (App.launcherPipe != null)
                {
                    teacherLock = App.launcherPipe.launcherLockFlgDto.screenShareLock;
                    bScreenState = App.launcherPipe.launcherLockFlgDto.screenShareState;
                }

                if (baseWindow.loginDto.teacherFlag)
                {
                    if (bScreenState)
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
                    if (teacherLock)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Hidden;
                        imgShareIn.Visibility = System.Windows.Visibility.Hidden;
                        imgShareLock.Visibility = System.Windows.Visibility.Visible;
                    }
                    else if (bScreenState)
                    {
                        //ロックされていない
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
        #endregion
    }
}
