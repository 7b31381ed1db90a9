/*
 * Reads the app version by running VersionInfo.exe and capturing its standard output. The
 * executable is run with arguments 0 through 3 in turn, and the first non-empty output, with its
 * line breaks removed, is returned. A missing executable or four empty outputs give an empty
 * string.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace OkuLink.Utility
{
    public class VersionUtil
    {
        private const int UPDATE_APP_COUNT = 4;
        //親階層のディレクトリ
        private static string strParentDir = Directory.GetParent(Directory.GetCurrentDirectory()).ToString();
        /// <summary>
        /// VersionInfo.exeの標準出力からバージョンを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetVersionFromVersionInfoExe()
        {
            // strParentDir is fixed when the class is first used, from the working directory at
            // that moment rather than from the executable's folder.
            string strAppName = strParentDir + "/VersionInfo/VersionInfo.exe";
            //指定したファイル（絶対パス）が存在する場合に処理が実行
            if (System.IO.File.Exists(strAppName))
            {
                for (int i = 0; i < UPDATE_APP_COUNT; i++)
                {
                    string str = GetStandardOutput(strAppName, i.ToString());
                    if (str != "")
                    {
                        return str;
                    }
                }
            }
            return "";

        }

        //=============================================================
        //コンソールアプリケーションを実行して標準出力を取得する。
        //=============================================================
        private static string GetStandardOutput(string command, string arg)
        {
            // The child process runs with no window and with its output redirected. ReadToEnd
            // below blocks until the child closes its output. Every Environment.NewLine is then
            // removed, so output 1.2.3 followed by a line break becomes 1.2.3.
            ProcessStartInfo psInfo =
                //プロセス開始時に使用される値のセットを指定します。
                new ProcessStartInfo();

            //実行するファイル
            psInfo.FileName = command;

            //ウィンドウを開かない
            psInfo.CreateNoWindow = true;

            // シェル機能を使用しない
            psInfo.UseShellExecute = false;

            //アプリケーションに渡す引数
            psInfo.Arguments = arg;

            //標準出力をリダイレクトする
            psInfo.RedirectStandardOutput = true;

            //プロセス（アプリ）を実行
            Process p = Process.Start(psInfo);

            //標準出力
            StreamReader sr = p.StandardOutput;

            // 終端まで出力を読む。
            string strOutput = sr.ReadToEnd();

            // 余計な文字列を置換
            strOutput = strOutput.Replace(Environment.NewLine, "");

            return strOutput;
        }
    }
}
