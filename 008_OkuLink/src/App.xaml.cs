/*
 * Handles application startup and shutdown and holds static state that the rest of the program
 * reads and writes, such as the pipe objects, the lock flags and the original display mode. On
 * startup it blocks a second instance, kills processes whose IDs were left in process files, and
 * then, depending on which marker files exist, switches to software rendering and starts a
 * periodic garbage-collection timer. On exit it uploads a usage log, restores the display mode,
 * disconnects the pipes, stops helper processes, deletes temporary files and ends the process.
 * Unhandled exceptions from the dispatcher or the AppDomain disconnect the pipes and call
 * Shutdown.
 */
using log4net;
using OkuLink.Base;
using OkuLink.Dto;
using OkuLink.Utility;
using OkuLink.Utility.FlashWebBrowserMenu.OriginalWindow;
using OkuLink.Utility.WindowsResolution;
using TelnoTix;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace OkuLink
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        //ポータルとのパイプ通信用オブジェクト
        public static LauncherPipe launcherPipe = null;
        /// <summary>
        /// Both pipes are disconnected on exit and when an unhandled exception is reported, and in
        /// the exception path they are also set back to null.
        /// </summary>
        public static PortalPipe portalPipe = null;
        //JettyポータルサーバーのベースURL
        public static string serverAddress = null;

        public static Process jettyProc = null;

        // プロセス管理ツール//
        public static Process downloadProc = null;

        /// <summary>プロセス保存ファイルpath </summary>
        public static string downloadProcessFilePath = @"temp\dlproc.txt";

        /// <summary>
        /// Kept in a static field so the mutex object stays referenced for the rest of the process
        /// after WaitOne succeeds; it is only closed here when the check fails.
        /// </summary>
        private static Mutex mutex;

        /// <summary>
        /// Nullable because Application_Exit restores the display only when a mode has been stored
        /// here.
        /// </summary>
        public static DevMode? OriginalDisplayMode;

        // FlashWebBrowser TopMenuWindow//
        public static TopMenuWindow _topMenuWindow;

        //画面モザイクフラグ
        private static bool _lockDisplayFlg;
        /// <summary>
        /// Each lock flag property is a plain get/set over a static field, with no validation,
        /// notification or synchronization.
        /// </summary>
        public static bool lockDisplayFlg
        {
            get { return _lockDisplayFlg; }
            set { _lockDisplayFlg = value; }
        }

        //課題提出ロックフラグ
        private static bool _lockSubmissionFlg;
        public static bool lockSubmissionFlg
        {
            get { return _lockSubmissionFlg; }
            set { _lockSubmissionFlg = value; }
        }

        //ファイル送信ロックフラグ
        private static bool _lockSendFlg;
        public static bool lockSendFlg
        {
            get { return _lockSendFlg; }
            set { _lockSendFlg = value; }
        }

        //画面共有（ミラーリング）ロックフラグ
        private static bool _lockScreenShareFlg;
        public static bool lockScreenShareFlg
        {
            get { return _lockScreenShareFlg; }
            set { _lockScreenShareFlg = value; }
        }

        //プリンター印刷ロックフラグ
        private static bool _lockPrinterSendFlg = false;
        public static bool lockPrinterSendFlg
        {
            get { return _lockPrinterSendFlg; }
            set { _lockPrinterSendFlg = value; }
        }

        /// <summary>
        /// Created only when the periodic GC marker file exists at startup; otherwise it stays
        /// null.
        /// </summary>
        private static DispatcherTimer timer = null;

        //定期GC用フラグ用ファイルパス
        public static string periodicGCFragFilePath = "periodicGC.txt";
        //ソフトウェアレンダーフラグ用ファイルパス
        public static string softwareRenderingFragFilePath = "softwareRendering.txt";
        //重複アクセスチェック用パス
        public static string multiProcessCheckFilePath = "multiProcessCheck.txt";
        //デジタル黒板活用フラグ
        public static string digitalBardUseFlg = "0";

        /// <summary>
        /// 共有中かどうかのフラグ
        /// </summary>
        public static bool _isDuringMirroring = false;

        //MCESセキュリティソフト対応でTLS1.2を有効化
        static App()
        {
            // Set in the static constructor so it takes effect before any instance code sends a
            // web request; assigning replaces the enabled protocols rather than adding to them, so
            // only TLS 1.2 is offered.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {

            ILog logger = LogManager.GetLogger("App");
            logger.Info("オクリンク起動");
            
            // == 未処理例外ハンドラ == //
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // == 二重起動チェック == //

            int version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileMajorPart;
            try
            {
                logger.Info("二重起動チェック開始");
                FileInfo multiProcessCheckFile = new FileInfo(multiProcessCheckFilePath);
                // The marker file only switches the check method; its content is never read.
                if(multiProcessCheckFile.Exists == true)
                {
                    logger.Info("二重起動チェック（プロセス）");
                    Process[] process = Process.GetProcessesByName("OkuLink");
                    // The count includes the current process, so more than one match means another
                    // instance is already running.
                    if (process != null && process.Length > 1)
                    {
                        logger.Error("二重起動しています。（プロセス）");
                        // Environment.Exit ends the process at once, so none of the later startup
                        // steps run.
                        Environment.Exit(0);
                        return;
                    }
                }
                else
                {
                    logger.Info("二重起動チェック0秒待機（Mutex）");

                    // The name includes the file major version, so for example an instance at
                    // major version 3 uses the suffix "3" and does not block an instance at
                    // version 4.
                    mutex = new Mutex(false, "OkuLink" + version.ToString());
                    // A timeout of 0 tests the mutex without waiting; false means another instance
                    // of the same major version owns it.
                    if (!mutex.WaitOne(0, false))
                    {
                        logger.Error("二重起動しています。（Mutex）");
                        mutex.Close();
                        mutex = null;
                        Environment.Exit(0);
                        return;
                    }
                }
                logger.Info("二重起動チェック終了");
            }
            catch (Exception ex)
            {
                // If the check itself fails, the error is logged and startup goes on as though no
                // other instance were running.
                logger.Error("二重起動チェック異常：", ex);
            }

            //jettyプロセスを落とす
            CloseJettyProcess();
            //ログを再設定(CloseJettyProcessでプロセスの落とす時間を取ったので）
            ILog loggerProcess = LogManager.GetLogger("App");

            //ソフトウェアレンダリング対応
            try
            {
                // Only the existence of this file matters, and the render mode has to be set
                // before any window is rendered.
                FileInfo softwareRenderingFile = new FileInfo(softwareRenderingFragFilePath);
                if (softwareRenderingFile.Exists == true)
                {
                    //すべての初期化処理の前に設定する必要あり
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }
                loggerProcess.Info("ProcessRenderMode：" + RenderOptions.ProcessRenderMode);
            }
            catch (Exception ex)
            {

            }

            // == ポータルログイン == //
            LoadingWindow ldWindow = new LoadingWindow();
            // Show, not ShowDialog, so Application_Startup continues while the loading window is
            // open.
            ldWindow.Show();

            //定期GC対応
            try
            {
                FileInfo periodicGCFile = new FileInfo(periodicGCFragFilePath);
                if (periodicGCFile.Exists == true)
                {
                    loggerProcess.Info("PeriodicGC：ON");
                    timer = new DispatcherTimer(DispatcherPriority.Normal);
                    // The interval is three seconds, so DoGc runs about every 3 seconds on the UI
                    // thread for the life of the application.
                    timer.Interval = new TimeSpan(0, 0, 3);
                    timer.Tick += new EventHandler(dispatcherTimer_Tick);
                    timer.Start();
                }
                else
                {
                    loggerProcess.Info("PeriodicGC：OFF");
                }
            }
            catch (Exception ex)
            {

            }
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DoGc();
        }

        /// <summary>
        /// The second Collect reclaims objects that became unreachable only after their finalizers
        /// ran during WaitForPendingFinalizers.
        /// </summary>
        public static void DoGc()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        //アプリ終了直前のフック
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ILog logger = LogManager.GetLogger(this.GetType());
            logger.Info(MethodBase.GetCurrentMethod().Name);
            try
            {
                // コンテンツ利用ログをアップロードする。
                LoginDto loginDto = new LoginDto();
                // Fixed credentials and class ID 1 stand in for a real login, because this upload
                // runs at exit and does not depend on the current user.
                loginDto.loginUserId = "OKULINKTASK";
                loginDto.privatePassword = "privatePassword";
                //ポータルでログイン情報が必要な場合の対策
                loginDto.selectedClassId = 1;

                // Tab-separated record of prefix, user ID, token and class ID, for example
                // "OkuLink_IE\tOKULINKTASK\t<token>\t1"; the same string goes first to
                // EndContentUseLog and then to the uploadForce request.
                string str = "OkuLink_IE" + "\t" + loginDto.loginUserId
                   + "\t" + SecurityLogic.CreateOkuLinkToken(loginDto)
                   + "\t" + loginDto.selectedClassId;
                NetUtil.EndContentUseLog(str);
                NetUtil.RequestServer(OkuLinkSettings.ServerAddress("sync/dataUpload/uploadForce"), str);
            }
            catch (Exception ex)
            {
                logger.Error("アプリ終了時のコンテンツ利用ログアップロードに失敗。", ex);
            }

            //解像度を戻す
            if (OriginalDisplayMode != null)
            {
                // Puts the screen back to the mode that was saved before the resolution was
                // changed.
                Display.ChangeMode(OriginalDisplayMode);
            }

            // Any exception in this block skips the remaining cleanup steps, but the finally block
            // still ends the process.
            try
            {
                if (portalPipe != null)
                {
                    portalPipe.Disconnect();
                }

                if (launcherPipe != null)
                {
                    launcherPipe.Disconnect();
                }

                // Xulrunner shutdown
                Gecko.Xpcom.Shutdown();
                //jettyが起動されていなかったも、終了処理を入れます。
                JettyUtil.StopJetty();
                //ダウンロードモジュールプロセスを落とす//
                if (downloadProc != null)
                {
                    downloadProc.Kill();
                }
                //プロセスファイルの処理
                if (Directory.Exists(Path.GetDirectoryName(JettyUtil.jettyProcessFilePath)))
                {
                    // Removing the process ID file means the next startup's CloseJettyProcess
                    // finds no stale ID to kill.
                    File.Delete(JettyUtil.jettyProcessFilePath);
                }
                // システムのテンポラリディレクトリ配下を削除する。
                string folder = FileUtil.getSystemTemporaryFolder();
                // An IOException while deleting the temporary folder is ignored, so it is not
                // logged as an unexpected exception.
                try
                {
                    if (Directory.Exists(folder))
                        Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            }
            catch (Exception ex)
            {
                logger.Error("予期しない例外が発生しました。", ex);
            }
            finally
            {
                // Ends the process with code 0 whatever happened above, even if cleanup threw or
                // other threads are still running.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 例外のハンドラ
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            ReportUnhandledException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be a non-Exception object, in which case the cast yields null
            // and a null exception is logged.
            ReportUnhandledException(e.ExceptionObject as Exception);
        }

        private void ReportUnhandledException(Exception ex)
        {
            ILog logger = LogManager.GetLogger(this.GetType());

            // == パイプ切断 == //
            try
            {
                // The pipes are set to null after disconnecting so that the null checks in
                // Application_Exit skip them if Shutdown leads there.
                if (portalPipe != null)
                {
                    portalPipe.Disconnect();
                    portalPipe = null;
                }
                if (launcherPipe != null)
                {
                    launcherPipe.Disconnect();
                    launcherPipe = null;
                }
            }
            catch (Exception e)
            {
                logger.Error("終了処理で例外が発生しました。", e);
            }
            logger.Error("予期しない例外が発生しました。", ex);
            // Shutdown is reached even when disconnecting failed, because that failure is caught
            // and logged above.
            Shutdown();
        }

        /// <summary>
        /// Jettyプロセスを閉じます。
        /// </summary>
        private void CloseJettyProcess() {
            // Each file is expected to hold a process ID on its first line, written by the code
            // that started that process.
            string[] strFilePaths =
            {
                TelnoTix.JettyUtil.jettyProcessFilePath,
                downloadProcessFilePath
            };

            foreach (var strFilePath in strFilePaths)
            {
            // A missing file means there is no leftover process to stop for that entry.
            if (new FileInfo(strFilePath).Exists == false)
            {
                continue;
            }

            String processId = null;
            using (StreamReader reader = new StreamReader(strFilePath, Encoding.UTF8))
            {
                processId = reader.ReadLine();
                reader.Close();
            }

            Int32 id = 0;
            // An empty file or a first line that is not an integer is skipped, and the file is
            // left in place.
            if (String.IsNullOrEmpty(processId) || !Int32.TryParse(processId, out id))
            {
                continue;
            }

            // The file is deleted only after the kill, so a failure in between keeps the ID for
            // the next attempt.
            try
            {
                // プロセスIDを取得
                Process p = Process.GetProcessById(id);
                // GetProcessById throws ArgumentException when no process with that ID is running;
                // that case is handled below.
                if (p != null)
                {
                    // プロセスキル
                    p.Kill();
                }
                // 無いときにはプロセスを建てなおすことで対応
                File.Delete(strFilePath);
            }
            catch (ArgumentException)
            {
                // プロセスが既に終了している場合もファイルを削除する
                try
                {
                    // The process has already ended, so only the stale file is removed, and a
                    // failure to delete it is ignored.
                    File.Delete(strFilePath);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
            }
            }
        }

    }
}
