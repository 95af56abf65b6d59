using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Screen of the check of objects' parameters by a report; the activity stops the operation
    /// before it unless the report's name and parameters are given.
    /// </summary>
    public class CheckObjectsParameterByReportViewModel : RBaseEditablePhaseViewModel
    {
        public CheckObjectsParameterByReportViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
