/*
 * Attaches to an existing native window handle through NativeWindow, so the window's messages pass
 * through this object. It reads or sets the window's styles, visibility and screen rectangle
 * through user32 calls. Messages go either to the wrapped window or to another handle the caller
 * gives, with the message code taken from any enum.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUARATOR.Core.GuptaInterop
{
    /// <summary>
    /// A native window of the MDI host program, subclassed so that its messages pass through
    /// WndProc; wraps the window styles, visibility and messages of the handle.
    /// </summary>
    class GuptaWrapperWindow : NativeWindow
    {
        /// <summary>
        /// Indexes passed to GetWindowLong and SetWindowLong to choose between the style and the
        /// extended style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;

        internal GuptaWrapperWindow(IntPtr handle)
        {
            AssignHandle(handle);
        }

        internal int WindowStyle
        {
            get { return GetWindowLong(Handle, GWL_STYLE); }
            // Writes the whole style value, so callers read WindowStyle, change bits and write it
            // back.
            set { SetWindowLong(Handle, GWL_STYLE, value); }
        }

        internal int WindowExStyle
        {
            get { return GetWindowLong(Handle, GWL_EXSTYLE); }
            set { SetWindowLong(Handle, GWL_EXSTYLE, value); }
        }

        internal bool IsVisible
        {
            // Checks for a zero handle first, so a wrapper without a window reports not visible
            // instead of calling into user32.
            get { return Handle != IntPtr.Zero && IsWindowVisible(Handle); }
        }

        /// <summary>
        /// The window's rectangle in screen coordinates.
        /// </summary>
        internal Rectangle GetWindowRect()
        {
            RECT rect;
            GetWindowRect(Handle, out rect);
            // Win32 gives edges, and FromLTRB turns them into position and size: left 10, top 20,
            // right 110, bottom 70 gives a 100 by 50 rectangle at (10, 20).
            return Rectangle.FromLTRB(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        internal int SendMessage(Enum msg, int wParam, int lParam)
        {
            // The enum's value is converted to the int message code, so any enum whose members
            // carry message numbers can be passed.
            return SendMessage(Handle, Convert.ToInt32(msg), new IntPtr(wParam), new IntPtr(lParam)).ToInt32();
        }

        internal int SendMessage(Enum msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(Handle, Convert.ToInt32(msg), wParam, lParam).ToInt32();
        }

        /// <summary>
        /// These overloads send to the given handle, not to the wrapped window.
        /// </summary>
        internal int SendMessage(HandleRef hWnd, Enum msg, int wParam, int lParam)
        {
            return SendMessage(hWnd.Handle, Convert.ToInt32(msg), new IntPtr(wParam), new IntPtr(lParam)).ToInt32();
        }

        internal int SendMessage(HandleRef hWnd, Enum msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(hWnd.Handle, Convert.ToInt32(msg), wParam, lParam).ToInt32();
        }

        /// <summary>
        /// Field order follows the Win32 RECT layout, and sequential layout keeps that order for
        /// marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int value);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);
    }
}
