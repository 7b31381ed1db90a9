/*
 * Declares the managed COM interop surface for an ink-recognition ActiveX control that is reached
 * through IDispatch. Managed code drives the control through _DInkFepND, whose calls the runtime
 * forwards by DispId. InkFepNDClass is the ComImport class that binds those calls to the control
 * created from its GUID. In the other direction, the control raises OnIncrementalRecog and
 * TestDestroy through the _DInkFepNDEvents dispatch interface. _DInkFepNDEvents_SinkHelper
 * implements that interface and passes each call to whichever delegate is stored in it, while
 * InkFepNDClass exposes the same two callbacks as managed events.
 */
namespace InkFepNDLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Handler signature for the incremental recognition callback; the string arrives as a BSTR
    /// converted to a managed string. ComVisible false keeps the delegate itself out of what COM
    /// can see.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _DInkFepNDEvents_OnIncrementalRecogEventHandler([MarshalAs(UnmanagedType.BStr)] string recogstring);

    /// <summary>
    /// Handler signature for the parameterless TestDestroy callback.
    /// </summary>
    [ComVisibleAttribute(false)]
    public delegate void _DInkFepNDEvents_TestDestroyEventHandler();

    /// <summary>
    /// Outgoing (event) interface of the control. Because it is dispatch-only, the control reaches
    /// these methods by DispId, so 1 and 101 must match the control's type library, and the order
    /// of members here does not matter.
    /// </summary>
    [ComImportAttribute()]
    [TypeLibTypeAttribute(((short)(4096)))]
    [GuidAttribute("7BC679A2-FAEC-4E60-93EB-74F82F18B80C")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DInkFepNDEvents
    {

        [DispIdAttribute(1)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnIncrementalRecog([MarshalAs(UnmanagedType.BStr)] string recogstring);

        [DispIdAttribute(101)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void TestDestroy();
    }

    /// <summary>
    /// Managed receiver for the control's events. ClassInterface None means COM sees only its
    /// _DInkFepNDEvents implementation, and FHidden keeps the type out of browsing tools.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    public sealed class _DInkFepNDEvents_SinkHelper : _DInkFepNDEvents
    {

        /// <summary>
        /// Target of OnIncrementalRecog; public so the code that attaches a handler can set or
        /// clear it directly.
        /// </summary>
        public _DInkFepNDEvents_OnIncrementalRecogEventHandler m_OnIncrementalRecogDelegate;

        public _DInkFepNDEvents_TestDestroyEventHandler m_TestDestroyDelegate;

        /// <summary>
        /// Integer kept alongside the delegates; the constructor starts it at 0 and nothing in this
        /// class reads it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by the control with the recognized text. A null delegate means no handler is
        /// attached, so the call is dropped instead of throwing NullReferenceException.
        /// </summary>
        public void OnIncrementalRecog([MarshalAs(UnmanagedType.BStr)] string recogstring)
        {
            if ((this.m_OnIncrementalRecogDelegate != null))
            {
                this.m_OnIncrementalRecogDelegate(recogstring);
            }
        }

        /// <summary>
        /// Same null guard as OnIncrementalRecog: with no handler attached, the notification is
        /// ignored.
        /// </summary>
        public void TestDestroy()
        {
            if ((this.m_TestDestroyDelegate != null))
            {
                this.m_TestDestroyDelegate();
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink. Both delegates start null, so
        /// every event is ignored until a handler is assigned.
        /// </summary>
        internal _DInkFepNDEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnIncrementalRecogDelegate = null;
            this.m_TestDestroyDelegate = null;
        }
    }


    /// <summary>
    /// Incoming dispatch interface used to drive the control. Each call is routed by the DispId on
    /// its member, so a number must match the control's own for the call to reach the right method;
    /// the gaps in the numbering do not matter.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("84E1ED1F-87A0-4399-884B-EE2EA90C48D3")]
    [TypeLibTypeAttribute(((short)(4096)))]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DInkFepND
    {

        [DispIdAttribute(8)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetString();

        [DispIdAttribute(9)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ClearInk();

        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetStrokeCount();

        [DispIdAttribute(11)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short LoadInkFile([MarshalAs(UnmanagedType.BStr)] string filename);

        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short LoadInkText([MarshalAs(UnmanagedType.BStr)] string text);

        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Undo();

        /// <summary>
        /// dicKind is passed as an unsigned 16-bit value together with the customer string, and
        /// nothing here checks or maps either one.
        /// </summary>
        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void SetRecognizerKind(ushort dicKind, [MarshalAs(UnmanagedType.BStr)] string customer);

        [DispIdAttribute(15)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void IncrementalRecogOk();

        /// <summary>
        /// DispIds 20 to 23 are parameterless int getters; 24 differs in taking a string argument.
        /// </summary>
        [DispIdAttribute(20)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetLoadInkTime();

        [DispIdAttribute(21)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetNormalizeStrokeTime();

        [DispIdAttribute(22)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetRecognizeTime();

        [DispIdAttribute(23)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetGetStringTime();

        [DispIdAttribute(24)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        int GetProcessingTime([MarshalAs(UnmanagedType.BStr)] string type);

        [DispIdAttribute(25)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        short LoadInkJsonText([MarshalAs(UnmanagedType.BStr)] string text);

        /// <summary>
        /// Space recognition flag, set by the handwriting pad (0 with Japanese, 1 with English).
        /// Its DispId is not known here, so it has no DispIdAttribute and the call is bound by
        /// name through IDispatch.
        /// </summary>
        int RecogSpace { get; set; }
    }

    /// <summary>
    /// ComImport class standing for the control itself: creating it asks COM for the object
    /// registered under this GUID, and every extern member below is supplied by the runtime rather
    /// than by a body. ComSourceInterfaces names _DInkFepNDEvents as the event source, written in
    /// the null-separated, double-null-terminated form that attribute expects.
    /// </summary>
    [TypeLibTypeAttribute(((short)(34)))]
    [GuidAttribute("766EAA91-A6D3-455B-ADD1-1A1C08C1B7FB")]
    [ComSourceInterfacesAttribute("InkFepNDLib._DInkFepNDEvents\0\0")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComImportAttribute()]
    public class InkFepNDClass : _DInkFepND, InkFepND, _DInkFepNDEvents_Event
    {

        /// <summary>
        /// These DispIds repeat those on _DInkFepND, so a call made through the class and one made
        /// through the interface reach the same control method.
        /// </summary>
        [DispIdAttribute(8)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetString();

        [DispIdAttribute(9)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void ClearInk();

        [DispIdAttribute(10)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetStrokeCount();

        [DispIdAttribute(11)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short LoadInkFile([MarshalAs(UnmanagedType.BStr)] string filename);

        [DispIdAttribute(12)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short LoadInkText([MarshalAs(UnmanagedType.BStr)] string text);

        [DispIdAttribute(13)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void Undo();

        [DispIdAttribute(14)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void SetRecognizerKind(ushort dicKind, [MarshalAs(UnmanagedType.BStr)] string customer);

        [DispIdAttribute(15)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void IncrementalRecogOk();

        [DispIdAttribute(20)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetLoadInkTime();

        [DispIdAttribute(21)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetNormalizeStrokeTime();

        [DispIdAttribute(22)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetRecognizeTime();

        [DispIdAttribute(23)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetGetStringTime();

        [DispIdAttribute(24)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern int GetProcessingTime([MarshalAs(UnmanagedType.BStr)] string type);

        [DispIdAttribute(25)]
        [MethodImplAttribute(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern short LoadInkJsonText([MarshalAs(UnmanagedType.BStr)] string text);

        /// <summary>
        /// As on the interface, RecogSpace carries no DispId here; both accessors are
        /// runtime-supplied.
        /// </summary>
        public virtual extern int RecogSpace { [MethodImplAttribute(MethodImplOptions.InternalCall)] get; [MethodImplAttribute(MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// Extern event whose add and remove are supplied by the runtime for the event source named
        /// in ComSourceInterfaces; handlers receive the control's OnIncrementalRecog calls.
        /// </summary>
        public virtual extern event _DInkFepNDEvents_OnIncrementalRecogEventHandler OnIncrementalRecog;

        /// <summary>
        /// Same runtime-supplied wiring, carrying the control's TestDestroy notification.
        /// </summary>
        public virtual extern event _DInkFepNDEvents_TestDestroyEventHandler TestDestroy;
    }
}
