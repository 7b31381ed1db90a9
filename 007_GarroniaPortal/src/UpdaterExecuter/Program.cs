/*
 * Asks the user to confirm an update, then launches the executable whose path and arguments come
 * from the application settings, with the working directory set to that executable's folder. A
 * missing file or an exception during launch is reported in a message box rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace UpdaterExecuter
{
    class Program
    {
        //ミライシード・ポータルを実行する
        static void Main(string[] args)
        {
            //アップデート開始の確認
            if (MessageBox.Show("ミライシードのアップデートを開始します。", "", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                // Any answer other than Yes ends the process before the settings are read.
                Environment.Exit(0);
            }

            try
            {
                //ミライシード・ポータルを実行する
                ProcessStartInfo primt = new ProcessStartInfo();
                string s = GarroniaPortal.Properties.Settings.Default.ExePath;

                // ファイルが見つからない場合
                if (!System.IO.File.Exists(s))
                {
                    StringBuilder sbMsg = new StringBuilder();
                    sbMsg.Append("設定ファイルに設定されたアプリケーションが見つかりません。");
                    sbMsg.Append(Environment.NewLine);
                    sbMsg.Append("■設定ファイル");
                    sbMsg.Append(Environment.NewLine);
                    sbMsg.Append(s);

                    MessageBox.Show(sbMsg.ToString());

                    // Exiting here skips the launch, so no process is started for a missing path.
                    Environment.Exit(0);
                }

                // The full path is split so that the started process runs in its own folder. For
                // example, C:\A\b.exe gives directory C:\A and file name b.exe.
                string workingDirectory = Path.GetDirectoryName(s);
                string fileName = Path.GetFileName(s);

                primt.WorkingDirectory = workingDirectory;
                primt.FileName = fileName;
                primt.Arguments = GarroniaPortal.Properties.Settings.Default.param;

                //アプリケーションの起動
                Process.Start(primt);
            }
            catch (Exception ex)
            {
                StringBuilder sbMsg = new StringBuilder();

                sbMsg.Append("アプリケーションの実行に失敗しました。");
                sbMsg.Append(Environment.NewLine);
                sbMsg.Append("■エラーメッセージ");
                sbMsg.Append(Environment.NewLine);
                sbMsg.Append(ex.Message);
                sbMsg.Append(Environment.NewLine);
                sbMsg.Append("■エラー内容");
                sbMsg.Append(Environment.NewLine);
                // The message and stack trace are shown together so that a failure from
                // Process.Start reaches the user instead of ending the program silently.
                sbMsg.Append(ex.StackTrace);

                MessageBox.Show(sbMsg.ToString());
            }
        }
    }
}
