namespace GarroniaPortal.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>補助簿（HojoboLauncherR）の起動パス</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("..\\HojoboLauncherR\\HojoboLauncherR.exe")]
        public string HOJOBO_EXE {
            get {
                return ((string)(this["HOJOBO_EXE"]));
            }
        }
    }
}
