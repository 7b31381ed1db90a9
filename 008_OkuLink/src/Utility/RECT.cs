using System.Runtime.InteropServices;

namespace OkuLink.Utility
{
    /// <summary>
    /// ウィンドウの矩形（user32 GetWindowRect）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
