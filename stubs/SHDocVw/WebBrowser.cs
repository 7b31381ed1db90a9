// Stand-in for the SHDocVw (ieframe.dll) IWebBrowser2 interop type OkuLink casts a WebBrowser's
// ActiveXInstance to. Only the member it sets, through the dispatch interface by DISPID, so it
// works on Windows; under mono there is no IE.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WebBrowser
    {
        [DispId(552)]
        bool RegisterAsDropTarget { get; set; }
    }
}
