/*
 * A WinForms month calendar that reports drop permission, background colour, right-to-left setting
 * and font from RCorporateVisualStandards, as RMaskedTextBox1 does, and always reports mirrored
 * layout as off; every override is getter-only and hidden from the designer.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace QUARATOR.Controls
{
	[ToolboxBitmap(typeof(System.Windows.Forms.MonthCalendar))]
	public class RMonthCalendar : System.Windows.Forms.MonthCalendar
	{
		[Browsable(false)]
		public override bool AllowDrop
		{
			get
			{
				return RCorporateVisualStandards.AllowDrop;
			}
		}

		[Browsable(false)]
		public override Color BackColor
		{
			get
			{
				return RCorporateVisualStandards.ListBackColor;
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

		/// <summary>
		/// Mirrored layout stays off whatever RightToLeft returns above.
		/// </summary>
		[Browsable(false)]
		public override bool RightToLeftLayout
		{
			get
			{
				return false;
			}
		}

		[Browsable(false)]
		public override Font Font
		{
			get
			{
				return RCorporateVisualStandards.Font;
			}
		}
		public RMonthCalendar()
		{
		}
	}
}
