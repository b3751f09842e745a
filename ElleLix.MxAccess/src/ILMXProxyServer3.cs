/*
 * Declares ILMXProxyServer3, the third layer of the proxy server's COM interface, which adds
 * AddItem2 on top of ILMXProxyServer2. As in the second layer, every inherited member is listed
 * again with new, in the same order and with the same DispIds, so the vtable slots line up with
 * the COM object. Only the last member is new.
 */
namespace ElleLix.MxAccess
{
    /// <summary>
    /// This GUID is the IID that a cast to ILMXProxyServer3 queries for. Here the attributes appear
    /// in a different order than on the other interfaces, but attribute order has no effect.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.GuidAttribute("57D006B6-F25E-4654-A81E-BCBAFD60FE59")]
    public interface ILMXProxyServer3 : ILMXProxyServer2
    {
        /// <summary>
        /// The first nine members reproduce ILMXProxyServer exactly. They must stay here even
        /// though nothing about them changes, because removing any of them would shift the later
        /// slots and misroute AddItem2 calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        new int Register([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pClientName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
        new void Unregister([System.Runtime.InteropServices.In] int hLMXServerHandle);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        new int AddItem([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strItemDef);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
        new void RemoveItem([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
        new void Advise([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743813)]
        new void UnAdvise([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        /// <summary>
        /// Write again takes UserID after the VARIANT value, while WriteSecured below keeps its
        /// user IDs before the value, matching the base layers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743814)]
        new void Write([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pItemValue, [System.Runtime.InteropServices.In] int UserID);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743815)]
        new void WriteSecured([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem, [System.Runtime.InteropServices.In] int CurrentUserID, [System.Runtime.InteropServices.In] int VerifierUserID, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pItemValue);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743816)]
        new int AuthenticateUser([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string VerifyUser, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string VerifyUserPsw);

        /// <summary>
        /// Repeated from ILMXProxyServer2 with the same DispId so that it keeps the tenth slot,
        /// directly before AddItem2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
        new int ElleLixUserToId([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UserIdGuid);

        /// <summary>
        /// Takes a second BSTR, strItemCtxt, next to the item definition, and returns an int as
        /// AddItem does. Its DispId, 1610874880, is 65536 above ElleLixUserToId's 1610809344, the
        /// same step as between the first two layers. Code that holds only ILMXProxyServer or
        /// ILMXProxyServer2 cannot reach this method. It must cast to ILMXProxyServer3, which
        /// throws InvalidCastException if the object lacks this IID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610874880)]
        int AddItem2([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strItemDef, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strItemCtxt);
    }
}
