using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the step that shows the imported tax messages; the step's activity holds the import folders, the bank and the work mode
    /// </summary>
    public class RViewImportedTaxMessagesViewModel : RBasePhaseViewModel
    {
        public RViewImportedTaxMessagesViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
