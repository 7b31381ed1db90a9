/*
 * Wraps a COM control so .NET code can create it, call its methods, read and set its properties,
 * and subscribe to its three events. Going by their names, the control's members cover ink
 * strokes, pen settings, back and fore images, and saving to files or strings. InkToolNXClass has
 * no managed bodies. Every member is extern with InternalCall, so the runtime forwards each call
 * to the COM object, and members that carry a DispId are bound by that number.
 * _DInkToolNXEvents_SinkHelper works in the other direction: it implements the event interface
 * that the class names as its source, and relays each callback it receives to the delegate held in
 * the matching public field.
 */
namespace InkToolNXLib {

    /// <summary>
    /// Any object that implements _DInkToolNXEvents can receive the control's callbacks, and this
    /// one passes each callback on to a delegate. ClassInterface None means COM sees it only
    /// through that interface, and FHidden hides it from type-library browsers. The delegate fields
    /// are public, so code holding a sink can set or clear handlers directly. A null field turns
    /// the matching callback into a no-op, which is the state the constructor leaves.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _DInkToolNXEvents_SinkHelper : _DInkToolNXEvents {
        /// <summary>
        /// Handler for the evReplayEnd callback. It stays null until assigned, and while it is null
        /// the callback does nothing.
        /// </summary>
        public _DInkToolNXEvents_evReplayEndEventHandler m_evReplayEndDelegate;
        /// <summary>
        /// Handler for the OnPenDown callback. While it is null the callback is ignored.
        /// </summary>
        public _DInkToolNXEvents_OnPenDownEventHandler m_OnPenDownDelegate;
        /// <summary>
        /// Handler for the OnPenUp callback. While it is null the callback is ignored.
        /// </summary>
        public _DInkToolNXEvents_OnPenUpEventHandler m_OnPenUpDelegate;
        /// <summary>
        /// The constructor sets this to 0, and no other member of this class reads or writes it, so
        /// its value is whatever outside code stores here.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// The null check means a sink with no handler attached quietly ignores the callback
        /// instead of throwing NullReferenceException.
        /// </summary>
        public void evReplayEnd() {
            if ((m_evReplayEndDelegate != null)) {
                // The handler runs synchronously on the thread that delivered the callback, and an
                // exception it throws propagates out of evReplayEnd to the caller.
                m_evReplayEndDelegate();
            }
        }

        /// <summary>
        /// Same pattern as evReplayEnd. No arguments reach the handler, so it learns only that the
        /// callback happened.
        /// </summary>
        public void OnPenDown() {
            if ((m_OnPenDownDelegate != null)) {
                m_OnPenDownDelegate();
            }
        }

        /// <summary>
        /// Same pattern as OnPenDown: the handler runs with no arguments, and only when one is set.
        /// </summary>
        public void OnPenUp() {
            if ((m_OnPenUpDelegate != null)) {
                m_OnPenUpDelegate();
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink. The assignments repeat the
        /// CLR field defaults of 0 and null, which leaves every callback disabled until a delegate
        /// is stored.
        /// </summary>
        internal _DInkToolNXEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_evReplayEndDelegate = null;
            this.m_OnPenDownDelegate = null;
            this.m_OnPenUpDelegate = null;
        }
    }

    /// <summary>
    /// Runtime-callable wrapper for the COM class whose class id is in the Guid attribute. Writing
    /// new InkToolNXClass() asks COM to create that class, which FCanCreate marks as creatable, and
    /// FControl marks it as a control. ComSourceInterfaces takes a NUL-separated list, which is why
    /// the name ends in two NUL characters. The class implements _DInkToolNX, InkToolNX and
    /// _DInkToolNXEvents_Event, so callers may hold it through any of them.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("2C205E0F-1A0D-42F9-8B5A-1915E2A03F51")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate | System.Runtime.InteropServices.TypeLibTypeFlags.FControl)]
    [System.Runtime.InteropServices.ComSourceInterfaces("InkToolNXLib._DInkToolNXEvents\0\0")]
    public class InkToolNXClass : _DInkToolNX, InkToolNX, _DInkToolNXEvents_Event {

        /// <summary>
        /// Every extern method below follows one scheme. InternalCall gives it no managed body, so
        /// the runtime routes the call to the COM object, and DispId selects the control member by
        /// number. Because dispatch binds by number, changing a DispId rebinds the method to a
        /// different member. PreserveSig hands the return value back exactly as declared, so
        /// callers must read an int result themselves instead of expecting an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4573)]
        public virtual extern int ClearInk();

        /// <summary>
        /// Each call goes to the control. Nothing is cached on the managed side, so two reads can
        /// differ if strokes change in between.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4574)]
        public virtual extern int GetStrokeCount();

        /// <summary>
        /// Clearing the back image has its own dispatch number, separate from ClearInk at 4573.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4575)]
        public virtual extern int ClearBackImage();

        /// <summary>
        /// The string is marshalled as a BSTR. A null managed string reaches the control as a null
        /// BSTR, and how the control handles that is up to the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4576)]
        public virtual extern int SaveInkFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);

        /// <summary>
        /// Takes the same BSTR-marshalled file name as SaveInkFile and returns the control's int
        /// result untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4577)]
        public virtual extern int LoadInkFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);

        /// <summary>
        /// The returned BSTR is copied into a managed string and freed by the marshaller, so the
        /// caller holds no native memory. There is no separate status value, unlike the
        /// int-returning members.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4578)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SaveInkText();

        /// <summary>
        /// String-input counterpart of LoadInkFile. The text is passed as a BSTR and the int result
        /// comes back as is.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4579)]
        public virtual extern int LoadInkText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        /// <summary>
        /// File and text variants of the back-image load sit at adjacent dispatch numbers, 4580 and
        /// 4581.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4580)]
        public virtual extern int LoadBackImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);

        /// <summary>
        /// Takes its input as a BSTR string rather than a file name. The control decides how to
        /// read it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4581)]
        public virtual extern int LoadBackImageText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        /// <summary>
        /// imageType, resolution and withBackImage are plain ints passed through unchanged, and no
        /// managed code range-checks them. withBackImage is an int rather than a bool, so the
        /// control receives the exact number given.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4582)]
        public virtual extern int SaveImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int imageType, int resolution, int withBackImage);

        /// <summary>
        /// Takes the same three ints as SaveImageFile but no file name, and returns its result as a
        /// string instead of an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4583)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SaveImageText(int imageType, int resolution, int withBackImage);

        /// <summary>
        /// Returns a 16-bit short from the control. The meaning of its values is defined by the
        /// control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4584)]
        public virtual extern short GetSaveImageFlag();

        /// <summary>
        /// Declared void, so the caller gets no result back and cannot tell from the call itself
        /// whether anything changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4585)]
        public virtual extern void ClearLastInk();

        /// <summary>
        /// Dispatch numbers jump here from 4585 to 4599, and later from 4609 to 4616 and from 4618
        /// to 4628. Each number is taken as the control defines it, so the gaps must stay as they
        /// are.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4599)]
        public virtual extern int ClearForeImage();

        /// <summary>
        /// Fore-image counterpart of LoadBackImageFile, with the file name marshalled as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4600)]
        public virtual extern int LoadForeImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);

        /// <summary>
        /// Fore-image counterpart of LoadBackImageText, with the text passed as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4601)]
        public virtual extern int LoadForeImageText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);

        /// <summary>
        /// Unlike SaveImageFile, this takes no imageType argument, and its last int is named
        /// withBackground rather than withBackImage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4602)]
        public virtual extern int SaveImageFileTifG4([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int resolution, int withBackground);

        /// <summary>
        /// String-returning variant of SaveImageFileTifG4. It takes the same resolution and
        /// withBackground ints but no file name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4603)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SaveImageTextTifG4(int resolution, int withBackground);

        /// <summary>
        /// Same arguments as SaveImageFile, plus ltime marshalled as a BSTR. Nothing on the managed
        /// side checks the format of ltime, so any string reaches the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4604)]
        public virtual extern int SaveImageFileAtTime([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int imageType, int resolution, int withBackImage, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);

        /// <summary>
        /// SaveImageFileTifG4 with the extra BSTR ltime argument appended last.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4605)]
        public virtual extern int SaveImageFileTifG4AtTime([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int resolution, int withBackground, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);

        /// <summary>
        /// SaveImageText with the extra BSTR ltime argument, returning a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4606)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SaveImageTextAtTime(int imageType, int resolution, int withBackImage, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);

        /// <summary>
        /// SaveImageTextTifG4 with the extra BSTR ltime argument, returning a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4607)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string SaveImageTextTifG4AtTime(int resolution, int withBackground, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);

        /// <summary>
        /// maxScale is a 32-bit float and the four margins are ints, in the order left, top, right,
        /// bottom. Dispatch passes arguments by position, so reordering these parameters would
        /// silently swap the margins the control receives.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4608)]
        public virtual extern int DoAdjust(float maxScale, int maginLeft, int maginTop, int maginRight, int maginBottom);

        /// <summary>
        /// Void and parameterless. It sits at the dispatch number directly after DoAdjust.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4609)]
        public virtual extern void CancleAdjust();

        /// <summary>
        /// Returns the control's int result without turning it into an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4616)]
        public virtual extern int OpenTablet();

        /// <summary>
        /// Void, so the caller gets no indication whether a close took effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4617)]
        public virtual extern void CloseTablet();

        /// <summary>
        /// The argument is declared as a 32-bit unsigned int. A window handle held as IntPtr
        /// therefore needs an explicit conversion to uint before this call. The result is a short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4618)]
        public virtual extern short SetNotifyInitFinished(uint hwnd);

        /// <summary>
        /// The BSTR result is copied into a managed string and freed by the marshaller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4628)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string GetVersion();

        /// <summary>
        /// Properties, as in _DInkToolNX (the control's own ones bound by name).
        /// </summary>
        [System.Runtime.InteropServices.DispId(-520)]
        public virtual extern short Appearance { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// DispIds -501, -520, -504 and -514 are the standard stock ids for BackColor, Appearance,
        /// BorderStyle and Enabled. OLE_COLOR packs a colour as 0x00BBGGRR in this uint, so pure
        /// red is 0x000000FF and pure blue is 0x00FF0000. A System.Drawing.Color can be converted
        /// with ColorTranslator.ToOle, and its int result cast to uint.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-501)]
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        public virtual extern uint BackColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A short whose accepted values are defined by the control.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-504)]
        public virtual extern short BorderStyle { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Appears as bool on the managed side but travels through dispatch as VARIANT_BOOL, where
        /// true is -1 rather than 1.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-514)]
        public virtual extern bool Enabled { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Same 0x00BBGGRR OLE_COLOR layout as BackColor. The uint has no alpha byte in this form,
        /// and InkColorAlpha is a separate short property.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        public virtual extern uint InkColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Because this property and the ones after it have no DispId, renaming any of them on the
        /// managed side breaks the call. The control only knows them by its own names.
        /// </summary>
        public virtual extern short InkColorAlpha { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// ShowBackImage, Visibled and the other flag-like properties are shorts, not bools. They
        /// accept any 16-bit value, and the control decides what each value means.
        /// </summary>
        public virtual extern short ShowBackImage { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short Visibled { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short UsePenPressure { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// PenWidth, PenWidthMin and PenWidthMax are three independent shorts. Nothing here
        /// enforces PenWidthMin &lt;= PenWidth &lt;= PenWidthMax, so values are passed through in
        /// whatever order they are set.
        /// </summary>
        public virtual extern short PenWidth { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short PenWidthMin { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short PenWidthMax { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A short passed through unchanged. The control defines its accepted values.
        /// </summary>
        public virtual extern short PenKind { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short Spline { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Another short flag, handled like the others and bound by name.
        /// </summary>
        public virtual extern short PacketEnable { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// ScaleW and ScaleH are separate float properties, and no single call sets both.
        /// </summary>
        public virtual extern float ScaleW { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern float ScaleH { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// OffsetX and OffsetY are 32-bit ints, so negative offsets can be expressed. Whether the
        /// control accepts them is up to the control.
        /// </summary>
        public virtual extern int OffsetX { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern int OffsetY { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// InitRetryNum and InitRetryInterval are 16-bit shorts, so the largest value either can
        /// hold is 32767. The unit of the interval is defined by the control.
        /// </summary>
        public virtual extern short InitRetryNum { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern short InitRetryInterval { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A short flag passed through unchanged.
        /// </summary>
        public virtual extern short ShowCursor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Declared with a setter as well as a getter. Whether the control honours a set is up to
        /// the control.
        /// </summary>
        public virtual extern short TabletStatus { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Uses the same OLE_COLOR layout as BackColor, for example 0x00FFFFFF for white.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        public virtual extern uint InitFailedBackColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// An OLE_COLOR uint. Its alpha is a separate short, InitFailedTextColorAlpha, declared
        /// below.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        public virtual extern uint InitFailedTextColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A short kept separate from the OLE_COLOR value above, mirroring how InkColor and
        /// InkColorAlpha are split.
        /// </summary>
        public virtual extern short InitFailedTextColorAlpha { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// String properties have no MarshalAs attribute. Through dispatch they travel as a BSTR
        /// inside a VARIANT.
        /// </summary>
        public virtual extern string InitFailedText { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern string InitFailedTextFontFamily { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// The font size is a short, so it cannot exceed 32767.
        /// </summary>
        public virtual extern short InitFailedTextFontSize { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Only the left and top of the text area are exposed. No width or height property is
        /// declared.
        /// </summary>
        public virtual extern int InitFailedTextAreaLeft { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        public virtual extern int InitFailedTextAreaTop { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// A short flag, bound by name like the other properties without a DispId.
        /// </summary>
        public virtual extern short InitRetryByClick { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)] set; }

        /// <summary>
        /// For extern events, += and -= go to the runtime, which uses the _DInkToolNXEvents_Event
        /// interface this class implements to attach or detach handlers. The handler types are the
        /// same delegate types the sink helper stores.
        /// </summary>
        public virtual extern event _DInkToolNXEvents_evReplayEndEventHandler evReplayEnd;
        /// <summary>
        /// The delegate takes no arguments, as the sink's call shows, so subscribers learn only
        /// that a pen-down occurred.
        /// </summary>
        public virtual extern event _DInkToolNXEvents_OnPenDownEventHandler OnPenDown;
        /// <summary>
        /// Like OnPenDown it carries no arguments, so pairing a down with its matching up is left
        /// to the subscriber.
        /// </summary>
        public virtual extern event _DInkToolNXEvents_OnPenUpEventHandler OnPenUp;
    }
}
