/*
 * Tab control whose drag-and-drop, right-to-left and font settings come from
 * RCorporateVisualStandards, with right-to-left layout fixed off.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace QUARATOR.Controls
{
    [ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
    public class RTabControl : System.Windows.Forms.TabControl
    {
        public RTabControl()
        {
            // The container-control style is switched on only while RForm.WorkInGupta is true;
            // otherwise the base control's style is kept.
            if (RForm.WorkInGupta)
            {
                SetStyle(ControlStyles.ContainerControl, true);
            }
        }
        [Browsable(false)]
        public override bool AllowDrop
        {
            get { return RCorporateVisualStandards.AllowDrop; }
        }
        [Browsable(false)]
        public override RightToLeft RightToLeft
        {
            get { return RCorporateVisualStandards.RightToLeft; }
        }
        /// <summary>
        /// Reads are fixed at false, so the layout is never mirrored, even when RightToLeft is set.
        /// </summary>
        [Browsable(false)]
        public override bool RightToLeftLayout
        {
            get { return false; }
        }
        [Browsable(false)]
        public override Font Font { get { return RCorporateVisualStandards.Font; } }
    }
}
