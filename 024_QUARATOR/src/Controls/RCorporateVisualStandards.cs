using System.Drawing;
using System.Windows.Forms;

namespace QUARATOR.Controls
{
    /// <summary>
    /// The values that the client's Windows Forms controls share, so that every form looks the
    /// same: no drag and drop, left-to-right layout, the default font and the standard colours.
    /// </summary>
    public static class RCorporateVisualStandards
    {
        public static bool AllowDrop
        {
            get { return false; }
        }

        public static RightToLeft RightToLeft
        {
            get { return RightToLeft.No; }
        }

        public static Font Font
        {
            get { return Control.DefaultFont; }
        }

        /// <summary>Фон списков и полей ввода</summary>
        public static Color ListBackColor
        {
            get { return SystemColors.Window; }
        }

        /// <summary>Фон контейнеров, через который виден фон формы</summary>
        public static Color TransparentColor
        {
            get { return Color.Transparent; }
        }
    }
}
