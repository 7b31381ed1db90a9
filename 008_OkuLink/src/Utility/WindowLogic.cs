/*
 * Wraps Win32 window calls for WPF windows: reading a window's screen rectangle and starting a
 * window drag. Both methods reach the native handle through WindowInteropHelper.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace OkuLink.Utility
{
    public class WindowLogic
    {
        #region メンバ
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int HT_CAPTION = 2;

        [DllImport("user32.dll")]
        private static extern int GetWindowRect(IntPtr hwnd, ref RECT lpRect);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        #endregion

        #region メソッド

        /// <summary>
        /// ウィンドウのRECT情報を取得します。
        /// </summary>
        /// <param name="window">対象ウィンドウ</param>
        /// <returns>ウィンドウのRECT情報</returns>
        public static RECT GetWindowRect(Window window)
        {
            WindowInteropHelper wHelp = new WindowInteropHelper(window);
            RECT r = new RECT();
            // GetWindowRect fills r with the window's bounds in screen pixels; its return value is
            // ignored.
            GetWindowRect(wHelp.Handle, ref r);

            return r;
        }

        /// <summary>
        /// ウィンドウ上でドラッグ処理をスタートします。
        /// </summary>
        /// <param name="window">対象ウィンドウ</param>
        public static void WindowDragStart(Window window)
        {
            WindowInteropHelper wHelp = new WindowInteropHelper(window);
            // Mouse capture is released first, then WM_NCLBUTTONDOWN with HT_CAPTION is sent.
            // Windows then treats the press as a click on the title bar and starts its own move
            // loop, so the window follows the mouse.
            ReleaseCapture();
            WindowLogic.SendMessage(wHelp.Handle, WM_NCLBUTTONDOWN, (IntPtr)HT_CAPTION, IntPtr.Zero);
        }

        #endregion
    }
}
