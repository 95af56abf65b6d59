/*
 * A WinForms masked text box with a fixed 3D border whose right-to-left setting, background
 * colour, font and drop permission are getter-only overrides returning the shared
 * RCorporateVisualStandards values.
 */
namespace QUARATOR.Controls
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	[ToolboxBitmap(typeof(MaskedTextBox))]
	public class RMaskedTextBox1 : MaskedTextBox
	{
		public RMaskedTextBox1()
		{
			this.BorderStyle = BorderStyle.Fixed3D;
		}
		/// <summary>
		/// Browsable(false) hides each override from the designer's property grid, and reads ignore
		/// any value assigned through the base setter.
		/// </summary>
		[Browsable(false)]
		public override RightToLeft RightToLeft
		{
			get
			{
				return RCorporateVisualStandards.RightToLeft;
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
		public override Font Font
		{
			get
			{
				return RCorporateVisualStandards.Font;
			}
		}

		[Browsable(false)]
		public override bool AllowDrop
		{
			get
			{
				return RCorporateVisualStandards.AllowDrop;
			}
		}
	}
}
