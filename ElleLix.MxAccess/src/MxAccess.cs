/*
 * Declares the managed COM interop types through which .NET code creates a COM server object,
 * calls it and receives its callbacks. LMXProxyServerClass has no managed bodies; the runtime
 * forwards each extern member to the COM object, and the interfaces describe the same calls by
 * dispatch id and vtable order. Every call after Register takes an int hLMXServerHandle first, and
 * most also take an int hItem. Callbacks arrive as events carrying those same handles plus an
 * array of MXSTATUS_PROXY. The enums and the two status structs give the integer codes and memory
 * layouts that both sides exchange.
 */
namespace ElleLix.MxAccess
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    #region Missing .Net Interop for LMXProxy.dll
    /// <summary>
    /// ComImport with this Guid makes new LMXProxyServerClass() ask COM to create the object for
    /// that class id, so the Guid must not change. ClassInterfaceType.None stops the runtime from
    /// generating a class interface. ComSourceInterfaces names the two outgoing interfaces whose
    /// callbacks feed the events declared at the end of the class.
    /// </summary>
    [ComImport(),
    ClassInterface(ClassInterfaceType.None),
    TypeLibType(TypeLibTypeFlags.FCanCreate),
    Guid("C30B52F5-2CB5-4760-AF0A-3A344A7EB5DC"),
    ComSourceInterfaces(
        typeof(ElleLix.MxAccess._ILMXProxyServerEvents),
        typeof(ElleLix.MxAccess._ILMXProxyServerEvents2))]
    public class LMXProxyServerClass :
        ILMXProxyServer5,
        LMXProxyServer,
        _ILMXProxyServerEvents_Event,
        _ILMXProxyServerEvents2_Event
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime means the runtime supplies the body and routes
        /// the call into the COM object. Because this is a public method, it also implements the
        /// matching member of every interface the class lists. Register is the only call here that
        /// takes no hLMXServerHandle, and it returns an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020000)]
        public virtual extern int Register([In, MarshalAs(UnmanagedType.BStr)] string pClientName);
        /// <summary>
        /// Unregister takes the same int type that Register returns, which makes it the counterpart
        /// of Register.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020001)]
        public virtual extern void Unregister([In] int hLMXServerHandle);
        /// <summary>
        /// The string is marshaled as a BSTR. The int result has the same type as the hItem
        /// argument taken by RemoveItem, Advise, Write and the other item calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020002)]
        public virtual extern int AddItem([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020003)]
        public virtual extern void RemoveItem([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020004)]
        public virtual extern void Advise([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020005)]
        public virtual extern void UnAdvise([In] int hLMXServerHandle, [In] int hItem);
        /// <summary>
        /// MarshalAs(UnmanagedType.Struct) on an object passes a VARIANT whose type follows the
        /// managed value. For example, an int becomes VT_I4, a double becomes VT_R8 and a string
        /// becomes VT_BSTR, so the caller picks the wire type by choosing the boxed type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020006)]
        public virtual extern void Write([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In] int UserID);
        /// <summary>
        /// The argument order differs from Write. Here the two user ids come before the value,
        /// while Write puts the value before UserID, so swapping the calls needs the arguments
        /// reordered.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020007)]
        public virtual extern void WriteSecured([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue);
        /// <summary>
        /// Both credentials travel as BSTRs, and the call returns an int. That int has the same
        /// type as the user id arguments that Write and WriteSecured take.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020008)]
        public virtual extern int AuthenticateUser([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUser, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUserPsw);
        /// <summary>
        /// The DispIds must equal those in the server's type library, because late-bound callers
        /// invoke members by these numbers. The class and each interface repeat identical values
        /// for the same member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60030000)]
        public virtual extern int ElleLixUserToId([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string UserIdGuid);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60040000)]
        public virtual extern int AddItem2([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef, [In, MarshalAs(UnmanagedType.BStr)] string strItemCtxt);
        /// <summary>
        /// pItemTime is a second VARIANT next to the value; a managed DateTime passed here is
        /// marshaled as VT_DATE.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050000)]
        public virtual extern void Write2([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime, [In] int UserID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050001)]
        public virtual extern void WriteSecured2([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime);
        /// <summary>
        /// The callee fills the out MxStatus. The runtime copies it back using that struct's
        /// sequential, 4-byte-packed layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050002)]
        public virtual extern void Suspend([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050003)]
        public virtual extern void Activate([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050004)]
        public virtual extern void AdviseSupervisory([In] int hLMXServerHandle, [In] int hItem);
        /// <summary>
        /// Items added here pair with the OnBufferedDataChange event, which belongs to the second
        /// source interface named in ComSourceInterfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60060000)]
        public virtual extern int AddBufferedItem([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef, [In, MarshalAs(UnmanagedType.BStr)] string strItemCtxt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60060001)]
        public virtual extern void SetBufferedUpdateInterval([In] int hLMXServerHandle, [In] int lUpdateInterval);
        // The events of the two source interfaces. The runtime serves each through the provider
        // that the event interface's ComEventInterface attribute names.
        public virtual extern event _ILMXProxyServerEvents_OnDataChangeEventHandler OnDataChange;
        public virtual extern event _ILMXProxyServerEvents_OnWriteCompleteEventHandler OnWriteComplete;
        public virtual extern event _ILMXProxyServerEvents_OperationCompleteEventHandler OperationComplete;
        /// <summary>
        /// This event is the only one here from _ILMXProxyServerEvents2; the other three come from
        /// _ILMXProxyServerEvents.
        /// </summary>
        public virtual extern event _ILMXProxyServerEvents2_OnBufferedDataChangeEventHandler OnBufferedDataChange;
    }

    /// <summary>
    /// With no InterfaceType attribute, a ComImport interface defaults to dual, so callers may bind
    /// by vtable slot. COM interop does not place base-interface members in a derived interface's
    /// vtable, which is why every inherited method is redeclared here in slot order. Reordering or
    /// dropping a line would shift the slots and send calls to the wrong method.
    /// </summary>
    [ComImport,
    TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
    Guid("ECEFF506-A752-46E3-9E31-0A8E257C9926")]
    public interface ILMXProxyServer5 : ILMXProxyServer4
    {
        /// <summary>
        /// Declaration order from here down fixes the vtable slots and must follow the server's
        /// interface definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020000)]
        int Register([In, MarshalAs(UnmanagedType.BStr)] string pClientName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020001)]
        void Unregister([In] int hLMXServerHandle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020002)]
        int AddItem([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020003)]
        void RemoveItem([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020004)]
        void Advise([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020005)]
        void UnAdvise([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020006)]
        void Write([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In] int UserID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020007)]
        void WriteSecured([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020008)]
        int AuthenticateUser([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUser, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUserPsw);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60030000)]
        int ElleLixUserToId([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string UserIdGuid);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60040000)]
        int AddItem2([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef, [In, MarshalAs(UnmanagedType.BStr)] string strItemCtxt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050000)]
        void Write2([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime, [In] int UserID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050001)]
        void WriteSecured2([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050002)]
        void Suspend([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050003)]
        void Activate([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050004)]
        void AdviseSupervisory([In] int hLMXServerHandle, [In] int hItem);
        /// <summary>
        /// These two buffered-item members are the difference between this interface and
        /// ILMXProxyServer4, so they must stay last.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60060000)]
        int AddBufferedItem([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef, [In, MarshalAs(UnmanagedType.BStr)] string strItemCtxt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60060001)]
        void SetBufferedUpdateInterval([In] int hLMXServerHandle, [In] int lUpdateInterval);
    }

    /// <summary>
    /// The values are the plain ints exchanged with the server, running from -1 up to 17.
    /// MxDataTypeEND (17) sits one past MxBigString (16), so counting from MxNoData up to but
    /// excluding MxDataTypeEND covers the 17 values 0 to 16.
    /// </summary>
    public enum MxDataType
    {
        MxDataTypeUnknown = -1,
        MxNoData = 0,
        MxBoolean = 1,
        MxInteger = 2,
        MxFloat = 3,
        MxDouble = 4,
        MxString = 5,
        MxTime = 6,
        MxElapsedTime = 7,
        MxReferenceType = 8,
        MxStatusType = 9,
        MxDataTypeEnum = 10,
        MxSecurityClassificationEnum = 11,
        MxDataQualityType = 12,
        MxQualifiedEnum = 13,
        MxQualifiedStruct = 14,
        MxInternationalizedString = 15,
        MxBigString = 16,
        MxDataTypeEND = 17
    }

    /// <summary>
    /// InterfaceIsIDispatch means the server raises these callbacks through IDispatch::Invoke. The
    /// DispIds 1 to 3, not the declaration order, therefore decide which handler runs.
    /// </summary>
    [ComImport,
    Guid("848299B6-DD61-4A0D-A304-3947A564B89C"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
    TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _ILMXProxyServerEvents
    {
        /// <summary>
        /// The value and the timestamp arrive as VARIANTs, and the quality arrives as a plain int.
        /// pVars is a ref array of status records. PreserveSig keeps the signature as written, with
        /// no HRESULT translation.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig, DispId(1)]
        void OnDataChange([In] int hLMXServerHandle, [In] int phItemHandle, [In, MarshalAs(UnmanagedType.Struct)] object pvItemValue, [In] int pwItemQuality, [In, MarshalAs(UnmanagedType.Struct)] object pftItemTimeStamp, [In] ref MXSTATUS_PROXY[] pVars);
        /// <summary>
        /// Unlike OnDataChange, this callback and OperationComplete carry no value or timestamp,
        /// only the two handles and the status array.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig, DispId(2)]
        void OnWriteComplete([In] int hLMXServerHandle, [In] int phItemHandle, [In] ref MXSTATUS_PROXY[] pVars);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), PreserveSig, DispId(3)]
        void OperationComplete([In] int hLMXServerHandle, [In] int phItemHandle, [In] ref MXSTATUS_PROXY[] pVars);
    }

    /// <summary>
    /// The int codes are shared with the server: -1 for unknown, 0 for ok and 1 for pending. The
    /// values from 2 to 8 name a warning and the error categories.
    /// </summary>
    public enum MxStatusCategory
    {
        MxStatusCategoryUnknown = -1,
        MxCategoryOk = 0,
        MxCategoryPending = 1,
        MxCategoryWarning = 2,
        MxCategoryCommunicationError = 3,
        MxCategoryConfigurationError = 4,
        MxCategoryOperationalError = 5,
        MxCategorySecurityError = 6,
        MxCategorySoftwareError = 7,
        MxCategoryOtherError = 8
    }

    /// <summary>
    /// With sequential layout and Pack = 4, success sits at offset 0, followed by 2 padding bytes.
    /// category is at 4, detectedBy at 8 and detail at 12, giving 16 bytes, because each enum is
    /// int-sized. The Guid lets the marshaler identify the struct as a record type when an array of
    /// it crosses as a SAFEARRAY in the event callbacks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("A162D9E4-9019-42F3-A087-79264007E542")]
    public struct MXSTATUS_PROXY
    {
        /// <summary>
        /// success is a 16-bit field. Widening it would move every later offset and corrupt the
        /// records read from the server.
        /// </summary>
        public short success;
        public MxStatusCategory category;
        public MxStatusSource detectedBy;
        public short detail;
    }

    /// <summary>
    /// Redeclares the same methods as ILMXProxyServer5 without the two buffered-item members, in
    /// the same slot order and for the same vtable reason.
    /// </summary>
    [ComImport, Guid("9DC0D5C1-9371-4E84-86F8-7091D316A66C"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ILMXProxyServer4 : ILMXProxyServer3
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020000)]
        int Register([In, MarshalAs(UnmanagedType.BStr)] string pClientName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020001)]
        void Unregister([In] int hLMXServerHandle);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020002)]
        int AddItem([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020003)]
        void RemoveItem([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020004)]
        void Advise([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020005)]
        void UnAdvise([In] int hLMXServerHandle, [In] int hItem);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020006)]
        void Write([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In] int UserID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020007)]
        void WriteSecured([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60020008)]
        int AuthenticateUser([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUser, [In, MarshalAs(UnmanagedType.BStr)] string VerifyUserPsw);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60030000)]
        int ElleLixUserToId([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string UserIdGuid);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60040000)]
        int AddItem2([In] int hLMXServerHandle, [In, MarshalAs(UnmanagedType.BStr)] string strItemDef, [In, MarshalAs(UnmanagedType.BStr)] string strItemCtxt);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050000)]
        void Write2([In] int hLMXServerHandle, [In] int hItem, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime, [In] int UserID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050001)]
        void WriteSecured2([In] int hLMXServerHandle, [In] int hItem, [In] int CurrentUserID, [In] int VerifierUserID, [In, MarshalAs(UnmanagedType.Struct)] object pItemValue, [In, MarshalAs(UnmanagedType.Struct)] object pItemTime);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050002)]
        void Suspend([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050003)]
        void Activate([In] int hLMXServerHandle, [In] int hItem, out MxStatus pMxStatus);
        /// <summary>
        /// This is the last slot of this interface, which is why the buffered-item members could
        /// only be added after it in ILMXProxyServer5.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(0x60050004)]
        void AdviseSupervisory([In] int hLMXServerHandle, [In] int hItem);
    }

    /// <summary>
    /// MxStatus has the same fields, packing and 16-byte size as MXSTATUS_PROXY but no Guid. It is
    /// used as the out parameter of Suspend and Activate rather than inside event arrays, and
    /// values can be copied between the two structs field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MxStatus
    {
        public short success;
        public MxStatusCategory category;
        public MxStatusSource detectedBy;
        /// <summary>
        /// detail stays a short for the same reason as success: its offset of 12 and the 16-byte
        /// total depend on it.
        /// </summary>
        public short detail;
    }

    /// <summary>
    /// The codes come in requesting and responding pairs. Even values from 0 to 4 are the
    /// requesting side, odd values from 1 to 5 are the matching responding side, and -1 means
    /// unknown.
    /// </summary>
    public enum MxStatusSource
    {
        MxSourceUnknown = -1,
        MxSourceRequestingLmx = 0,
        MxSourceRespondingLmx = 1,
        MxSourceRequestingNmx = 2,
        MxSourceRespondingNmx = 3,
        MxSourceRequestingAutomationObject = 4,
        MxSourceRespondingAutomationObject = 5
    }

    #endregion
}
