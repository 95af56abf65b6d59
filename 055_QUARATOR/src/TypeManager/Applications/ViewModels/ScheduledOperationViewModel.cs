using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// View model of the mailing schedule form; the activity sets the edit and new-record flags from its work regime
    /// </summary>
    internal class ScheduledOperationViewModel : RBaseEditablePhaseViewModel
    {
        public ScheduledOperationViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// True when the form edits the record, false when it only shows it
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// True when the form opens a copy as a new record
        /// </summary>
        public bool IsCreateNew { get; set; }
    }
}
