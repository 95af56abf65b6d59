using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.SpecialControls.Overloader
{
    /// <summary>
    /// Модель представления списка перегрузчиков: the report's rows, shown and picked as in any
    /// data grid.
    /// </summary>
    public class SelectOverloaderViewModel : DataGridViewModel
    {
        public SelectOverloaderViewModel(IActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report)
        {
        }
    }
}
