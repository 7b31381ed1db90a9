namespace InkToolNXLib {
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the ink control: the dispatch interface and its events under one type,
    /// so that new InkToolNX() creates InkToolNXClass.
    /// </summary>
    [ComImport()]
    [Guid("35C7110C-D327-41F5-B06A-16343A026D8C")]
    [CoClass(typeof(InkToolNXClass))]
    public interface InkToolNX : _DInkToolNX, _DInkToolNXEvents_Event {
    }

    /// <summary>
    /// Managed events of _DInkToolNXEvents. Adding a handler goes through
    /// _DInkToolNXEvents_EventProvider, which advises a sink on the control's connection point.
    /// </summary>
    [ComEventInterface(typeof(_DInkToolNXEvents), typeof(_DInkToolNXEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(false)]
    public interface _DInkToolNXEvents_Event {
        event _DInkToolNXEvents_evReplayEndEventHandler evReplayEnd;
        event _DInkToolNXEvents_OnPenDownEventHandler OnPenDown;
        event _DInkToolNXEvents_OnPenUpEventHandler OnPenUp;
    }
}
