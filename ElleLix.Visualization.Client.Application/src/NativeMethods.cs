/*
 * Win32 interop declarations: message and system-menu constants, P/Invoke signatures for reaching
 * a window's system menu, and structs laid out like the native POINT and MINMAXINFO so the
 * message's size data can be marshalled.
 */
namespace ElleLix.Visualization.Client.Application
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Win32 calls and messages the popup windows use.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// For this message, lParam points to a MINMAXINFO that the window procedure may read and
        /// overwrite.
        /// </summary>
        internal const int WM_GETMINMAXINFO = 0x0024;
        /// <summary>
        /// Passing SC_CLOSE with MF_BYCOMMAND | MF_GRAYED to EnableMenuItem greys out the Close
        /// item.
        /// </summary>
        internal const int SC_CLOSE = 0xF060;
        internal const int MF_BYCOMMAND = 0x00000000;
        internal const int MF_GRAYED = 0x00000001;

        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);

        /// <summary>
        /// Sequential layout and field order must match the native structs, or marshalled values
        /// land in the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// The sizes a window may take, as WM_GETMINMAXINFO passes them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }
    }
}
