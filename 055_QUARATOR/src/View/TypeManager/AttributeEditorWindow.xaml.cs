using System.Windows.Controls;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Логика взаимодействия для AttributeEditorWindow.xaml
	/// </summary>
	public partial class AttributeEditorWindow : QUARATOR.View.Core.RContentControl
	{
		/// <summary>
		/// The layout has six rows: parent attribute and domain pickers, list sources, minimum and
		/// maximum rules, then cancel.
		/// </summary>
		public AttributeEditorWindow()
		{
			this.InitializeComponent();
		}
	}
}
