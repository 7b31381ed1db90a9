using System;
using System.Runtime.InteropServices;

namespace OkuLink.Utility.WindowsResolution
{
    /// <summary>
    /// 画面モード（user32 DEVMODE の表示部分）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DevMode
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;
    }

    /// <summary>
    /// 画面の解像度
    /// </summary>
    public static class Display
    {
        private const int CDS_UPDATEREGISTRY = 0x01;
        private const int DISP_CHANGE_SUCCESSFUL = 0;

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettings(ref DevMode devMode, int flags);

        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        private static extern int ChangeDisplaySettings(IntPtr devMode, int flags);

        /// <summary>
        /// 画面モードを変更する。null はレジストリの既定モードに戻す
        /// </summary>
        public static bool ChangeMode(DevMode? mode)
        {
            int ret;
            if (mode.HasValue)
            {
                DevMode m = mode.Value;
                m.dmSize = (short)Marshal.SizeOf(typeof(DevMode));
                ret = ChangeDisplaySettings(ref m, CDS_UPDATEREGISTRY);
            }
            else
            {
                ret = ChangeDisplaySettings(IntPtr.Zero, 0);
            }
            return ret == DISP_CHANGE_SUCCESSFUL;
        }
    }
}
