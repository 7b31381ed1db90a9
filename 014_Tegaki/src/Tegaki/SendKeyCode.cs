using System.Windows.Forms;

namespace Tegaki
{
    /// <summary>
    /// フォーカスのあるウィンドウへキーを送信する
    /// </summary>
    public class SendKeyCode
    {
        /// <summary>
        /// キーコードのキーを送信します。（13:Enter 8:BackSpace）
        /// </summary>
        /// <param name="keyCode">キーコード</param>
        public void Sendkey(int keyCode)
        {
            switch (keyCode)
            {
                case 13:
                    SendKeys.Send("{ENTER}");
                    break;
                case 8:
                    SendKeys.Send("{BACKSPACE}");
                    break;
            }
        }
    }
}
