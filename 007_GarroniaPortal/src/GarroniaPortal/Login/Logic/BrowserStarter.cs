/*
 * Opens the portal URL in one installed browser and later closes it. openBrowser asks
 * Program.browserManager for Chrome first, then Internet Explorer, then Edge. The Chrome, Edge and
 * IE3/5 paths start a process and keep it in browserProcess, while the IE4 path drives an
 * InternetExplorer COM object kept in ieObject. closeBrowser acts on whichever of those fields is
 * set, so it must run on the same instance that opened the browser. closeIEGarronia works on its
 * own, closing every IE window whose URL contains /seed/ or /okulink/.
 */
using GarroniaPortal.Common.Core;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using GarroniaPortal.Login;
using SHDocVw;

namespace GarroniaPortal.Login.Logic
{
    /// <summary>
    /// ブラウザ起動クラス。
    /// </summary>
    public class BrowserStarter
    {
        /// <summary>
        /// ブラウザオブジェクト
        /// </summary>
        private object ieObject = null;

        /// <summary>
        /// ブラウザへのプロセスへの参照
        /// </summary>
        private Process browserProcess = null;

        /// <summary>
        /// ブラウザを起動する
        /// </summary>
        /// <param name="url"></param>
        public void openBrowser(ref object url)
        {
            // This overload always asks the IE4 path to look for an already open window first.
            openBrowser(ref url, true);
        }

        /// <summary>
        /// ブラウザを起動する
        /// </summary>
        /// <param name="url"></param>
        /// <param name="checkProcessFlg">起動済みのIEを考慮する場合はtrue。</param>
        public void openBrowser(ref object url, bool checkProcessFlg)
        {
            try
            {
                // The priority is fixed: Chrome if present, otherwise IE, otherwise Edge. When
                // none is reported, nothing is opened and no error is raised.
                if (Program.browserManager.HasBrowser(BROWSER_TYPE.CHROME))
                {
                    openBrowserImplForChrome(ref url, checkProcessFlg);
                }
                else if (Program.browserManager.HasBrowser(BROWSER_TYPE.IE))
                {
                    // When CheckUtil.isUpperVersion(4) is true, the COM-driven path is used;
                    // otherwise iexplore.exe is started as a plain process.
                    if (CheckUtil.isUpperVersion(4))
                    {
                        openBrowserImplForIE40(ref url, checkProcessFlg);
                    }
                    else
                    {
                        openBrowserImplForIE35(ref url, checkProcessFlg);
                    }
                }
                else if (Program.browserManager.HasBrowser(BROWSER_TYPE.EDGE))
                {
                    openBrowserImplForEdge(ref url, checkProcessFlg);
                }
            }
            catch (Exception e)
            {
                //ブラウザへの接続に失敗した場合
                LogUtil.Error(string.Format("ブラウザでURL表示時にエラーが発生しました。(URL={0})", url), e);
                // Errors are logged and shown to the user but not rethrown, so the caller cannot
                // tell whether a browser opened.
                MessageBox.Show("アプリケーションの起動で予期せぬエラーが発生しました。", "ミライシード");
            }
        }

        /// <summary>
        /// chromeブラウザへの表示処理Impl
        /// </summary>
        /// <param name="url">起動するURL</param>
        /// <param name="checkProcessFlg">プロセスチェック</param>
        private void openBrowserImplForChrome(ref object url, bool checkProcessFlg)
        {
            LogUtil.Debug("openBrowserImplForChrome");
            BrowserDto browser = Program.browserManager.GetBrowser(BROWSER_TYPE.CHROME);
            // A null entry is turned into an exception, which openBrowser logs and reports with
            // its message box.
            if (browser == null)
            {
                throw new Exception("fail open browser");
            }

            // The URL follows the Chromium --app switch, which opens it in a window without the
            // usual browser toolbars; the started process is kept for closeBrowser.
            browserProcess = System.Diagnostics.Process.Start(browser.Path, "--start-maximized --app=" + url);
        }

        /// <summary>
        /// Microsoft Edgeブラウザへの表示処理Impl
        /// </summary>
        /// <param name="url">起動するURL</param>
        /// <param name="checkProcessFlg">プロセスチェック</param>
        private void openBrowserImplForEdge(ref object url, bool checkProcessFlg)
        {
            LogUtil.Debug("openBrowserImplForEdge");
            BrowserDto browser = Program.browserManager.GetBrowser(BROWSER_TYPE.EDGE);
            if (browser == null)
            {
                throw new Exception("fail open browser");
            }
            // Edge is launched with the same arguments as Chrome.
            browserProcess = System.Diagnostics.Process.Start(browser.Path, "--start-maximized --app=" + url);
            return;
        }

        /// <summary>
        /// IE4系以上への表示処理Impl
        /// </summary>
        /// <param name="url">起動するURL</param>
        /// <param name="checkProcessFlg">プロセスチェック</param>
        private void openBrowserImplForIE40(ref object url, bool checkProcessFlg)
        {
            // The arguments are packed into one array because ParameterizedThreadStart passes a
            // single object.
            object[] parameter = { url, checkProcessFlg };

            // STAスレッド以外から呼ばれた場合は、STAスレッドを起動してその中で表示する。
            if (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA)
            {
                // The InternetExplorer COM object needs a single-threaded apartment, so a caller
                // already in an STA runs the work directly.
                openBrowserImplForIE40(parameter);
            }
            else
            {
                Thread iexploreThread =
                    new Thread(new ParameterizedThreadStart(this.openBrowserImplForIE40));
                // The apartment state must be set before Start. Join blocks the caller until the
                // browser has been created and navigated.
                iexploreThread.SetApartmentState(ApartmentState.STA);
                iexploreThread.Start(parameter);
                iexploreThread.Join();
            }
        }

        /// <summary>
        /// IE4系以上への表示処理Impl
        /// </summary>
        /// <param name="param">起動パラメータ</param>
        private void openBrowserImplForIE40(object param)
        {
            LogUtil.Debug("openBrowserImplForIE40");
            // Unpacks the array built by the other overload: the URL first, then the check flag.
            object[] parameter = (object[])param;

            object url = parameter[0];
            bool checkProcessFlg = (bool)parameter[1];

            if (checkProcessFlg)
            {
                //IE起動済みチェック
                Shell32.ShellClass sh = new Shell32.ShellClass();

                // Walks every Shell window; only InternetExplorer objects whose executable is
                // iexplore.exe are examined.
                IShellWindows shellWindows = (IShellWindows)sh.Windows();
                foreach (object window in shellWindows)
                {
                    var internetExplorer = window as InternetExplorer;
                    if (internetExplorer != null)
                    {
                        if (string.Equals(Path.GetFileName(internetExplorer.FullName), "iexplore.exe", StringComparison.CurrentCultureIgnoreCase))
                        {
                            try
                            {
                                // A window whose URL contains /seed/ or /okulink/ counts as
                                // already open: it is brought to the front and no new browser is
                                // created.
                                if (internetExplorer.LocationURL != null &&
                                   (internetExplorer.LocationURL.Contains("/seed/") ||
                                   internetExplorer.LocationURL.Contains("/okulink/")))
                                {
                                    //ブラウザを起動済みの場合は前面に表示する
                                    ProcessChecker.wakeupWindow((IntPtr)internetExplorer.HWND);
                                    return;
                                }
                            }
                            catch (Exception e)
                            {
                                //URLが取得できない場合はスルー
                            }
                        }
                    }
                }
            }

            // Retry example: failCount is 1 on the first try. After each failure, IE processes are
            // killed, and while failCount is at most 10 the loop waits 3 seconds. The eleventh
            // failure rethrows, so there are at most 11 attempts and 30 seconds of waiting.
            int failCount = 0;
            while (true)
            {
                try
                {
                    failCount++;
                    //IEを起動
                    ieObject = new SHDocVw.InternetExplorer();
                    break;
                }
                catch (Exception e)
                {
                    //一度IEを閉じて、再度起動し直す
                    ProcessChecker.killInternetExplolerProcess("iexplore");
                    if (failCount > 10)
                    {
                        throw e;
                    }
                    System.Threading.Thread.Sleep(3000);
                }
            }
            // ieObject stays set from here on, so closeBrowser later takes the IE4 branch.
            InternetExplorer ie = (InternetExplorer)ieObject;
            //不要なツールを読み込ませないように設定する
            ie.Visible = true;
            // Hides the toolbar, menu, address and status bars so only the page shows.
            ie.ToolBar = 0;
            ie.MenuBar = false;
            ie.AddressBar = false;
            ie.StatusBar = false;

            // 表示サイズ
            int width = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
            int height = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
            // Fills the primary screen's working area, which excludes the taskbar, starting at its
            // top-left corner.
            ie.Width = width;
            ie.Height = height;
            ie.Top = 0;
            ie.Left = 0;

            // One boxed zero is passed by reference for all four optional Navigate2 arguments.
            object flags = 0;
            //URL表示
            ((IWebBrowser2)ie).Navigate2(ref url, ref flags, ref flags, ref flags, ref flags);
        }

        /// <summary>
        /// IE3,5系への表示処理Impl
        /// </summary>
        /// <param name="url">起動するURL</param>
        /// <param name="checkProcessFlg">プロセスチェック</param>
        private void openBrowserImplForIE35(ref object url, bool checkProcessFlg)
        {
            LogUtil.Debug("openBrowserImplForIE35");
            // url is converted with ToString because Process.Start takes a string argument.
            browserProcess = System.Diagnostics.Process.Start("iexplore.exe", url.ToString());
            System.Threading.Thread.Sleep(1000);
            // The one-second pause gives the new process time to create a window before that
            // window is brought forward by process id.
            ProcessChecker.wakeupWindowByPid(browserProcess.Id);
        }

        /// <summary>
        /// ブラウザを閉じる
        /// </summary>
        public void closeBrowser()
        {
            try
            {
                // The process-based browser is closed first, then the COM one; each field is
                // cleared only after its close returns.
                if (browserProcess != null)
                {
                    closeBrowserImplForBrowserProcess();
                    browserProcess = null;
                }
                //IE4系以上の場合
                if (ieObject != null)
                {
                    closeBrowserImplForIE40();
                    ieObject = null;
                }
            }
            catch (Exception e)
            {
                // A failure in the first close skips the second and leaves both fields set;
                // nothing is rethrown.
                LogUtil.Error("ブラウザ終了時にエラーが発生しました。", e);
            }
        }

        private void closeBrowserImplForBrowserProcess()
        {
            if (browserProcess != null)
            {
                //起動したプロセスが既に終了している場合は、プロセスを全部ループ
                if (browserProcess.HasExited)
                {
                    // When the started process has already exited, every running process is
                    // checked, and each one whose main window title contains either string is
                    // asked to close.
                    foreach (Process prc in System.Diagnostics.Process.GetProcesses())
                    {
                        LogUtil.Debug(prc.MainWindowTitle);
                        //タイトルが取れない場合は判定から省く

                        if (prc.MainWindowTitle.Length > 0)
                        {
                            // Processes with empty titles were skipped above; the match is a
                            // case-sensitive substring search.
                            if (prc.MainWindowTitle.Contains("ミライシード") || prc.MainWindowTitle.Contains("ログアウト"))
                            {
                                prc.CloseMainWindow();
                                continue;
                            }
                        }

                    }
                }
                else
                {
                    // CloseMainWindow only sends a close request to the window; it does not kill
                    // the process.
                    browserProcess.CloseMainWindow();
                }
            }
        }

        private void closeBrowserImplForIE40()
        {
            LogUtil.Debug("closeBrowserImplForIE40 / IE");

            InternetExplorer internetExplorer = (InternetExplorer)ieObject;
            try
            {
                // Waits one second before the first close attempt.
                System.Threading.Thread.Sleep(1000);

                // Makes up to 11 attempts 500 ms apart. The eleventh failure rethrows into the
                // outer catch, which makes one last call; any exception from that call reaches
                // closeBrowser.
                int failCount = 0;
                while (true)
                {
                    try
                    {
                        failCount++;
                        ProcessChecker.closeInternetExplolerProcess("iexplore");
                        break;
                    }
                    catch (Exception e)
                    {
                        LogUtil.Error("InternetExplolerの停止に失敗したためプロセスをKillします。", e);
                        if (failCount > 10)
                        {
                            throw e;
                        }
                        System.Threading.Thread.Sleep(500);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Error("InternetExplolerの停止に失敗したためプロセスをKillします。", e);
                ProcessChecker.closeInternetExplolerProcess("iexplore");
            }

        }

        /// <summary>
        /// Public and independent of the fields: it scans Shell windows the same way as the IE4
        /// open path, but closes every matching window instead of stopping at the first.
        /// </summary>
        public void closeIEGarronia()
        {
            Shell32.ShellClass sh = new Shell32.ShellClass();

            IShellWindows shellWindows = (IShellWindows)sh.Windows();
            foreach (object window in shellWindows)
            {
                var internetExplorer = window as InternetExplorer;
                if (internetExplorer != null)
                {
                    if (string.Equals(Path.GetFileName(internetExplorer.FullName), "iexplore.exe", StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            if (internetExplorer.LocationURL != null &&
                               (internetExplorer.LocationURL.Contains("/seed/") ||
                               internetExplorer.LocationURL.Contains("/okulink/")))
                            {
                                //起動済みのブラウザを閉じる
                                ProcessChecker.closeWindow(internetExplorer.HWND);
                            }
                        }
                        catch (Exception e)
                        {
                            //URLが取得できない場合はスルー
                        }
                    }
                }
            }
        }

    }
}
