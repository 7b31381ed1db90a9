/*
 * Reads the primary screen size, either as the raw bounds or multiplied by 96 divided by the
 * desktop's horizontal logical DPI.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Util
{
    class ScreenUtil
    {
        /// <summary>
        /// Index values passed to GetDeviceCaps; the shown code only queries LOGPIXELSX.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,

            // http://pinvoke.net/default.aspx/gdi32/GetDeviceCaps.html
            LOGPIXELSX = 88,    // Logical pixels/inch in X
            LOGPIXELSY = 90     // Logical pixels/inch in Y
        }

        //スクリーン情報を取得
        [DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(
         IntPtr hdc, // handle to DC
         int nIndex // index of capability
         );

        /// <summary>
        /// DPIを取得し、窓実サイズを返す。
        /// </summary>
        /// <returns></returns>
        public static int getScreenRealWidth()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
        }
        public static int getScreenRealHeight()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height; 
        }

        /// <summary>
        /// DPI補正を加えたスクリーンサイズを取得
        /// </summary>
        /// <returns></returns>
        public static int getScreenWidth()
        {
            // Worked example: bounds 1920 wide at 144 DPI give a scale of 96/144 and a width of
            // 1280; the cast truncates toward zero.
            return (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * getScale());
        }
        public static int getScreenHeight()
        {
            return (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height * getScale()); 
        }

        /// <summary>
        /// 拡大率を取得
        /// </summary>
        /// <returns></returns>
        public static float getScale()
        {
            //PrimaryScreen.Bounds は「プライマリモニタのすべての画面領域を含む境界矩形」を取得するメソッド
            //物理サイズを取得(変わらない、取得値はDPIによって異なる)
            //実スクリーンサイズを取得（変わらない、取得値がDPIによって異なる）。
            return 96.0F / (float)getDesktopDpiX();
        }
        /// <summary>
        /// Takes a device context for the whole screen from Graphics.FromHwnd with a zero handle
        /// and asks GDI for its logical pixels per inch along x, such as 96 at 100 percent scaling.
        /// </summary>
        static int getDesktopDpiX()
        {
            return GetDeviceCaps(
 System.Drawing.Graphics.FromHwnd(IntPtr.Zero).GetHdc(), (int)DeviceCap.LOGPIXELSX);
        }
    }
}
