using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the numeric keypad step: the value typed in is the step's input result.
    /// </summary>
    public class NumPadViewModel : RBasePhaseViewModel
    {
        private readonly NumPadActivity numPadActivity;

        public NumPadViewModel(IActivity activity)
            : base(activity)
        {
            numPadActivity = (NumPadActivity)activity;
        }

        /// <summary>
        /// Value typed in; it is written to the step's "РезультатВвода" parameter.
        /// </summary>
        public string Value
        {
            get { return numPadActivity.ResultValue == null ? null : numPadActivity.ResultValue.Value; }
            set
            {
                numPadActivity.ResultValue.Value = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
