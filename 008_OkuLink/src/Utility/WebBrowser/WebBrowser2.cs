using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace OkuLink.Utility.WebBrowser
{
    /// <summary>
    /// WebBrowser（IE）に、ナビゲートエラー・新しいウィンドウ（URL付き）・ウィンドウを閉じるのイベントを加えたもの
    /// </summary>
    public class WebBrowser2 : System.Windows.Forms.WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;
        private WebBrowser2EventHelper helper;

        /// <summary>ナビゲートエラー</summary>
        public event WebBrowserNavigateErrorEventHandler NavigateError;

        /// <summary>新しいウィンドウを開く前（開く先のURL付き）</summary>
        public event EventHandler<WebBrowserExtendedNavigatingEventArgs> BeforeNewWindow;

        /// <summary>ページのスクリプトがウィンドウを閉じようとした</summary>
        public event ClosingEventHandler Closing;

        protected override void CreateSink()
        {
            base.CreateSink();
            helper = new WebBrowser2EventHelper(this);
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, helper, typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null) NavigateError(this, e);
        }

        protected virtual void OnBeforeNewWindow(WebBrowserExtendedNavigatingEventArgs e)
        {
            if (BeforeNewWindow != null) BeforeNewWindow(this, e);
        }

        protected virtual void OnClosing(EventArgs e)
        {
            if (Closing != null) Closing(this, e);
        }

        /// <summary>
        /// IE のイベント（DWebBrowserEvents2）を受けて WebBrowser2 のイベントにする
        /// </summary>
        private class WebBrowser2EventHelper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly WebBrowser2 parent;

            public WebBrowser2EventHelper(WebBrowser2 parent)
            {
                this.parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                parent.OnNavigateError(new WebBrowserNavigateErrorEventArgs((string)url, (int)statusCode));
            }

            public void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
            {
                WebBrowserExtendedNavigatingEventArgs e = new WebBrowserExtendedNavigatingEventArgs(bstrUrl);
                parent.OnBeforeNewWindow(e);
                cancel = e.Cancel;
            }

            public void WindowClosing(bool isChildWindow, ref bool cancel)
            {
                parent.OnClosing(EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// IE のイベント インターフェース（使うものだけ）
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url, [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);

        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool cancel, [In] uint dwFlags, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);

        [DispId(263)]
        void WindowClosing([In] bool isChildWindow, [In, Out] ref bool cancel);
    }

    /// <summary>新しいウィンドウを開く先のURL</summary>
    public class WebBrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        public string Url { get; private set; }

        public WebBrowserExtendedNavigatingEventArgs(string url)
        {
            Url = url;
        }
    }

    /// <summary>ナビゲートエラーのURLとステータス</summary>
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public string Url { get; private set; }
        public int StatusCode { get; private set; }

        public WebBrowserNavigateErrorEventArgs(string url, int statusCode)
        {
            Url = url;
            StatusCode = statusCode;
        }
    }
}
