/*
 * Three Windows Forms controls that step into message handling. The tree view raises its own
 * Scroll event on scroll-bar and mouse-wheel messages, the rich text box passes every message on
 * unchanged, and the text box alters its WM_GETDLGCODE reply.
 */
using System;
using System.Windows.Forms;

namespace AddInfoTree
{
	class myTree:TreeView
	{
		private const int WM_HSCROLL = 0x114;
		private const int WM_VSCROLL = 0x115;
		private const int WM_MOUSEWHEEL = 0x20A;
               
        public event EventHandler Scroll;
		/// <summary>
		/// Scroll is raised before base.WndProc handles the message, and with null sender and
		/// arguments, so handlers cannot read either from the event.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_VSCROLL:
					if (Scroll != null)
					{
						Scroll(null, null);
					}
					break;

				case WM_HSCROLL:
					if (Scroll != null)
					{
						Scroll(null, null);
					}
					break;

				case WM_MOUSEWHEEL:
					if (Scroll != null)
					{
						Scroll(null, null);
					}
					break;
			}
			base.WndProc(ref m);			
		}				
	}

    public class MyRichTextBox : RichTextBox
    {
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }
    }
    class MyTextBox : TextBox 
        {
            protected override void WndProc(ref Message m) 
            {
                if (m.Msg == 135) //WM_GETDLGCODE 
                {
                    base.WndProc(ref m);
                    int i = m.Result.ToInt32();                    
                        // Clearing DLGC_WANTARROWS (0x0001) in the reply the base control produced
                        // means the box no longer asks to receive arrow keys.
                        i &= ~0X0001;
                        m.Result = (IntPtr)i;
                }                
                else                
                    base.WndProc(ref m);
            }        
        }
}
