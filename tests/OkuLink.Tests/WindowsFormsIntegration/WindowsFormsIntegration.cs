// Test-only stand-in for WPF's WindowsFormsIntegration (WPF cannot run under mono): the host control
// type that OkuLink's IE browser derives from and that MainWindow holds.
namespace System.Windows.Forms.Integration
{
    public class WindowsFormsHost : System.Windows.UIElement
    {
    }
}
