namespace GarroniaPortal.Properties {
    
    /// <summary>
    /// UpdaterExecuter の設定 (UpdaterExecuter.exe.config の applicationSettings)
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>実行するアプリケーション</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(".\\GarroniaPortal.exe")]
        public string ExePath {
            get {
                return ((string)(this["ExePath"]));
            }
        }
        
        /// <summary>実行時パラメータ</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string param {
            get {
                return ((string)(this["param"]));
            }
        }
    }
}
