/*
 * Starts an external program whose full path comes from the HOJOBO_EXE setting, runs it from that
 * path's own directory, and keeps the started Process in a static field. A failure to start is
 * shown to the user in a message box, logged and rethrown to the caller.
 */
using GarroniaPortal.Common.Util;
using GarroniaPortal.Properties;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace GarroniaPortal.Login.Logic
{
    class HojoboStarter
    {
        // HojoboLauncherRの起動パス 
        private static string appName = Settings.Default.HOJOBO_EXE;
        // 起動した補助簿のプロセス
        private static Process client;

        /// <summary>
        /// 補助簿の起動
        /// </summary>
        /// <returns></returns>
        public static Process startHojobo()
        {
            return startHojoboImpl();
        }
        /// <summary>
        /// 補助簿のランチャを起動。
        /// </summary>
        private static Process startHojoboImpl()
        {
            try
            {
                LogUtil.Info("補助簿の起動を開始しました。");

                // WorkingDirectory取得
                string appWorkingDir = Path.GetDirectoryName(appName);

                // 起動モジュールのみ指定
                string exeFileName = Path.GetFileName(appName);

                // The path is split so that, for example, a setting of C:\App\X.exe gives FileName
                // X.exe and WorkingDirectory C:\App.
                ProcessStartInfo hojoboLanchInfo = new ProcessStartInfo();
                hojoboLanchInfo.FileName = exeFileName;
                hojoboLanchInfo.WorkingDirectory = appWorkingDir;
                // ランチャー起動
                client = Process.Start(hojoboLanchInfo);
            }
            catch (Win32Exception ex)
            {
                // Both catch blocks show the same warning on the default desktop, log the error
                // and rethrow, so the caller decides what happens next.
                MessageBox.Show("補助簿の起動に失敗しました。", "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                LogUtil.Error("補助簿の起動に失敗しました。", ex);
                throw ex;
            }
            catch (Exception ex)
            {
                MessageBox.Show("補助簿の起動に失敗しました。", "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                LogUtil.Error("補助簿の起動に失敗しました。", ex);
                throw ex;
            }
            // Process.Start can return null when it starts no new process, and that null is
            // returned as is.
            return client;
        }
    }
}
