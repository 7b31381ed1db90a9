using DaldeZa.Common.Constants.Enum;
using System.Windows;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// メッセージダイアログ（OK、または はい／いいえ 等）
    /// </summary>
    public partial class MessageWindow : Window
    {
        private MessageReturnEnum messageReturn = MessageReturnEnum.Back;

        /// <summary>
        /// OKボタンだけのメッセージ
        /// </summary>
        public MessageWindow(string message) : this(message, true, false, false, false)
        {
        }

        /// <summary>
        /// 表示するボタンを指定したメッセージ（OK、戻る、はい、いいえ）
        /// </summary>
        public MessageWindow(string message, bool okFlg, bool backFlg, bool yesFlg, bool noFlg)
        {
            InitializeComponent();
            txtMessage.Text = message;
            btnOk.Visibility = okFlg ? Visibility.Visible : Visibility.Collapsed;
            btnBack.Visibility = backFlg ? Visibility.Visible : Visibility.Collapsed;
            btnYes.Visibility = yesFlg ? Visibility.Visible : Visibility.Collapsed;
            btnNo.Visibility = noFlg ? Visibility.Visible : Visibility.Collapsed;
            if (noFlg)
            {
                messageReturn = MessageReturnEnum.No;
            }
        }

        /// <summary>
        /// モーダル表示し、押されたボタンを返す（ボタンを押さずに閉じられた場合は、「いいえ」があればNo、なければBack）
        /// </summary>
        public new MessageReturnEnum ShowDialog()
        {
            base.ShowDialog();
            return messageReturn;
        }

        /// <summary>
        /// 最前面に表示する
        /// </summary>
        public void bringForground()
        {
            this.Topmost = false;
            this.Topmost = true;
            this.Activate();
        }

        private void close(MessageReturnEnum ret)
        {
            messageReturn = ret;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) { close(MessageReturnEnum.Ok); }
        private void btnBack_Click(object sender, RoutedEventArgs e) { close(MessageReturnEnum.Back); }
        private void btnYes_Click(object sender, RoutedEventArgs e) { close(MessageReturnEnum.Yes); }
        private void btnNo_Click(object sender, RoutedEventArgs e) { close(MessageReturnEnum.No); }
    }
}
