/*
 * Carries a received display width and height as two integer fields that the constructor sets.
 */
using System;

namespace DaldeZa.UserEventArgs
{
    /// <summary>
    /// 表示サイズの受信
    /// </summary>
    public class DisplaySizeReceivedEventArgs : EventArgs
    {
        public int width;
        public int height;

        public DisplaySizeReceivedEventArgs(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
