using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the numeric keypad step: the value typed in is the step's input result, and it is
    /// hidden on the screen when the step is told to hide it.
    /// </summary>
    public class NumPadViewModel : RBasePhaseViewModel
    {
        private readonly NumPadActivity numPadActivity;
        private ICommand keyCommand;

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

        /// <summary>
        /// The typed value is masked on the screen ("СкрыватьРезультатВвода").
        /// </summary>
        public bool IsValueHidden
        {
            get { return numPadActivity.HideValue != null && numPadActivity.HideValue.Value == true; }
        }

        /// <summary>
        /// A key of the keypad: "Back" drops the value's last character, "Clear" empties it, any
        /// other key is added to its end.
        /// </summary>
        public ICommand KeyCommand
        {
            get { return keyCommand ?? (keyCommand = new RDelegateCommand(OnKey)); }
        }

        private void OnKey(object key)
        {
            string value = Value ?? string.Empty;
            switch (key as string)
            {
                case "Back":
                    Value = value.Length == 0 ? value : value.Substring(0, value.Length - 1);
                    break;
                case "Clear":
                    Value = string.Empty;
                    break;
                default:
                    Value = value + key;
                    break;
            }
        }
    }
}
