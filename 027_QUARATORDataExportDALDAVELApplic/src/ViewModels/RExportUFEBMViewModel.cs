using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the export to the UFEBM step; the step's activity holds the correspondent account
    /// </summary>
    public class RExportUFEBMViewModel : RBasePhaseViewModel
    {
        public RExportUFEBMViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
