namespace ElleLix.MxAccess {
    using System.Runtime.InteropServices;

    internal sealed partial class _ILMXProxyServerEvents2_EventProvider {

        /// <summary>
        /// Dispose calls this through reflection. Every sink still in the list is unadvised by its
        /// cookie, then the connection point is released; the next add finds it again through Init.
        /// </summary>
        ~_ILMXProxyServerEvents2_EventProvider() {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint != null) {
                    int helpercount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents2_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents2_SinkHelper)m_aEventSinkHelpers[i];
                        m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                    }
                    if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (System.Exception) {
                // A finalizer must not throw: a server already gone leaves nothing to unadvise.
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }

    internal sealed partial class _ILMXProxyServerEvents_EventProvider {

        /// <summary>
        /// Same as for the buffered provider: the one sink list holds the sinks of all three events,
        /// and each is unadvised before the shared connection point is released.
        /// </summary>
        ~_ILMXProxyServerEvents_EventProvider() {
            System.Threading.Monitor.Enter(this);
            try {
                if (m_ConnectionPoint != null) {
                    int helpercount = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                    }
                    if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (System.Exception) {
                // A finalizer must not throw: a server already gone leaves nothing to unadvise.
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
