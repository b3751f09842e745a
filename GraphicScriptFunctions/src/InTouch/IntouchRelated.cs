/*
 * Declares the native calls behind InfoInTouchAppDir, InTouchVersion and ShowHome, each in a
 * different module. The first two return pointers to ANSI strings that Functions converts, and
 * ShowHome is imported from view.exe using the Cdecl convention.
 */
using System;
using System.Runtime.InteropServices;
namespace InTouch
{
    public static class IntouchRelated
    {
        internal const string WwScriptDllName = "wwscript.dll";
        internal const string ItCommonUIDLLName = "ItCommonUI.dll";
        internal const string viewEXEName = "view.exe";


        [DllImport(WwScriptDllName, EntryPoint = "InfoInTouchAppDirectory", CharSet = CharSet.Ansi)]
        public static extern IntPtr InfoInTouchAppDirectory();

        /// <summary>
        /// The version type is passed as a plain int, and the return value is a string pointer, not
        /// a number.
        /// </summary>
        [DllImport(ItCommonUIDLLName, EntryPoint = "InTouchVersion", CharSet = CharSet.Ansi)]
        public static extern IntPtr InTouchVersion(int nVersionType);

        [DllImport(viewEXEName, EntryPoint = "ShowHome", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ShowHome();

    }
}
