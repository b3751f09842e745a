/*
 * Declares three wwscript.dll imports for node name, disk information and file information, which
 * Functions reaches through InTouch.System. String arguments are forced to ANSI. InfoDisk returns
 * a double, and InfoFile returns an unsigned 32-bit value that Functions casts to Int32.
 */
using System;
using System.Runtime.InteropServices;

namespace InTouch
{
    /// <summary>
    /// This name hides the System namespace inside the InTouch namespace, which is why Functions.cs
    /// writes global::System for framework types.
    /// </summary>
    public static class System
    {
        internal const string WwScriptDllName = "wwscript.dll";
        /// <summary>
        /// The native entry point is InTouchGetNodeName; the tag name is passed last, after the
        /// max-length value.
        /// </summary>
        [DllImport(WwScriptDllName, EntryPoint = "InTouchGetNodeName", CharSet = CharSet.Auto)]
        public static extern void GetNodeName(
            [MarshalAs(UnmanagedType.LPStr)] string NodeName,
            Int32 MaxLength,
            [MarshalAs(UnmanagedType.LPStr)] string MessageTagName);

        [DllImport(WwScriptDllName, EntryPoint = "InfoDisk", CharSet = CharSet.Auto)]
        public static extern double InfoDisk(
            [MarshalAs(UnmanagedType.LPStr)] string drive,
            Int32 type,
            Int32 trigger);

        [DllImport(WwScriptDllName, EntryPoint = "InfoFile", CharSet = CharSet.Auto)]
        public static extern UInt32 InfoFile(
             [MarshalAs(UnmanagedType.LPStr)] string filename,
             Int32 type,
             Int32 trigger);
    }

}
