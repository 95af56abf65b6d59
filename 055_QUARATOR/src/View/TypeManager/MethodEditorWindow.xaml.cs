using System.Windows;
using System.Windows.Controls;

using QUARATOR.Core.TypeManager;
using QUARATOR.Core.TypeManager.Persistence;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Interaction logic for MethodEditorWindow.xaml
	/// </summary>
	public partial class MethodEditorWindow : QUARATOR.View.Core.RContentControl
	{
		#region Generic methods

		public MethodEditorWindow()
		{
			// Loads the XAML layout and assigns the Cancel button field, so event wiring for
			// Cancel belongs after this call.
			InitializeComponent();
		}


		#endregion Generic methods

	}//end of class MethodEditorWindow
}
