using System;
using System.Runtime.InteropServices;

namespace InTouch
{
    /// <summary>
    /// Declares four tsescrip.dll imports for terminal-services client details. Two return ANSI
    /// string pointers, which Functions converts, and two return ints. TseGetClientNodeName uses
    /// the default platform calling convention, while the other three declare Cdecl.
    /// </summary>
    public static class TSEFunctions
    {
        internal const string WwTSEDllName = "tsescrip.dll";
        [DllImport(WwTSEDllName, EntryPoint = "TseGetClientNodeName",CharSet = CharSet.Ansi)]
        public static extern IntPtr  TseGetClientNodeName();
        [DllImport(WwTSEDllName, EntryPoint = "TseGetClientId",CharSet = CharSet.Ansi,CallingConvention  = CallingConvention.Cdecl)]
        public static extern IntPtr TseGetClientId();
        [DllImport(WwTSEDllName, EntryPoint = "TseQueryRunningOnClient", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TseQueryRunningOnClient();
        [DllImport(WwTSEDllName, EntryPoint = "TseQueryRunningOnConsole", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TseQueryRunningOnConsole();
    }
}
