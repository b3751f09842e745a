/*
 * Declares P/Invoke entry points in wwscript.dll that copy, move and delete files, and that read
 * or write file content either as one message or as a run of fields tied to tag names. Every
 * string parameter is marshaled as an ANSI null-terminated string. Functions.cs wraps each import,
 * first removing the "InTouch:" prefix from tag arguments, and narrows the Int64 results of
 * FileDelete, FileReadMessage and FileWriteMessage to Int32.
 */
using System;
using System.Runtime.InteropServices;

namespace InTouch
{
    public static class FileMgrFunctions
    {
        /// <summary>
        /// All imports in this class name this DLL, so it is located and loaded the first time any
        /// of these methods is called.
        /// </summary>
        internal const string WwScriptDllName = "wwscript.dll";

        
        [DllImport(WwScriptDllName, EntryPoint = "FileCopy")]
        public static extern int FileCopy(
            [MarshalAs(UnmanagedType.LPStr)] string SourceFilename,
            [MarshalAs(UnmanagedType.LPStr)] string DestinationFilename,
            [MarshalAs(UnmanagedType.LPStr)] string DoneTag);

        [DllImport(WwScriptDllName, EntryPoint = "FileDelete")]
        public static extern Int64 FileDelete([MarshalAs(UnmanagedType.LPStr)] string Filename);

        [DllImport(WwScriptDllName, EntryPoint = "FileMove")]
        public static extern int FileMove(
            [MarshalAs(UnmanagedType.LPStr)] string SourceFilename,
            [MarshalAs(UnmanagedType.LPStr)] string DestinationFilename,
            [MarshalAs(UnmanagedType.LPStr)] string DoneTag);
  
        /// <summary>
        /// The managed name differs from the native entry point InTouchFileReadMessage, and Count
        /// comes before the tag name here, which is the reverse of the order in
        /// Functions.FileReadMessage.
        /// </summary>
        [DllImport(WwScriptDllName, EntryPoint = "InTouchFileReadMessage" , CharSet = CharSet.Ansi)]
        public static extern Int64 FileReadMessage(
            [MarshalAs(UnmanagedType.LPStr)] string Filename,
             Int32 Offset,
                UInt32 Count,
            [MarshalAs(UnmanagedType.LPStr)] string MessageTagName);

        /// <summary>
        /// LinefeedFlag is passed to the native side as a plain 32-bit integer.
        /// </summary>
        [DllImport(WwScriptDllName, EntryPoint = "FileWriteMessage", CharSet = CharSet.Ansi)]
        public static extern Int64 FileWriteMessage(
            [MarshalAs(UnmanagedType.LPStr)] string Filename,
             Int32 Offset,
            [MarshalAs(UnmanagedType.LPStr)] string MessageTag,
             Int32 LinefeedFlag);


        [DllImport(WwScriptDllName, EntryPoint = "FileReadFields")]
        public static extern int FileReadFields(
            [MarshalAs(UnmanagedType.LPStr)] string Filename,
             Int32 Offset,
            [MarshalAs(UnmanagedType.LPStr)] string MessageTag,
             Int32 NumberOfFields);

        [DllImport(WwScriptDllName, EntryPoint = "FileWriteFields")]
        public static extern int FileWriteFields(
            [MarshalAs(UnmanagedType.LPStr)] string Filename,
            Int32 Offset,
            [MarshalAs(UnmanagedType.LPStr)] string pTagname,
            Int32 NumberOfFields);

    }

}
