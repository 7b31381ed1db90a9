/*
 * Hosts a WPF WebBrowser in a window that is not kept on top. The window closes itself when a
 * navigation target contains home/homeRedirect/backTimeTable. The Navigating handler removes
 * itself at each navigation and the Navigated handler adds it back, so each completed page re-arms
 * the check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Runtime.InteropServices;


namespace OkuLink.Base
{
    /// <summary>
    /// MainIntExp.xaml の相互作用ロジック
    /// </summary>
    public partial class MainIntExp : Window
    {
        private log4net.ILog logger = log4net.LogManager.GetLogger(typeof(MainIntExp));
        private string boardName;
        private string userName;

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetCookie(string lpszUrlName, string lpszCookieName, string lpszCookieData);

        public MainIntExp()
        {
            InitializeComponent();

            //ブラウザを閉じる操作を行った時のイベント
            this.Closed += new EventHandler(webBrowser_Close);

            //このウィンドウはタイムテーブルより低いため手前に表示しない
            this.Topmost = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both handlers attach on load, and the two handlers then remove and re-add the
            // Navigating handler themselves.
            WebBrowser.Navigating += new NavigatingCancelEventHandler(webBrowser_Navigating);
            WebBrowser.Navigated += new NavigatedEventHandler(webBrowser_Naviged);
        }

        private void webBrowser_Close(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Removing with a new delegate instance detaches the attached one, because delegates
        /// compare by target and method.
        /// </summary>
        private void webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            //一回イベントを解除する
            WebBrowser.Navigating -= new NavigatingCancelEventHandler(webBrowser_Navigating);

            // The match is a plain substring search over the whole URI, query string included. Any
            // other URI is navigated to again while this handler is detached, so that navigation
            // does not re-enter the check.
            if (0 <= e.Uri.ToString().IndexOf("home/homeRedirect/backTimeTable"))
            {
                WebBrowser.Dispose();
                Close();
            }
            else
            {
                //遷移します
                WebBrowser.Navigate(e.Uri);
            }
        }

        /// <summary>
        /// Without this re-subscription, later navigations, including the closing URI, would pass
        /// unchecked.
        /// </summary>
        private void webBrowser_Naviged(object sender, NavigationEventArgs e)
        {
            //閉じる用のアクション以外は、書き換えることで、勝手に閉じられないようにしておく
            WebBrowser.Navigating += new NavigatingCancelEventHandler(webBrowser_Navigating);
        }


        /// <summary>
        /// 開く際にタイトルが必要な場合は渡す
        /// </summary>
        /// <param name="param"></param>
        public void SetBoardName(string param)
        {
            this.boardName = param;
        }

        public void SetUserName(string param)
        {
            this.userName = param;
        }
    }
}
