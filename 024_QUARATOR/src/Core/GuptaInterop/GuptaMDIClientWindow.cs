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
        /// <summary>
        /// Where the last default child was placed, in client coordinates; the next search starts
        /// from it.
        /// </summary>
        private Point m_LastDefaultPosition;
    private GuptaMDIContainerWindow m_Parent;
    private GuptaMDIChildWindowInternal m_ActiveForm;
    private int m_bDisableAddFormsCount;
    const int DEFAULT_POSITION_OFFSET = 5;
    const int MAX_TRIES = 1000;

    internal GuptaMDIClientWindow(GuptaMDIContainerWindow parent, IntPtr GuptaMDIClientHandle) : base(GuptaMDIClientHandle)
    {
      this.m_Parent = parent;
      this.m_LastDefaultPosition = new Point(10, 10);
    }

    /// <summary>
    /// A nesting counter: each true adds one and each false takes one away, never going below zero;
    /// adding is off while it is above zero.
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
    /// After the host has created the child, a tracking wrapper is added unless creation failed or
    /// adding is turned off.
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
    /// Client size without room for both scroll bars, so default positions stay clear of them.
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
        NativeMethods.SendMessage( ref m);
    }


    internal void Deactivate(GuptaWrapperWindow mdiChild)
    {
        Message m = new Message();
        m.HWnd = this.Handle;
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
    /// Cascades from the last default position, moving by one small-icon width and one caption
    /// height while a visible child already has its top-left there.
    /// </summary>
    internal System.Drawing.Point GetNextDefaultPosition(Size preferredSize)
    {
      int num1 = 0;
      int maxTries = GuptaMDIClientWindow.MAX_TRIES;
      Size workingArea = this.WorkingArea;
      bool fixedWidth = workingArea.Width < preferredSize.Width;
      bool fixedHeight = workingArea.Height < preferredSize.Height;
      NativeMethods.POINT lpPoint1 = new NativeMethods.POINT(0, 0);
      NativeMethods.ClientToScreen(new HandleRef((object) this, this.Handle), lpPoint1);
      System.Drawing.Point point1 = new System.Drawing.Point(lpPoint1.x, lpPoint1.y);
      NativeMethods.POINT lpPoint2 = new NativeMethods.POINT(this.m_LastDefaultPosition.X, this.m_LastDefaultPosition.Y);
      NativeMethods.ClientToScreen(new HandleRef((object) this, this.Handle), lpPoint2);
      System.Drawing.Point point2 = new System.Drawing.Point(lpPoint2.x, lpPoint2.y);
      bool flag = false;
      if (this.m_Parent.OpenedForms.Count > 0 && (!fixedWidth || !fixedHeight))
      {
        do
        {
          flag = false;
          foreach (GuptaMDIChildWindowInternal openedForm in this.m_Parent.OpenedForms)
          {
            if (openedForm.IsVisible)
            {
              NativeMethods.RECT lpRect = new NativeMethods.RECT();
              NativeMethods.GetWindowRect(openedForm.Handle, ref lpRect);
              if (lpRect.Left == point2.X && lpRect.Top == point2.Y)
              {
                flag = true;
                break;
              }
            }
          }
          // If a step runs past the working area, that axis returns to the client origin plus 5.
          if (flag)
          {
            point2.X += fixedWidth ? 0 : SystemInformation.SmallIconSize.Width;
            point2.Y += fixedHeight ? 0 : SystemInformation.CaptionHeight;
            NativeMethods.POINT lpPoint3 = new NativeMethods.POINT(point2.X, point2.Y);
            NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), lpPoint3);
            if (lpPoint3.x > workingArea.Width)
              point2.X = point1.X + GuptaMDIClientWindow.DEFAULT_POSITION_OFFSET;
            if (lpPoint3.y > workingArea.Height)
              point2.Y = point1.Y + GuptaMDIClientWindow.DEFAULT_POSITION_OFFSET;
          }
          else if (!fixedHeight || !fixedWidth)
          {
            NativeMethods.POINT lpPoint3 = new NativeMethods.POINT(point2.X, point2.Y);
            NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), lpPoint3);
            // If the window would stick out of the working area at the free spot, that axis
            // returns to the origin and the search goes on.
            if (!fixedHeight && lpPoint3.y + preferredSize.Height > workingArea.Height)
            {
              point2.Y = point1.Y;
              flag = true;
            }
            if (!fixedWidth && lpPoint3.x + preferredSize.Width > workingArea.Width)
            {
              point2.X = point1.X;
              flag = true;
            }
          }
          if (!flag)
            break;
          ++num1;
        }
        while (num1 < maxTries);
        // After 1000 tries with no free spot, the client origin is used.
        if (flag)
          point2 = point1;
      }
      NativeMethods.POINT lpPoint4 = new NativeMethods.POINT(point2.X, point2.Y);
      NativeMethods.ScreenToClient(new HandleRef((object) this, this.Handle), lpPoint4);
      point2 = new System.Drawing.Point(lpPoint4.x, lpPoint4.y);
      this.m_LastDefaultPosition = point2;
      return point2;
    }

    /// <summary>
    /// Three quarters of the client area, but no smaller than the system minimum window size; for
    /// example 1000x600 becomes 750x450.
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
