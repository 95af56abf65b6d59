/*
 * Code-behind whose constructor only loads its XAML-declared content and adds no logic.
 */
using System.Windows.Controls;

namespace QUARATOR.View.Core
{
	internal partial class RAttributeValueViewerView : RContentControl
	{
		/// <summary>
		/// Constructor; initialize components
		/// </summary>
		public RAttributeValueViewerView()
		{
			// Builds the markup's element tree.
			this.InitializeComponent();
		}
	}
}
