using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DaldeZa.Common.Util
{
    partial class ScreenUtil
    {

        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,

            // http://pinvoke.net/default.aspx/gdi32/GetDeviceCaps.html
            LOGPIXELSX = 88,
            LOGPIXELSY = 90
        }

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(
            IntPtr hdc, // handle to DC
            int nIndex // index of capability
        );


        /// <summary>
        /// Physical pixel size of the primary screen only; other monitors are ignored.
        /// </summary>
        public static int getScreenRealWidth()
        {
            return Screen.PrimaryScreen.Bounds.Width;
        }
        public static int getScreenRealHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }
        //배율을 적용해서 알려줌
        public static int getScreenWidth()
        {
            // The cast truncates toward zero rather than rounding.
            return (int)(Screen.PrimaryScreen.Bounds.Width * getScale());
        }
        public static int getScreenHeight()
        {
            return (int)(Screen.PrimaryScreen.Bounds.Height * getScale());
        }

        /// <summary>
        /// Ratio of the 96 DPI baseline to the screen's horizontal DPI; at 120 DPI this gives 0.8,
        /// so a 1920 pixel width reports as 1536.
        /// </summary>
        public static float getScale()
        {
            return 96f / getDesktopDpiX();
        }
        private static int getDesktopDpiX()
        {
            // IntPtr.Zero asks for the whole desktop's device context. The HDC is released and the
            // Graphics disposed, since GDI+ stays busy with an HDC that is never released.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                IntPtr hdc = g.GetHdc();
                try
                {
                    return GetDeviceCaps(hdc, (int)DeviceCap.LOGPIXELSX);
                }
                catch (EntryPointNotFoundException)
                {
                }
                finally
                {
                    g.ReleaseHdc(hdc);
                }
                // Stand-in where gdi32 has no GetDeviceCaps (mono maps gdi32 to libgdiplus): the
                // DPI that GDI+ reports for the same desktop.
                return (int)g.DpiX;
            }
        }

    }
}
