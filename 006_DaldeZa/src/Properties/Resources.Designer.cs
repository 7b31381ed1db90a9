namespace DaldeZa.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DaldeZa.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string TEACHER_SERVER_GET_TEACHER_INFO_URL {
            get {
                return ResourceManager.GetString("TEACHER_SERVER_GET_TEACHER_INFO_URL", resourceCulture);
            }
        }
        
        internal static string TEACHER_SERVER_SEND_MESSAGE_URL {
            get {
                return ResourceManager.GetString("TEACHER_SERVER_SEND_MESSAGE_URL", resourceCulture);
            }
        }
        
        internal static string WEB_CHECK_ALIVE_URL {
            get {
                return ResourceManager.GetString("WEB_CHECK_ALIVE_URL", resourceCulture);
            }
        }
        
        internal static string WEB_UPDATE_IP_PORT_NO_CLASS_URL {
            get {
                return ResourceManager.GetString("WEB_UPDATE_IP_PORT_NO_CLASS_URL", resourceCulture);
            }
        }
        
        internal static string WEB_GET_DIGITAL_BOARD_CLASS_NAME_URL {
            get {
                return ResourceManager.GetString("WEB_GET_DIGITAL_BOARD_CLASS_NAME_URL", resourceCulture);
            }
        }
        
        internal static string WEB_UPDATE_DIGITAL_BOARD_CLASS_NAME_URL {
            get {
                return ResourceManager.GetString("WEB_UPDATE_DIGITAL_BOARD_CLASS_NAME_URL", resourceCulture);
            }
        }
        
        internal static string WEB_SAVE_USE_OKULINK_FUNCTION_LOG_URL {
            get {
                return ResourceManager.GetString("WEB_SAVE_USE_OKULINK_FUNCTION_LOG_URL", resourceCulture);
            }
        }
        
        internal static string WEB_FIND_CLASS_MEMBER_INFO_URL {
            get {
                return ResourceManager.GetString("WEB_FIND_CLASS_MEMBER_INFO_URL", resourceCulture);
            }
        }
        
        internal static string WEB_FIND_TEACHER_INFO_URL {
            get {
                return ResourceManager.GetString("WEB_FIND_TEACHER_INFO_URL", resourceCulture);
            }
        }
    }
}
