using System.Windows;
using System.Windows.Controls;
using QUARATOR.AccountPlan.Applications.ViewModels;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.AccountPlan.Applications.Views
{
	/// <summary>
	/// Interaction logic for AccPlanView.xaml
	/// </summary>
	public partial class AccPlanView : RContentControl
	{
		public AccPlanView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs for every bring-into-view request raised inside the view.
		/// </summary>
		private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// Это нужно для того, чтобы при изменении свойства "Видимости" узлов дерева Планов Счетов оно не перемещалось на предыдущее положение. Например: если в текущий план счетов был привязан Баланс, при добавлении каждой записи Бухгалтерского счета Баланс оказывался видным в области видимости, но переставал быть видимым и дерево прокручивалось вверх до начала дерева-рода, чтобы добавить него запись, после чего процесс повторялся. 
			var mItem = e.TargetObject as MenuItem;
			// Only a checked MenuItem may scroll itself into view; every other request, including
			// non-menu targets, is swallowed.
			if ((mItem == null) || (!mItem.IsChecked))
			{
				e.Handled = true;
			}
		}
	}
}
