/*
 * View model for the transaction-waiting screen. It sets the long-action text that is shown while
 * the activity polls. Closing the screen marks the activity's result as Cancel before the base
 * close handling runs.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using System.Windows;

namespace QUARATOR.ViewModel.Core
{
    class RWaitingTransactionViewModel : RBaseViewModel
    {

        #region RWaitTransactionViewModel Members

        public RWaitingTransactionViewModel(IActivity activity) :
            base(activity)
        {
            // Message shown while the wait lasts.
            LongActionText = "Ожидание транзакции...";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        protected override  void OnCloseCommand()
        {
            // The result is set before the base close, so the activity ends with Cancel rather
            // than its default result.
            SetResult(RActivityResult.Cancel);
            base.OnCloseCommand();
        }

        #endregion

    }
}
