using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Interaction logic for ClassViewerWindow.xaml
	/// </summary>
	public partial class ClassViewerWindow : QUARATOR.View.Core.RContentControl
	{
		#region Generic methods

		/// <summary>
		/// Builds the window from its XAML layout, which includes the Save menu entry named
		/// menuSave.
		/// </summary>
		public ClassViewerWindow()
		{
			InitializeComponent();
		}


		#endregion Generic methods

	}//end of class ClassViewerWindow
}
