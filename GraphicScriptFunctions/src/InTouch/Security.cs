/*
 * Declares native security calls in three modules: intspt.dll for logon, credential checks,
 * permissions, roles, group membership, the logon dialog and logoff; AccInfo.dll for account
 * status; and wwkeypad.dll for password entry. Each string argument is forced to ANSI with LPStr,
 * whatever the CharSet setting says. The bool returns use the default 4-byte Win32 BOOL
 * marshaling. Functions passes each of these through unchanged, except ChangePassword, which
 * narrows the 64-bit PasswordEntry result to Int32.
 */
using System;
using System.Runtime.InteropServices;

namespace InTouch
{
    public static class Security
    {
        internal const string WwScriptInstSptDllName = "intspt.dll";
        internal const string WwScriptAccInfoDllName = "AccInfo.dll";
        internal const string WwScriptwwkeypadDllName = "wwkeypad.dll";

        /// <summary>
        /// Returns the native BOOL as a managed bool.
        /// </summary>
        [DllImport(WwScriptInstSptDllName, EntryPoint = "AttemptInvisibleLogon", CharSet = CharSet.Auto)]
        public static extern bool AttemptInvisibleLogon(
            [MarshalAs(UnmanagedType.LPStr)] string UserId,
            [MarshalAs(UnmanagedType.LPStr)] string Password,
            [MarshalAs(UnmanagedType.LPStr)] string Domain);


        [DllImport(WwScriptInstSptDllName, EntryPoint = "LogonCurrentUser", CharSet = CharSet.Auto)]
        public static extern int LogonCurrentUser();


        [DllImport(WwScriptInstSptDllName, EntryPoint = "AddPermission", CharSet = CharSet.Auto)]
        public static extern int AddPermission(
            [MarshalAs(UnmanagedType.LPStr)] string Domain,
            [MarshalAs(UnmanagedType.LPStr)] string Group,
            Int32 AccessLevel);


        [DllImport(WwScriptInstSptDllName, EntryPoint = "InvisibleVerifyCredentials", CharSet = CharSet.Auto)]
        public static extern int InvisibleVerifyCredentials(
            [MarshalAs(UnmanagedType.LPStr)] string UserId,
            [MarshalAs(UnmanagedType.LPStr)] string Password,
            [MarshalAs(UnmanagedType.LPStr)] string Domain);


        [DllImport(WwScriptInstSptDllName, EntryPoint = "IsAssignedRole", CharSet = CharSet.Auto)]
        public static extern bool IsAssignedRole(
            [MarshalAs(UnmanagedType.LPStr)] string RoleName);


        [DllImport(WwScriptInstSptDllName, EntryPoint = "QueryGroupMembership", CharSet = CharSet.Auto)]
        public static extern bool QueryGroupMembership(
            [MarshalAs(UnmanagedType.LPStr)] string Domain,
            [MarshalAs(UnmanagedType.LPStr)] string Group);


        /// <summary>
        /// The only import here that comes from AccInfo.dll; it takes the domain first and then the
        /// user id.
        /// </summary>
        [DllImport(WwScriptAccInfoDllName, EntryPoint = "GetAccountStatus", CharSet = CharSet.Auto)]
        public static extern int GetAccountStatus(
            [MarshalAs(UnmanagedType.LPStr)] string Domain,
            [MarshalAs(UnmanagedType.LPStr)] string UserId);


        /// <summary>
        /// Imported with a 64-bit long return, which ChangePassword narrows to Int32.
        /// </summary>
        [DllImport(WwScriptwwkeypadDllName, EntryPoint = "PasswordEntry", CharSet = CharSet.Auto)]
        public static extern long PasswordEntry();


        [DllImport(WwScriptInstSptDllName, EntryPoint = "PostLogonDialog", CharSet = CharSet.Auto)]
        public static extern int PostLogonDialog();

        [DllImport(WwScriptInstSptDllName, EntryPoint = "Logoff", CharSet = CharSet.Auto)]
        public static extern int Logoff();
    
    }
}
