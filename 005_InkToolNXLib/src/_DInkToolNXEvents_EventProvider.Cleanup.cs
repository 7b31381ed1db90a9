namespace InkToolNXLib {
    using System;
    using System.Runtime.InteropServices;
    
    
    internal sealed partial class _DInkToolNXEvents_EventProvider {
        
        /// <summary>
        /// Unadvises every sink still listed and releases the connection point. Called by Dispose
        /// and by the finaliser; after it, the next add connects again through Init.
        /// </summary>
        private void Cleanup() {
            lock (this) {
                try {
                    if ((this.m_ConnectionPoint != null)) {
                        foreach (_DInkToolNXEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    }
                }
                catch (Exception) {
                    // The control may already be gone; there is nothing left to release then.
                }
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
        
        ~_DInkToolNXEvents_EventProvider() {
            Cleanup();
        }
    }
}
