/*
 * Declares Win32 entry points and the WM_COPYDATA message layout used by the managed code. Covers
 * ANSI INI profile reading, a message box, and trimming or resizing a process working set.
 */
using System;
using System.Runtime.InteropServices;
namespace QUARATOR.WindowsAPI
{
    internal static partial class NativeMethods
    {
        public const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Sequential layout keeps the fields in the order Win32 expects for COPYDATASTRUCT: cbData
        /// gives the size in bytes of the block that lpData points to.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class COPYDATASTRUCT
        {
            public IntPtr dwData = IntPtr.Zero;
            public int cbData = 0;
            public IntPtr lpData = IntPtr.Zero;
        }

        /// <summary>
        /// The A suffix selects the ANSI entry point, which is why the reader decodes the buffer
        /// with PtrToStringAnsi.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = true)]
        internal static extern int GetPrivateProfileSectionNamesA(IntPtr pBuffer, int nSize, [MarshalAs(UnmanagedType.LPStr)] string fileName);

        [DllImport("Kernel32.dll", SetLastError = true)]
        internal static extern int GetPrivateProfileSectionA([MarshalAs(UnmanagedType.LPStr)] string sectionName, IntPtr pBuffer, int nSize, [MarshalAs(UnmanagedType.LPStr)] string fileName);

		[DllImport("User32.dll", SetLastError = true)]
		internal static extern int MessageBoxA(IntPtr hWnd, string text, string caption, int cmd);

		/// <summary>
		/// The same working-set trim is declared from kernel32, where newer Windows exports it with
		/// the K32 prefix, and from psapi.
		/// </summary>
		[DllImport("Kernel32.dll", SetLastError = true)]
		internal static extern bool K32EmptyWorkingSet(IntPtr procHandle);
		
        [DllImport("psapi.dll", SetLastError = true)]
		internal static extern bool EmptyWorkingSet(IntPtr procHandle);
		
		[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		internal static extern bool SetProcessWorkingSetSize(IntPtr handle, IntPtr min, IntPtr max);
    }
}
