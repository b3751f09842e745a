/*
 * Bridges COM connection-point events from a connection-point container to .NET events.
 * Subscribing to an event finds the connection point on first use, creates a new sink helper,
 * advises it, and keeps the helper and its cookie in a list. Unsubscribing unadvises the first
 * helper holding an equal delegate. When the last helper goes, the connection point is released
 * and both the point and the list are set to null, so the next subscription starts over. Add and
 * remove lock on the provider instance, which serializes them per provider.
 */
namespace ElleLix.MxAccess {
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;

    internal sealed partial class _ILMXProxyServerEvents2_EventProvider : ElleLix.MxAccess._ILMXProxyServerEvents2_Event, System.IDisposable {

        /// <summary>
        /// Set once by the constructor and used by Init to look up the connection point.
        /// </summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per subscription made through add, in the order they were added;
        /// null before the first add and after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value is the signal that Init must run on the next add.
        /// </summary>
        private UCOMIConnectionPoint m_ConnectionPoint;
        private void Init() {
			UCOMIConnectionPoint tempConnectionPoint = null;
			// The GUID of the events interface selects which of the container's connection points
			// is returned.
			Guid TmpGUID = typeof(_ILMXProxyServerEvents2).GUID;

            m_ConnectionPointContainer.FindConnectionPoint(ref TmpGUID, out tempConnectionPoint);

            m_ConnectionPoint = tempConnectionPoint;
            // Each Init starts with an empty list, so no helper from before the last release is
            // carried over.
            m_aEventSinkHelpers = new ArrayList();
        }

        public event _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler OnBufferedDataChange {
            add {
                lock (this) {
                    if (m_ConnectionPoint == null)
                        Init();
                    // Each added handler gets its own helper and its own advise, so adding the
                    // same delegate twice gives two cookies and two entries.
                    _ILMXProxyServerEvents2_SinkHelper tempSinkHelper = new _ILMXProxyServerEvents2_SinkHelper();
                    int cookie = 0;
                    // The cookie returned here is the only handle Unadvise accepts later, so it is
                    // stored on the helper.
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_OnBufferedDataChangeDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove {
                lock (this) {
                    // The count is taken before RemoveAt. A value of 1 means the list has just
                    // become empty. With no list yet, or none since the last sink went, there is
                    // nothing to remove.
                    int helpercount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents2_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents2_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate Equals compares target and method, so a handler built again
                        // from the same method and target still matches the one that was added.
                        if ((tempSinkHelper.m_OnBufferedDataChangeDelegate != null) && (tempSinkHelper.m_OnBufferedDataChangeDelegate.Equals(value))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            // Example: with two helpers, removing one sees helpercount 2 and keeps
                            // the point; removing the other sees 1, releases the point and clears
                            // both fields.
                            if (helpercount == 1) {
                                if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match, so only one of two identical
                            // subscriptions is removed per call.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A container that does not support the interface makes this cast throw
        /// InvalidCastException; a null passes here and only fails with NullReferenceException when
        /// Init runs on the first add.
        /// </summary>
        public _ILMXProxyServerEvents2_EventProvider(object pContainer) {
            m_ConnectionPointContainer = (UCOMIConnectionPointContainer)pContainer;
        }

        public void Dispose() {
            // Runs the type's non-public Finalize through reflection so that finalizer work
            // happens now rather than at collection.
            GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            // Stops the garbage collector from running that finalizer a second time.
            System.GC.SuppressFinalize(this);
        }
    }

    internal sealed partial class _ILMXProxyServerEvents_EventProvider : ElleLix.MxAccess._ILMXProxyServerEvents_Event, System.IDisposable {

        private UCOMIConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One list is shared by all three events, so its count covers subscriptions to every event
        /// of this provider.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private UCOMIConnectionPoint m_ConnectionPoint;
        private void Init() {
			UCOMIConnectionPoint tempConnectionPoint = null;
			// This provider's connection point is chosen by a different interface GUID than the
			// first provider's.
			Guid TmpGUID = typeof(_ILMXProxyServerEvents).GUID;

            m_ConnectionPointContainer.FindConnectionPoint(ref TmpGUID, out tempConnectionPoint);

            m_ConnectionPoint = tempConnectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Uses the same lazy Init, advise and cookie steps as the first provider, with the
        /// delegate stored in the OperationComplete slot.
        /// </summary>
        public event _ILMXProxyServerEvents_OperationCompleteEventHandler OperationComplete {
            add {
                lock (this) {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ILMXProxyServerEvents_SinkHelper tempSinkHelper = new _ILMXProxyServerEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_OperationCompleteDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove {
                lock (this) {
                    int helpercount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // A helper created for a different event leaves this slot null, so the
                        // null check skips it before Equals is called.
                        if ((tempSinkHelper.m_OperationCompleteDelegate != null) && (tempSinkHelper.m_OperationCompleteDelegate.Equals(value))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            // Example: with one OperationComplete and one OnDataChange helper,
                            // removing either sees a count of 2 and keeps the point, because the
                            // other event still uses it.
                            if (helpercount == 1) {
                                if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern, with the delegate kept in the OnWriteComplete slot of its
        /// own helper.
        /// </summary>
        public event _ILMXProxyServerEvents_OnWriteCompleteEventHandler OnWriteComplete {
            add {
                lock (this) {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ILMXProxyServerEvents_SinkHelper tempSinkHelper = new _ILMXProxyServerEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_OnWriteCompleteDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove {
                lock (this) {
                    int helpercount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if ((tempSinkHelper.m_OnWriteCompleteDelegate != null) && (tempSinkHelper.m_OnWriteCompleteDelegate.Equals(value))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if (helpercount == 1) {
                                if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern, with the delegate kept in the OnDataChange slot of its own
        /// helper.
        /// </summary>
        public event _ILMXProxyServerEvents_OnDataChangeEventHandler OnDataChange {
            add {
                lock (this) {
                    if (m_ConnectionPoint == null)
                        Init();
                    _ILMXProxyServerEvents_SinkHelper tempSinkHelper = new _ILMXProxyServerEvents_SinkHelper();
                    int cookie = 0;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_OnDataChangeDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove {
                lock (this) {
                    int helpercount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                    for (int i = 0; i < helpercount; i++) {
                        _ILMXProxyServerEvents_SinkHelper tempSinkHelper = (_ILMXProxyServerEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if ((tempSinkHelper.m_OnDataChangeDelegate != null) && (tempSinkHelper.m_OnDataChangeDelegate.Equals(value))) {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                            if (helpercount == 1) {
                                if (Marshal.IsComObject(m_ConnectionPoint)) Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only stores the container; no connection point is looked up until the first handler is
        /// added.
        /// </summary>
        public _ILMXProxyServerEvents_EventProvider(object pContainer) {
            m_ConnectionPointContainer = (UCOMIConnectionPointContainer)pContainer;
        }

        public void Dispose() {
            // Same reflective Finalize call as in the first provider, followed by
            // SuppressFinalize.
            GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }
}
