/*
 * Declares a report grid view model that adds nothing to DataGridViewModel and only forwards its
 * constructor arguments to it.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{

    internal class RAccountListViewModel : DataGridViewModel
    {
        #region C# Constructor

        /// <summary>
        /// Does no setup of its own, so any handling of these three arguments, null included,
        /// happens in the base constructor.
        /// </summary>
        public RAccountListViewModel(IVisualActivity activity, CYDALIXCollection sqlCollection, CydaLixReport report)
            : base(activity, sqlCollection, report)
        {

        }

        #endregion
    }
}
