/*
 * Declares P/Invoke overloads of the Win32 SendMessage function from User32.dll. It also provides
 * a wrapper that sends a Windows Forms Message and stores the result back in it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace QUARATOR.WindowsAPI
{
    /// <devdoc>
    ///     NativeMethods for internal use only.
    /// </devdoc>
    /// <internalonly/>
    internal static partial class NativeMethods
    {
        #region decl SendMessage
        /// <summary>
        /// SetLastError lets callers read the Win32 error code afterwards through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        internal static extern int SendMessage(IntPtr hWnd, int nMsg, uint nWParam, uint nLParam);

        [DllImport("User32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        internal static extern int SendMessage(IntPtr hWnd, int nMsg, IntPtr nWParam, IntPtr nLParam);

        /// <summary>
        /// The HandleRef overload keeps the object that owns the window handle alive until the call
        /// returns.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SendMessage", SetLastError = true)]
        public static extern int SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [SecurityPermission(SecurityAction.LinkDemand, Assertion = true)]
        public static int SendMessage(ref Message mess)
        {
            // WParam and LParam are cast to uint, so the uint overload is called. The int result
            // is stored in mess.Result and also returned.
            int ret = SendMessage(mess.HWnd, mess.Msg, (uint)mess.WParam, (uint)mess.LParam);
            mess.Result = new IntPtr(ret);
            return ret;

        }
        #endregion
    }
}
