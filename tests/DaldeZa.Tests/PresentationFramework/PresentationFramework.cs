// Test-only stand-in for WPF's PresentationFramework (WPF cannot run under mono): only the base
// classes of DaldeZa's App and windows and the control type TopMenuWindow holds. No WPF application
// runs in the tests, so Application.Current is null and the launcher leaves its window work undone.
// OkuLink's tests add the control types its MainWindow and TopMenuWindow hold.
namespace System.Windows
{
    public class Application : System.Windows.Threading.DispatcherObject
    {
        public static Application Current
        {
            get { return null; }
        }
    }

    public class Window : System.Windows.Threading.DispatcherObject
    {
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1
    }

    /// <summary>OkuLink's web service shows a message when its listener cannot start: here it goes to stderr</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>the type of TopMenuWindow's one named control</summary>
    public class Button
    {
    }

    /// <summary>the type of MessageWindow's message text (the mirroring logic shows MessageWindow on errors)</summary>
    public class TextBlock
    {
    }

    /// <summary>the base of CustomControls' login bar that OkuLink's MainWindow holds</summary>
    public class UserControl
    {
    }

    /// <summary>the type of OkuLink's MainWindow's browser panel</summary>
    public class Grid
    {
    }

    /// <summary>the other control types OkuLink's TopMenuWindow holds (the launcher pipe calls into it)</summary>
    public class Border
    {
    }

    public class CheckBox
    {
    }

    public class StackPanel
    {
    }
}
