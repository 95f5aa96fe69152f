/*
 * Declares Win32 interop for non-client drawing and window placement. It defines GetDCEx flag
 * values and native rectangle layouts, and imports user32 functions for window rectangles, device
 * contexts, ghosting, message sending and positioning.
 */
using System;
using System.Runtime.InteropServices;

namespace Aux_DS_META
{
    public delegate void NonClientPaintEventHandler(object sender, NonClientPaintEventArgs e);

    public static class META_NativeMethods
    {
        /// <summary>
        /// Flag bits for the flags argument of GetDCEx, combined with bitwise OR.
        /// </summary>
        public struct DCX
        {
            public const int DCX_WINDOW = 0x00000001;
            public const int DCX_CACHE = 0x00000002;
            public const int DCX_PARENTCLIP = 0x00000020;
            public const int DCX_CLIPSIBLINGS = 0x00000010;
            public const int DCX_CLIPCHILDREN = 0x00000008;
            public const int DCX_NORESETATTRS = 0x00000004;
            public const int DCX_LOCKWINDOWUPDATE = 0x00000400;
            public const int DCX_EXCLUDERGN = 64;
            public const int DCX_INTERSECTRGN = 128;
            public const int DCX_INTERSECTUPDATE = 0x00000200;
            public const int DCX_VALIDATE = 0x00200000;
        }

        /// <summary>
        /// Mirrors the Win32 NCCALCSIZE_PARAMS layout received with WM_NCCALCSIZE, so field order
        /// and types must stay as declared. lppos is the native pointer to the window-position
        /// data.
        /// </summary>
        public struct NCCALCSIZE_PARAMS
        {
            public RECT rcNewWindow;
            public RECT rcOldWindow;
            public RECT rcClient;
            private IntPtr lppos;
        }

        public struct LRECT
        {
            public long Left, Top, Right, Bottom;
        }

        /// <summary>
        /// Four 32-bit edges matching the Win32 RECT that GetWindowRect fills by reference. The
        /// 64-bit fields of LRECT do not share this layout.
        /// </summary>
        public struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        internal static extern IntPtr GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        internal static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, int flags);

        /// <summary>
        /// Stops Windows from replacing this process's unresponsive windows with ghost windows.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        internal static extern void DisableProcessWindowsGhosting();

        [DllImport("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd, Int32 Msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause when this returns false.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int W, int H,
           uint uFlags);
    }
}
