namespace InkFepNDLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    // ************************************************************************
    //  Description starts ...
    // ------------------------------------------------------------------------
    //  Summary:
    //      This is a helper class for raising events implemented on _DInkFepNDEvents_Event interface.
    //  ------------------------------------------------------------------------
    //  Details:
    //      This class allows the concrete class (which implements corresponding coclasses)
    //      to raise events of the _DInkFepNDEvents_Event source interface. Users can use this class instead
    //      of directly releasing on IConnectionPoints. Using this helper class will allow users to use
    //      Add/RemoveEventHandler directly on the events defined on this _DInkFepNDEvents_Event object.
    //
    //      Users will have to instantiate this object in the constructor of the coclass.
    //      Make sure that this class is disposed off appropriately by calling it Dispose function.
    //
    //      NOTE: This code holds instances for a long time in the m_aEventSinkHelpers. This can raise
    //              a 'bloating' problem if these instances are finalized too late.
    // ************************************************************************
    internal sealed partial class _DInkFepNDEvents_EventProvider
        : _DInkFepNDEvents_Event
        , IDisposable
    {
        private IConnectionPointContainer    m_ConnectionPointContainer;
        /// <summary>
        /// Null together with m_ConnectionPoint before the first add and after the last listener is
        /// removed; Init rebuilds both.
        /// </summary>
        private ArrayList                    m_aEventSinkHelpers;
        private IConnectionPoint             m_ConnectionPoint;

        // ************************************************************************
        //  Init function must be called in all functions in which you are about
        //  the fire events or access the m_ConnectionPoint or m_aEventSinkHelpers
        //  member variable of this class.
        //
        //  This method initializes the private variables.
        // ************************************************************************
        void Init()
        {
            IConnectionPoint tmpConnectionPoint = null;
            // Interface identifier of the event source interface whose connection point is
            // requested.
            Guid tmpIID = new Guid(new byte[] { 0xa2, 0x79, 0xc6, 0x7b, 0xec, 0xfa, 0x60, 0x4e, 0x93, 0xeb, 0x74, 0xf8, 0x2f, 0x18, 0xb8, 0x0c });

            // The connection point is looked up on the first add after construction or after a
            // full release, not in the constructor.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmpIID, out tmpConnectionPoint);
            m_ConnectionPoint = tmpConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        // ************************************************************************
        //  Events implemented on the _DInkFepNDEvents_Event interface ...
        // ************************************************************************
        public event _DInkFepNDEvents_OnIncrementalRecogEventHandler OnIncrementalRecog
        {
            add
            {
                // Both events share one list and one connection point, so every add and remove
                // takes the same lock.
                lock (this)
                {
                    _DInkFepNDEvents_SinkHelper tmpSinkHelper;
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    tmpSinkHelper = new _DInkFepNDEvents_SinkHelper();
                    int cookie = 0;
                    // Advise runs before the helper is listed, so if it throws, nothing is tracked
                    // and no cookie is kept.
                    m_ConnectionPoint.Advise(tmpSinkHelper, out cookie);
                    // The cookie is the only handle Unadvise accepts for this helper.
                    tmpSinkHelper.m_dwCookie = cookie;
                    // Each helper carries exactly one handler, and its other delegate field stays
                    // null.
                    tmpSinkHelper.m_OnIncrementalRecogDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    // Null means no listener is registered, so removing does nothing.
                    if (m_aEventSinkHelpers != null)
                    {
                        _DInkFepNDEvents_SinkHelper tmpSinkHelper;
                        int i = 0,
                            n = m_aEventSinkHelpers.Count;

                        while (i < n)
                        {
                            tmpSinkHelper = (_DInkFepNDEvents_SinkHelper)m_aEventSinkHelpers[i];
                            // Helpers for the other event have a null field here and are skipped.
                            // A handler added twice has two helpers and needs two removes.
                            if (tmpSinkHelper.m_OnIncrementalRecogDelegate != null && tmpSinkHelper.m_OnIncrementalRecogDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(i);
                                m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                                // n is the count before RemoveAt, so 1 means the list is now
                                // empty.
                                if (n == 1)
                                {   // if this is the last element in the list, then this object
                                    // can be freed ... (to help break the cycle)
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                // Only the first match is removed, since after RemoveAt the
                                // indexes shift and n is stale.
                                break;  // !!! exit the while loop
                            }
                            i++;
                        }
                    }
                }
            }
        }

        public event _DInkFepNDEvents_TestDestroyEventHandler TestDestroy
        {
            add
            {
                lock (this)
                {
                    _DInkFepNDEvents_SinkHelper tmpSinkHelper;
                    // This uses the same setup and lock as OnIncrementalRecog, and the listener
                    // list is shared with it.
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    tmpSinkHelper = new _DInkFepNDEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(tmpSinkHelper, out cookie);
                    tmpSinkHelper.m_dwCookie = cookie;
                    tmpSinkHelper.m_TestDestroyDelegate = value;
                    m_aEventSinkHelpers.Add(tmpSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        _DInkFepNDEvents_SinkHelper tmpSinkHelper;
                        int i = 0,
                            n = m_aEventSinkHelpers.Count;

                        while (i < n)
                        {
                            tmpSinkHelper = (_DInkFepNDEvents_SinkHelper)m_aEventSinkHelpers[i];
                            // This matches only TestDestroy handlers; OnIncrementalRecog helpers
                            // in the same list have a null field here.
                            if (tmpSinkHelper.m_TestDestroyDelegate != null && tmpSinkHelper.m_TestDestroyDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(i);
                                m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                                // As above, n == 1 means the shared list held only this helper and
                                // is now empty.
                                if (n == 1)
                                {   // if this is the last element in the list, then this object
                                    // can be freed ... (to help break the cycle)
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;  // !!! exit the while loop
                            }
                            i++;
                        }
                    }
                }
            }
        }

        public _DInkFepNDEvents_EventProvider(object conPtrCon)
        {
            // The cast throws InvalidCastException if the object is not a connection point
            // container. No connection is made here.
            m_ConnectionPointContainer = (IConnectionPointContainer)conPtrCon;
        }

        public void Dispose()
        {
            Cleanup();  // This object cleans itself up ...
            GC.SuppressFinalize(this);
        }
    }
}
