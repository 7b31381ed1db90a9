// Test-only stand-in for WPF's PresentationFramework (WPF cannot run under mono): only the base
// classes of DaldeZa's App and windows and the control type TopMenuWindow holds. No WPF application
// runs in the tests, so Application.Current is null and the launcher leaves its window work undone.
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
}
