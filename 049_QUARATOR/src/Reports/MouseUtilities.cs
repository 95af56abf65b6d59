/*
 * Reads the cursor position through the Win32 GetCursorPos call and returns it as a WPF Point.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace QUARATOR.Reports
{
    /// <summary>
    /// The mouse pointer's position on the screen, in screen pixels.
    /// </summary>
    public static class MouseUtilities
    {
        /// <summary>
        /// A sequential layout of two ints matches the POINT structure that GetCursorPos fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        public static Point GetPosition()
        {
            Win32Point pt = new Win32Point();
            GetCursorPos(ref pt);
            return new Point(pt.X, pt.Y);
        }
    }
}
