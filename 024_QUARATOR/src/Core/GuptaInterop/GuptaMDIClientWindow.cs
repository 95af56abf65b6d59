/*
 * Wraps the native Gupta MDI client window. Each child it creates is wrapped as a
 * GuptaMDIChildWindowInternal unless DisableAddForms is set. It supplies the client size, working
 * area, cascade position and default child size that GuptaMDIChildWindow uses when placing a form.
 * Children are activated and deactivated by sending MDI messages to this window. The last cascade
 * position is stored so that each new window is placed relative to the previous one.
 */
using System;
using System.Runtime.InteropServices;


using System.Windows.Forms;
using System.Drawing;
using QUARATOR.WindowsAPI;
using System.Security.Permissions;
using System.Security;
using QUARATOR.View.Core.Mdi;
using QUARATOR.View.Core;

namespace QUARATOR.Core.GuptaInterop
{
    class GuptaMDIClientWindow : GuptaWrapperWindow
  {
        private Point m_LastDefaultPosition;
    private GuptaMDIContainerWindow m_Parent;
    private GuptaMDIChildWindowInternal m_ActiveForm;
    /// <summary>
    /// Nesting counter behind DisableAddForms. It is never negative.
    /// </summary>
    private int m_bDisableAddFormsCount;
    const int DEFAULT_POSITION_OFFSET = 5;
    const int MAX_TRIES = 1000;

    internal GuptaMDIClientWindow(GuptaMDIContainerWindow parent, IntPtr GuptaMDIClientHandle) : base(GuptaMDIClientHandle)
    {
      this.m_Parent = parent;
      this.m_LastDefaultPosition = new Point(10, 10);
    }

    /// <summary>
    /// Setting true increments the counter, setting false decrements it, and the counter is clamped
    /// at 0. For example, true, true, then false leaves it disabled until one more false.
    /// </summary>
    internal bool DisableAddForms
    {
      get
      {
        return this.m_bDisableAddFormsCount != 0;
      }
      set
      {
        this.m_bDisableAddFormsCount += value ? 1 : -1;
        if (this.m_bDisableAddFormsCount >= 0)
          return;
        this.m_bDisableAddFormsCount = 0;
      }
    }

    /// <summary>
    /// The base procedure creates the child first. A non-zero result is the new child's handle, and
    /// the wrapper's constructor registers it in OpenedForms.
    /// </summary>
    private void WmMdiCreate(ref Message m)
    {
      base.WndProc(ref m);
      IntPtr result = m.Result;
      if (result == IntPtr.Zero || this.DisableAddForms)
        return;

       new GuptaMDIChildWindowInternal(result);
    }

    protected override void WndProc(ref Message m)
    {
      switch (m.Msg)
      {
        case (int)WindowMessages.WM_MDICREATE:
          this.WmMdiCreate(ref m);
          break;
        default:
          base.WndProc(ref m);
          break;
      }
    }
    
    internal System.Drawing.Size ClientSize
    {
      get
      {
        NativeMethods.RECT lpRect = new NativeMethods.RECT();
        NativeMethods.GetClientRect((HandleRef) new HandleRef((object) this, this.Handle), ref lpRect);
        return lpRect.Size;
      }
    }

    /// <summary>
    /// The client size minus one scroll bar's thickness in each direction.
    /// </summary>
    internal Size WorkingArea
    {
      get
      {
        Size size = this.ClientSize;
        size.Height -= SystemInformation.HorizontalScrollBarHeight;
        size.Width -= SystemInformation.VerticalScrollBarWidth;
        return size;
      }
    }

    internal void RefreshMenu()
    {
      IntPtr intPtr = (IntPtr) this.SendMessage(WindowMessages.WM_MDIREFRESHMENU, 0, 0);
    }

    internal void Activate(GuptaWrapperWindow mdiChild)
    {
        Message m = new Message();
        m.HWnd = this.Handle;
        m.Msg = (int) WindowMessages.WM_MDIACTIVATE;
        m.WParam = mdiChild.Handle;
        // Sends WM_MDIACTIVATE to this client with the child's handle in WParam.
        NativeMethods.SendMessage( ref m);
    }


    internal void Deactivate(GuptaWrapperWindow mdiChild)
    {
        Message m = new Message();
        m.HWnd = this.Handle;
        // Sends WM_MDINEXT for the given child, which moves activation on from it.
        m.Msg = (int)WindowMessages.WM_MDINEXT;
        m.WParam = mdiChild.Handle;
        NativeMethods.SendMessage(ref m);
    }

    
    internal GuptaMDIChildWindowInternal ActiveMDIChild
    {
      get
      {
        return this.m_ActiveForm;
      }
      set
      {
      }
    }
    /// <summary>
    /// Cascades from the last default position, working in screen coordinates. While a visible
    /// opened form has its top-left corner at the candidate point, the point steps by the
    /// small-icon width and the caption height, and wraps back to the origin plus 5 when it passes
    /// the working area. A free point where the window would overflow is reset to the origin edge.
    /// If no point is settled within MAX_TRIES, the origin is used. The result is returned in
    /// client coordinates and stored.
    /// </summary>
    internal System.Drawing.Point GetNextDefaultPosition(Size preferredSize)
    {
      int tries = 0;
      int maxTries = GuptaMDIClientWindow.MAX_TRIES;
      Size workingArea = this.WorkingArea;
      bool fixedWidth = workingArea.Width < preferredSize.Width;
      bool fixedHeight = workingArea.Height < preferredSize.Height;
      NativeMethods.POINT nativeOrigin = new NativeMethods.POINT(0, 0);
      NativeMethods.ClientToScreen(new HandleRef((object) this, this.Handle), nativeOrigin);
      System.Drawing.Point clientOrigin = new System.Drawing.Point(nativeOrigin.x, nativeOrigin.y);
      NativeMethods.POINT nativePosition = new NativeMethods.POINT(this.m_LastDefaultPosition.X, this.m_LastDefaultPosition.Y);
      NativeMethods.ClientToScreen(new HandleRef((object) this, this.Handle), nativePosition);
      System.Drawing.Point position = new System.Drawing.Point(nativePosition.x, nativePosition.y);
      bool keepSearching = false;
      // With no opened forms, or when the preferred size is larger than the working area in both
      // dimensions, the last position is reused without searching.
      if (this.m_Parent.OpenedForms.Count > 0 && (!fixedWidth || !fixedHeight))
      {
        do
        {
          keepSearching = false;
          foreach (GuptaMDIChildWindowInternal openedForm in this.m_Parent.OpenedForms)
          {
            if (openedForm.IsVisible)
            {
              NativeMethods.RECT lpRect = new NativeMethods.RECT();
              NativeMethods.GetWindowRect(openedForm.Handle, ref lpRect);
              if (lpRect.Left == position.X && lpRect.Top == position.Y)
              {
                keepSearching = true;
                break;
              }
            }
          }
          if (keepSearching)
          {
            position.X += fixedWidth ? 0 : SystemInformation.SmallIconSize.Width;
            position.Y += fixedHeight ? 0 : SystemInformation.CaptionHeight;
            NativeMethods.POINT clientPoint = new NativeMethods.POINT(position.X, position.Y);
            NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), clientPoint);
            if (clientPoint.x > workingArea.Width)
              position.X = clientOrigin.X + GuptaMDIClientWindow.DEFAULT_POSITION_OFFSET;
            if (clientPoint.y > workingArea.Height)
              position.Y = clientOrigin.Y + GuptaMDIClientWindow.DEFAULT_POSITION_OFFSET;
          }
          else if (!fixedHeight || !fixedWidth)
          {
            NativeMethods.POINT clientPoint = new NativeMethods.POINT(position.X, position.Y);
            NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), clientPoint);
            if (!fixedHeight && clientPoint.y + preferredSize.Height > workingArea.Height)
            {
              position.Y = clientOrigin.Y;
              keepSearching = true;
            }
            if (!fixedWidth && clientPoint.x + preferredSize.Width > workingArea.Width)
            {
              position.X = clientOrigin.X;
              keepSearching = true;
            }
          }
          if (!keepSearching)
            break;
          ++tries;
        }
        while (tries < maxTries);
        if (keepSearching)
          position = clientOrigin;
      }
      NativeMethods.POINT clientPosition = new NativeMethods.POINT(position.X, position.Y);
      NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), clientPosition);
      position = new System.Drawing.Point(clientPosition.x, clientPosition.y);
      this.m_LastDefaultPosition = position;
      return position;
    }

    /// <summary>
    /// 75% of the client size, but no smaller than the system minimum track size. For example, a
    /// client of 800x600 gives 600x450.
    /// </summary>
    internal Size GetDefaultChildWindowSize()
    {
      Size clientSize = this.ClientSize;
      clientSize.Width = Convert.ToInt32((double) clientSize.Width * 0.75);
      clientSize.Height = Convert.ToInt32((double) clientSize.Height * 0.75);
      Size minWindowTrackSize = SystemInformation.MinWindowTrackSize;
      if (clientSize.Width < minWindowTrackSize.Width)
        clientSize.Width = minWindowTrackSize.Width;
      if (clientSize.Height < minWindowTrackSize.Height)
        clientSize.Height = minWindowTrackSize.Height;
      return clientSize;
    }
  }
      
}
