using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.AccountPlan.Applications.Views
{
	/// <summary>
	/// Interaction logic for AcgnEditView.xaml
	/// </summary>
	public partial class AcgnEditView : RContentControl
	{
		public AcgnEditView()
		{
			// InitializeComponent creates tabMain; the named field stays null before it.
			InitializeComponent();
		}
	}
}
