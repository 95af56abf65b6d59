using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace QUARATOR.Core.GuptaInterop
{
    /// <summary>
    /// The main MDI window of the host program, with its client area, where the client's forms
    /// are shown as MDI children. It exists only when the client works inside the host
    /// (<see cref="GuptaInteropHelper.WorkInGupta"/>).
    /// </summary>
    class GuptaMDIContainerWindow : GuptaWrapperWindow
    {
        private const int SW_RESTORE = 9;
        private static GuptaMDIContainerWindow s_MainWindow;
        private static readonly object s_Sync = new object();
        private readonly GuptaMDIClientWindow m_MDIClient;
        private readonly List<GuptaMDIChildWindowInternal> m_OpenedForms = new List<GuptaMDIChildWindowInternal>();

        private GuptaMDIContainerWindow(IntPtr mdiHandle, IntPtr mdiClientHandle)
            : base(mdiHandle)
        {
            m_MDIClient = new GuptaMDIClientWindow(this, mdiClientHandle);
        }

        /// <summary>
        /// The host's main window, or null when the client does not work inside the host.
        /// </summary>
        internal static GuptaMDIContainerWindow GuptaMDIMainWindow
        {
            get
            {
                if (s_MainWindow == null && GuptaInteropHelper.WorkInGupta)
                {
                    lock (s_Sync)
                    {
                        if (s_MainWindow == null)
                            s_MainWindow = new GuptaMDIContainerWindow(GuptaInteropHelper.GuptaMDI, GuptaInteropHelper.GuptaMDIClient);
                    }
                }
                return s_MainWindow;
            }
        }

        /// <summary>
        /// The MDI client area that holds the child windows.
        /// </summary>
        internal GuptaMDIClientWindow MDINaturalWindow
        {
            get { return m_MDIClient; }
        }

        /// <summary>
        /// The MDI children that are open in the host.
        /// </summary>
        internal List<GuptaMDIChildWindowInternal> OpenedForms
        {
            get { return m_OpenedForms; }
        }

        /// <summary>
        /// Restores the main window when it is minimised and brings it to the front.
        /// </summary>
        internal void RestoreWindowAndActivate()
        {
            if (IsIconic(Handle))
                ShowWindow(Handle, SW_RESTORE);
            SetForegroundWindow(Handle);
        }

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
