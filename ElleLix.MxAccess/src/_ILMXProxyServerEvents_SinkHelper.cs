/*
 * Receives the three _ILMXProxyServerEvents callbacks, OperationComplete, OnWriteComplete and
 * OnDataChange, and forwards each one to its own public delegate field. The fields are
 * independent, so one handler can be set without the others. A new sink starts with every delegate
 * null and m_dwCookie at 0, and any callback that arrives before its delegate is assigned is
 * discarded.
 */
namespace ElleLix.MxAccess
{
    /// <summary>
    /// ClassInterfaceType.None stops the runtime from generating a class interface, so COM sees
    /// this sink only through _ILMXProxyServerEvents.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ILMXProxyServerEvents_SinkHelper : _ILMXProxyServerEvents
    {
        public _ILMXProxyServerEvents_OperationCompleteEventHandler m_OperationCompleteDelegate;

        public _ILMXProxyServerEvents_OnWriteCompleteEventHandler m_OnWriteCompleteDelegate;

        public _ILMXProxyServerEvents_OnDataChangeEventHandler m_OnDataChangeDelegate;

        public int m_dwCookie;

        public void OperationComplete(int hLMXServerHandle, int phItemHandle, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pMxStatus)
        {
            if ((this.m_OperationCompleteDelegate != null))
            {
                // pMxStatus is passed by ref, so an array the handler assigns replaces the
                // caller's reference. OnWriteComplete below follows the same pattern.
                this.m_OperationCompleteDelegate(hLMXServerHandle, phItemHandle, ref pMxStatus);
            }
        }

        public void OnWriteComplete(int hLMXServerHandle, int phItemHandle, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pMxStatus)
        {
            if ((this.m_OnWriteCompleteDelegate != null))
            {
                this.m_OnWriteCompleteDelegate(hLMXServerHandle, phItemHandle, ref pMxStatus);
            }
        }

        /// <summary>
        /// Unlike OnBufferedDataChange, this callback receives the quality as an int rather than a
        /// VARIANT object, while the value and timestamp are still objects.
        /// </summary>
        public void OnDataChange(int hLMXServerHandle, int phItemHandle, object pvItemValue, int pwItemQuality, object pftItemTimeStamp, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pMxStatus)
        {
            if ((this.m_OnDataChangeDelegate != null))
            {
                this.m_OnDataChangeDelegate(hLMXServerHandle, phItemHandle, pvItemValue, pwItemQuality, pftItemTimeStamp, ref pMxStatus);
            }
        }

        internal _ILMXProxyServerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OperationCompleteDelegate = null;
            this.m_OnWriteCompleteDelegate = null;
            this.m_OnDataChangeDelegate = null;
        }
    }
}
