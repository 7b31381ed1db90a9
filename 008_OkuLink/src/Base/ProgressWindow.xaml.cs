/*
 * Places an overlay over its parent window that does not take focus. Its Show and Hide share names
 * with Window's members and hide them, so calls made through a Window-typed reference bypass the
 * animations. Show pins opacity at 0.5 through a 0.3-second animation, and Hide swaps in an
 * animation whose completion calls the base Hide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using OkuLink.Utility;

namespace OkuLink.Base
{
    /// <summary>
    /// ProgressWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressWindow : Window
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
        /// Position comes from the parent's window rectangle and size from the parent's WPF Width
        /// and Height, so the overlay lies over the parent.
        /// </summary>
        public ProgressWindow(BaseWindow baseWindow)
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

            // From and To are both 0.5, so the animation keeps opacity at 0.5 during and, by
            // default, after it runs, overriding the local 0 set just before.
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
                // The animation field is set only by Show. The replacement starts at the current
                // opacity, and its Completed event hides the window after 0.3 seconds.
                this.animation = new DoubleAnimation();
                this.animation.From = this.Opacity;
                this.animation.To = 0.5;
                this.animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                this.animation.Completed += animation_Completed;
                this.BeginAnimation(OpacityProperty,
                                    this.animation,
                                    HandoffBehavior.SnapshotAndReplace);
            }

            // The running animation overrides this local value, so the window stays until
            // animation_Completed hides it. Without an earlier Show, only this assignment runs.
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
