namespace OkuLink.Properties {
    using System;


    /// <summary>
    /// ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("OkuLink.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string OKULINK_PIPE_NAME {
            get {
                return ResourceManager.GetString("OKULINK_PIPE_NAME", resourceCulture);
            }
        }

        internal static string LOCAL_CONTENTS_ROOT {
            get {
                return ResourceManager.GetString("LOCAL_CONTENTS_ROOT", resourceCulture);
            }
        }

        internal static string FILE_MOVIE_SIZE_LIMIT {
            get {
                return ResourceManager.GetString("FILE_MOVIE_SIZE_LIMIT", resourceCulture);
            }
        }

        internal static string FILE_SELECT_LIMIT {
            get {
                return ResourceManager.GetString("FILE_SELECT_LIMIT", resourceCulture);
            }
        }

        internal static string MSG_IMPORTING {
            get {
                return ResourceManager.GetString("MSG_IMPORTING", resourceCulture);
            }
        }

        internal static string MSG_SIZE_LIMIT_OVER {
            get {
                return ResourceManager.GetString("MSG_SIZE_LIMIT_OVER", resourceCulture);
            }
        }

        internal static string MSG_TOO_LARGE_MOVIE {
            get {
                return ResourceManager.GetString("MSG_TOO_LARGE_MOVIE", resourceCulture);
            }
        }

        internal static string MSG_FLASH_DOWNLOAD_FAILED {
            get {
                return ResourceManager.GetString("MSG_FLASH_DOWNLOAD_FAILED", resourceCulture);
            }
        }

        internal static string MSG_DIGITAL_CONTENT_NOT_FOUND {
            get {
                return ResourceManager.GetString("MSG_DIGITAL_CONTENT_NOT_FOUND", resourceCulture);
            }
        }

        internal static string MSG_NETWORK_ERROR {
            get {
                return ResourceManager.GetString("MSG_NETWORK_ERROR", resourceCulture);
            }
        }

        internal static string REMOTE_CONTENT_ACCESS_COOKIE_NAME {
            get {
                return ResourceManager.GetString("REMOTE_CONTENT_ACCESS_COOKIE_NAME", resourceCulture);
            }
        }

        internal static string REMOTE_CONTENT_ACCESS_COOKIE_VALUE {
            get {
                return ResourceManager.GetString("REMOTE_CONTENT_ACCESS_COOKIE_VALUE", resourceCulture);
            }
        }

        internal static string REMOTE_DIGITAL_CONTENT_DIRECTORY {
            get {
                return ResourceManager.GetString("REMOTE_DIGITAL_CONTENT_DIRECTORY", resourceCulture);
            }
        }

        internal static string SAVE_FILE_PATH {
            get {
                return ResourceManager.GetString("SAVE_FILE_PATH", resourceCulture);
            }
        }

        internal static System.IO.UnmanagedMemoryStream rec_end_sound {
            get {
                return ResourceManager.GetStream("rec_end_sound", resourceCulture);
            }
        }

        internal static System.IO.UnmanagedMemoryStream rec_start_sound {
            get {
                return ResourceManager.GetStream("rec_start_sound", resourceCulture);
            }
        }

        internal static System.IO.UnmanagedMemoryStream shutter_sound {
            get {
                return ResourceManager.GetStream("shutter_sound", resourceCulture);
            }
        }
    }
}
