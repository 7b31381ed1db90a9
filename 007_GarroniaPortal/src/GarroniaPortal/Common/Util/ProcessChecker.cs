using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// プロセス・ウィンドウ操作ユーティリティ
    /// </summary>
    public class ProcessChecker
    {
        private const string PORTAL_PROCESS_NAME = "GarroniaPortal";
        private const int SW_RESTORE = 9;
        private const int WM_CLOSE = 0x0010;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 先に起動していたポータルを停止する
        /// </summary>
        public static void killPrevProcess()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(PORTAL_PROCESS_NAME))
            {
                if (process.Id != current.Id && process.StartTime < current.StartTime)
                {
                    LogUtil.Info("先行して起動していたポータルを停止します。[PID=" + process.Id + "]");
                    process.Kill();
                }
            }
        }

        /// <summary>
        /// ランチャが起動しているかどうか
        /// </summary>
        public static bool isLauncherStarted()
        {
            return Process.GetProcessesByName(launcherProcessName()).Length > 0;
        }

        /// <summary>
        /// ランチャが起動していれば停止する
        /// </summary>
        public static void KillLauncherIfStarted()
        {
            killInternetExplolerProcess(launcherProcessName());
        }

        /// <summary>
        /// 指定した名前のプロセスをすべて停止する
        /// </summary>
        public static void killInternetExplolerProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                process.Kill();
            }
        }

        /// <summary>
        /// 指定した名前のプロセスのメインウィンドウをすべて閉じる
        /// </summary>
        public static void closeInternetExplolerProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                process.CloseMainWindow();
            }
        }

        /// <summary>
        /// ウィンドウを前面に表示する
        /// </summary>
        public static void wakeupWindow(IntPtr hWnd)
        {
            ShowWindow(hWnd, SW_RESTORE);
            SetForegroundWindow(hWnd);
        }

        /// <summary>
        /// プロセスのメインウィンドウを前面に表示する
        /// </summary>
        public static void wakeupWindowByPid(int pid)
        {
            wakeupWindow(Process.GetProcessById(pid).MainWindowHandle);
        }

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        public static void closeWindow(int hWnd)
        {
            PostMessage((IntPtr)hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        private static string launcherProcessName()
        {
            return Path.GetFileNameWithoutExtension(EnvPropertyGetter.getValue("LAUNCHER_EXE"));
        }
    }
}
