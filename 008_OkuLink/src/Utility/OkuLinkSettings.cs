/*
 * Reads named settings from two INI files in the application's base directory. The per-user file
 * is checked first, and the default file is used when the user lookup returns null for a key. Init
 * must run before any getter, because both static readers stay null until then. Getters return the
 * raw string, parse it with int.Parse, or make a server address end in a slash and join a relative
 * path onto it.
 */
using System;
using okulink_Register;

namespace OkuLink.Utility
{
    /// <summary>
    /// キーでアプリの設定を参照・保存できるようにするクラス
    /// </summary>
    public class OkuLinkSettings
    {
        //デフォルト設定
        //アプリケーションごとの設定（読み取り専用）
        private static InifileUtils defaultSetting;

        //ユーザーごとの設定（読み書き可能）
        //これはアプリケーションのあるフォルダに保存
        private static InifileUtils userSetting;

        /// <summary>
        /// Both paths are the base directory plus a file name, so the files sit beside the
        /// executable. Calling Init again replaces both readers.
        /// </summary>
        public static void Init()
        {
            defaultSetting = new InifileUtils(AppDomain.CurrentDomain.BaseDirectory + @"OkuLinkSettingDefault.ini");
            userSetting = new InifileUtils(AppDomain.CurrentDomain.BaseDirectory + @"OkuLinkSetting.ini");
        }

        /*設定を読み込む*/
        static string GetValue(string key)
        {
            // The user file wins, and the default file is asked only when the user lookup returns
            // null. If both return null, callers receive null.
            string ret = userSetting.GetValue(key);
            if(ret == null)
            {
                ret = defaultSetting.GetValue(key);
            }

            return ret;
        }
        //設定ファイルからサーバアドレス読み取り
        public static string ServerAddress()
        {
            string ret = GetValue("ServerAddress");
            // Guarantees a trailing slash so paths can be appended, e.g. "abc" becomes "abc/". If
            // the key is in neither file, ret is null and EndsWith throws NullReferenceException.
            if (!ret.EndsWith("/"))
            {
                ret = ret + "/";
            }

            return ret;
        }


        public static string ServerAddress(string uri)
        {
            string ret = ServerAddress();

            // Drops one leading slash so the join has a single separator: base "abc/" with "/api"
            // or "api" both give "abc/api", while "//api" gives "abc//api".
            if (uri.StartsWith("/"))
            {
                ret = ret + uri.Substring(1);
            }
            else
            {
                ret = ret + uri;
            }

            return ret;
        }

        public static string StartingURL()
        {
            return GetValue("StartingURL");
        }

        public static string DefaultHomeUrl()
        {
            return GetValue("DefaultHomeUrl");
        }

        public static string SearchWordUrl()
        {
            return GetValue("SearchWordUrl");
        }

        public static int ServerPort()
        {
            // int.Parse throws FormatException on a non-numeric value and ArgumentNullException
            // when neither file has the key; the other port getters behave the same.
            return int.Parse(GetValue("ServerPort"));
        }

        public static int BroadcastPort()
        {
            return int.Parse(GetValue("BroadcastPort"));
        }

        internal static int PostgresPort()
        {
            return int.Parse(GetValue("PostgresPort"));
        }

        //設定ファイルからリモートサーバアドレス読み取り
        public static string RemoteServerAddress()
        {
            string ret = GetValue("RemoteServerAddress");
            // Same slash normalisation as ServerAddress, applied to the RemoteServerAddress key.
            if (!ret.EndsWith("/"))
            {
                ret = ret + "/";
            }

            return ret;
        }


        public static string RemoteServerAddress(string uri)
        {
            string ret = RemoteServerAddress();

            if (uri.StartsWith("/"))
            {
                ret = ret + uri.Substring(1);
            }
            else
            {
                ret = ret + uri;
            }

            return ret;
        }

        //設定ファイルからWebサービスポート読み取り
        public static string WebServicePort()
        {
            return GetValue("WebServicePort");
        }

        //設定ファイルからビデオレンダラー読み取り
        public static string VideoRenderer()
        {
            return GetValue("VideoRenderer");
        }

        //設定ファイルからコンテンツアップロード用ユーザ（OKULINKTASK）のパスワード読み取り
        public static string TaskAccountPassword()
        {
            return GetValue("TaskAccountPassword");
        }
    }
}
