using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.Win32;

namespace OkuLink.Utility
{
    /// <summary>
    /// タッチキーボード（TabTip）の表示・非表示
    /// </summary>
    public static class KeyboardUtil
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;
        private const int SM_CONVERTIBLESLATEMODE = 0x2003;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        private static string TabTipPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    @"microsoft shared\ink\TabTip.exe");
            }
        }

        /// <summary>
        /// キーボードを操作するか（タッチキーボードがあり、タブレット状態のとき）
        /// </summary>
        public static bool IsControlKeyboard()
        {
            if (!System.IO.File.Exists(TabTipPath))
            {
                return false;
            }
            try
            {
                // 0 はタブレット（スレート）状態
                return GetSystemMetrics(SM_CONVERTIBLESLATEMODE) == 0;
            }
            catch (Exception e)
            {
                LOGGER.Debug(e);
                return false;
            }
        }

        /// <summary>
        /// キーボードを表示する
        /// </summary>
        /// <param name="num">0:下揃え 1:センター</param>
        public static void Show(int num)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\TabletTip\1.7"))
            {
                // 1:画面下にドッキング 0:フローティング
                key.SetValue("EdgeTargetDockedState", num == 0 ? 1 : 0, RegistryValueKind.DWord);
            }
            Process.Start(TabTipPath);
        }

        /// <summary>
        /// キーボードを閉じる
        /// </summary>
        public static void Close()
        {
            IntPtr hWnd = FindWindow("IPTip_Main_Window", null);
            if (hWnd != IntPtr.Zero)
            {
                PostMessage(hWnd, WM_SYSCOMMAND, (IntPtr)SC_CLOSE, IntPtr.Zero);
            }
        }
    }
}
