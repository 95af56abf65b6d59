/*
 * Code-behind for the restriction edit view; the constructor only loads the content defined in
 * XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
	/// <summary>
	/// Interaction logic for ObjectRestrictionEditView.xaml
	/// </summary>
	public partial class ObjectRestrictionEditView : RContentControl
	{
		public ObjectRestrictionEditView()
		{
			this.InitializeComponent();
		}
	}
}
