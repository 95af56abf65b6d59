using System.Windows.Controls;

namespace QUARATOR.View.TypeManager
{
	/// <summary>
	/// Логика взаимодействия для AuditRuleWindow.xaml
	/// </summary>
	public partial class AuditRuleWindow : QUARATOR.View.Core.RContentControl
	{
		/// <summary>
		/// The layout gives its first row all spare height and places cancel alone in the second
		/// row.
		/// </summary>
		public AuditRuleWindow()
		{
			this.InitializeComponent();
		}
	}
}
