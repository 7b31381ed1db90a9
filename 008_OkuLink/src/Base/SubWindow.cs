/*
 * Shows a fixed-size modal window around a Gecko browser, opening it only after the browser
 * finishes loading its first document rather than when the window is constructed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Gecko;
using Gecko.Events;

namespace OkuLink.Base {
    public partial class SubWindow : BaseWindow {

        public SubWindow(int width, int height) {
            // This call is required by the designer.
            InitializeComponent();

            // Setting current, minimum and maximum to the same value stops the user from resizing,
            // e.g. 400 by 300 stays 400 by 300.
            Width = width;
            MaxWidth = width;
            MinWidth = width;
            Height = height;
            MaxHeight = height;
            MinHeight = height;

            // Set up a handler for the DocumentCompleted event.
            browser.DocumentCompleted += new EventHandler<GeckoDocumentCompletedEventArgs>(browser_DocumentCompleted);
        }

        private void browser_DocumentCompleted(object sender, GeckoDocumentCompletedEventArgs e) {
            // Unsubscribing first means later page loads in the same window don't call ShowDialog
            // again while it is already open.
            browser.DocumentCompleted -= browser_DocumentCompleted;
            ShowDialog();
        }

        /// <summary>
        /// 閉じるボタンが押されたとき
        /// </summary>
        protected void Window_Closed(object sender, System.EventArgs e) {
        }
    }
}
