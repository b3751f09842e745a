namespace ElleLix.MxAccess
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Second source dispinterface of the server, for buffered items. As with
    /// _ILMXProxyServerEvents, the server calls it by DispId, and its GUID is the one
    /// _ILMXProxyServerEvents2_EventProvider asks the connection point container for.
    /// </summary>
    [ComImport,
    Guid("C70A6FC4-09EF-4F31-8874-A049FEE87A95"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ILMXProxyServerEvents2
    {
        /// <summary>
        /// Value, quality and timestamp all arrive as VARIANTs; mxDataType tells how to read the
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig, DispId(1)]
        void OnBufferedDataChange([In] int hLMXServerHandle, [In] int phItemHandle, [In] MxDataType mxDataType, [In, MarshalAs(UnmanagedType.Struct)] object pvItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pwItemQuality, [In, MarshalAs(UnmanagedType.Struct)] object pftItemTimeStamp, [In] ref MXSTATUS_PROXY[] pVars);
    }

    /// <summary>
    /// Event interface for _ILMXProxyServerEvents2, served by _ILMXProxyServerEvents2_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_ILMXProxyServerEvents2), typeof(_ILMXProxyServerEvents2_EventProvider)),
    TypeLibType(TypeLibTypeFlags.FHidden),
    ComVisible(false)]
    public interface _ILMXProxyServerEvents2_Event
    {
        event _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler OnBufferedDataChange;
    }

    [ComVisible(false)]
    public delegate void _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler(int hLMXServerHandle, int phItemHandle, MxDataType mxDataType, object pvItemValue, object pwItemQuality, object pftItemTimeStamp, ref MXSTATUS_PROXY[] pVars);
}
