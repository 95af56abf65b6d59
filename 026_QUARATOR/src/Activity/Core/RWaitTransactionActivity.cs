/*
 * Shows a waiting screen until a save provider's transaction ends, then terminates the activity.
 * OnStarting takes the provider from the "PROVIDER" parameter, and OnStarted then starts polling
 * on a background thread. WaitTransaction reads m_Provider, so the parameter must be stored before
 * polling starts. The poll checks IsTransactionActive every 10 ms and calls Terminate once it
 * turns false.
 */
using System;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;

namespace QUARATOR.Activity.Core
{
    /// <summary>  
    /// Активность - ожидание транзакции.
    /// </summary>
    class RWaitTransactionActivity : RBaseVisualActivity, IWaitTransactionActivity
    {
        #region RWaitTransactionActivity Members

        /// <summary>
        /// Set in OnStarting and read by the background poll.
        /// </summary>
        private IRSaveProvider m_Provider;

        public RWaitTransactionActivity()
            : base()
        {
        }

        protected override void OnStarted()
        {
            base.OnStarted();
            // BeginInvoke runs WaitTransaction on a thread-pool thread, so OnStarted returns at
            // once and the view can show. The null callback means nothing observes when the poll
            // ends.
            Action action = WaitTransaction;
            action.BeginInvoke(null, null);
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);
            m_Provider = (IRSaveProvider)((INamedNullableValueList)parameters)["PROVIDER"].Value.GetValue();
        }

        private void WaitTransaction()
        {
            // If the provider is missing or has no active transaction, the loop is skipped and the
            // activity terminates immediately.
            bool waitTransaction = (m_Provider != null && m_Provider.IsTransactionActive);
            while (waitTransaction)
            {
               System.Threading.Thread.Sleep(10);
               waitTransaction = m_Provider.IsTransactionActive;
            }
            // Terminate is called from the background thread, not the UI thread.
            Terminate();
        }

        protected override IView OnGetView()
        {
            return new WaitTransactionView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWaitingTransactionViewModel(this);
        }

        #endregion

    }
}
