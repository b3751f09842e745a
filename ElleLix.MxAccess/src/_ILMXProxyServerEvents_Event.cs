namespace ElleLix.MxAccess
{
    /// <summary>
    /// Event interface for the source dispinterface _ILMXProxyServerEvents. The runtime reads the
    /// ComEventInterface attribute to create _ILMXProxyServerEvents_EventProvider with the server
    /// object as its connection point container, and forwards add and remove of these events to it.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(ElleLix.MxAccess._ILMXProxyServerEvents), typeof(ElleLix.MxAccess._ILMXProxyServerEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public interface _ILMXProxyServerEvents_Event
    {
        event ElleLix.MxAccess._ILMXProxyServerEvents_OnDataChangeEventHandler OnDataChange;

        event ElleLix.MxAccess._ILMXProxyServerEvents_OnWriteCompleteEventHandler OnWriteComplete;

        event ElleLix.MxAccess._ILMXProxyServerEvents_OperationCompleteEventHandler OperationComplete;
    }

    /// <summary>
    /// Same parameters as _ILMXProxyServerEvents.OnDataChange (DispId 1); the sink helper passes
    /// them through unchanged.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILMXProxyServerEvents_OnDataChangeEventHandler(int hLMXServerHandle, int phItemHandle, object pvItemValue, int pwItemQuality, object pftItemTimeStamp, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pVars);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILMXProxyServerEvents_OnWriteCompleteEventHandler(int hLMXServerHandle, int phItemHandle, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pVars);

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public delegate void _ILMXProxyServerEvents_OperationCompleteEventHandler(int hLMXServerHandle, int phItemHandle, ref ElleLix.MxAccess.MXSTATUS_PROXY[] pVars);
}
