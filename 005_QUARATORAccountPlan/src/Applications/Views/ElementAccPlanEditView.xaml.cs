/*
 * Constructor-only code-behind for the ElementAccPlanEditView control; the constructor builds the
 * visual tree that is defined in XAML.
 */
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.AccountPlan.Applications.Views
{
	/// <summary>
	/// Interaction logic for ElementAccPlanEditView.xaml
	/// </summary>
	public partial class ElementAccPlanEditView : RContentControl
	{
		public ElementAccPlanEditView()
		{
			InitializeComponent();
		}
	}
}
