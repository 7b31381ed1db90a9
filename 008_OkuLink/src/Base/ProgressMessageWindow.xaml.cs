/*
 * Shows a message in an overlay that takes its parent's position and size without taking focus.
 * Show sets the text and starts a 0.3-second opacity animation held at 0.5. Hide replaces that
 * animation with another whose Completed handler does the actual hiding, so Hide removes the
 * window only after Show has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using OkuLink.Utility;

namespace OkuLink.Base
{
    /// <summary>
    /// ProgressMessageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgressMessageWindow : Window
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
        /// Left and Top come from the parent's window rectangle and Width and Height from its WPF
        /// size, so the overlay covers the parent.
        /// </summary>
        public ProgressMessageWindow(BaseWindow baseWindow)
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
        public void Show(string message)
        {
            //装飾するメッセージを登録
            this.txtOutMassage.Text = message;

            //アニメーションを初期化
            this.Opacity = 0;

            // With From and To both 0.5, the animation holds opacity at 0.5 during and, by
            // default, after its run, overriding the local value of 0 set above.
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
                // The animation field is non-null only after Show. The new animation starts from
                // the current animated opacity, and its Completed event calls base.Hide after 0.3
                // seconds.
                this.animation = new DoubleAnimation();
                this.animation.From = this.Opacity;
                this.animation.To = 0.5;
                this.animation.Duration = new Duration(TimeSpan.FromSeconds(0.3));
                this.animation.Completed += animation_Completed;
                this.BeginAnimation(OpacityProperty,
                                    this.animation,
                                    HandoffBehavior.SnapshotAndReplace);
            }

            // The running animation still overrides this local value, so the window stays visible
            // until animation_Completed hides it. Without a prior Show, this line is all Hide
            // does.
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
