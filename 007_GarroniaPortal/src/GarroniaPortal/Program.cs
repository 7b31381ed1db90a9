/*
 * Entry point of the WinForms portal. It configures logging from an embedded resource, checks that
 * a usable browser is present, writes per-process feature-control registry values, prepares the
 * settings directories and migrates old files. It then reads startup arguments, starts the
 * endpoint and runs LoginForm until the application exits. Static fields hold state shared across
 * the application, such as the configuration fetched from the server, login and offline flags, and
 * the launcher port. On exit, if no login happened and the launcher is not running, the launcher
 * is started; any exception that escapes Main is logged and ends the process with code 1.
 */
using log4net;
using Microsoft.Win32;
using DaldeZa.Endpoint;
using GarroniaPortal.Common.Logic;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dao;
using GarroniaPortal.Login.Dto;
using GarroniaPortal.Login.Logic;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace GarroniaPortal
{
    static class Program
    {
        public static string forLoginUrlRandomString = EnvPropertyGetter.getValue("FOR_LOGIN_URL_RANDOM_STRING");
        /// <summary>
        /// This is true unless TEACHER_FLG is exactly "1", which includes the case where the
        /// setting is missing, because "1".Equals(null) is false.
        /// </summary>
        public static bool childFlg = !"1".Equals(EnvPropertyGetter.getValue("TEACHER_FLG"));
        //ミライシードWeb認証用のパラメータを保持するために使用
        public static GarroniaConfigDto garroniaConfigDto = null;

        // ログインクラス用のロガー
        private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in Main just before LoginForm runs, and stopped by the exit handler.
        /// </summary>
        public static PortalServerEndpoint portalServerEndpoint;
        // ログイン完了フラグ
        public static bool loginedFlg = false;
        // ランチャとのWebSocket通信ポート番号
        public static int launcherWsPortNo;
        public static bool startedFromStartupFlg = false;
        public static bool offlineLoginFlg = false;
        public static string milimAuthInfo = null;

        /// <summary>
        /// Built during static initialisation, so both registry scans finish before Main's body
        /// starts.
        /// </summary>
        public static BrowserManager browserManager = new BrowserManager();

        private static string FEATURE_BROWSER_EMULATION = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
        private static string FEATURE_NINPUT_LEGACYMODE = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_NINPUT_LEGACYMODE";
        /// <summary>
        /// These two names are used as value names under the feature-control keys; the .vshost name
        /// covers the debugger's hosting process.
        /// </summary>
        private static string process_name = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe";
        private static string process_dbg_name = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".vshost.exe";

        static Program()
        {
            // Applies to every later WebRequest in the process, including the alive check and the
            // server time request, because the static constructor finishes before Main runs.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // Log4netの設定をロードする
                var assembly = Assembly.GetExecutingAssembly();
                // Matched by suffix because manifest resource names carry a namespace prefix; if
                // no match is found, log4net is not configured here.
                var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("Log4net.Config.xml"));
                if (resourceName != null)
                {
                    using (var stream = assembly.GetManifestResourceStream(resourceName))
                    {
                        log4net.Config.XmlConfigurator.Configure(stream);
                    }
                }

                // ミライシードアライブ確認用URLにアクセスして、クラウドサービスが起動していることを確認しておく
                // アクセスする際のスレッド
                // 処理結果は不問
                new Thread(() => {
                    // The result of this request is ignored. A new Thread is a foreground thread
                    // by default, so a normal return from Main does not end the process until the
                    // thread finishes.
                    if (NetworkInterface.GetIsNetworkAvailable())
                    {
                        GarroniaPortal.Common.Util.WebRequestUtil.callWeb(GarroniaWebUrlUtil.createWebCheckAliveUrl() + "/", null);
                    }
                }).Start();

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // システム情報のログを出力する
                outputLogSystemInfo();
                // When no supported browser is found, Main returns before any registry write,
                // directory creation or file migration.
                if (!IsInstalledSupportBrowser())
                {
                    return;
                }
                //IE11のWebブラウザ機能利用を有効化する。
                saveIE11ToRegister();

                //スタートアップ時起動対策
                Directory.CreateDirectory(EnvPropertyGetter.getAppSettingSaveDirPath());
                Directory.CreateDirectory(EnvPropertyGetter.getAllUserAppSettingSaveDirPath());
                new AccountInfoDao().transferOldFileToNewFile();
                new LoginSettingsDao().transferOldFileToNewFile();


                // A single argument "startupAuthenticate:1 abc" sets the startup flag and
                // milimAuthInfo to "abc", while "startup:0" clears the flag. startupAuthenticate
                // is tested first because it also contains "startup". An argument with no colon
                // throws IndexOutOfRangeException, which the outer catch turns into exit code 1.
                var args = Environment.GetCommandLineArgs();
                for(int i = 0; i < args.Length; i++)
                {
                    if (args[i].Contains("startupAuthenticate"))
                    {
                        string[] s = args[i].Split(':');
                        string[] data = s[1].Split(' ');
                        startedFromStartupFlg = "1".Equals(data[0]);
                        if (data.Length > 1)
                        {
                            milimAuthInfo = data[1];
                        }
                    }
                    else if (args[i].Contains("startup"))
                    {
                        string[] s = args[i].Split(':');
                        startedFromStartupFlg = "1".Equals(s[1]);
                    }
                }
                
                

                // At startup launch, the process exits with code 0 when offline. The configuration
                // is fetched only when no auth info was passed, the process exits when auto-login
                // is "0", and a null configuration does not stop the launch.
                if (startedFromStartupFlg)
                {
                    //スタートアップ時のオフライン検知を行い、オフラインであれば即時終了する。
                    if (!GarroniaPortal.Common.Util.NetworkUtil.isOnline2())
                    {
                        LogUtil.getLogger().Info("スタートアップ時にオフラインのため、アプリケーションを終了します。");
                        Environment.Exit(0);
                    }

                    //ミライシードWebに接続して最新ミライシード画面の情報を取得しておく
                    if (milimAuthInfo == null || milimAuthInfo.Length <= 0)
                    {
                        garroniaConfigDto = GarroniaPortal.Login.Logic.GarroniaConfigLogic.getGarroniaConfig(forLoginUrlRandomString);
                        // スタートアップ時は自動ログイン設定されてなければ起動しない
                        if (startedFromStartupFlg && garroniaConfigDto != null && "0".Equals(garroniaConfigDto.autoLoginFlg))
                        {
                            Environment.Exit(0);
                        }
                    }
                    
                    

                    //先行して起動していた場合は先行起動を停止する。
                    ProcessChecker.killPrevProcess();

                }
                
                //アプリを終了した際
                Application.ApplicationExit += Application_ApplicationExit;

                //エンドポイントを開始
                portalServerEndpoint = new DaldeZa.Endpoint.PortalServerEndpoint();
                //ダミー起動に対処するため、フォームから起動する。
                Application.Run(new LoginForm());
            }
            catch (Exception e)
            {
                LogUtil.Error("アプリケーションで予期せぬエラーが発生しました。", e);
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// システム情報をログ出力する
        /// </summary>
        private static void outputLogSystemInfo()
        {
            // IEのプロキシサーバ情報
            string keyName = (@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            // A missing ProxyServer value is logged as an empty setting.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName);
            string proxyServer = (string)key.GetValue("ProxyServer");

            LogUtil.Info("========== システム情報：ここから ==========");
            LogUtil.Info("IEプロキシサーバ設定：" + proxyServer);
            LogUtil.Info("========== システム情報：ここまで ==========");
        }

        /// <summary>
        /// IE11以降のWebブラウザ機能利用を有効化する
        /// </summary>
        private static void saveIE11ToRegister()
        {
            try
            {
                // CreateSubKey opens or creates the key under HKEY_CURRENT_USER, and the same
                // DWORD value is written for both process names.
                RegistryKey key1 = Registry.CurrentUser.CreateSubKey(FEATURE_BROWSER_EMULATION);
                key1.SetValue(process_name, (int)0x2AF9, RegistryValueKind.DWord);
                key1.SetValue(process_dbg_name, (int)0x2AF9, RegistryValueKind.DWord);

                RegistryKey key2 = Registry.CurrentUser.CreateSubKey(FEATURE_NINPUT_LEGACYMODE);
                // A zero DWORD is written for both process names under the legacy-input key.
                uint autoj = 0;
                key2.SetValue(process_name, autoj, RegistryValueKind.DWord);
                key2.SetValue(process_dbg_name, autoj, RegistryValueKind.DWord);

            }
            catch (Exception ex)
            {
                //保存に失敗しただけなので、IE7になるだけ。継続する
                LogUtil.Warn("ブラウザバージョンのレジストリ登録に失敗したが、IE7で動いても問題ないので処理を継続する。", ex);
            }
        }

        /// <summary>
        /// アプリケーションを終了した際
        /// </summary>
        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            //ランチャが起動してなければ起動しておく
            if (!loginedFlg && !ProcessChecker.isLauncherStarted())
            {
                ProcessChecker.killPrevProcess();
                LauncherStarter.startLauncher();
            }
            // Unsubscribed so the handler runs only once, even if ApplicationExit is raised again.
            Application.ApplicationExit -= Application_ApplicationExit;
            portalServerEndpoint.stop();
        }


        /// <summary>
        /// Chrome returns true with no dialog. Otherwise the IE branch depends only on the deadline
        /// and not on whether IE is installed, showing a modal notice and returning true, and after
        /// the deadline a modal message is shown and false is returned.
        /// </summary>
        private static bool IsInstalledSupportBrowser()
        {
            // Chromeがあればok
            if (browserManager.HasBrowser(BROWSER_TYPE.CHROME))
            {
                return true;
            }

            // IEの場合は対応期限を知らせてOK
            if (browserManager.IsSupportIE())
            {
                new GarroniaPortal.Login.MessageForm(Properties.Resources.MSG_H_IE_SUPPORT_END_SOON).ShowDialog();
                return true;
            }

            // それ以外は起動させない
            new GarroniaPortal.Login.MessageForm(Properties.Resources.MSG_H_IE_SUPPORT_END).ShowDialog();
            return false;
        }
    }
}
