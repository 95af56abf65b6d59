using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Screen of the bank's terminals: the list, the creation of a terminal, or the change of the
    /// state of the terminal the operation document names, as the step's "РежимРаботы" says.
    /// </summary>
    public class TerminalViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Work modes of the terminal screen. The codes the step is given for them are not in the
        /// code; these values match no real code.
        /// </summary>
        public enum WorkModesTerminal
        {
            List = -25110,
            Created = -25111,
            ChangeState = -25112
        }

        public TerminalViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Mode the screen works in.
        /// </summary>
        public WorkModesTerminal WorkMode { get; set; }

        /// <summary>
        /// State the terminal is put in when the mode is ChangeState.
        /// </summary>
        public decimal? NewState { get; set; }
    }
}
