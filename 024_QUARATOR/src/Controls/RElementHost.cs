/*
 * A Panel that shows a WPF FrameworkElement through an HwndSource child window. The window is
 * created with the panel's handle, sized to the panel, colored from BackColor and disposed with
 * the handle. CreateSuitableForm instead wraps an element in a resizable or fixed form.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;
using QUARATOR.View.Core.Mdi;
using QUARATOR.ViewModel.Core;
using QUARATOR.WindowsAPI;
using Control = System.Windows.Forms.Control;

namespace QUARATOR.Controls
{
    [ToolboxBitmap(typeof(System.Windows.Forms.Integration.ElementHost))]
    public class RElementHost : System.Windows.Forms.Panel
    {
        public FrameworkElement RootVisual
        {
            get
            {
                return m_RootVisual;
            }
            set
            {
                // Without a source the element is only stored until CreateHwndSource attaches it;
                // with a source, it is shown and resized at once.
                m_RootVisual = value;
                if (Source != null)
                {
                    Source.RootVisual = RootVisual;
                    ResizeTarget();
                }
            }
        }
        private HwndSource Source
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
        /// Stretches the hosted window to the panel's current size from 0,0. The last argument
        /// tells MoveWindow not to repaint.
        /// </summary>
        private void ResizeTarget()
        {
            if (Source != null)
            {
               IntPtr h = Source.Handle;
                NativeMethods.MoveWindow(Source.Handle, 0, 0, Width, Height, false);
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
        /// Copies only R, G and B, so the result always has alpha 255; a fully transparent
        /// BackColor, for example, turns into an opaque color.
        /// </summary>
        public static System.Windows.Media.Color ConvertColor(System.Drawing.Color clr)
        {
            return System.Windows.Media.Color.FromRgb(clr.R, clr.G, clr.B);
        }

        /// <summary>
        /// Creating the source before base.OnHandleCreated means HandleCreated subscribers already
        /// see the hosted window.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            CreateHwndSource();
            base.OnHandleCreated(e);
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (Source != null)
            {
                // The hook is removed before Dispose; the element is kept while the handle is
                // being recreated so the new source shows it again.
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
        /// Skipped when a source exists. Builds a visible, child-clipping child window of this
        /// panel at 0,0, applies the back color, installs the key hook, attaches RootVisual and
        /// sizes it.
        /// </summary>
        private void CreateHwndSource()
        {
            if (Source == null)
            {
                HwndSourceParameters parameters = new HwndSourceParameters("XAMLWrapper:" + this.Name, Width, Height);
                parameters.PositionX = 0;
                parameters.PositionY = 0;
                parameters.ExtendedWindowStyle = 0;
                parameters.WindowStyle = (int)WindowStyles.WS_CHILD | (int)WindowStyles.WS_VISIBLE | (int)WindowStyles.WS_CLIPCHILDREN;
                parameters.WindowClassStyle = 0;
                parameters.ParentWindow = this.Handle;
                Source = new HwndSource(parameters);

                Source.CompositionTarget.BackgroundColor = ConvertColor(this.BackColor);
                Source.AddHook(HwndSourceHook);

                Source.RootVisual = RootVisual;

                ResizeTarget();
            }
        }
        #region Hwnd source hook
        /// <summary>
        /// Claims all keys for the hosted content by answering WM_GETDLGCODE with DLGC_WANTALLKEYS.
        /// Every other message returns zero and stays unhandled.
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

        /// <summary>
        /// Throws ArgumentNullException for a null element. bResizeable true gives an
        /// RXAMLResizeableForm and false gives an RXAMLFixedForm, which the typed variable shows to
        /// be an RXAMLResizeableForm subtype. The element becomes the form's RootVisual.
        /// </summary>
        public static RForm CreateSuitableForm(FrameworkElement visual, bool bResizeable)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }

            RXAMLResizeableForm form;

            if (bResizeable)
            {
                form = new RXAMLResizeableForm();
            }
            else
            {
                form = new RXAMLFixedForm();
            }

            form.RootVisual = visual;

            return form;
        }
        private FrameworkElement m_RootVisual = null;
        private HwndSource m_Source = null;
    }
}
