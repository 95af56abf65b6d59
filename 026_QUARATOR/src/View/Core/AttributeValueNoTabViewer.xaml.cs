/*
 * Code-behind for a XAML-defined content view whose constructor only loads its markup.
 */
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
	internal partial class RAttributeValueViewerNoTabView : RContentControl
	{
		/// <summary>
		/// Constructor; initialize components
		/// </summary>
		public RAttributeValueViewerNoTabView()
		{
			// Loads the paired XAML markup.
			this.InitializeComponent();
		}
	}
}
