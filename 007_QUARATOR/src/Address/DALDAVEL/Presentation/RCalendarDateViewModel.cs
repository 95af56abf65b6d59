using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Model of the calendar screen: the days off of the calendar that the activity names, saved with
    /// the calendar.
    /// </summary>
    internal class RCalendarDateViewModel : RBaseEditablePhaseViewModel
    {
        public RCalendarDateViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must name the calendar; reading Value on an empty nullable throws
            // InvalidOperationException.
            Calendar = new RCalendar((long)((RCalendarDateActivity)activity).PrimaryObjectID.Value);
            UseStandardUserConfirmFramework = true;
        }

        /// <summary>
        /// The calendar whose days off the screen marks.
        /// </summary>
        public RCalendar Calendar { get; private set; }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            Calendar.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
