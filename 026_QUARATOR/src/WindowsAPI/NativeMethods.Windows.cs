/*
 * Declares the User32 and Kernel32 entry points and matching native layouts used to move, size,
 * title, show and redraw windows, convert coordinates, and load and free modules. It also has
 * helpers that split a packed message parameter into two signed 16-bit halves.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QUARATOR.WindowsAPI
{
    /// <summary>
    /// Windows of the host: their placement, text, sizes and the libraries of their resources.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// A HandleRef with no wrapper and a zero handle, for passing a null window or region to
        /// the calls that take HandleRef.
        /// </summary>
        public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        /// <summary>
        /// Sequential layout makes the four fields match the native rectangle in order; reordering
        /// them breaks every call that fills or reads it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public int Left { get { return left; } }
            public int Top { get { return top; } }
            /// <summary>
            /// Width and height come from the edges: left 10 and right 110 give a width of 100, and
            /// a right edge below the left one gives a negative width.
            /// </summary>
            public int Width { get { return right - left; } }
            public int Height { get { return bottom - top; } }
            public Size Size { get { return new Size(Width, Height); } }
        }

        /// <summary>
        /// Unlike RECT this is a class, so RedrawWindow receives it by reference, and null can be
        /// passed in its place.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class COMRECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Being a class, a POINT reaches ClientToScreen and ScreenToClient by reference. With In
        /// and Out, the converted coordinates are copied back into the object passed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;

            public POINT()
            {
            }

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// The five points must stay in this order to match the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        public static class Util
        {
            public static int LOWORD(IntPtr n)
            {
                // Casting through long avoids the overflow that a direct cast to int throws for
                // large values in a 64-bit process. The short cast keeps the low 16 bits as a
                // signed number, so 0x0020FFF6 gives -10.
                return unchecked((short)(long)n);
            }

            public static int HIWORD(IntPtr n)
            {
                // Shifts the next 16 bits down before the signed cast, so 0x0020FFF6 gives 32.
                return unchecked((short)((long)n >> 16));
            }
        }

        /// <summary>
        /// SetLastError keeps the Win32 error code for Marshal.GetLastWin32Error after a false
        /// return; the imports declared without it leave no such code.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, int flags);

        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool SetWindowText(IntPtr hWnd, string text);

        [DllImport("User32.dll")]
        internal static extern bool RedrawWindow(HandleRef hWnd, COMRECT rcUpdate, HandleRef hrgnUpdate, int flags);

        [DllImport("User32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool AdjustWindowRectEx(ref RECT rect, int style, bool menu, int exStyle);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool GetClientRect(HandleRef hWnd, ref RECT rect);

        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool GetWindowRect(IntPtr hWnd, ref RECT rect);

        [DllImport("User32.dll")]
        internal static extern bool ClientToScreen(HandleRef hWnd, [In, Out] POINT point);

        [DllImport("User32.dll")]
        internal static extern bool ScreenToClient(HandleRef hWnd, [In, Out] POINT point);

        /// <summary>
        /// Each module handle from LoadLibrary must be released by one FreeLibrary call.
        /// CharSet.Auto selects the Unicode entry point on current Windows.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string fileName);

        [DllImport("Kernel32.dll", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr module);
    }

    /// <summary>
    /// Styles of a window
    /// </summary>
    internal enum WindowStyles
    {
        WS_CLIPCHILDREN = 0x02000000,
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000,
    }

    /// <summary>
    /// Messages of a window
    /// </summary>
    internal enum WindowMessageType
    {
        WM_SETFOCUS = 0x0007,
        WM_HELP = 0x0053,
        WM_GETDLGCODE = 0x0087,
    }

    /// <summary>
    /// Answers to WM_GETDLGCODE: the input a control handles itself
    /// </summary>
    internal enum DialogCodes
    {
        DLGC_WANTALLKEYS = 0x0004,
    }
}
