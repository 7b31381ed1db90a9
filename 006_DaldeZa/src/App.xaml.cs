using DaldeZa.Common.Util;
using DaldeZa.Dto;
using DaldeZa.Endpoint;
using DaldeZa.Message;
using DaldeZa.OriginalWindow;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DaldeZa
{
    /// <summary>
    /// ランチャー（DaldeZa.exe）。ポータルが起動する：
    /// ログイン済 "portal-port:N portal-web-server-port:N launcher-use-flg:X digital-board-use-flg:Y"、未ログイン "portal-user-kbn:0|1 ..."
    /// </summary>
    public partial class App : Application
    {
        // ログイン・動作モード
        public static bool loginFlg = false;
        public static UserInfo loginUser;
        /// <summary>OkuLinkが接続中（/OkuLink）</summary>
        public static bool okulinkOperatingFlg = false;
        public static bool monitoringStartedFromOkulinkFlg = false;
        public static bool launcherUseFlg = false;

        // ロック（変更時刻はTicks）
        public static bool lockDisplayFlg = false;
        public static decimal lockDisplayFlg_changeTime = 0;
        public static bool lockScreenShareFlg = false;
        public static decimal lockScreenShareFlg_changeTime = 0;
        public static bool lockShowLauncherFlg = false;
        public static decimal lockShowLauncherFlg_changeTime = 0;

        // クラス選択
        public static CodeDto selectedGrade;
        public static CodeDto selectedClass;
        public static List<GradeClassDto> gradeClassList = new List<GradeClassDto>();
        public static event EventHandler onChangeSelectedClass = delegate { };

        // 画面共有・モニタリング
        public static bool isScreenSharing = false;
        public static bool isScreenSharingClientFlg = false;
        public static bool isScreenSharingServerFlg = false;
        public static bool isMonitoring = false;
        public static string lastStartScreenShareMessage;
        public static string currentOpeningBoardId;
        public static ConcurrentDictionary<string, MonitoringServerEndpoint> monitoringServerEndpointDic = new ConcurrentDictionary<string, MonitoringServerEndpoint>();

        // ウインドウ・エンドポイント
        public static ScreenShareServerWindow _screenShareServerWindow;
        public static TopMenuWindow _topMenuWindow;
        public static LiveMonitoringWindow _liveMonitoringWindow;
        public static LauncherServerEndpoint launcherServerEndpoint;
        public static LauncherClientEndpointHolder launcherClientEndpointHolder;
        public static LauncherWebClient launcherWebClient;
        /// <summary>ポータルのWSサーバーへの接続（ログイン済で起動された場合）</summary>
        public static PortalClientEndpoint portalClientEndpoint;

        // 電子黒板
        /// <summary>"1"：電子黒板を使う</summary>
        public static string digitalBardUseFlg = "0";
        public static bool okulinkStartDigitalBoardSelect = false;

        /// <summary>
        /// 選択クラスが変わったことを通知する
        /// </summary>
        public static void changeSelectedClass()
        {
            onChangeSelectedClass(null, EventArgs.Empty);
        }

        /// <summary>
        /// ウインドウの処理をUIスレッドで行う（WPFアプリケーションが動いていない場合は何もしない）
        /// </summary>
        public static void invokeWindow(Action action)
        {
            if (Current != null)
            {
                Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// モニタリング画面を表示する（閉じられていれば開き直す）。OkuLinkの要求とランチャーのメニューから
        /// </summary>
        public static void showLiveMonitoringWindow()
        {
            invokeWindow(() =>
            {
                // クラス未選択ではモニタリングする児童がいない
                if (selectedClass == null)
                {
                    return;
                }
                if (_liveMonitoringWindow == null || _liveMonitoringWindow.isClosed)
                {
                    _liveMonitoringWindow = new LiveMonitoringWindow();
                    _liveMonitoringWindow.Show();
                }
                _liveMonitoringWindow.Activate();
                _screenShareServerWindow.changeStatus();
            });
        }

        /// <summary>
        /// 起動引数（key:value をスペース区切り）を読む
        /// </summary>
        public static Dictionary<string, string> parseArguments(string[] args)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                int sep = arg.IndexOf(':');
                if (sep > 0)
                {
                    map[arg.Substring(0, sep)] = arg.Substring(sep + 1);
                }
            }
            return map;
        }

        /// <summary>
        /// 引数を読み、ランチャーのWSサーバーを起動してポータルに通知し、ウインドウを表示する
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Log4netの設定をロードする
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("Log4net.Config.xml"));
            if (resourceName != null)
            {
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    log4net.Config.XmlConfigurator.Configure(stream);
                }
            }
            LogUtil.getLogger().Info("ランチャー起動：" + string.Join(" ", e.Args));

            Dictionary<string, string> args = parseArguments(e.Args);
            string value;
            launcherUseFlg = args.TryGetValue("launcher-use-flg", out value) && value == "1";
            if (args.TryGetValue("digital-board-use-flg", out value) && !CheckUtil.isEmpty(value))
            {
                digitalBardUseFlg = value;
            }

            launcherServerEndpoint = new LauncherServerEndpoint();
            launcherClientEndpointHolder = new LauncherClientEndpointHolder();
            launcherWebClient = new LauncherWebClient();

            _topMenuWindow = new TopMenuWindow();
            MainWindow = _topMenuWindow;
            _screenShareServerWindow = new ScreenShareServerWindow();
            _screenShareServerWindow.Show();
            _screenShareServerWindow.changeStatus();

            // ログイン済：ポータルにランチャーのWSサーバーを通知する（ポータルからlogin-completedが届く）
            if (args.TryGetValue("portal-port", out value))
            {
                portalClientEndpoint = new PortalClientEndpoint("127.0.0.1", int.Parse(value),
                    new LauncherStartedMessage("127.0.0.1", launcherServerEndpoint.getPort()).toJson());
            }
        }

        /// <summary>
        /// 終了時：教師情報の取得を止め、WSサーバーを停止する
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (launcherWebClient != null)
            {
                launcherWebClient.stopRequest();
            }
            if (launcherServerEndpoint != null)
            {
                launcherServerEndpoint.stop();
            }
            LogUtil.getLogger().Info("ランチャー終了");
        }
    }
}
