/*
 * Native user32 calls for showing, reparenting, focusing and messaging windows by raw handle, plus
 * a wrapper that presents such a handle as IWin32Window. Send packs two integers into one fixed
 * custom message sent through SendMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AddInfo {
    public struct Win32API
    {
        #region user32.dll
        [DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")] //Этот вызов позволит оторвать форму от родителя
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern int SetForegroundWindowNative(IntPtr hwnd);

        /// <summary>
        /// The handle is taken by ref only at this level; the native call receives its value and
        /// nothing is written back.
        /// </summary>
        public static int SetForegroundWindow(ref IntPtr hwnd)
        {
            return SetForegroundWindowNative(hwnd);
        }

        [DllImportAttribute("User32.dll")]
        public static extern int SendMessage(IntPtr hWnd,  // handle to destination window 
                                     int nMsg, // message
                                     uint nWParam, // first message parameter
                                     uint nLParam // second message parameter
                                    );
        public static void Send(IntPtr Handl, int WParam, int LParam)
        {
            Message message = new Message();
            message.WParam = (IntPtr)(WParam);
            message.LParam = (IntPtr)(LParam);
            // Each int passes through IntPtr and back and is then read as uint, so -1 arrives as
            // 0xFFFFFFFF; the message number never varies.
            SendMessage(Handl, 0x5103, (uint)(int)message.WParam, (uint)(int)message.LParam);
        }
        #endregion
    }
    /// <summary>
    /// Lets a handle obtained outside WinForms serve wherever an IWin32Window owner is expected,
    /// such as the owner of a dialog or message box.
    /// </summary>
    public struct Win32Window : IWin32Window 
    {
        private IntPtr _Handle;    
        public Win32Window(IntPtr hwnd)
        {
            _Handle = hwnd;
        }    
        public IntPtr Handle 
        {        
            get        
            {            
                return _Handle;        
            }    
        }
    }
}
