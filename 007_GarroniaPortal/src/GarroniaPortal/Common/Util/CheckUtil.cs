using Microsoft.Win32;
using System;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// チェックユーティリティ
    /// </summary>
    public class CheckUtil
    {
        /// <summary>
        /// nullまたは空文字の場合はtrue
        /// </summary>
        public static bool isEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// インストールされているIEのメジャーバージョンが指定バージョン以上の場合はtrue
        /// </summary>
        public static bool isUpperVersion(int majorVersion)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
            {
                string version = key == null ? null : (string)(key.GetValue("svcVersion") ?? key.GetValue("Version"));
                Version ieVersion;
                return version != null && Version.TryParse(version, out ieVersion) && ieVersion.Major >= majorVersion;
            }
        }
    }
}
