/*
 * Delegate type whose handlers receive the sender and a WebBrowserNavigateErrorEventArgs instance.
 */
namespace OkuLink.Utility.WebBrowser
{
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
