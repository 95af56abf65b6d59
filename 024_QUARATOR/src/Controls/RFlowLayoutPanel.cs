/*
 * A FlowLayoutPanel whose AllowDrop, BackColor, RightToLeft and Font read the shared
 * RCorporateVisualStandards values and are hidden from the property grid.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUARATOR.Controls
{
    [ToolboxBitmap(typeof(FlowLayoutPanel))]
    public class RFlowLayoutPanel : FlowLayoutPanel
    {
        [Browsable(false)]
        public override bool AllowDrop
        {
            get
            {
                return RCorporateVisualStandards.AllowDrop;
            }
        }
        /// <summary>
        /// Only the getter is overridden, so a set still reaches the base setter, yet every read
        /// returns the standard value.
        /// </summary>
        [Browsable(false)]
        public override System.Drawing.Color BackColor
        {
            get
            {
                return RCorporateVisualStandards.TransparentColor;
            }
        }
        [Browsable(false)]
        public override RightToLeft RightToLeft
        {
            get
            {
                return RCorporateVisualStandards.RightToLeft;
            }
        }
        [Browsable(false)]
        public override System.Drawing.Font Font
        {
            get
            {
                return RCorporateVisualStandards.Font;
            }
        }
    }
}
