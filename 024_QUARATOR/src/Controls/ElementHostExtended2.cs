/*
 * Hosts WPF content inside Windows Forms controls. RElementHostNew creates an HwndSource child
 * window when its own handle is created, puts Child into it as root visual, keeps it sized to the
 * control, and disposes it when the handle goes away. It also turns F1 help messages into an
 * hh.exe help process chosen from the phase view model. RElementHostNew2 builds on the stock
 * ElementHost and moves focus to its child after the focus event completes.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using QUARATOR.WindowsAPI;
using QUARATOR.View.Core;
using System.Windows;
using QUARATOR.View.Core.Mdi;

namespace QUARATOR.Controls
{
    using Process = System.Diagnostics.Process;
    public class RElementHostNew : Control
    {
        private System.Windows.UIElement m_RootVisual = null;
        private System.Windows.Interop.HwndSource m_Source = null;
        private System.Windows.Size m_PreviousRenderSize;

        /// <summary>
        /// AllPaintingInWmPaint makes the control skip WM_ERASEBKGND, and with the empty paint
        /// overrides below the control draws nothing itself. Auto-size is set to grow and shrink.
        /// </summary>
        public RElementHostNew()
        {
            this.SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.CacheText, true);
        }
        public System.Windows.UIElement Child
        {
            get
            {
                return m_RootVisual;
            }
            set
            {
                // Before the handle exists the element is only stored; CreateHwndSource attaches
                // it later.
                m_RootVisual = value;
                if (Source != null)
                {
                    Source.RootVisual = Child;
                    ResizeTarget();
                }
            }
        }
        System.Windows.Interop.HwndSource Source
        {
            get
            {
                return m_Source;
            }
            set
            {
                m_Source = value;
            }
        }

        /// <summary>
        /// Nothing is drawn here, because the HwndSource window is placed at 0,0 with the control's
        /// size and covers the client area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }
        /// <summary>
        /// Stretches the hosted window over the whole control; the final false tells MoveWindow not
        /// to repaint. For an RMdiChild root, SetOuterSize is called only when its RenderSize
        /// equals the one seen on the previous call. With 300x200 on two calls in a row, the second
        /// call passes 300x200; a change to 320x200 only records the new size.
        /// </summary>
        internal void ResizeTarget()
        {
            if (Source != null)
            {
                IntPtr h = Source.Handle;
                NativeMethods.MoveWindow(Source.Handle, 0, 0, Width, Height, false);
                if (Child != null)
                {
                    RMdiChild child = Child as RMdiChild;
                    if ((child != null)&&(m_PreviousRenderSize == child.RenderSize))
                        child.SetOuterSize(child.RenderSize);
                    if (child != null)
                        m_PreviousRenderSize = child.RenderSize;
                }

            }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ResizeTarget();
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            if (Source != null)
            {
                Source.CompositionTarget.BackgroundColor = ConvertColor(this.BackColor);
            }
        }
        /// <summary>
        /// Only R, G and B are copied, and FromRgb sets alpha to 255, so a transparent BackColor
        /// becomes an opaque color.
        /// </summary>
        public static System.Windows.Media.Color ConvertColor(System.Drawing.Color clr)
        {
            return System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B);
        }

        /// <summary>
        /// The source is created before base.OnHandleCreated raises HandleCreated, so subscribers
        /// already find the hosted window.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            CreateHwndSource();
            base.OnHandleCreated(e);
        }
        /// <summary>
        /// Disposes the source and clears the child, but keeps the child while the handle is
        /// being recreated, so the new source shows it again.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (Source != null)
            {
                Source.RemoveHook(HwndSourceHook);

                Source.Dispose();

                Source = null;
            }
            if (!RecreatingHandle)
            {
                m_RootVisual = null;
            }
            base.OnHandleDestroyed(e);
        }
        /// <summary>
        /// Does nothing when a source already exists. The new window is a visible child of this
        /// control's handle that clips its own children. It gets the current back color, the key
        /// hook, the stored Child and the control's size.
        /// </summary>
        private void CreateHwndSource()
        {
            if (Source == null)
            {
                System.Windows.Interop.HwndSourceParameters parameters = new System.Windows.Interop.HwndSourceParameters("XAMLWrapperPanel:" + this.Name, Width, Height);
                parameters.PositionX = 0;
                parameters.PositionY = 0;
                parameters.ExtendedWindowStyle = 0;
                parameters.WindowStyle = (int)WindowStyles.WS_CHILD | (int)WindowStyles.WS_VISIBLE | (int)WindowStyles.WS_CLIPCHILDREN;
                parameters.WindowClassStyle = 0;
                parameters.ParentWindow = this.Handle;
                Source = new System.Windows.Interop.HwndSource(parameters);

                Source.CompositionTarget.BackgroundColor = ConvertColor(this.BackColor);
                Source.AddHook(HwndSourceHook);

                Source.RootVisual = Child;
                ResizeTarget();
            }
        }

        private void WmSetFocus(ref Message m)
        {
            // Forwards WM_SETFOCUS to the hosted window with the original wParam and lParam;
            // Source must not be null here.
            NativeMethods.SendMessage(Source.Handle, (int)WindowMessageType.WM_SETFOCUS, m.WParam, m.LParam);
        }
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // WM_HELP is consumed here and never reaches base.WndProc.
                case (int)WindowMessageType.WM_HELP:
                    this.OnHelp();
                    return;
            }
            base.WndProc(ref m);
        }
        #region Help
        /// <summary>
        /// Returns an unstarted hh.exe process for the default help file. EnableRaisingEvents is
        /// needed for its Exited event to fire.
        /// </summary>
        private Process CreateHelperProcess()
        {
            Process helper = new Process();
            helper.StartInfo.FileName = "hh.exe";
            helper.StartInfo.Arguments = "defaulthelp.chm";
            helper.StartInfo.CreateNoWindow = true;
            helper.EnableRaisingEvents = true;
            helper.StartInfo.UseShellExecute = false;
            return helper;
        }
        private DateTime m_HelperStartTime;
        /// <summary>
        /// Without an RContentControl root visual or a phase view model
        /// the default help file opens.
        /// </summary>
        private void OnHelp()
        {
            RContentControl rcc = Source?.RootVisual as RContentControl;
            QUARATOR.ViewModel.OperationEngine.IPhaseViewModel pvm = rcc?.DataContext as QUARATOR.ViewModel.OperationEngine.IPhaseViewModel;
            Process helperProcess = CreateHelperProcess();
            string Arguments = "defaulthelp.chm";
            if (pvm != null)
            {
                // For a PHTP of 12 the argument becomes helpte12.chm::te12.htm, which names a page
                // inside the help file built from that value.
                Arguments = $"helpte{pvm.ScriptState.PHTP}.chm::te{pvm.ScriptState.PHTP}.htm";
            }
            helperProcess.StartInfo.Arguments = Arguments;
            helperProcess.Exited += new EventHandler(Helper_Exited);
            try
            {
                m_HelperStartTime = DateTime.Now;
                helperProcess.Start();
            }
            catch (Exception)
            {
                //give up
            }
        }

        /// <summary>
        /// Measures how long the helper ran. A run of one second or less starts a replacement, as
        /// does a sender that is not a Process, because ts then stays zero. The replacement opens
        /// the default help file and gets no Exited handler, so it is not restarted again.
        /// Exceptions, for example from reading exit times, are ignored.
        /// </summary>
        private void Helper_Exited(object sender, EventArgs e)
        {
            try
            {
                Process helper = sender as Process;

                DateTime endTime = DateTime.Now;
                TimeSpan ts = new TimeSpan(0);
                if (helper != null)
                {
                    ts = helper.ExitTime - helper.StartTime;
                    helper.Dispose();
                }

                //Restart a new process
                if (ts.TotalSeconds <= 1)
                {
                    helper = CreateHelperProcess();
                    helper.Start();
                }

            }
            catch (Exception)
            {
            }
        }
        #endregion

        protected override void OnGotFocus(EventArgs e)
        {
                base.OnGotFocus(e);
                // With no child, focus stays on this control.
                if (Child != null)
                    Child.Focus();
        }
        #region Hwnd source hook
        /// <summary>
        /// Answers WM_GETDLGCODE with DLGC_WANTALLKEYS and marks it handled, so dialog-style
        /// keyboard navigation hands every key to the hosted content. Other messages stay unhandled
        /// and return zero.
        /// </summary>
        private IntPtr HwndSourceHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int result = 0;
            switch (msg)
            {
                case (int)WindowMessageType.WM_GETDLGCODE:
                    handled = true;
                    result = (int)DialogCodes.DLGC_WANTALLKEYS;
                    break;
            }
            return new IntPtr(result);
        }
        #endregion
    }
    /// <summary>
    /// An ElementHost with a transparent background whose focus handling passes focus on to the WPF
    /// child.
    /// </summary>
    class RElementHostNew2 : ElementHost
    {
        private System.Windows.Size m_PreviousRenderSize;

        public RElementHostNew2()
        {
            this.BackColorTransparent = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            
            base.OnGotFocus(e);
            if (this.Child != null)
            {
                // BeginInvoke queues SetChildFocus to run after the current focus message has been
                // processed, not inside it.
                this.BeginInvoke(new InvokeDelegate(SetChildFocus));
            }
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
        private void SetChildFocus()
        {
            Child.Focus();
        }
        internal delegate void InvokeDelegate();
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.Child != null)
            {
                RMdiChild child = Child as RMdiChild;
                if (child != null)
                    m_PreviousRenderSize = child.RenderSize;
            }
        }
    }
}
