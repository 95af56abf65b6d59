using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the export to the tax inspection step; the step's activity holds the operation, signer and report parameters
    /// </summary>
    public class RExportToTaxInspectionViewModel : RBasePhaseViewModel
    {
        public RExportToTaxInspectionViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
