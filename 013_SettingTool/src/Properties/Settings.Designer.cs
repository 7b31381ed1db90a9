namespace SettingTool.Properties {
    
    /// <summary>
    /// 設定ツールの設定 (SettingTool.exe.config の applicationSettings)。パスはGarroniaのフォルダ(実行ファイルの親フォルダ)からの相対パス
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>ASP版サーバーのアドレス(プロトコルなし)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("asp.product-service.example")]
        public string GarroniaServerAddress {
            get {
                return ((string)(this["GarroniaServerAddress"]));
            }
        }
        
        /// <summary>接続確認のタイムアウト(秒)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public string ConnectCheckTimeout {
            get {
                return ((string)(this["ConnectCheckTimeout"]));
            }
        }
        
        /// <summary>サーバー時間の形式</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("yyyy':'MM':'dd':'HH':'mm':'ss zzz 'JST'")]
        public string ServerTimeFormat {
            get {
                return ((string)(this["ServerTimeFormat"]));
            }
        }
        
        /// <summary>PostgreSQLの待ち受けポート</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5432")]
        public string PostgreSQLPort {
            get {
                return ((string)(this["PostgreSQLPort"]));
            }
        }
        
        /// <summary>Jettyの待ち受けポート</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8080")]
        public string JettyPort {
            get {
                return ((string)(this["JettyPort"]));
            }
        }
        
        /// <summary>OkuLinkの待ち受けポート(HTTP)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8081")]
        public string VelvoMexHttpPort {
            get {
                return ((string)(this["VelvoMexHttpPort"]));
            }
        }
        
        /// <summary>OkuLinkの待ち受けポート(UDP)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8082")]
        public string VelvoMexUdpPort {
            get {
                return ((string)(this["VelvoMexUdpPort"]));
            }
        }
        
        /// <summary>OkuLinkのDBバージョンファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OkuLink\\okulink_db_version.txt")]
        public string OkuLinkDBVersionFilePath {
            get {
                return ((string)(this["OkuLinkDBVersionFilePath"]));
            }
        }
        
        /// <summary>ランチャーの環境設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DaldeZa\\garronia.env")]
        public string DaldeZaEnvPath {
            get {
                return ((string)(this["DaldeZaEnvPath"]));
            }
        }
        
        /// <summary>ポータル(教員用)の環境設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("GarroniaPortal_teacher\\garronia.env")]
        public string GarroniaPortalTeacherEnvPath {
            get {
                return ((string)(this["GarroniaPortalTeacherEnvPath"]));
            }
        }
        
        /// <summary>ポータル(児童生徒用)の環境設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("GarroniaPortal_child\\garronia.env")]
        public string GarroniaPortalChildEnvPath {
            get {
                return ((string)(this["GarroniaPortalChildEnvPath"]));
            }
        }
        
        /// <summary>OkuLinkのデフォルト設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OkuLink\\OkuLinkSettingDefault.ini")]
        public string OkuLinkSettingDefaultPath {
            get {
                return ((string)(this["OkuLinkSettingDefaultPath"]));
            }
        }
        
        /// <summary>OkuLinkの設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OkuLink\\OkuLinkSetting.ini")]
        public string OkuLinkSettingPath {
            get {
                return ((string)(this["OkuLinkSettingPath"]));
            }
        }
        
        /// <summary>OkuLinkのconfig.dicon</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OkuLink\\middle\\jetty-distribution-9.2.10.v20150310\\webapps\\okulink\\WEB-INF\\classes\\config.dicon")]
        public string OkuLinkConfigDiconPath {
            get {
                return ((string)(this["OkuLinkConfigDiconPath"]));
            }
        }
        
        /// <summary>OkuLinkのjdbc.dicon</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("OkuLink\\middle\\jetty-distribution-9.2.10.v20150310\\webapps\\okulink\\WEB-INF\\classes\\jdbc.dicon")]
        public string OkuLinkJdbcDiconPath {
            get {
                return ((string)(this["OkuLinkJdbcDiconPath"]));
            }
        }
        
        /// <summary>アプリケーション更新の設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AppUpdate\\OkuLinkUpdate.exe.config")]
        public string AppUpdateConfigPath {
            get {
                return ((string)(this["AppUpdateConfigPath"]));
            }
        }
        
        /// <summary>バージョン情報の設定ファイル</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("VersionInfo\\VersionInfo.exe.config")]
        public string VersionInfoConfigPath {
            get {
                return ((string)(this["VersionInfoConfigPath"]));
            }
        }
        
        /// <summary>OkuLinkHTTPポート予約登録バッチ</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("bat\\okulink_netsetting_reg.bat")]
        public string NetSettingRegBatPath {
            get {
                return ((string)(this["NetSettingRegBatPath"]));
            }
        }
        
        /// <summary>OkuLinkHTTPポート予約削除バッチ</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("bat\\okulink_netsetting_del.bat")]
        public string NetSettingDelBatPath {
            get {
                return ((string)(this["NetSettingDelBatPath"]));
            }
        }
        
        /// <summary>設定ファイル名(実行ファイルと同じフォルダ)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SettingTool.xml")]
        public string SettingToolXmlFileName {
            get {
                return ((string)(this["SettingToolXmlFileName"]));
            }
        }
        
        /// <summary>設定完了ファイル名(StartManagerが確認する)</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SettingFinish.xml")]
        public string SettingFinishXmlFileName {
            get {
                return ((string)(this["SettingFinishXmlFileName"]));
            }
        }
    }
}
