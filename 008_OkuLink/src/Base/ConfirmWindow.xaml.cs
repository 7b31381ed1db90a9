using System.Windows;

namespace OkuLink.Base
{
    /// <summary>
    /// 確認メッセージ（表示するボタンを指定し、押されたボタンを返す）
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        private MessageReturnEnum result = MessageReturnEnum.No;

        public ConfirmWindow(Window owner, string message, bool isOk, bool isBack, bool isYes, bool isNo)
        {
            InitializeComponent();
            if (owner != null && owner.IsVisible)
            {
                Owner = owner;
            }
            txtMessage.Text = message;
            btnOk.Visibility = isOk ? Visibility.Visible : Visibility.Collapsed;
            btnBack.Visibility = isBack ? Visibility.Visible : Visibility.Collapsed;
            btnYes.Visibility = isYes ? Visibility.Visible : Visibility.Collapsed;
            btnNo.Visibility = isNo ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// モーダル表示し、押されたボタンを返す（閉じただけの場合は No）
        /// </summary>
        public new MessageReturnEnum ShowDialog()
        {
            base.ShowDialog();
            return result;
        }

        private void Answer(MessageReturnEnum answer)
        {
            result = answer;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) { Answer(MessageReturnEnum.Ok); }
        private void btnBack_Click(object sender, RoutedEventArgs e) { Answer(MessageReturnEnum.Back); }
        private void btnYes_Click(object sender, RoutedEventArgs e) { Answer(MessageReturnEnum.Yes); }
        private void btnNo_Click(object sender, RoutedEventArgs e) { Answer(MessageReturnEnum.No); }
    }
}
