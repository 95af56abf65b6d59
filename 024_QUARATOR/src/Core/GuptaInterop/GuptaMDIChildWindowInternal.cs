/*
 * Hosts Windows Forms MDI child forms inside native MDI child windows that belong to a Gupta MDI
 * client. GuptaMDIChildWindowInternal wraps a native child handle. Its constructor adds the
 * wrapper to the main window's OpenedForms, WM_DESTROY removes it, and WM_MDIACTIVATE records it
 * as the client's active child. GuptaMDIChildWindow adds an RMdiChildForm: it reparents the form
 * into the wrapper's handle and mirrors the form's caption, icon, border styles and start position
 * onto the native window. It forwards close, focus and activation messages to the form's handle,
 * copies native sizes back into the form, and reports size limits through WM_GETMINMAXINFO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Security;
using System.Reflection;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using QUARATOR.WindowsAPI;
using System.Drawing;
using QUARATOR.View.Core.Mdi;
using QUARATOR.View.Core;

namespace QUARATOR.Core.GuptaInterop
{
  #region GuptaMDIChildWindowInternal
    /// <summary>
    /// Created for every native child reported by GuptaMDIClientWindow.WmMdiCreate, and as the base
    /// of GuptaMDIChildWindow, so OpenedForms holds both kinds of wrapper.
    /// </summary>
    class GuptaMDIChildWindowInternal : GuptaWrapperWindow
    {
        internal GuptaMDIChildWindowInternal(IntPtr GuptaParentHandle) : base(GuptaParentHandle)
        {
          // Registration happens in the constructor, so GetNextDefaultPosition considers this
          // window as soon as it is wrapped.
          GuptaMDIContainerWindow.GuptaMDIMainWindow.OpenedForms.Add(this);
        }

        internal GuptaMDIClientWindow Parent
        {
          get
          {
            return GuptaMDIContainerWindow.GuptaMDIMainWindow.MDINaturalWindow;
          }
        }

        /// <summary>
        /// Runs on WM_DESTROY. It clears the client's active child only if that child is this
        /// wrapper, then unregisters the wrapper from OpenedForms.
        /// </summary>
        protected virtual void Destroy()
        {
          if (this.Parent.ActiveMDIChild == this)
            this.Parent.ActiveMDIChild = null;
          GuptaMDIContainerWindow.GuptaMDIMainWindow.OpenedForms.Remove(this);
        }

        private void WmDestroy(ref Message m)
        {
          this.Destroy();
        }

        /// <summary>
        /// The base handler runs first. In WM_MDIACTIVATE the LParam holds the child being
        /// activated, so only that child records itself as active.
        /// </summary>
        private void WmMdiActivate(ref Message m)
        {
          base.WndProc(ref m);
          if (this.Handle != m.LParam)
            return;
          this.Parent.ActiveMDIChild = this;
        }
        protected override void WndProc(ref Message m)
        {
          switch (m.Msg)
          {
            case (int)WindowMessages.WM_DESTROY:
              this.WmDestroy(ref m);
              break;
            case (int)WindowMessages.WM_MDIACTIVATE:
              this.WmMdiActivate(ref m);
              // Returns here because WmMdiActivate has already passed the message to the base
              // procedure; falling through would process it twice.
              return;
          }
          base.WndProc(ref m);
        }
    }
  #endregion

  #region GuptaMDIChildWindow
    /// <summary>
    /// Ties one RMdiChildForm to one native MDI child. The form's state drives the native window,
    /// and messages arriving at the native window are sent on to the form.
    /// </summary>
    class GuptaMDIChildWindow : GuptaMDIChildWindowInternal
    {
        /// <summary>
        /// By the time this body runs, the base constructor has already registered the wrapper in
        /// OpenedForms.
        /// </summary>
        internal GuptaMDIChildWindow(RMdiChildForm form, IntPtr GuptaParentHandle) : base(GuptaParentHandle)
        {
          Type type_Control = typeof(System.Windows.Forms.Control);
          // Calls the non-public Control.SetParentHandle through reflection to make the wrapper's
          // handle the form's parent. If the method is not found, the form is not reparented and
          // construction goes on.
          System.Reflection.MethodInfo method_SetParentHandle = type_Control.GetMethod("SetParentHandle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
          if (method_SetParentHandle != null)
            method_SetParentHandle.Invoke(form, new object[] { this.Handle});

          this.m_Form = form;
          this.m_Form.Location = new System.Drawing.Point(0, 0);
          // SetIcon and UpdateStyles return early while the form has no handle, so a form without
          // a handle gets only its caption at this point.
          this.SetCaption();
          this.SetIcon();
          this.UpdateStyles();
          form.TextChanged += new EventHandler(this.form_TextChanged);
        }

    internal void DestroyWindow()
    {
      // Asks the MDI client to destroy this child. The WM_DESTROY that follows reaches WndProc and
      // then Destroy.
      Parent.SendMessage(WindowMessages.WM_MDIDESTROY, this.Handle, IntPtr.Zero);
    }
       /// <summary>
       /// Unhooks TextChanged and disposes the icon copy before base.Destroy unregisters the
       /// wrapper. After this, m_Form is null and WndProc hands every message straight to the base.
       /// </summary>
       protected override void Destroy()
       {
          if (this.m_Form != null)
          {
            this.m_Form.TextChanged -= new EventHandler(this.form_TextChanged);
            this.m_Form = null;
          }
          if (this.m_SmallIcon != null)
          {
            this.m_SmallIcon.Dispose();
            this.m_SmallIcon = null;
          }
          base.Destroy();
       }

       /// <summary>
       /// Grows or shrinks the whole window by a delta. For example, a 400x300 window with a delta
       /// of (20,-10) becomes 420x290.
       /// </summary>
       internal void ChangeSize(System.Drawing.Size deltaSize)
       {
          System.Drawing.Rectangle windowRect = this.GetWindowRect();
          System.Drawing.Size sz = new System.Drawing.Size(windowRect.Width + deltaSize.Width, windowRect.Height + deltaSize.Height);

          NativeMethods.SetWindowPos(new HandleRef((object) this, this.Handle), NativeMethods.NullHandleRef, 0, 0, sz.Width, sz.Height, 518);
       }

       /// <summary>
       /// Recomputes styles from the form's current properties. Each style value is written only
       /// when it differs, and then the window is moved and sized to the computed bounds.
       /// </summary>
       private void UpdateStyles()
       {
          if (m_Form == null || !m_Form.IsHandleCreated)
            return;
          CreateParams cp = this.CreateParams;

          int windowStyle =  this.WindowStyle ;
          int windowExStyle = this.WindowExStyle ;

          if (windowStyle != cp.Style)
            WindowStyle = cp.Style ;
          if (windowExStyle != cp.ExStyle)
            this.WindowExStyle = cp.ExStyle ;
          
          NativeMethods.SetWindowPos(new HandleRef((object) this, Handle), NativeMethods.NullHandleRef, cp.X, cp.Y, cp.Width, cp.Height, 20);
          
       }

       private void form_TextChanged(object sender, EventArgs e)
       {
          SetCaption();
       }

       private void SetCaption()
       {
         // Assumes m_Form is set. Calling this after Destroy would dereference null.
         NativeMethods.SetWindowText(this.Handle, this.m_Form.Text);
       }

       /// <summary>
       /// Uses a copy of the form's icon at the system small-icon size. The window is redrawn even
       /// when the form has no icon.
       /// </summary>
       internal void SetIcon()
       {
          if (this.m_Form == null  || !this.m_Form.IsHandleCreated)
            return;
          Icon icon = this.m_Form.Icon;
          if (icon != null)
          {
            this.m_SmallIcon = new Icon(icon, System.Windows.Forms.SystemInformation.SmallIconSize);
            this.SendMessage(WindowMessages.WM_SETICON, 0, this.m_SmallIcon.Handle.ToInt32());
          }
          NativeMethods.RedrawWindow(new HandleRef((object) this, Handle), (NativeMethods.COMRECT) null, NativeMethods.NullHandleRef, 1025);
       }

       internal void Activate()
       {
          // Activates only when the wrapper and the form are both visible and the form has a
          // handle.
          if (!this.IsVisible || this.m_Form == null || !this.m_Form.Visible  || !this.m_Form.IsHandleCreated)
            return;
          GuptaMDIContainerWindow.GuptaMDIMainWindow.MDINaturalWindow.Activate(this);
       }

       internal void Dectivate()
       {
         if (this.m_Form == null  || !this.m_Form.IsHandleCreated)
            return;
          GuptaMDIContainerWindow.GuptaMDIMainWindow.MDINaturalWindow.Deactivate(this);
       }

       /// <summary>
       /// Hidden, or with no form, the command is 0. When visible, the value finally passed follows
       /// XAMLWindowState: Maximized gives 3, Minimized gives 2, and anything else gives 5. A
       /// visible window is then activated.
       /// </summary>
       internal void ShowWindow(bool visible)
       {
          int cmdShow = 0;
          if (visible && this.m_Form != null)
          {
            if (this.m_Form.WindowState == FormWindowState.Maximized || this.m_Form.WindowState == FormWindowState.Normal)
            {
              if (this.m_Form.WindowState == FormWindowState.Maximized)
                cmdShow = 3;
              else if (this.m_Form.WindowState == FormWindowState.Minimized)
                cmdShow = 2;
              else
                cmdShow = 5;
            }
            if (this.m_Form.XAMLWindowState == System.Windows.WindowState.Maximized)
              cmdShow = 3;
            else if (this.m_Form.XAMLWindowState == System.Windows.WindowState.Minimized)
              cmdShow = 2;
            else
              cmdShow = 5;
          }
          NativeMethods.ShowWindow(this.Handle, cmdShow);
          if (!visible)
            return;
          this.Activate();
       }

        public RMdiChildForm MdiChildForm
        {
            get
            {
                return m_Form;
            }
        }
    
        /// <summary>
        /// Builds native styles from the form's properties, much like a Windows Forms form builds
        /// its own. Start position comes last because it measures the frame with the final Style
        /// and ExStyle.
        /// </summary>
        private CreateParams CreateParams
       {
          get
          {
            CreateParams cp = new CreateParams();
            cp.Style = 1174405120;
            cp.ExStyle = 65856;
            // When the form already has a handle, this one bit is copied from the live window
            // style so that recomputing does not clear it.
            if (this.m_Form.IsHandleCreated && ((long) this.WindowStyle & 134217728L) != 0L)
              cp.Style |= 134217728;
            this.FillInCreateParamsBorderStyles(cp);
            this.FillInCreateParamsBorderIcons(cp);
            FormBorderStyle formBorderStyle = this.m_Form.FormBorderStyle;
            if (!this.m_Form.ShowIcon && (formBorderStyle == FormBorderStyle.Sizable || formBorderStyle == FormBorderStyle.Fixed3D || formBorderStyle == FormBorderStyle.FixedSingle))
              cp.ExStyle |= 1;
            cp.ExStyle |= 64;
            this.FillInCreateParamsStartPosition(cp);
            return cp;
          }
       }

       private void FillInCreateParamsBorderStyles(CreateParams cp)
       {
          // FormBorderStyle.None adds a style bit only for a restricted window. The sizable styles
          // add a larger mask than the fixed ones, and the tool-window variants also set ExStyle
          // bit 128.
          switch (this.m_Form.FormBorderStyle)
          {
            case FormBorderStyle.None:
              if (this.m_Form.IsRestrictedWindow)
                cp.Style |= 8388608;
              break;
            case FormBorderStyle.FixedSingle:
              cp.Style |= 8388608;
              break;
            case FormBorderStyle.Fixed3D:
              cp.Style |= 8388608;
              break;
            case FormBorderStyle.FixedDialog:
              cp.Style |= 8388608;
              cp.ExStyle |= 1;
              break;
            case FormBorderStyle.Sizable:
              cp.Style |= 8650752;
              break;
            case FormBorderStyle.FixedToolWindow:
              cp.Style |= 8388608;
              cp.ExStyle |= 128;
              break;
            case FormBorderStyle.SizableToolWindow:
              cp.Style |= 8650752;
              cp.ExStyle |= 128;
              break;
          }
       }
       /// <summary>
       /// Centers the form in the client area and clamps the result at 0. For example, a client of
       /// 800x600 and a form of 1000x400 give X = -100, clamped to 0, and Y = 100.
       /// </summary>
       protected System.Drawing.Point CenterToParent()
       {
          System.Drawing.Point point = new System.Drawing.Point();
          System.Drawing.Size size = m_Form.Size;
          System.Drawing.Size clientSize = Parent.ClientSize;
          point.X = (clientSize.Width - size.Width) / 2;
          if (point.X < 0)
            point.X = 0;
          point.Y = (clientSize.Height - size.Height) / 2;
          if (point.Y < 0)
            point.Y = 0;
          return point;
       }

       /// <summary>
       /// Converts a client size into an outer window size with AdjustWindowRectEx, so the result
       /// includes the frame for the given styles.
       /// </summary>
       private Size ComputeWindowSize(Size clientSize, int style, int exStyle)
       {
         NativeMethods.RECT lpRect = new NativeMethods.RECT(0, 0, clientSize.Width, clientSize.Height);
         NativeMethods.AdjustWindowRectEx(ref lpRect, style, false, exStyle);
         return new Size(lpRect.Width, lpRect.Height);
       }

       private void FillInCreateParamsStartPosition(CreateParams cp)
       {
          System.Drawing.Point point;
          // Clears some style bits before measuring, so those bits do not change the computed
          // frame size.
          int maskedStyle = cp.Style & -553648129;
          Size size = this.ComputeWindowSize(this.m_Form.ClientSize, maskedStyle, cp.ExStyle);
          cp.Width = size.Width;
          cp.Height = size.Height;

          switch (this.m_Form.StartPosition)
          {
            default:
              return;
            // A form that is not an MDI child is centered in the working area of the screen under
            // the mouse, and left unchanged when maximized. An MDI child is centered in the
            // parent's client area. For example, a client of 800x600 and a 400x300 window give
            // (200,150). Math.Max keeps the origin from going negative.
            case FormStartPosition.CenterScreen:
                System.Drawing.Rectangle screen;
                if (!this.m_Form.IsMdiChild)
                {
                    Screen currentScreen = null;
                    currentScreen = Screen.FromPoint(Control.MousePosition);
                    screen = currentScreen.WorkingArea;
                    if (this.m_Form.WindowState != FormWindowState.Maximized)
                    {
                        cp.X = Math.Max(screen.X, screen.X + (screen.Width - cp.Width) / 2);
                        cp.Y = Math.Max(screen.Y, screen.Y + (screen.Height - cp.Height) / 2);
                    }
                }
                else
                {
                    Size clientSize = Parent.ClientSize;
                    screen = new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), clientSize);
                    cp.X = Math.Max(screen.X, screen.X + (screen.Width - cp.Width) / 2);
                    cp.Y = Math.Max(screen.Y, screen.Y + (screen.Height - cp.Height) / 2);
                }
                return;
            case FormStartPosition.WindowsDefaultLocation:
              point = Parent.GetNextDefaultPosition(this.m_Form.Size);
              cp.X = point.X;
              cp.Y = point.Y;
              return;
            case FormStartPosition.WindowsDefaultBounds:
              // Replaces the form's size with the client's default child size before placement, so
              // the cascade position uses the new size.
              this.m_Form.Size = Parent.GetDefaultChildWindowSize();
              cp.Width = this.m_Form.Size.Width;
              cp.Height = this.m_Form.Size.Height;
              point = Parent.GetNextDefaultPosition(this.m_Form.Size);
              cp.X = point.X;
              cp.Y = point.Y;
              return;
            case FormStartPosition.Manual:
              cp.X = this.m_Form.Location.X;
              cp.Y = this.m_Form.Location.Y;
              return;
            case FormStartPosition.CenterParent:
              point = this.CenterToParent();
              cp.X = point.X;
              cp.Y = point.Y;
              return;
          }
       }

       private void FillInCreateParamsWindowState(CreateParams cp)
       {
       }

       private void FillInCreateParamsBorderIcons(CreateParams cp)
       {
          // Nothing is adjusted for FormBorderStyle.None. Otherwise the caption, control box,
          // maximize, minimize and help bits are set or cleared from the form's flags, and a
          // restricted window always keeps the control box and minimize button.
          if (this.m_Form.FormBorderStyle != FormBorderStyle.None)
          {
            if (this.m_Form.Text != null && this.m_Form.Text.Length != 0)
              cp.Style |= 12582912;
            if (this.m_Form.ControlBox || this.m_Form.IsRestrictedWindow)
              cp.Style |= 13107200;
            else
              cp.Style &= -524289;
            // Maximize is removed when a MaximumSize is set, or when the form has no MaximizeBox
            // and is not restricted.
            if (!this.m_Form.MaximumSize.IsEmpty || !this.m_Form.MaximizeBox && !this.m_Form.IsRestrictedWindow)
                cp.Style &= -65537;
            else
                cp.Style |= 65536;
            if (this.m_Form.MinimizeBox || this.m_Form.IsRestrictedWindow)
                cp.Style |= 131072;
            else
                cp.Style &= -131073;
            // The help button is kept only when there is no maximize or minimize box and a control
            // box is shown.
            if (this.m_Form.HelpButton && !this.m_Form.MaximizeBox && (!this.m_Form.MinimizeBox && this.m_Form.ControlBox))
              cp.ExStyle |= 1024;
            else
              cp.ExStyle &= -1025;
          }
       }

       /// <summary>
       /// In WM_SIZE the low and high words of LParam give the new width and height, and these
       /// become the form's size. A XAMLHostForm also receives WParam, the kind of resize. WndProc
       /// still passes the message to the base afterwards.
       /// </summary>
       private void WmSize(ref Message m)
       {
          if (m_Form != null)
          {
            Size size = new Size(NativeMethods.Util.LOWORD(m.LParam), NativeMethods.Util.HIWORD(m.LParam));
            m_Form.Size = size;

            XAMLHostForm XAMLHostForm = m_Form as XAMLHostForm;
            if (XAMLHostForm != null)
              XAMLHostForm.SetChildWindowState(m.WParam.ToInt32());

          }
       }

        private void OnRMFixWidthAandHeight(ref Message m)
        {
        }

       /// <summary>
       /// Edits the MINMAXINFO that LParam points to and writes it back. If there is a minimum but
       /// no maximum, the maximum track size in a dimension is lifted to int.MaxValue when the
       /// minimum exceeds the virtual screen there. A maximum is never below the system minimum
       /// track size. A restricted window gets at least 100 pixels of width and three caption
       /// buttons of height.
       /// </summary>
       private void WmGetMinMaxInfoHelper(ref Message m, System.Drawing.Size minTrack, System.Drawing.Size maxTrack, System.Drawing.Rectangle maximizedBounds)
       {
          NativeMethods.MINMAXINFO structure = (NativeMethods.MINMAXINFO) m.GetLParam(typeof (NativeMethods.MINMAXINFO));
          if (!minTrack.IsEmpty)
          {
            structure.ptMinTrackSize.x = minTrack.Width;
            structure.ptMinTrackSize.y = minTrack.Height;

            if (maxTrack.IsEmpty)
            {
              Size size = System.Windows.Forms.SystemInformation.VirtualScreen.Size;
              if (minTrack.Height > size.Height)
                structure.ptMaxTrackSize.y = int.MaxValue;
              if (minTrack.Width > size.Width)
                structure.ptMaxTrackSize.x = int.MaxValue;
            }
          }
          if (!maxTrack.IsEmpty)
          {
            Size minWindowTrackSize = System.Windows.Forms.SystemInformation.MinWindowTrackSize;
            structure.ptMaxTrackSize.x = Math.Max(maxTrack.Width, minWindowTrackSize.Width);
            structure.ptMaxTrackSize.y = Math.Max(maxTrack.Height, minWindowTrackSize.Height);
          }
          if (!maximizedBounds.IsEmpty && !m_Form.IsRestrictedWindow)
          {
            structure.ptMaxPosition.x = maximizedBounds.X;
            structure.ptMaxPosition.y = maximizedBounds.Y;
            structure.ptMaxSize.x = maximizedBounds.Width;
            structure.ptMaxSize.y = maximizedBounds.Height;
          }

          if (m_Form.IsRestrictedWindow)
          {
            structure.ptMinTrackSize.x = Math.Max(structure.ptMinTrackSize.x, 100);
            structure.ptMinTrackSize.y = Math.Max(structure.ptMinTrackSize.y, System.Windows.Forms.SystemInformation.CaptionButtonSize.Height * 3);
          }
          Marshal.StructureToPtr(structure, m.LParam, false);
          m.Result = IntPtr.Zero;
       }

       /// <summary>
       /// m_MaxValueMaxX/Y keep the largest ptMaxSize seen so far. DynamicMaxSize is that size
       /// minus the frame overhead. For example, if the maximum is 1000x800 and the frame adds
       /// 16x39, the form gets 984x761.
       /// </summary>
       private void WmGetMinMaxInfo(ref Message m)
       {
          NativeMethods.MINMAXINFO structure = (NativeMethods.MINMAXINFO) m.GetLParam(typeof (NativeMethods.MINMAXINFO));

          //Max values bidnings
          m_MaxValueMaxX = Math.Max(m_MaxValueMaxX, structure.ptMaxSize.x);
          m_MaxValueMaxY = Math.Max(m_MaxValueMaxY, structure.ptMaxSize.y);
          m_Form.DynamicMaxSize = new Size(m_MaxValueMaxX, m_MaxValueMaxY);
          Size max_dimension_size = ComputeWindowSize(m_Form.DynamicMaxSize, this.WindowStyle, this.WindowExStyle);
          m_Form.DynamicMaxSize = new Size(m_Form.DynamicMaxSize.Width - (max_dimension_size.Width - m_Form.DynamicMaxSize.Width),
                                            m_Form.DynamicMaxSize.Height - (max_dimension_size.Height - m_Form.DynamicMaxSize.Height));

          // Form limits are client sizes, so they are turned into outer window sizes before being
          // written as track sizes.
          Size minTrack = this.ComputeWindowSize(m_Form.MinimumSize, this.WindowStyle, this.WindowExStyle);
          Size maxTrack = m_Form.MaximumSize;
          maxTrack = m_Form.MaximumSize;

          if (!maxTrack.IsEmpty)
              maxTrack = this.ComputeWindowSize(m_Form.MaximumSize, this.WindowStyle, this.WindowExStyle);

          Rectangle empty = System.Drawing.Rectangle.Empty;
          // The bounds rectangle is always empty, so the helper runs only when a minimum or
          // maximum track size is non-empty, and it never changes the maximized position or size.
          if ((!minTrack.IsEmpty || !maxTrack.IsEmpty) || !empty.IsEmpty)
            this.WmGetMinMaxInfoHelper(ref m, minTrack, maxTrack, empty);
       }

       /// <summary>
       /// Sets the form's non-public CloseReason to UserClosing through reflection, then sends
       /// WM_CLOSE to the form. WndProc returns without calling the base procedure, so the form
       /// handles the close itself.
       /// </summary>
       private void WmClose(ref Message m)
       {
            if (m_Form != null)
            {
                Type typeofForm = m_Form.GetType();
                System.Reflection.PropertyInfo prop = typeofForm.GetProperty("CloseReason", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (prop != null)
                    prop.SetValue(m_Form, CloseReason.UserClosing, null);
                this.SendMessage(new HandleRef(this, this.m_Form.Handle), WindowMessages.WM_CLOSE, 0, 0);
            }
       }

       private void WmSetFocus(ref Message m)
       {
         // Passes focus on to the form's handle with the original WParam and LParam.
         this.SendMessage((HandleRef) new HandleRef((object) this, this.m_Form.Handle), WindowMessages.WM_SETFOCUS, m.WParam, m.LParam);
       }

       /// <summary>
       /// Sends activation on to the form with the form's handle in place of the wrapper's. When
       /// this wrapper is being activated, the form's handle goes in LParam. When it is being
       /// deactivated, the form's handle goes in WParam.
       /// </summary>
       private void WmMdiActivate(ref Message m)
       {
          base.WndProc(ref m);
          if (this.Handle == m.LParam)
          {
            if (m_Form == null)
              return;
            SendMessage(new HandleRef(this, this.m_Form.Handle), WindowMessages.WM_MDIACTIVATE, m.WParam, m_Form.Handle);
            return;
          }
          if (this.Handle != m.WParam || this.m_Form == null)
            return;
            SendMessage(new HandleRef(this, this.m_Form.Handle), WindowMessages.WM_MDIACTIVATE, m_Form.Handle, m.LParam);

       }
       protected override void WndProc(ref Message m)
       {
          // Messages are intercepted only while a form is attached. Cases that return consume the
          // message, and cases that break also pass it to the base procedure.
          if (this.m_Form != null)
          {
            switch (m.Msg)
            {
              case (int)WindowMessages.WM_CLOSE:
                this.WmClose(ref m);
                return;
              case (int)WindowMessages.WM_GETMINMAXINFO:
                this.WmGetMinMaxInfo(ref m);
                break;
              case (int)WindowMessages.WM_MDIACTIVATE:
                this.WmMdiActivate(ref m);
                return;
              case (int)WindowMessages.WM_ERASEBKGND:
                // Reports the background as erased without painting it.
                m.Result = (IntPtr)1;
                return;
              case 34363:
                this.OnRMFixWidthAandHeight(ref m);
                break;
              case (int)WindowMessages.WM_SETFOCUS:
                this.WmSetFocus(ref m);
                return;
              case (int)WindowMessages.WM_SIZE:
                this.WmSize(ref m);
                break;
            }
          }
          base.WndProc(ref m);
       }

         #region Private Fields

        /// <summary>
        /// Running maxima of MINMAXINFO.ptMaxSize. They start at 0 and only ever grow.
        /// </summary>
        private int m_MaxValueMaxX;
        private int m_MaxValueMaxY;
        // Associated MDI child Form
        private RMdiChildForm m_Form;

        // Icon of a form. WM_SETICON sends only handle, but we need to keep separate reference to release it on clean up operation
        private Icon m_SmallIcon;

        #endregion
    }
  #endregion
}
