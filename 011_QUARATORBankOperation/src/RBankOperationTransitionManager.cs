using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine.Internal.Service;

namespace QUARATOR.BankOperation
{
    /// <summary>
    /// Moves the phases of an operation between their states outside the phase walk itself.
    /// </summary>
    internal class RBankOperationTransitionManager
    {
        private readonly RBankOperation m_bankOperation;

        public RBankOperationTransitionManager(RBankOperation bankOperation)
        {
            m_bankOperation = bankOperation;
        }

        /// <summary>
        /// Returns a current phase that was taken into work and not completed to the ready state,
        /// so that a forward or backward walk starts from a free phase.
        /// </summary>
        public void FullBackwardTransition()
        {
            IBankPhase phase = m_bankOperation.CurrentPhase;
            if (phase == null || phase.State != BankPhaseState.Processing)
                return;

            RPhaseReleaseService service = new RPhaseReleaseService();
            service.OperationID = m_bankOperation.ID;
            service.PhaseNumber = phase.OrderNumber;
            service.PreviousPhaseState = (int)BankPhaseState.Ready;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction();
                try
                {
                    service.Execute(provider);
                    provider.Commit();
                }
                catch
                {
                    provider.Rollback();
                    throw;
                }
            }
            m_bankOperation.Refresh();
        }
    }
}
