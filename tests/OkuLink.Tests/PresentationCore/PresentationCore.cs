// Test-only stand-in for WPF's PresentationCore (WPF cannot run under mono): the element base class of
// OkuLink's browser hosts and its visibility, which the pipes and the page bridge read.
namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }

    public class UIElement : System.Windows.Threading.DispatcherObject
    {
        public Visibility Visibility { get; set; }
    }
}
