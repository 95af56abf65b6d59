/*
 * Code-behind for a content control; the constructor loads its XAML-defined layout through
 * InitializeComponent.
 */
using QUARATOR.View.Core;
using System.Windows.Controls;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
	public partial class CreditLineTranshGraphicView : RContentControl
	{
		public CreditLineTranshGraphicView()
		{
			this.InitializeComponent();
		}
	}
}
