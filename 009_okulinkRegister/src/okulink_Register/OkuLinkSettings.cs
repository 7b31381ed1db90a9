/*
 * Reads the two settings files under appPath\OkuLink and returns ports as integers. Each key comes
 * from the user file first and from the default file only when the user file lacks it.
 */
using System;
using System.IO;


namespace okulink_Register
{
    public class OkuLinkSettings
    {
        private static readonly string SETTING_DEFAULT_FILE = @"OkuLink\OkuLinkSettingDefault.ini";
        private static readonly string SETTING_FILE = @"OkuLink\OkuLinkSetting.ini";
        /// <summary>
        /// Both fields are static, so each new instance replaces the files that every instance
        /// reads.
        /// </summary>
        private static InifileUtils defaultSetting;
        private static InifileUtils userSetting;

        public OkuLinkSettings(string appPath)
        {
            defaultSetting = new InifileUtils(Path.Combine(appPath, SETTING_DEFAULT_FILE));
            userSetting = new InifileUtils(Path.Combine(appPath, SETTING_FILE));
        }

        private string GetValue(string key)
        {
            string val = userSetting.GetValue(key);
            if (val == null)
            {
                val = defaultSetting.GetValue(key);
            }

            return val;
        }

        public int ServerPort()
        {
            string val = GetValue("ServerPort");
            // Int32.Parse throws if the key is absent from both files, which passes null, or if
            // the value is not a number.
            return Int32.Parse(val);
        }

        internal int PostgresPort()
        {
            string val = GetValue("PostgresPort");
            return Int32.Parse(val);
        }
    }
}
