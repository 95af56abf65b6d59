using System.Windows.Controls;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a credit agreement's repayment schedule
    /// </summary>
    public partial class GraphCreditPaysView : RContentControl
    {
        public GraphCreditPaysView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the rows chosen in the debt, interest or commission schedule are
        /// handed to the model, whose «Удалить» and «Распределить» act on them.
        /// </summary>
        private void ScheduleGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GraphCreditPaysViewModel model = DataContext as GraphCreditPaysViewModel;
            if (model == null || e.OriginalSource != sender)
                return;
            var rows = sender == DebtGrid ? model.SelectedDebtRows : sender == PercGrid ? model.SelectedPercRows : model.SelectedCommRows;
            rows.Clear();
            foreach (object row in ((System.Windows.Controls.DataGrid)sender).SelectedItems)
                rows.Add(row);
        }
    }
}
