using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using OkuLink.Utility.WebBrowser;

namespace OkuLink.Base
{
    /// <summary>
    /// メイン画面の IE ブラウザ（WebBrowser2 を WPF に載せたもの）。ページのスクリプトから window.external で JavaScriptClient を呼べる
    /// </summary>
    public class IEWebBrowser : WindowsFormsHost
    {
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const int URLMON_OPTION_USERAGENT = 0x10000001;

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int UrlMkSetSessionOption(int dwOption, string pBuffer, int dwBufferLength, int dwReserved);

        /// <summary>表示倍率（％）。ページは JavaScriptClient.GetScale で読む</summary>
        public int zoomScale = 100;

        public WebBrowser2 browser;

        public IEWebBrowser(MainWindow mainWindow)
        {
            browser = new WebBrowser2();
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.ScriptErrorsSuppressed = true;
            browser.ObjectForScripting = new JavaScriptClient(this, mainWindow);
            Child = browser;
        }

        /// <summary>
        /// IE のレンダリングモードを IE11 にする（WebBrowser コントロールの既定は IE7）。最初のブラウザ作成前に呼ぶ
        /// </summary>
        public static void SetRegistry()
        {
            string exeName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
                @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
            {
                key.SetValue(exeName, 11001, RegistryValueKind.DWord);
            }
        }

        public void Navigate(string url)
        {
            browser.Navigate(url);
        }

        public void Reload()
        {
            browser.Refresh(System.Windows.Forms.WebBrowserRefreshOption.Completely);
        }

        /// <summary>
        /// 表示中のページでスクリプトを実行する
        /// </summary>
        public void InvokeScript(string script)
        {
            if (browser.Document == null)
            {
                return;
            }
            try
            {
                browser.Document.InvokeScript("eval", new object[] { script });
            }
            catch (Exception e)
            {
                LOGGER.Debug(e);
            }
        }

        /// <summary>
        /// IE のユーザーエージェントを変更する（プロセス内の IE すべてに効く）
        /// </summary>
        public void ChangeUserAgent(string userAgent)
        {
            UrlMkSetSessionOption(URLMON_OPTION_USERAGENT, userAgent, userAgent.Length, 0);
        }
    }
}
