using System;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.BankOperation
{
    // The phase walk that CompleteForward and CompleteBackward run through the operation engine
    public sealed partial class RBankOperation
    {
        /// <summary>
        /// Set when a forward or backward completion failed.
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// Text of the failure that set IsError.
        /// </summary>
        public string ErrorMessage { get; set; }

        RBankOperationTransitionManager m_transitionManager;
        internal RBankOperationTransitionManager TransitionManager
        {
            get
            {
                if (m_transitionManager == null)
                    m_transitionManager = new RBankOperationTransitionManager(this);
                return m_transitionManager;
            }
        }

        /// <summary>
        /// Executes and completes the phases from the current one up to maxPhaseIndex, or until the
        /// operation is finished.
        /// </summary>
        private void FullForwardPhase(int maxPhaseIndex)
        {
            while (State != BankOperationState.Finished)
            {
                IBankPhase phase = CurrentPhase;
                if (phase == null || phase.OrderNumber > maxPhaseIndex)
                    break;
                ROperationEngine engine = CreateEngine(false);
                IErrorCollection errors = new RErrorCollection();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    engine.ExecutePhase(provider, engine.User, engine.Workstation, engine.Department);
                    engine.CompleteExecutingPhase(provider, errors);
                }
                if (errors.Count > 0 || engine.WorkingPhase.State != BankPhaseState.Finished)
                    throw new RGeneralException(errors);
                Refresh();
            }
        }

        /// <summary>
        /// Rolls back phaseCount phases, starting from the last executed one.
        /// </summary>
        private void FullBackwardPhase(int phaseCount)
        {
            for (int i = 0; i < phaseCount; i++)
            {
                ROperationEngine engine = CreateEngine(true);
                IErrorCollection errors = new RErrorCollection();
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    engine.RollbackPhase(provider, engine.User, engine.Workstation, engine.Department);
                    engine.CompleteRollbackingPhase(provider, errors, RollbackOptions.Rollback);
                }
                if (errors.Count > 0 || engine.WorkingPhase.State != BankPhaseState.Ready)
                    throw new RGeneralException(errors);
                Refresh();
            }
        }

        private ROperationEngine CreateEngine(bool rollback)
        {
            REnvironment env = REnvironment.Current;
            ScriptState state = new ScriptState(this, rollback, env.User, env.Workstation, env.Department,
                null, true, SingleOperationDocumentID);
            return new ROperationEngine(state, this, env.User, env.Workstation, env.Department);
        }
    }
}
