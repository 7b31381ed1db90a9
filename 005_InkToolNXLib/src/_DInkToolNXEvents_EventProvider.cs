/*
 * Bridges COM connection-point events from a source object to .NET delegates for three events:
 * replay end, pen down and pen up. The constructor keeps the source as a connection point
 * container, and the first add on any event calls Init to find the connection point and create the
 * shared helper list. Each add creates its own sink helper, advises it and stores its cookie and
 * delegate. Each remove unadvises the first matching helper. When the last helper goes, the
 * connection point is released and both fields are nulled, so a later add starts over with Init;
 * every add and remove locks on the instance.
 */
namespace InkToolNXLib {
    using System;
    using System.Runtime.InteropServices;
    
    
    internal sealed partial class _DInkToolNXEvents_EventProvider : _DInkToolNXEvents_Event, IDisposable {
        
        /// <summary>
        /// Set once by the constructor and kept for the instance's lifetime; Init queries it again
        /// each time the connection point has been released.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// One sink helper per subscription across all three events; null before the first add and
        /// again after the last remove, which makes remove do nothing in those states.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means Init must run before the next Advise; this field and the helper list are set
        /// together in Init and cleared together on the last remove.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Identifies the event interface whose connection point is requested; the same
            // identifier serves all three events.
            System.Guid g = new System.Guid(new byte[] {
                        237,
                        47,
                        13,
                        15,
                        93,
                        37,
                        33,
                        72,
                        159,
                        135,
                        139,
                        84,
                        229,
                        207,
                        3,
                        181});
            // A failed lookup surfaces as an exception from the COM call, leaving the connection
            // point null so the next add runs Init again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            // A fresh list is made here, so no helper from an earlier connection is carried over.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        public event _DInkToolNXEvents_evReplayEndEventHandler evReplayEnd {
            add {
                lock (this) {
                    if ((this.m_ConnectionPoint == null)) {
                        Init();
                    }
                    // Every add gets its own helper and its own Advise call, so subscribing the
                    // same delegate twice yields two cookies and two entries.
                    _DInkToolNXEvents_SinkHelper sinkHelper = new _DInkToolNXEvents_SinkHelper();
                    int cookie = 0;
                    this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    // The cookie is kept on the helper because Unadvise in remove needs it to
                    // detach this exact subscription.
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_evReplayEndDelegate = value;
                    // Added only after Advise returns, so an Advise that throws leaves no entry to
                    // unadvise later.
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
            }
            remove {
                lock (this) {
                    // Null when nothing is subscribed, so removing a handler before any add, or
                    // after the last remove, has no effect.
                    if ((this.m_aEventSinkHelpers != null)) {
                        int cnt = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (; index < cnt; index = (index + 1)) {
                            _DInkToolNXEvents_SinkHelper sinkHelper = ((_DInkToolNXEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Helpers for other events have this delegate null and are skipped;
                            // only the first match is removed, so one of two identical
                            // subscriptions stays.
                            if (((sinkHelper.m_evReplayEndDelegate != null) 
                                        && sinkHelper.m_evReplayEndDelegate.Equals(value))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // cnt is the count before RemoveAt, so 1 means the list is now
                                // empty; with one OnPenDown handler subscribed, removing it takes
                                // cnt 1 to an empty list and releases the connection point.
                                if ((cnt == 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stopping here matters because RemoveAt shifted the later entries
                                // and cnt is now stale.
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public event _DInkToolNXEvents_OnPenDownEventHandler OnPenDown {
            add {
                lock (this) {
                    if ((this.m_ConnectionPoint == null)) {
                        Init();
                    }
                    // This helper goes into the same list as the other two events' helpers, so an
                    // OnPenDown subscription keeps the connection alive while replay-end handlers
                    // are removed.
                    _DInkToolNXEvents_SinkHelper sinkHelper = new _DInkToolNXEvents_SinkHelper();
                    int cookie = 0;
                    this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    sinkHelper.m_OnPenDownDelegate = value;
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
            }
            remove {
                lock (this) {
                    if ((this.m_aEventSinkHelpers != null)) {
                        int cnt = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (; index < cnt; index = (index + 1)) {
                            _DInkToolNXEvents_SinkHelper sinkHelper = ((_DInkToolNXEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((sinkHelper.m_OnPenDownDelegate != null) 
                                        && sinkHelper.m_OnPenDownDelegate.Equals(value))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                // Because cnt counts helpers of all three events, the connection
                                // is kept while any handler of another event remains.
                                if ((cnt == 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public event _DInkToolNXEvents_OnPenUpEventHandler OnPenUp {
            add {
                lock (this) {
                    if ((this.m_ConnectionPoint == null)) {
                        Init();
                    }
                    _DInkToolNXEvents_SinkHelper sinkHelper = new _DInkToolNXEvents_SinkHelper();
                    int cookie = 0;
                    this.m_ConnectionPoint.Advise(sinkHelper, out cookie);
                    sinkHelper.m_dwCookie = cookie;
                    // Only the pen-up delegate is set, so this helper serves just this one handler
                    // of one event.
                    sinkHelper.m_OnPenUpDelegate = value;
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
            }
            remove {
                lock (this) {
                    if ((this.m_aEventSinkHelpers != null)) {
                        int cnt = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        for (; index < cnt; index = (index + 1)) {
                            _DInkToolNXEvents_SinkHelper sinkHelper = ((_DInkToolNXEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((sinkHelper.m_OnPenUpDelegate != null) 
                                        && sinkHelper.m_OnPenUpDelegate.Equals(value))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                if ((cnt == 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only stores the container; no connection is made until the first handler is added.
        /// </summary>
        public _DInkToolNXEvents_EventProvider(object container) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// SuppressFinalize after Cleanup means the runtime will not call this object's finalizer
        /// afterwards.
        /// </summary>
        public void Dispose() {
            Cleanup();
            System.GC.SuppressFinalize(this);
        }
    }
}
