/*
 * Receives OnBufferedDataChange calls on the _ILMXProxyServerEvents2 interface and passes each
 * one, with all its arguments unchanged, to the delegate stored in m_OnBufferedDataChangeDelegate.
 */
namespace ElleLix.MxAccess
{
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ILMXProxyServerEvents2_SinkHelper : _ILMXProxyServerEvents2
    {
        public _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler m_OnBufferedDataChangeDelegate;

        public int m_dwCookie;

        public void OnBufferedDataChange(int hLMXServerHandle, int phItemHandle, ElleLix.MxAccess.MxDataType mxDataType, object pvItemValue, object pwItemQuality, object pftItemTimeStamp, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pVars)
        {
            // If no delegate is set, the call is dropped and nothing is reported. pVars is passed
            // on by ref, so if the handler assigns a new array, this method's caller sees it.
            if ((this.m_OnBufferedDataChangeDelegate != null))
            {
                this.m_OnBufferedDataChangeDelegate(hLMXServerHandle, phItemHandle, mxDataType, pvItemValue, pwItemQuality, pftItemTimeStamp, ref pVars);
            }
        }

        internal _ILMXProxyServerEvents2_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnBufferedDataChangeDelegate = null;
        }
    }
}
