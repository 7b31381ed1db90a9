/*
 * Provides a message-less overlay that covers its parent window and does not take focus. Show and
 * Hide take the place of Window's members of the same name, so calls through a Window-typed
 * reference skip the animations. Show holds opacity at 0.5 with a 0.3-second animation, and Hide's
 * replacement animation hides the window from its Completed handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using OkuLink.Utility;

namespace OkuLink.Base
{
    /// <summary>
    /// ProgressSubWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressSubWindow : Window
    {
        // 処理進行中の親ウィンドウ
        BaseWindow baseWindow;

        /// <summary>
        /// 回転のアニメーション
        /// </summary>
        private Storyboard story;

        /// <summary>
        /// フェードイン、フェードアウトのアニメーション
        /// </summary>
        private DoubleAnimation animation; 

        /// <summary>
        /// The overlay takes its position from the parent's window rectangle and its size from the
        /// parent's WPF Width and Height.
        /// </summary>
        public ProgressSubWindow(BaseWindow baseWindow)
        {
            InitializeComponent();
            this.baseWindow = baseWindow;
            // ウィンドウの座標を取得
            RECT windowRect = WindowLogic.GetWindowRect(baseWindow);
            // 親ウィンドウの座標／サイズに合わせる
            this.Left = windowRect.Left;
            this.Top = windowRect.Top;
            this.Width = baseWindow.Width;
            this.Height = baseWindow.Height;

            // Subウィンドウはフォーカスを持たせない
            this.ShowActivated = false;

            story = this.FindResource("fadeInAnimation") as Storyboard;
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            //アニメーションさせる
            this.Opacity = 0;

            // Because From equals To, opacity stays at 0.5 during and, by default, after the
            // animation, overriding the local 0 set above.
            this.animation = new DoubleAnimation();
            this.animation.From = 0.5;
            this.animation.To = 0.5;
            //0.3秒でアニメーション
            this.animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));

            this.BeginAnimation(OpacityProperty,
                                this.animation);
            base.Show();
        }

        /// <summary>
        /// 隠蔽する
        /// </summary>
        public void Hide()
        {
            //アニメーションさせる
            if (this.animation != null)
            {
                // A non-null animation shows that Show has run. The replacement begins at the
                // current opacity, and after 0.3 seconds its Completed event calls base.Hide.
                this.animation = new DoubleAnimation();
                this.animation.From = this.Opacity;
                this.animation.To = 0.5;
                this.animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                this.animation.Completed += animation_Completed;
                this.BeginAnimation(OpacityProperty,
                                    this.animation,
                                    HandoffBehavior.SnapshotAndReplace);
            }

            // The animation's value still wins over this local value, so the window remains until
            // animation_Completed hides it. If Show never ran, nothing else happens.
            this.Opacity = 0;
        }

        /// <summary>
        /// アニメーション停止
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void animation_Completed(object sender, EventArgs e)
        {
            base.Hide();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {

        }
    }
}
