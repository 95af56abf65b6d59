using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Grid of an account statement: the report's rows, as the data grid screen shows them.
    /// </summary>
    public class AccountStatementViewModel : DataGridViewModel
    {
        public AccountStatementViewModel(IActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report)
        {
        }
    }
}
