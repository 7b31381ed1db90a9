// Stand-in for the COM interop assemblies of "Microsoft Internet Controls" (SHDocVw, ieframe.dll)
// and "Microsoft Shell Controls and Automation" (Shell32), which no package registry serves.
// Only the members 007 BrowserStarter calls, bound late through IDispatch by member name, so it
// works on Windows; under mono there is no COM, and creating the objects throws.
using System;
using System.Collections;
using System.Reflection;

namespace SHDocVw
{
    public interface IWebBrowser2
    {
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);
    }

    public interface IShellWindows : IEnumerable
    {
    }

    /// <summary>
    /// InternetExplorer.Application (a new window, or one found in Shell.Windows())
    /// </summary>
    public class InternetExplorer : IWebBrowser2
    {
        private readonly object com;

        public InternetExplorer() : this(Activator.CreateInstance(Type.GetTypeFromProgID("InternetExplorer.Application", true)))
        {
        }

        internal InternetExplorer(object com)
        {
            this.com = com;
        }

        internal static object Call(object target, string name, BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }

        private object Get(string name)
        {
            return Call(com, name, BindingFlags.GetProperty);
        }

        private void Set(string name, object value)
        {
            Call(com, name, BindingFlags.SetProperty, value);
        }

        public string FullName { get { return (string)Get("FullName"); } }
        public string LocationURL { get { return (string)Get("LocationURL"); } }
        public int HWND { get { return Convert.ToInt32(Get("HWND")); } }
        public bool Visible { get { return (bool)Get("Visible"); } set { Set("Visible", value); } }
        public int ToolBar { get { return (int)Get("ToolBar"); } set { Set("ToolBar", value); } }
        public bool MenuBar { get { return (bool)Get("MenuBar"); } set { Set("MenuBar", value); } }
        public bool AddressBar { get { return (bool)Get("AddressBar"); } set { Set("AddressBar", value); } }
        public bool StatusBar { get { return (bool)Get("StatusBar"); } set { Set("StatusBar", value); } }
        public int Width { get { return (int)Get("Width"); } set { Set("Width", value); } }
        public int Height { get { return (int)Get("Height"); } set { Set("Height", value); } }
        public int Top { get { return (int)Get("Top"); } set { Set("Top", value); } }
        public int Left { get { return (int)Get("Left"); } set { Set("Left", value); } }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Call(com, "Navigate2", BindingFlags.InvokeMethod, URL, Flags, TargetFrameName, PostData, Headers);
        }
    }

    /// <summary>
    /// Shell.Windows(): the open Explorer and Internet Explorer windows
    /// </summary>
    internal class ShellWindows : IShellWindows
    {
        private readonly object com;

        internal ShellWindows(object com)
        {
            this.com = com;
        }

        public IEnumerator GetEnumerator()
        {
            int count = (int)InternetExplorer.Call(com, "Count", BindingFlags.GetProperty);
            for (int i = 0; i < count; i++)
            {
                object window = InternetExplorer.Call(com, "Item", BindingFlags.InvokeMethod, i);
                if (window != null)
                {
                    yield return new InternetExplorer(window);
                }
            }
        }
    }
}

namespace Shell32
{
    public class ShellClass
    {
        private readonly object com = Activator.CreateInstance(Type.GetTypeFromProgID("Shell.Application", true));

        public object Windows()
        {
            return new SHDocVw.ShellWindows(SHDocVw.InternetExplorer.Call(com, "Windows", System.Reflection.BindingFlags.InvokeMethod));
        }
    }
}
