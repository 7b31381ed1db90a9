/*
 * Starts and stops a bundled PostgreSQL server by running pg_ctl as a hidden child process, with
 * paths made of the executable's folder plus the relative constants. StartPostgres records the
 * port in a static field that StopPostgres reuses, so a stop targets the last started port, or
 * port 0 if none was set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TelnoTix
{
    public class PostgresUtil
    {
        static int port = 0;

        public static string baseDir = @"\middle\pgsql";//親フォルダ
        public static string exePath = @"\middle\pgsql\bin\pg_ctl.exe";//PostgreSQL本体
        public static string dataDir = @"\middle\pgsql\data";//データ格納フォルダ
        //PostgreSQLをサーバモードで起動する
        public static void StartPostgres(int port)
        {
            // Stored before the in-use check, so StopPostgres targets this port even when nothing
            // was launched here.
            PostgresUtil.port = port;// 保持

            //使用可能でなければ起動しない
            var usingFlg = PortUtil.isUsing(port);
            // An occupied port skips the launch silently, without telling the caller.
            if (usingFlg)
            {
                return;
            }

            //本実行ファイルのある先
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //PostgreSQL起動コマンド
            Process proc = new Process
            {
                StartInfo =
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    FileName = exeDir + exePath,
                    Arguments =  String.Format(" -o \"-p {0}\" -D \"{1}\" start", port, exeDir + dataDir)
                }
            };
            // Neither method waits for pg_ctl to exit, so the server state may not have changed
            // yet when they return.
            proc.Start();
            proc.BeginOutputReadLine();
        }

        //PostgreSQLを停止する
        public static void StopPostgres()
        {
            //本実行ファイルのある先
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            Process proc = new Process
            {
                StartInfo =
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    FileName =  exeDir + exePath,
                    Arguments =  String.Format(" -o \"-p {0}\" -D \"{1}\" stop", port, exeDir +  dataDir)
                }
            };
            proc.Start();
            proc.BeginOutputReadLine();
        }
    }

}
