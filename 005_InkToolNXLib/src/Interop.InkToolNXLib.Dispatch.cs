#pragma warning disable CS1591

namespace InkToolNXLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// DispInterface _DInkToolNX
    /// </summary>
    [System.Runtime.InteropServices.Guid("35C7110C-D327-41F5-B06A-16343A026D8C")]
    [System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport()]
    public interface _DInkToolNX
    {
        /// <summary>
        /// Each method pairs a fixed DispId with PreserveSig and InternalCall. The DispId, not the
        /// method name or its position in the interface, is what the control dispatches on, so
        /// renumbering one silently invokes a different member. The int results are handed back as
        /// the control returns them, and nothing here interprets them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4573)]
        int ClearInk();
        /// <summary>
        /// The count comes back as the call result, not through an out parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4574)]
        int GetStrokeCount();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4575)]
        int ClearBackImage();
        /// <summary>
        /// The path crosses as a BSTR, which the runtime allocates for the duration of the call, so
        /// the caller keeps ownership of its managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4576)]
        int SaveInkFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4577)]
        int LoadInkFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        /// <summary>
        /// This returns the ink as a string instead of a status code, so unlike SaveInkFile there
        /// is no int result to check. The returned BSTR is converted to a managed string, and the
        /// marshaller releases the native copy.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4578)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SaveInkText();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4579)]
        int LoadInkText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);
        /// <summary>
        /// The file and text loaders take one BSTR each and return an int like the other loaders.
        /// Their content format is decided by the control and is not checked by this declaration.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4580)]
        int LoadBackImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4581)]
        int LoadBackImageText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);
        /// <summary>
        /// imageType, resolution and withBackImage are plain ints with no range enforced here, so
        /// any validation is left to the control. withBackImage is an int flag, not a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4582)]
        int SaveImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int imageType, int resolution, int withBackImage);
        /// <summary>
        /// This takes the same three ints as SaveImageFile without the path and returns the image
        /// as a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4583)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SaveImageText(int imageType, int resolution, int withBackImage);
        /// <summary>
        /// The result is a 16-bit short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4584)]
        short GetSaveImageFlag();
        /// <summary>
        /// Declared void, so unlike ClearInk it gives the caller no status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4585)]
        void ClearLastInk();
        /// <summary>
        /// DispIds are not contiguous. Each value must equal the control's own number, and the gaps
        /// must not be filled by guessing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4599)]
        int ClearForeImage();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4600)]
        int LoadForeImageFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4601)]
        int LoadForeImageText([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);
        /// <summary>
        /// The TifG4 variants drop imageType and name the flag withBackground. Otherwise they
        /// mirror SaveImageFile and SaveImageText.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4602)]
        int SaveImageFileTifG4([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int resolution, int withBackground);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4603)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SaveImageTextTifG4(int resolution, int withBackground);
        /// <summary>
        /// The AtTime variants append ltime, a BSTR placed after the other arguments. Its expected
        /// format belongs to the control and is not checked here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4604)]
        int SaveImageFileAtTime([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int imageType, int resolution, int withBackImage, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4605)]
        int SaveImageFileTifG4AtTime([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName, int resolution, int withBackground, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);
        /// <summary>
        /// This follows SaveImageText, with ltime added as the last argument, and it returns a
        /// string rather than a status.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4606)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SaveImageTextAtTime(int imageType, int resolution, int withBackImage, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4607)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string SaveImageTextTifG4AtTime(int resolution, int withBackground, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ltime);
        /// <summary>
        /// maxScale is a single-precision float. The four margin ints follow in left, top, right,
        /// bottom order, and because all four share one type, swapping them at a call site is not
        /// caught.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4608)]
        int DoAdjust(float maxScale, int maginLeft, int maginTop, int maginRight, int maginBottom);
        /// <summary>
        /// Declared void, so a caller cannot learn from the result whether an adjustment was in
        /// effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4609)]
        void CancleAdjust();
        /// <summary>
        /// OpenTablet returns a status while CloseTablet returns nothing, so a caller that needs to
        /// know whether opening worked must check this int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4616)]
        int OpenTablet();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4617)]
        void CloseTablet();
        /// <summary>
        /// The window handle is declared as a 32-bit uint, so a caller converts its handle value to
        /// uint before the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4618)]
        short SetNotifyInitFinished(uint hwnd);
        /// <summary>
        /// The version comes back as a BSTR converted to a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(4628)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetVersion();
        /// <summary>
        /// Properties of the control. Only the stock properties have known DispIds; the control's
        /// own properties have no DispIdAttribute, so their calls are bound by name through IDispatch.
        /// OLE_COLOR values are uint, as AxInkToolNX converts them with GetColorFromOleColor.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-520)]
        short Appearance { get; set; }
        /// <summary>
        /// Color properties are uint values holding an OLE_COLOR. ComAliasName only records the
        /// type-library alias and does not change marshalling.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-501)]
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        uint BackColor { get; set; }
        [System.Runtime.InteropServices.DispId(-504)]
        short BorderStyle { get; set; }
        /// <summary>
        /// bool crosses IDispatch as VARIANT_BOOL, where true is -1 and false is 0. The runtime
        /// converts in both directions.
        /// </summary>
        [System.Runtime.InteropServices.DispId(-514)]
        bool Enabled { get; set; }
        /// <summary>
        /// Like every property below it, InkColor has no DispId.
        /// </summary>
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        uint InkColor { get; set; }
        short InkColorAlpha { get; set; }
        /// <summary>
        /// ShowBackImage, Visibled, UsePenPressure and the other flag-like properties are short
        /// rather than bool. Callers therefore pass numeric values, and no VARIANT_BOOL conversion
        /// applies.
        /// </summary>
        short ShowBackImage { get; set; }
        short Visibled { get; set; }
        short UsePenPressure { get; set; }
        /// <summary>
        /// PenWidth, PenWidthMin and PenWidthMax are independent shorts, and nothing in this
        /// interface keeps them ordered relative to one another.
        /// </summary>
        short PenWidth { get; set; }
        short PenWidthMin { get; set; }
        short PenWidthMax { get; set; }
        short PenKind { get; set; }
        short Spline { get; set; }
        short PacketEnable { get; set; }
        /// <summary>
        /// ScaleW and ScaleH are single-precision floats, matching the maxScale parameter of
        /// DoAdjust.
        /// </summary>
        float ScaleW { get; set; }
        float ScaleH { get; set; }
        /// <summary>
        /// The offsets are 32-bit ints and can be negative.
        /// </summary>
        int OffsetX { get; set; }
        int OffsetY { get; set; }
        /// <summary>
        /// The retry count and interval are shorts, so values outside -32768 to 32767 cannot be
        /// expressed.
        /// </summary>
        short InitRetryNum { get; set; }
        short InitRetryInterval { get; set; }
        short ShowCursor { get; set; }
        /// <summary>
        /// Declared with both get and set, like every other property here.
        /// </summary>
        short TabletStatus { get; set; }
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        uint InitFailedBackColor { get; set; }
        [System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")]
        uint InitFailedTextColor { get; set; }
        short InitFailedTextColorAlpha { get; set; }
        /// <summary>
        /// String properties carry no MarshalAs. In a COM interface a string defaults to BSTR,
        /// which matches the explicit BStr used on method parameters.
        /// </summary>
        string InitFailedText { get; set; }
        string InitFailedTextFontFamily { get; set; }
        short InitFailedTextFontSize { get; set; }
        /// <summary>
        /// The text-area position is given as two ints, left and top, with no matching width or
        /// height property in this interface.
        /// </summary>
        int InitFailedTextAreaLeft { get; set; }
        int InitFailedTextAreaTop { get; set; }
        /// <summary>
        /// Another short flag, set and read like ShowBackImage.
        /// </summary>
        short InitRetryByClick { get; set; }
    }

    /// <summary>
    /// DispInterface _DInkToolNXEvents
    /// </summary>
    [System.Runtime.InteropServices.Guid("0F0D2FED-255D-4821-9F87-8B54E5CF03B5")]
    [System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.ComImport()]
    public interface _DInkToolNXEvents
    {
        /// <summary>
        /// A client that sinks these events implements this interface. The control calls each
        /// member by DispId 1, 2 or 3, so those numbers, not the names, decide which handler runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(1)]
        void evReplayEnd();
        /// <summary>
        /// Takes no arguments and returns nothing, so its matching delegate below has an empty
        /// signature too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(2)]
        void OnPenDown();
        /// <summary>
        /// The three delegates after this interface mirror these members one for one.
        /// ComVisible(false) keeps them from being exposed to COM.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispId(3)]
        void OnPenUp();
    }

    /// <summary>
    /// DispInterface _DInkToolNXEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DInkToolNXEvents_OnPenDownEventHandler();

    /// <summary>
    /// DispInterface _DInkToolNXEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DInkToolNXEvents_OnPenUpEventHandler();

    /// <summary>
    /// DispInterface _DInkToolNXEvents
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _DInkToolNXEvents_evReplayEndEventHandler();
}
#pragma warning restore CS1591
