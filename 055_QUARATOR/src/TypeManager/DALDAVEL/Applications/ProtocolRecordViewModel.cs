using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications
{
    /// <summary>
    /// View model of the protocol record form
    /// </summary>
    public class ProtocolRecordViewModel : RBaseEditablePhaseViewModel
    {
        public ProtocolRecordViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
