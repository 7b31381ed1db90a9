namespace DaldeZa.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>WSサーバーの接続チェック間隔（ミリ秒）</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5000")]
        public int WebSocketServerPingCheckInterval {
            get {
                return ((int)(this["WebSocketServerPingCheckInterval"]));
            }
        }

        /// <summary>WSサーバーのPingタイムアウト（ミリ秒）</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30000")]
        public int WebSocketServerPingTimeout {
            get {
                return ((int)(this["WebSocketServerPingTimeout"]));
            }
        }

        /// <summary>教師情報の取得間隔（ミリ秒）</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3000")]
        public int TeacherInfoGetInterval {
            get {
                return ((int)(this["TeacherInfoGetInterval"]));
            }
        }

        /// <summary>Webリクエストのタイムアウト（ミリ秒）</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10000")]
        public int WebRequestTimeOut {
            get {
                return ((int)(this["WebRequestTimeOut"]));
            }
        }

        /// <summary>電子黒板画面投影ツール（start_mirror950.exe、mirror950）のフォルダ</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\FURUNOSYSTEMS\\DMU\\mirrorApp\\")]
        public string DigitalBoardMirrorAppDir {
            get {
                return ((string)(this["DigitalBoardMirrorAppDir"]));
            }
        }
    }
}
