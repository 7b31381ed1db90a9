// Stand-in for the GeckoFX browser engine (an embedded xulrunner), which no package registry
// serves. Only the members OkuLink calls: the browser control fetches the page itself and raises
// the navigation events (it runs no script, so no page posts a message to the host), and downloads
// go through the persist object, which copies the source to the chosen file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Gecko.Events;

namespace Gecko
{
    public interface nsISupports { }

    /// <summary>The engine: its profile folder, its start and end, its components.</summary>
    public static class Xpcom
    {
        public static string ProfileDirectory { get; set; }

        public static void Initialize(string binDirectory) { }

        public static void Shutdown() { }

        public static T CreateInstance<T>(string contractId)
        {
            object o;
            switch (contractId)
            {
                case "@mozilla.org/file/local;1": o = new LocalFile(); break;
                case "@mozilla.org/embedding/browser/nsWebBrowserPersist;1": o = new WebBrowserPersist(); break;
                case "@mozilla.org/download-manager;1": o = new DownloadManager(); break;
                default: throw new COMException("no component " + contractId);
            }
            return (T)o;
        }
    }

    public class COMException : Exception
    {
        public COMException(string message) : base(message) { }
    }

    /// <summary>The user preferences (about:config).</summary>
    public class GeckoPreferences
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static readonly GeckoPreferences User = new GeckoPreferences();

        public object this[string name]
        {
            get { object v; return values.TryGetValue(name, out v) ? v : null; }
            set { values[name] = value; }
        }
    }

    public class nsAString : IDisposable
    {
        public readonly string Value;
        public nsAString(string value) { Value = value; }
        public override string ToString() { return Value; }
        public void Dispose() { }
    }

    public interface nsIURI : nsISupports { Uri ToUri(); }
    public interface nsILocalFile : nsISupports { void InitWithPath(nsAString path); }
    public interface nsIDownload : nsISupports { }
    public interface nsIWebBrowserPersist : nsISupports
    {
        void SetPersistFlagsAttribute(uint flags);
        void SetProgressListenerAttribute(nsIDownload listener);
        void SaveURI(nsIURI source, nsISupports cacheKey, nsIURI referrer, object postData, object extraHeaders, nsIURI file, object context);
    }
    public interface nsIDownloadManager : nsISupports
    {
        nsIDownload AddDownload(short type, nsIURI source, nsIURI target, nsAString displayName, string mime, long startTime, nsILocalFile tempFile, nsIWebBrowserPersist persist, bool isPrivate);
    }

    public static class nsIWebBrowserPersistConsts
    {
        public const long PERSIST_FLAGS_REPLACE_EXISTING_FILES = 32;
        public const long PERSIST_FLAGS_BYPASS_CACHE = 256;
        public const long PERSIST_FLAGS_AUTODETECT_APPLY_CONVERSION = 8192;
    }

    public static class IOService
    {
        public static nsIURI CreateNsIUri(string url) { return new NsUri(new Uri(url)); }
    }

    internal class NsUri : nsIURI
    {
        private readonly Uri uri;
        public NsUri(Uri uri) { this.uri = uri; }
        public Uri ToUri() { return uri; }
    }

    internal class LocalFile : nsILocalFile
    {
        public string Path;
        public void InitWithPath(nsAString path) { Path = path.Value; }
    }

    internal class Download : nsIDownload
    {
        public nsIURI Source, Target;
    }

    internal class DownloadManager : nsIDownloadManager
    {
        public nsIDownload AddDownload(short type, nsIURI source, nsIURI target, nsAString displayName, string mime, long startTime, nsILocalFile tempFile, nsIWebBrowserPersist persist, bool isPrivate)
        {
            return new Download { Source = source, Target = target };
        }
    }

    /// <summary>Saves a URI to a local file URI.</summary>
    internal class WebBrowserPersist : nsIWebBrowserPersist
    {
        private uint flags;
        public void SetPersistFlagsAttribute(uint flags) { this.flags = flags; }
        public void SetProgressListenerAttribute(nsIDownload listener) { }

        public void SaveURI(nsIURI source, nsISupports cacheKey, nsIURI referrer, object postData, object extraHeaders, nsIURI file, object context)
        {
            string target = file.ToUri().LocalPath;
            if (File.Exists(target) && (flags & nsIWebBrowserPersistConsts.PERSIST_FLAGS_REPLACE_EXISTING_FILES) == 0)
            {
                return;
            }
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(source.ToUri(), target);
            }
        }
    }

    /// <summary>Download requests of the pages (content the browser does not show itself).</summary>
    public static class LauncherDialog
    {
        public static event EventHandler<LauncherDialogEvent> Download;
    }

    public class LauncherDialogEvent : EventArgs
    {
        public string Filename { get; set; }
        public string Url { get; set; }
        public string Mime { get; set; }
    }

    public class GeckoMarkupDocumentViewer
    {
        public void SetFullZoomAttribute(float zoom) { }
    }

    public class GeckoWindow
    {
        public IntPtr JSContext { get; internal set; }
        public nsISupports DomWindow { get; internal set; }
    }

    /// <summary>Runs a script in a page's context.</summary>
    public class AutoJSContext : IDisposable
    {
        private readonly IntPtr context;
        public AutoJSContext(IntPtr context) { this.context = context; }

        /// <summary>The stand-in has no script engine: the result is empty.</summary>
        public bool EvaluateScript(string script, nsISupports window, out string result)
        {
            result = "";
            return window is DomWindow;
        }

        public void Dispose() { }
    }

    internal class DomWindow : nsISupports { }

    /// <summary>The browser control: navigates by fetching the page and raising the events.</summary>
    public class GeckoWebBrowser : Control
    {
        public event EventHandler<GeckoNavigatingEventArgs> Navigating;
        public event EventHandler<GeckoNavigatedEventArgs> Navigated;
        public event EventHandler<GeckoNavigationErrorEventArgs> NavigationError;
        public event EventHandler<GeckoDocumentCompletedEventArgs> DocumentCompleted;
        public event EventHandler<JavascriptErrorEventArgs> JavascriptError;
        public event EventHandler<GeckoContextMenuEventArgs> ShowContextMenu;

        private readonly GeckoMarkupDocumentViewer viewer = new GeckoMarkupDocumentViewer();

        public Uri Url { get; private set; }
        public GeckoWindow Window { get; } = new GeckoWindow { DomWindow = new DomWindow() };

        public GeckoMarkupDocumentViewer GetMarkupDocumentViewer() { return viewer; }

        /// <summary>Pages post their messages from script, which the stand-in does not run.</summary>
        public void AddMessageEventListener(string eventName, Action<string> action) { }

        public void Navigate(string url)
        {
            Uri uri = new Uri(url);
            GeckoNavigatingEventArgs nav = new GeckoNavigatingEventArgs(uri);
            if (Navigating != null) Navigating(this, nav);
            if (nav.Cancel || url.StartsWith("javascript:")) return;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = System.Text.Encoding.UTF8;
                    client.DownloadString(uri);
                }
            }
            catch (WebException ex)
            {
                // NS_ERROR_CONNECTION_REFUSED / NS_ERROR_UNKNOWN_HOST
                int code = ex.Status == WebExceptionStatus.NameResolutionFailure ? -2142568435 : -2142568428;
                if (NavigationError != null) NavigationError(this, new GeckoNavigationErrorEventArgs(url, code));
                return;
            }
            Url = uri;
            if (Navigated != null) Navigated(this, new GeckoNavigatedEventArgs(uri));
            if (DocumentCompleted != null) DocumentCompleted(this, new GeckoDocumentCompletedEventArgs(uri));
        }

        public void Reload()
        {
            if (Url != null) Navigate(Url.ToString());
        }

        public void Stop() { }
    }
}

namespace Gecko.Events
{
    public class GeckoNavigatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public readonly Uri Uri;
        public GeckoNavigatingEventArgs(Uri uri) { Uri = uri; }
    }

    public class GeckoNavigatedEventArgs : EventArgs
    {
        public readonly Uri Uri;
        public GeckoNavigatedEventArgs(Uri uri) { Uri = uri; }
    }

    public class GeckoDocumentCompletedEventArgs : EventArgs
    {
        public readonly Uri Uri;
        public GeckoDocumentCompletedEventArgs(Uri uri) { Uri = uri; }
    }

    public class GeckoNavigationErrorEventArgs : EventArgs
    {
        public readonly string Uri;
        public readonly int ErrorCode;
        public GeckoNavigationErrorEventArgs(string uri, int errorCode) { Uri = uri; ErrorCode = errorCode; }
    }

    public class GeckoContextMenuEventArgs : EventArgs
    {
        public System.Windows.Forms.ContextMenu ContextMenu { get; set; }
    }

    public class JavascriptErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
        public long ErrorNumber { get; set; }
        public string Filename { get; set; }
        public long Line { get; set; }
        public long Pos { get; set; }
    }
}
