/*
 * Debounces taps using one timestamp shared by all three checks, with windows of 500 ms, 100 ms
 * and 3 s. DateTime ticks are 100 ns, so 500 * 10000 ticks is 500 ms. A tap recorded by one check
 * also resets the others.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OkuLink.Utility
{
    public class ViewUtil
    {
        private static long lastTapTime;
        public static bool IsDoubleTap()
        {
            long nowTime = DateTime.Now.Ticks;

            // A tap outside the window records its time and returns false. Taps inside the window
            // return true without moving the timestamp, so taps 200, 400 and 600 ms after a
            // recorded tap give true, true, false.
            if (nowTime > lastTapTime + (500 * 10000))
            {
                lastTapTime = nowTime;
                return false;
            }
            return true;
        }

        internal static bool IsDoubleTapShort()
        {
            long nowTime = DateTime.Now.Ticks;

            if (nowTime > lastTapTime + (100 * 10000))
            {
                lastTapTime = nowTime;
                return false;
            }
            return true;
        }


        /// <summary>
        /// 画面共有タップの連続判定
        /// </summary>
        /// <returns></returns>
        public static bool IsScreenSharTap()
        {
            long nowTime = DateTime.Now.Ticks;

            if (nowTime > lastTapTime + (3000 * 10000))
            {
                lastTapTime = nowTime;
                return false;
            }
            return true;
        }

    }
}
