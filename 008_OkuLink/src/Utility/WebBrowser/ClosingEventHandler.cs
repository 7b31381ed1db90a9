/*
 * Delegate type for closing events; handlers receive the sender and plain EventArgs.
 */
namespace OkuLink.Utility.WebBrowser
{
    public delegate void ClosingEventHandler(object sender, System.EventArgs e);
}
