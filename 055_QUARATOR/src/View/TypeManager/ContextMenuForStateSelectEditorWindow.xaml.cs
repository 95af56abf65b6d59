/*
 * WPF code-behind for a content control built on RContentControl, whose constructor only loads its
 * XAML layout and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Core.TypeManager;
using QUARATOR.Core.TypeManager.UBMeta;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Interaction logic for ContextMenuForStateSelectEditorWindow.xaml
	/// </summary>
	public partial class ContextMenuForStateSelectEditorWindow : QUARATOR.View.Core.RContentControl
	{
		#region Generic methods

		public ContextMenuForStateSelectEditorWindow()
		{
			// Loads the XAML markup and connects its named elements, which stay null until this
			// call.
			InitializeComponent();
		}


		#endregion Generic methods

	}//end of class ContextMenuForStateSelectEditorWindow
}
