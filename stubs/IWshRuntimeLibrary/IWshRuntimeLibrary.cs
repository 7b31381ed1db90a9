// Stand-in for the Windows Script Host object model (wshom.ocx, type library IWshRuntimeLibrary),
// which no package serves: interop declarations of the members okulink_Register calls, nothing
// more. Both interfaces are dispatch interfaces under IDispatch's own IID, so every call is made
// late-bound through IDispatch::Invoke with the type library's DispIds and works on Windows
// whatever the real vtable layout is. Mono cannot activate COM classes, so there the
// Activator.CreateInstance call in front of them already throws.
namespace IWshRuntimeLibrary
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// WScript.Shell (CLSID F935DC22-1CF0-11D0-ADB9-00C04FD58A0B).
    /// </summary>
    [ComImport, Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShell_Class
    {
        /// <summary>
        /// Opens the shortcut at the given .lnk path, or a new one when no file is there yet.
        /// </summary>
        [DispId(1002)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    /// <summary>
    /// The shortcut object CreateShortcut returns; Save writes the .lnk file.
    /// </summary>
    [ComImport, Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShortcut
    {
        string Arguments { [DispId(1000)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string IconLocation { [DispId(1003)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string TargetPath { [DispId(1005)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        string WorkingDirectory { [DispId(1007)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(2001)]
        void Save();
    }
}
