/*
 * Placeholder view model for startup. It is marked long-running, with a wait text and a title, and
 * the user cannot close it.
 */
using QUARATOR.Activity.Core;

namespace QUARATOR.ViewModel.Core
{
    internal class RStubViewModel: RBaseViewModel
    {
        internal RStubViewModel(IActivity activity):base(activity)
        {
            this.IsLongAction = true;
            this.LongActionText = "Подождите...";
            this.Title = "Запуск...";
        }

        protected override bool OnCanCloseCommand()
        {
            // Returning false blocks the close command while the wait screen is shown.
            return false;
        }
    }
}
