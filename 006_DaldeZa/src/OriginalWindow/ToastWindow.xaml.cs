/*
 * Collects messages in a toast near the top right of the screen. showMessage can be called from
 * any thread, moves the window, and appends each message on its own line. Double-clicking the text
 * hides the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldeZa.Common.Util;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// ToastWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ToastWindow : Window
    {
        public ToastWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// メッセージを設定する
        /// </summary>
        /// <param name="message">更新対象</param>
        public void showMessage(String message)
        {

            // Invoke waits for the UI thread, so callers on background threads can safely touch
            // the controls.
            this.Dispatcher.Invoke(() =>
            {
                Top = 10;
                // With a 1920-wide screen, Left becomes 1610.
                Left = ScreenUtil.getScreenWidth() - 310;

                // Adds a separator only before later messages, so the text never starts with a
                // blank line.
                if (text1.Text != "")
                {
                    this.text1.Text += Environment.NewLine;  
                }

                this.text1.Text += message;
                this.text1.ScrollToEnd();
            });
        }

        private void text1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Hiding keeps the window and its text, and showMessage does not show it again.
            this.Visibility = Visibility.Hidden;
        }


    }
}
