namespace GarroniaPortal.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarroniaPortal.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string HTML_CLASS_SELECT {
            get {
                return ResourceManager.GetString("HTML_CLASS_SELECT", resourceCulture);
            }
        }
        
        internal static string HTML_ERROR {
            get {
                return ResourceManager.GetString("HTML_ERROR", resourceCulture);
            }
        }
        
        internal static string HTML_HELP {
            get {
                return ResourceManager.GetString("HTML_HELP", resourceCulture);
            }
        }
        
        internal static string HTML_LOGIN_CHILD {
            get {
                return ResourceManager.GetString("HTML_LOGIN_CHILD", resourceCulture);
            }
        }
        
        internal static string HTML_LOGIN_TEACHER {
            get {
                return ResourceManager.GetString("HTML_LOGIN_TEACHER", resourceCulture);
            }
        }
        
        internal static string HTML_OFFLINE_PORTAL {
            get {
                return ResourceManager.GetString("HTML_OFFLINE_PORTAL", resourceCulture);
            }
        }
        
        internal static string HTML_SELECT_LESSON_CLASS {
            get {
                return ResourceManager.GetString("HTML_SELECT_LESSON_CLASS", resourceCulture);
            }
        }
        
        internal static string MSG_H_IE_SUPPORT_END {
            get {
                return ResourceManager.GetString("MSG_H_IE_SUPPORT_END", resourceCulture);
            }
        }
        
        internal static string MSG_H_IE_SUPPORT_END_SOON {
            get {
                return ResourceManager.GetString("MSG_H_IE_SUPPORT_END_SOON", resourceCulture);
            }
        }
        
        internal static string MSG_W_IE_SUPPORT_END {
            get {
                return ResourceManager.GetString("MSG_W_IE_SUPPORT_END", resourceCulture);
            }
        }
        
        internal static string MSG_W_IE_SUPPORT_END_SOON {
            get {
                return ResourceManager.GetString("MSG_W_IE_SUPPORT_END_SOON", resourceCulture);
            }
        }
        
        internal static string OKULINK_PIPE_NAME {
            get {
                return ResourceManager.GetString("OKULINK_PIPE_NAME", resourceCulture);
            }
        }
        
        internal static string PORTAL_WS_MESSAGE_LOGOUT {
            get {
                return ResourceManager.GetString("PORTAL_WS_MESSAGE_LOGOUT", resourceCulture);
            }
        }
        
        internal static string PORTAL_WS_MESSAGE_START_OKULINK {
            get {
                return ResourceManager.GetString("PORTAL_WS_MESSAGE_START_OKULINK", resourceCulture);
            }
        }
        
        internal static string WEB_AUTH_AND_FORWARD_URL {
            get {
                return ResourceManager.GetString("WEB_AUTH_AND_FORWARD_URL", resourceCulture);
            }
        }
        
        internal static string WEB_AUTH_CHECK_URL {
            get {
                return ResourceManager.GetString("WEB_AUTH_CHECK_URL", resourceCulture);
            }
        }
        
        internal static string WEB_AUTH_CHILD_URL {
            get {
                return ResourceManager.GetString("WEB_AUTH_CHILD_URL", resourceCulture);
            }
        }
        
        internal static string WEB_AUTH_NO_CHILD_URL {
            get {
                return ResourceManager.GetString("WEB_AUTH_NO_CHILD_URL", resourceCulture);
            }
        }
        
        internal static string WEB_CHECK_ALIVE_URL {
            get {
                return ResourceManager.GetString("WEB_CHECK_ALIVE_URL", resourceCulture);
            }
        }
        
        internal static string WEB_FIND_CHARGE_CLASS_ID_URL {
            get {
                return ResourceManager.GetString("WEB_FIND_CHARGE_CLASS_ID_URL", resourceCulture);
            }
        }
        
        internal static string WEB_FIND_GARRONIA_CONFIG_URL {
            get {
                return ResourceManager.GetString("WEB_FIND_GARRONIA_CONFIG_URL", resourceCulture);
            }
        }
        
        internal static string WEB_PASSWORD_HINT_URL {
            get {
                return ResourceManager.GetString("WEB_PASSWORD_HINT_URL", resourceCulture);
            }
        }
        
        internal static string WEB_PORTAL_TOP_URL {
            get {
                return ResourceManager.GetString("WEB_PORTAL_TOP_URL", resourceCulture);
            }
        }
        
        internal static string WEB_RESOURCE_ROOT_DIR {
            get {
                return ResourceManager.GetString("WEB_RESOURCE_ROOT_DIR", resourceCulture);
            }
        }
        
        internal static string WEB_SELECT_CHILD_BELONG_CLASS_LIST_ALL {
            get {
                return ResourceManager.GetString("WEB_SELECT_CHILD_BELONG_CLASS_LIST_ALL", resourceCulture);
            }
        }
        
        internal static string WEB_SELECT_CLASS_LIST_FOR_TEACHER_URL {
            get {
                return ResourceManager.GetString("WEB_SELECT_CLASS_LIST_FOR_TEACHER_URL", resourceCulture);
            }
        }
        
        internal static string WEB_SELECT_CLASS_LIST_URL {
            get {
                return ResourceManager.GetString("WEB_SELECT_CLASS_LIST_URL", resourceCulture);
            }
        }
        
        internal static string WEB_SELECT_MILIM_LOCAL_URL {
            get {
                return ResourceManager.GetString("WEB_SELECT_MILIM_LOCAL_URL", resourceCulture);
            }
        }
        
        internal static string WEB_SELECT_PORTAL_WEBSOCKET_URL {
            get {
                return ResourceManager.GetString("WEB_SELECT_PORTAL_WEBSOCKET_URL", resourceCulture);
            }
        }
        
        internal static string WS_PORTAL_URL {
            get {
                return ResourceManager.GetString("WS_PORTAL_URL", resourceCulture);
            }
        }
        
        internal static string XULRUNNER_TOP_DIR {
            get {
                return ResourceManager.GetString("XULRUNNER_TOP_DIR", resourceCulture);
            }
        }
    }
}
