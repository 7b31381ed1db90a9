namespace SettingTool.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SettingTool.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース クラスを使用して、すべての resource Lookup のスレッド現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string confirm_apply {
            get {
                return ResourceManager.GetString("confirm_apply", resourceCulture);
            }
        }
        
        internal static string confirm_exit {
            get {
                return ResourceManager.GetString("confirm_exit", resourceCulture);
            }
        }
        
        internal static string confirm_reboot {
            get {
                return ResourceManager.GetString("confirm_reboot", resourceCulture);
            }
        }
        
        internal static string error_system {
            get {
                return ResourceManager.GetString("error_system", resourceCulture);
            }
        }
        
        internal static string info_connecting {
            get {
                return ResourceManager.GetString("info_connecting", resourceCulture);
            }
        }
        
        internal static string info_servertime {
            get {
                return ResourceManager.GetString("info_servertime", resourceCulture);
            }
        }
        
        internal static string warning_auth {
            get {
                return ResourceManager.GetString("warning_auth", resourceCulture);
            }
        }
        
        internal static string warning_connect {
            get {
                return ResourceManager.GetString("warning_connect", resourceCulture);
            }
        }
        
        internal static string warning_duplicate_port {
            get {
                return ResourceManager.GetString("warning_duplicate_port", resourceCulture);
            }
        }
        
        internal static string warning_invalid {
            get {
                return ResourceManager.GetString("warning_invalid", resourceCulture);
            }
        }
        
        internal static string warning_invalid_file {
            get {
                return ResourceManager.GetString("warning_invalid_file", resourceCulture);
            }
        }
        
        internal static string warning_required {
            get {
                return ResourceManager.GetString("warning_required", resourceCulture);
            }
        }
        
        internal static string warning_required_file {
            get {
                return ResourceManager.GetString("warning_required_file", resourceCulture);
            }
        }
        
        internal static string warning_setting {
            get {
                return ResourceManager.GetString("warning_setting", resourceCulture);
            }
        }
    }
}
