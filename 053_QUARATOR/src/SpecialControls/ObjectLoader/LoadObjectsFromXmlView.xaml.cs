/*
 * Code-behind whose only work is building the XAML-declared layout of this content control.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.SpecialControls.ObjectLoader
{
	public partial class LoadObjectsFromXmlView : ContentControl
	{
		public LoadObjectsFromXmlView()
		{
			this.InitializeComponent();
		}
	}
}
