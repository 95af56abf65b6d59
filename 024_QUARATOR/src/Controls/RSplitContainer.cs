/*
 * Split container whose drag-and-drop, background, right-to-left and font settings always come
 * from RCorporateVisualStandards, and whose frame cannot take focus.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace QUARATOR.Controls
{
    [ToolboxBitmap(typeof(System.Windows.Forms.SplitContainer))]
    public class RSplitContainer : System.Windows.Forms.SplitContainer
    {
        public RSplitContainer()
        {
            // Turning off Selectable keeps the container itself from taking focus.
            SetStyle(ControlStyles.Selectable, false);
        }
        /// <summary>
        /// Each override below has only a getter, so reads return the standard value whatever was
        /// assigned; Browsable(false) hides the property from the designer grid.
        /// </summary>
        [Browsable(false)]
        public override bool AllowDrop
        {
            get { return RCorporateVisualStandards.AllowDrop; }
        }
        [Browsable(false)]
        public override Color BackColor
        {
            get { return RCorporateVisualStandards.TransparentColor; }
        }
        [Browsable(false)]
        public override RightToLeft RightToLeft
        {
            get { return RCorporateVisualStandards.RightToLeft; }
        }
        [Browsable(false)]
        public override Font Font { get { return RCorporateVisualStandards.Font; } }
    }
}
