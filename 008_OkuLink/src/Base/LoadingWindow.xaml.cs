/*
 * Drives start-up by showing a local splash page in an embedded browser while settings load,
 * preparing the Gecko engine with a fresh profile, and opening a portal connection with the first
 * command-line argument. The portal pipe calls back into Connected on success or connectCanceled
 * on failure. Connected stores the user and class ids, then waits for the local server before
 * calling showMainWindow. On the UI thread, showMainWindow sets the proxy, navigates the shared
 * MainWindow created in Window_Loaded, and shows it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using CustomControls;
using System.Windows.Controls.Primitives;
using OkuLink.Utility.WebBrowser;
using System.Threading;
using System.Diagnostics;
using System.Windows.Interop;
using Microsoft.Win32;
using OkuLink.Utility;
using System.Timers;
using Gecko;


namespace OkuLink.Base
{
    public partial class LoadingWindow : Window
    {

         private log4net.ILog logger = log4net.LogManager.GetLogger(typeof(LoadingWindow));

        //ログインポータルから起動した時の親画面
        private MainWindow mainWindows;
        private Stopwatch stopwatch;

        private string userId;
        private string classId;
        private BackgroundWorker Worker = null;

        public OkuLink.Utility.WebBrowser.WebBrowser2 browser;

        public LoadingWindow()
        {


            InitializeComponent();

            IEWebBrowser.SetRegistry();

            browser = new OkuLink.Utility.WebBrowser.WebBrowser2();
            this.browserBase.Child = browser;
            // The relative splash path is resolved against the process's current directory, not
            // the executable's folder.
            browser.Navigate(System.IO.Path.GetFullPath("middle\\splash\\index.html"));

            // App.portalPipe is created here so that it exists before Window_Loaded connects
            // through it.
            App.portalPipe = new OkuLink.Utility.PortalPipe();

            //サブ画面は、常に手前に表示
            this.Topmost = true;

            Loaded += Window_Loaded;

            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
        }

        //ウィンドウローディング時の処理
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Debug(LogAssister.GetLogMessage("LoadingWindow Window_Loaded Start"));
            stopwatch = new Stopwatch();
            stopwatch.Start();

            //windowをフォーカスする
            this.Activate();

            //サブ画面は、常に手前に表示
            this.Topmost = true;

            // OkuLinkの設定を取得
            OkuLinkSettings.Init();
            // ポータルサーバー（jetty）のベースURL
            App.serverAddress = OkuLinkSettings.ServerAddress().TrimEnd('/');

            initGecko();
            logger.Debug("initGecko finish");

            mainWindows = new MainWindow(this);
            //ログインポータルに接続
            logger.Debug("ConnectPortal start");
            String[] cmds = Environment.GetCommandLineArgs();
            // Index 0 holds the executable path, so a length of 1 or less means no portal URL was
            // passed. The MainWindow created just above is closed together with this window.
            if (cmds.Length <= 1)
            {
                System.Windows.MessageBox.Show("パラメータが設定されていません。");
                Close();
                mainWindows.Close();
                return;
            }
            String urlStr = cmds[1];

            // Connected handles success and connectCanceled handles failure, and all UI work
            // reached from either goes through this window's Dispatcher.
            App.portalPipe.ConnectPortal(this, urlStr, this.Connected, this.connectCanceled, mainWindows);
            logger.Debug(LogAssister.GetLogMessage("LoadingWindow Window_Loaded End"));
        }

        private void initGecko()
        {
            // The engine profile sits under the roaming application-data folder and is emptied and
            // rebuilt at each start.
            String profile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Benesse\OkuLink";
            if (Directory.Exists(profile))
            {
                // geckoのユーザプロファイルデータが残っているとアプリ起動が遅くなるため、起動前には削除する
                try
                {
                    Directory.Delete(profile, true);
                }
                catch
                {
                    // 削除しようと思ったらファイルがロック中で削除できませんでした。無視。続行。
                    logger.Debug("GeckoFxのユーザプロファイル削除に失敗");
                }
            }
            // Checked again because a failed or partial delete can leave the folder behind, so the
            // directory exists either way before Gecko starts.
            if (!Directory.Exists(profile))
            {
                Directory.CreateDirectory(profile);
            }
            //スクリプト実行が停止命令をだしたときに、プラグインが他のプロセスに引き継がれるのを止める 
            //これがないとスクリプト実行を停止させた後、ビュワーがうまく再読み込みできない（他のプロセスが残る）
            Environment.SetEnvironmentVariable("MOZ_DISABLE_OOP_PLUGINS", "1", EnvironmentVariableTarget.Process);

            // The profile directory and the process environment variable are set before
            // Xpcom.Initialize, which loads the engine from the relative middle\\xulrunner folder.
            Xpcom.ProfileDirectory = profile;
            Xpcom.Initialize("middle\\xulrunner");

            // count tracks failed attempts. Each failure sleeps 500 ms and restarts from the first
            // preference, and the fourth failure makes count 4, which exceeds 3 and rethrows, so
            // at most four attempts run.
            var count = 0;
            while (true)
            {
                try
                {
                    GeckoPreferences.User["general.useragent.override"] = "OkuLink";
                    GeckoPreferences.User["dom.max_script_run_time"] = 300;

                    //Window_Loaded時、たまにXpcomで　「アクセス権がありません(HRESULT からの例外: 0x80070005 (E_ACCESSDENIED))」が発生
                    //だから500ms sleepを入れてリトライ
                    GeckoPreferences.User["gfx.font_rendering.cleartype_params.rendering_mode"] = 5;
                    // Setting both zoom bounds to 100 keeps Gecko's own zoom fixed at 100 percent.
                    GeckoPreferences.User["zoom.maxPercent"] = 100;
                    GeckoPreferences.User["zoom.minPercent"] = 100;

                    //Gecko43.1にバージョンアップしたら、英太数字や記号が重なって表示されるバグがあったので、browser.xul.error_pages.enabledをtrueに固定
                    GeckoPreferences.User["browser.xul.error_pages.enabled"] = true;

                }
                catch (Exception e)
                {
                    count++;
                    Thread.Sleep(500);
                    if (count > 3)
                    {
                        throw e;
                    }
                    continue;
                }
                break;
            }

        }


        /// <summary>
        /// ポータルに接続完了した時
        /// </summary>
        private void Connected(String userId, String classId, Boolean offlineLoginFlg)
        {
            logger.Debug("ConnectPortal Connected");
            this.userId = userId;
            this.classId = classId;
            // The offline-login flag is placed on the main window before that window is navigated
            // and shown.
            mainWindows.offlineLoginFlg = offlineLoginFlg;

            stopwatch.Stop();
            logger.Debug("Connected " + stopwatch.ElapsedMilliseconds);
            // Sets up after the stopwatch stops, so the logged time covers only start-up to portal
            // connection. The main window's first requests go to jetty, so it waits until jetty answers.
            TelnoTix.JettyUtil.WaitStarting(this.showMainWindow);
        }

        /// <summary>
        /// メインウィンドウ表示
        /// </summary>
        private void showMainWindow()
        {
            // BeginInvoke queues this work on this window's UI thread, whichever thread
            // WaitStarting calls back on.
            this.Dispatcher.BeginInvoke(
            new Action(delegate ()
            {
                TelnoTix.JettyUtil.SetProxy(OkuLinkSettings.RemoteServerAddress(), OkuLinkSettings.ServerPort(), OkuLinkSettings.ServerPort());
                // Proxy情報取得後にGeckoのプロキシを指定
                mainWindows.SetForceOfflineToJetty();

                Worker.RunWorkerAsync();

                String url = OkuLinkSettings.ServerAddress();
                url += OkuLinkSettings.StartingURL();

                // The URL joins the untrimmed ServerAddress with StartingURL, and string.Format
                // fills {0} with userId and {1} with classId. Any other brace in either setting
                // makes it throw FormatException.
                mainWindows.Navigate(string.Format(url, userId, classId));

                logger.Debug(LogAssister.GetLogMessage("LoadingWindow showMainWindow Start"));
                mainWindows.Show();

                logger.Debug(LogAssister.GetLogMessage("LoadingWindow showMainWindow End"));
            }));
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Boolean cancelled = e.Cancelled;
        }

        private void changeResolution()
        {
        }


        private void connectCanceled()
        {
            logger.Debug("ConnectPortal Canceled");
            // The failure message and Close run on the UI thread, and only this loading window is
            // closed here, not mainWindows.
            this.Dispatcher.BeginInvoke(
            new Action(delegate ()
            {
                System.Windows.MessageBox.Show("ポータルとの接続に失敗しました。");
                Close();
            }));
        }
    }
}
