/*
 * On load, fades AnimWindow in and back out while playing a shutter sound, then closes itself once
 * the fade ends.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace OkuLink.Utility
{
    /// <summary>
    /// DummyWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DummyWindow : Window
    {
        public DummyWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Windowがロードされた
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント</param>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DoubleAnimation anim = new DoubleAnimation();
            anim.From = 0;
            anim.To = 1;
            anim.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            // With AutoReverse the run lasts 600 ms: opacity goes from 0 to 1 in 300 ms, then back
            // to 0 in 300 ms.
            anim.AutoReverse = true;
            anim.Completed += anime_Completed;

            AnimWindow.BeginAnimation(Window.OpacityProperty, anim);

            SoundUtil.Initialize();
            // Initialize runs before playing, on every load.
            SoundUtil.PlayShutterSound();
        }

        void anime_Completed(object sender, EventArgs e)
        {
            // Runs after the reversed half ends, so the window closes while fully transparent.
            this.Close();
        }
    }
}
