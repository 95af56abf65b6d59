using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// The report a grid shows, the activity that opened it and the filter that refills it.
    /// </summary>
    public partial class RDataGrid
    {
        public IActivity ParentActivity { get; set; }

        public CydaLixReport Report { get; set; }

        public ParameterViewModelBase FilterViewModel { get; set; }

        public FilterActivity FilterFormAcivity { get; set; }

        /// <summary>
        /// Refills the grid from the filter's current parameters, as Enter in the filter does
        /// </summary>
        public void FillGrid()
        {
            if (FilterViewModel != null && FilterViewModel.OkCommand.CanExecute(null))
                FilterViewModel.OkCommand.Execute(null);
        }
    }
}
