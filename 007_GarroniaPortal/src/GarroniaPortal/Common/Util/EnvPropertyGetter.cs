using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// 環境設定ファイル（実行ファイルと同じフォルダのgarronia.env、Shift-JISのKEY="value"行）の読み込みと、保存先フォルダの取得
    /// </summary>
    public class EnvPropertyGetter
    {
        private static readonly Encoding ENCODING = Encoding.GetEncoding("Shift-JIS");

        private static readonly Regex LINE = new Regex("^\\s*([^=\\s]+)\\s*=\\s*\"(.*)\"\\s*$");

        private static string ENV_FILE_NAME = "garronia.env";

        private static string DIGITAL_BOARD_USE_FILE_NAME = "digitalBoardUse.env";

        /// <summary>
        /// 実行ファイルのフォルダ名（GarroniaPortal_teacher、GarroniaPortal_child）を保存先の名前にする
        /// </summary>
        private static string installName = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Name;

        public static string getValue(string key)
        {
            return readFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ENV_FILE_NAME), key);
        }

        public static string getValue4DigitalBoardUse(string key)
        {
            return readFile(getAppSettingSaveDirPath() + DIGITAL_BOARD_USE_FILE_NAME, key);
        }

        public static void writeValue4DigitalBoardUse(string key, string value)
        {
            string path = getAppSettingSaveDirPath() + DIGITAL_BOARD_USE_FILE_NAME;
            Dictionary<string, string> values = readAll(path);
            values[key] = value;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
            {
                sb.AppendLine(pair.Key + "=\"" + pair.Value + "\"");
            }
            File.WriteAllText(path, sb.ToString(), ENCODING);
        }

        /// <summary>
        /// ユーザ毎の保存先フォルダ（末尾に区切り文字あり）
        /// </summary>
        public static string getAppSettingSaveDirPath()
        {
            return dirPath(Environment.SpecialFolder.ApplicationData, "Garronia", installName);
        }

        /// <summary>
        /// 全ユーザ共通の保存先フォルダ（末尾に区切り文字あり）
        /// </summary>
        public static string getAllUserAppSettingSaveDirPath()
        {
            return dirPath(Environment.SpecialFolder.CommonApplicationData, "Garronia", installName);
        }

        /// <summary>
        /// 旧バージョンのユーザ毎の保存先フォルダ（末尾に区切り文字あり）
        /// </summary>
        public static string getOldAppSettingSaveDirPath()
        {
            return dirPath(Environment.SpecialFolder.ApplicationData, installName);
        }

        /// <summary>
        /// 旧バージョンの全ユーザ共通の保存先フォルダ（末尾に区切り文字あり）
        /// </summary>
        public static string getOldAllUserAppSettingSaveDirPath()
        {
            return dirPath(Environment.SpecialFolder.CommonApplicationData, installName);
        }

        private static string dirPath(Environment.SpecialFolder folder, params string[] names)
        {
            string path = Environment.GetFolderPath(folder);
            foreach (string name in names)
            {
                path = Path.Combine(path, name);
            }
            return path + Path.DirectorySeparatorChar;
        }

        private static string readFile(string path, string key)
        {
            string value;
            return readAll(path).TryGetValue(key, out value) ? value : null;
        }

        private static Dictionary<string, string> readAll(string path)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, ENCODING))
                {
                    Match match = LINE.Match(line);
                    if (match.Success)
                    {
                        values[match.Groups[1].Value] = match.Groups[2].Value;
                    }
                }
            }
            return values;
        }
    }
}
