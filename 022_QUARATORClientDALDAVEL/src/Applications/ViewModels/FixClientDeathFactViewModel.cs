using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the step that records the death of a client; the client is the one the step's
    /// "ИДКлиента" parameter names.
    /// </summary>
    public class FixClientDeathFactViewModel : RBasePhaseViewModel
    {
        private readonly FixClientDeathFactActivity fixActivity;

        public FixClientDeathFactViewModel(IActivity activity)
            : base(activity)
        {
            fixActivity = (FixClientDeathFactActivity)activity;
        }

        /// <summary>
        /// ID of the client, or null when the step was given none.
        /// </summary>
        public decimal? ClientID
        {
            get { return fixActivity.ClientID == null ? null : fixActivity.ClientID.Value; }
        }
    }
}
