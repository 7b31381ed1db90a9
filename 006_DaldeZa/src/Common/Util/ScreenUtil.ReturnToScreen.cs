namespace DaldeZa.Common.Util
{
    /// <summary>
    /// ScreenUtil（014 Tegakiと共有のファイル）にランチャーが使う部分を加える
    /// </summary>
    partial class ScreenUtil
    {
        /// <summary>
        /// 矩形（上・下・左・右、WPF単位）が画面からはみ出している場合、画面内に戻した左上の位置を返す
        /// </summary>
        /// <returns>はみ出している場合true</returns>
        public static bool getReturnToScreenPoint(double top, double bottom, double left, double right, out System.Windows.Point point)
        {
            double screenWidth = getScreenWidth();
            double screenHeight = getScreenHeight();
            double newLeft = left;
            double newTop = top;
            if (right > screenWidth) newLeft = screenWidth - (right - left);
            if (newLeft < 0) newLeft = 0;
            if (bottom > screenHeight) newTop = screenHeight - (bottom - top);
            if (newTop < 0) newTop = 0;
            point = new System.Windows.Point(newLeft, newTop);
            return newLeft != left || newTop != top;
        }
    }
}
