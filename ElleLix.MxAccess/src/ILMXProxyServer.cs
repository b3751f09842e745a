/*
 * Declares the COM interfaces that managed code uses to call the proxy server, in two layers.
 * ILMXProxyServer has nine methods, and ILMXProxyServer2 inherits it and adds ElleLixUserToId.
 * Register is the only method that takes no handle. Every other method takes an int named
 * hLMXServerHandle first, and RemoveItem, Advise, UnAdvise, Write and WriteSecured also take an
 * int hItem. Strings cross as BSTRs and item values as VARIANTs. COM interop does not merge a base
 * interface's slots into a derived one, so ILMXProxyServer2 repeats the whole base member list
 * with new, in the same order, before its own addition.
 */
namespace ElleLix.MxAccess
{
    /// <summary>
    /// ComImport with this GUID makes the runtime treat the interface as an existing COM interface
    /// with that IID. Casting a COM object to ILMXProxyServer performs a QueryInterface for it, so
    /// the GUID must not change. FDual with FDispatchable marks the interface as dual: it can be
    /// called through its vtable or through IDispatch by DispId.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("CCE67FB7-EAFD-4367-9212-617043BF126D")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface ILMXProxyServer
    {
        /// <summary>
        /// InternalCall means the method has no managed body, and the runtime routes the call to
        /// the COM object. No method here has PreserveSig, so a failing HRESULT from the server is
        /// thrown as an exception, usually a COMException, rather than returned. pClientName goes
        /// over as a BSTR, and the int result comes back as the return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743808)]
        int Register([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pClientName);

        /// <summary>
        /// Each DispId is the number IDispatch callers use to pick a method, so it must stay paired
        /// with the same method in every layer that redeclares it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743809)]
        void Unregister([System.Runtime.InteropServices.In] int hLMXServerHandle);

        /// <summary>
        /// strItemDef is marshaled as a BSTR. The int that AddItem returns has the same type as the
        /// hItem parameter taken by the item methods below it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743810)]
        int AddItem([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string strItemDef);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743811)]
        void RemoveItem([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        /// <summary>
        /// Advise and UnAdvise take the same handle pair and return nothing. Their DispIds, like
        /// all of the base block, rise by one per method in declaration order.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743812)]
        void Advise([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743813)]
        void UnAdvise([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem);

        /// <summary>
        /// MarshalAs Struct sends pItemValue as a VARIANT whose type follows the object's runtime
        /// type; for example, a boxed int travels as VT_I4 and a string as VT_BSTR. UserID comes
        /// after the value here, but WriteSecured puts its user IDs before the value. Because the
        /// value is object, a call with swapped arguments still compiles when the value is an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743814)]
        void Write([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pItemValue, [System.Runtime.InteropServices.In] int UserID);

        /// <summary>
        /// Takes two separate user IDs, CurrentUserID then VerifierUserID, ahead of the VARIANT
        /// value. The ints are positional, so swapping them compiles without complaint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743815)]
        void WriteSecured([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] int hItem, [System.Runtime.InteropServices.In] int CurrentUserID, [System.Runtime.InteropServices.In] int VerifierUserID, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pItemValue);

        /// <summary>
        /// Both the user name and the password are passed as BSTRs, and an int comes back as the
        /// return value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610743816)]
        int AuthenticateUser([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string VerifyUser, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string VerifyUserPsw);
    }

    /// <summary>
    /// ILMXProxyServer2 has its own GUID, so a cast to it queries a different IID than a cast to
    /// ILMXProxyServer. An object that supports only the base interface fails that cast with
    /// InvalidCastException.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("020A8A87-69C5-497F-A893-B629E669FBFF")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDual | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    public interface ILMXProxyServer2 : ILMXProxyServer
    {
        /// <summary>
        /// Each redeclared member's position in this list sets its vtable slot. Moving, dropping or
        /// inserting one ahead of the others would send calls to the wrong method on the COM
        /// object.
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
        /// ElleLixUserToId is the one member this layer adds, and it takes the slot after
        /// AuthenticateUser. Its DispId, 1610809344, is 65536 above Register's 1610743808, which
        /// sets it apart from the inherited block. UserIdGuid is passed as a BSTR string, not a
        /// System.Guid, and the method returns an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1610809344)]
        int ElleLixUserToId([System.Runtime.InteropServices.In] int hLMXServerHandle, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string UserIdGuid);
    }
}
