namespace InkFepNDLib
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _DInkFepNDEvents_EventProvider
    {
        // ************************************************************************
        //  Unadvises every sink still listed and releases the connection point.
        //  Called by Dispose and by the finaliser; the next add connects again
        //  through Init.
        // ************************************************************************
        void Cleanup()
        {
            lock (this)
            {
                try
                {
                    if (m_ConnectionPoint != null)
                    {
                        foreach (_DInkFepNDEvents_SinkHelper tmpSinkHelper in m_aEventSinkHelpers)
                        {
                            m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                    // The control may already be gone; there is nothing left to release then.
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }

        ~_DInkFepNDEvents_EventProvider()
        {
            Cleanup();
        }
    }
}
