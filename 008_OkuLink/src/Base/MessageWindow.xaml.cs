using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using OkuLink.Utility;

namespace OkuLink.Base
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// フェードイン、フェードアウトのアニメーション
        /// </summary>
        private DoubleAnimation animation; 

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MessageWindow()
        {
            //windowをフォーカスする
            this.Activate();
            InitializeComponent();
        }

        /// <summary>
        /// 隠蔽する
        /// </summary>
        public void Hide()
        {
            //アニメーションさせる
            if (this.animation != null)
            {
                this.animation = new DoubleAnimation();
                this.animation.From = this.Opacity;
                this.animation.To = 0.5;
                this.animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                this.animation.Completed += animation_Completed;
                this.BeginAnimation(OpacityProperty,
                                    this.animation,
                                    HandoffBehavior.SnapshotAndReplace);
            }

            // The window is hidden, not closed.
            this.Opacity = 0;
            base.Hide();
        }

        /// <summary>
        /// 文言修正
        /// </summary>
        public void Show(string massageStr)
        {
            this.txtOutMassage.Text = massageStr;
            this.Topmost = true;
            this.Opacity = 1;
            // Calls the parameterless Window.Show, not this overload.
            this.Show();
            this.Activate();
        }

        /// <summary>
        /// 文言修正
        /// </summary>
        public void ShowDialog(string massageStr)
        {
            this.txtOutMassage.Text = massageStr;
            this.Topmost = true;
            // Blocks until the dialog closes, so the Activate after it runs only afterwards.
            this.ShowDialog();
            this.Activate();
        }

        /// <summary>
        /// アニメーション停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void animation_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// クリックされた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, EventArgs e)
        {
            // Clicking hides the window immediately, without the fade in Hide above.
            base.Hide();
        }
    }
}
