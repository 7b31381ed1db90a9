using System;
using System.IO;
using System.Text;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// 環境設定ファイル（実行ファイルと同じフォルダのgarronia.env、Shift-JISのKEY="value"行。SettingToolが書き換える）の読み込みと、保存先フォルダの取得
    /// </summary>
    public class EnvPropertyGetter
    {
        private static string ENV_FILE_NAME = "garronia.env";

        /// <summary>
        /// 設定値を返す（キーがなければnull）
        /// </summary>
        public static string getValue(string key)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ENV_FILE_NAME);
            if (!File.Exists(path))
            {
                return null;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.GetEncoding("Shift-JIS")))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == key)
                {
                    return line.Substring(eq + 1).Trim().Trim('"');
                }
            }
            return null;
        }

        /// <summary>
        /// ユーザ毎の保存先フォルダ（末尾に区切り文字あり、なければ作成する）
        /// </summary>
        public static string getAppSettingSaveDirPath()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Garronia", "DaldeZa");
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }
    }
}
