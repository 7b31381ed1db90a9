namespace InkFepNDLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the recogniser: the dispatch interface and its events under one type,
    /// so that new InkFepND() creates InkFepNDClass.
    /// </summary>
    [ComImportAttribute()]
    [GuidAttribute("84E1ED1F-87A0-4399-884B-EE2EA90C48D3")]
    [CoClassAttribute(typeof(InkFepNDClass))]
    public interface InkFepND : _DInkFepND, _DInkFepNDEvents_Event
    {
    }

    /// <summary>
    /// Managed events of _DInkFepNDEvents. Adding a handler goes through
    /// _DInkFepNDEvents_EventProvider, which advises a sink on the control's connection point.
    /// </summary>
    [ComEventInterfaceAttribute(typeof(_DInkFepNDEvents), typeof(_DInkFepNDEvents_EventProvider))]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComVisibleAttribute(false)]
    public interface _DInkFepNDEvents_Event
    {
        event _DInkFepNDEvents_OnIncrementalRecogEventHandler OnIncrementalRecog;

        event _DInkFepNDEvents_TestDestroyEventHandler TestDestroy;
    }
}
