using System.Runtime.InteropServices;
using System;
using System.Text;

namespace InTouch
{
    /// <summary>
    /// Declares native helpers from user32, kernel32, ItAppPath.dll and wwscript.dll. FindWindow
    /// and PostMessage, together with the message id WM_Talviza_LaunchTagViewer, serve
    /// Functions.LaunchTagViewer. wwGetProfileString and GetPrivateProfileString fill a
    /// caller-supplied StringBuilder with at most size characters, and PlaySoundScriptAPI uses them
    /// in turn to resolve sound names. The remaining wwscript.dll imports are passed straight
    /// through by Functions.
    /// </summary>
    public static class Misc
    {
        internal const string ItAppPathDllName = "ItAppPath.dll";
        internal const string WwScriptDllName = "wwscript.dll";
        internal const string KernelDllName = "Kernel32.dll";

        /// <summary>
        /// Without an explicit CharSet this import uses ANSI marshaling, so the first argument is a
        /// window class name and the second a window title, where null matches any title.
        /// </summary>
        [DllImport("User32.Dll", EntryPoint = "FindWindow")]
        public static extern nint FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern nint PostMessage(nint hWnd, int msg, int wParam, nint lParam);

        /// <summary>
        /// The message number that LaunchTagViewer posts to the window found by FindWindow.
        /// </summary>
        public const int WM_Talviza_LaunchTagViewer = 5000;

        /// <summary>
        /// Even though CharSet is Auto, every parameter is forced to LPStr, so the returned text is
        /// read back from the StringBuilder as ANSI.
        /// </summary>
        [DllImport(ItAppPathDllName, EntryPoint = "wwGetProfileString", CharSet = CharSet.Auto)]
        public static extern int wwGetProfileString(
            [MarshalAs(UnmanagedType.LPStr)] string AppName,
            [MarshalAs(UnmanagedType.LPStr)] string KeyName,
            [MarshalAs(UnmanagedType.LPStr)] string Default,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder returnString,
            int size);


        /// <summary>
        /// With CharSet.Auto and no explicit marshaling, the Windows API is called with Unicode
        /// strings; the last argument is the path of the ini file to read.
        /// </summary>
        [DllImport(KernelDllName, CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(
            String AppName, String KeyName, String Default, StringBuilder returnString, int size, String name);


        [DllImport(WwScriptDllName, EntryPoint = "EnableDisableKeys", CharSet = CharSet.Auto)]
        public static extern void EnableDisableKeys(int nAltKey, int nEscKey, int nWinKey);

        [DllImport(WwScriptDllName, EntryPoint = "SwitchDisplayLanguage", CharSet = CharSet.Auto)]
        public static extern void SwitchDisplayLanguage(int lLocaleID);

        [DllImport(WwScriptDllName, EntryPoint = "InfoApplicationTitle",CharSet = CharSet.Ansi)]
        public static extern IntPtr InfoApplicationTitle([MarshalAs(UnmanagedType.LPStr)] string TaskName);

        [DllImport(WwScriptDllName, EntryPoint = "StartApplication", CharSet = CharSet.Auto)]
        public static extern int StartApplication([MarshalAs(UnmanagedType.LPStr)] string AppName);

        [DllImport(WwScriptDllName, EntryPoint = "PrintScreen", CharSet = CharSet.Auto)]
        public static extern bool PrintScreen(int lScreenOptions, int lPrintOptions);
    }
}
