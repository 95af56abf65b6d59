/*
 * Code-behind for a view whose constructor does nothing but load its XAML-defined content.
 */
using System.Windows.Controls;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Логика взаимодействия для AttributesSortingEditorWindow.xaml
	/// </summary>
	public partial class AttributesSortingEditorWindow : QUARATOR.View.Core.RContentControl
	{
		public AttributesSortingEditorWindow()
		{
			// Without this call, the elements declared in the markup would never be built.
			this.InitializeComponent();
		}
	}
}
