/*
 * Resumes the child operations of the current bank operation and monitors them until they finish.
 * On a forward run it loads the children of the search phase and, in one save transaction, may
 * unlink them from the parent or mark them as not unlinkable; it then executes those still waiting
 * for start. On a rollback it loads the children of the script's current phase and either rolls
 * them all back or cancels the script. The CheckToFinished override counts finished children and,
 * in rollback, deletes children that never really started. OnInitialize terminates the activity
 * with cleared errors once every child counts.
 */
using System;
using System.Windows.Threading;
using System.Diagnostics;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.ViewModel.BankOperation;
using QUARATOR.ViewModel.Core.Service.Internal;
using QUARATOR.ViewModel.Core.Controls;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Common;
using QUARATOR.View.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Protocol.Core;

namespace QUARATOR.ViewModel.OperationEngine
{
    /// <summary>
    /// Возобновление выполнения дочерней операции
    /// </summary>
    internal class RResumeChildOperationViewModel : ROperationsFinishingMonitorViewModel
    {
        /// <summary>
        /// ИД фазы для поиска дочерних операций
        /// </summary>
        private int m_SearchPHID;
        /// <summary>
        /// Режим привязки дочерней опреации
        /// </summary>
        private bool m_LinkChildOperationToParent;
        /// <summary>
        /// Ожидать завершения
        /// </summary>
        private bool m_WaitFinishing;
        /// <summary>
        /// Запретить отвязку
        /// </summary>
        private bool m_UnLinkDenied;

        /// <summary>
        /// Stores the stage flags. When a protocol exists and is in debug mode, it logs the wait
        /// and unlink-denied values; the link flag is not logged.
        /// </summary>
        public RResumeChildOperationViewModel(
            IActivity activity,
            int searchPHID,
            bool linkChildOperationToParent,
            bool waitFinishing,
            bool unLinkDenied)
            : base(activity)
        {
            m_SearchPHID = searchPHID;
            m_LinkChildOperationToParent = linkChildOperationToParent;
            m_WaitFinishing = waitFinishing;
            m_UnLinkDenied = unLinkDenied;

            IProtocol protocol = this.Protocol;
            if (protocol != null && protocol.DebugMode)
            {
                protocol.PutDebugMessage("Значения параметров этапа:");
                protocol.PutDebugMessage(string.Format("'Ожидать завершения': {0}", m_WaitFinishing));
                protocol.PutDebugMessage(string.Format("'Запрет отвязки от родителя': {0}", m_UnLinkDenied));
            }
        }

        /// <summary>
        /// ИД фазы для поиска дочерней операции
        /// </summary>
        protected int SearchPHID
        {
            get
            {
                return m_SearchPHID;
            }
        }

        /// <summary>
        /// Runs once at start. It loads the children, acts on them according to rollback mode and
        /// the flags, then tries the finish check before calling the base initialization.
        /// </summary>
        protected override void OnInitialize()
        {
            IBankOperationCollection childOperations = null;
            // In rollback the children are looked up by the script's current phase; otherwise they
            // are looked up by the search phase passed to the constructor.
            if (ScriptState.IsRollback)
            {
                childOperations = ScriptState.BankOperation.GetChildOperationsForPhase(ScriptState.PHID);
            }
            else
            {
                childOperations = ScriptState.BankOperation.GetChildOperationsForPhase(this.SearchPHID);
            }
            this.ChildOperations = childOperations;

            if (ScriptState.IsRollback)
            {
                // allCanRollback stays true only if every child can be rolled back; a child that
                // cannot may still be deletable (its rollback failed at the first phase).
                bool allCanRollback = true;
                bool canDelete = false;
                foreach (RBankOperationMonitor model in this.OperationModels)
                {
                    if (!model.IsCanExecuteRollback)
                    {
                        allCanRollback = false;
                        if (model.IsCanExecuteDelete)
                        {
                            canDelete = true;
                        }
                    }
                }

                // Example: child A can be rolled back and child B can only be deleted. Then
                // allCanRollback is false and canDelete is true, so nothing is rolled back and the
                // script is cancelled. If B could be neither rolled back nor deleted, no branch
                // runs and control falls through to the finish check.
                if (allCanRollback)
                {
                    //все операции имеют признак IsCanExecuteRollback - отменим выполнение
                    foreach (RBankOperationMonitor model in this.OperationModels)
                    {
                        if (model.IsCanExecuteRollback)
                        {
                            // Each child gets its own engine rollback call with exec services and
                            // the Delta option.
                            base.OperationEngineHelper
                                .RollbackBankOperation(model.BankOperation.ID, RollbackOptions.ExecServices | RollbackOptions.Delta); ;
                        }
                    }
                }
                else if (canDelete)
                {
                    //Операция может быть удалена
                    ScriptState.ErrorCollection.Add(new RError("SM007", string.Empty));
                    // SM007 carries an empty argument here, whereas
                    // RollbackChildOperationsViewModel lists the deletable IDs in it.
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                    Activity.Terminate();
                }
                //Проверим - может уже все завершено
                bool finished = CheckToFinished();
                // The finish check also runs after the cancel branch has already called Terminate.
                // If it succeeds, it clears the SM007 and USER_CANCEL errors just added and calls
                // Terminate again.
                if (finished)
                {
                    ScriptState.ErrorCollection.Clear();
                    Activity.Terminate();
                }
            }
            else
            {
                //Связывание дочерних операций с родителем:
                if (!m_LinkChildOperationToParent || m_UnLinkDenied)
                {
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        // The pooled provider stays locked from BeginTransaction to Commit or
                        // Rollback, so other code that locks the same provider cannot interleave
                        // its work.
                        lock (provider)
                        {
                            provider.BeginTransaction(this.ScriptState);
                            try
                            {
                                foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                                {
                                    if (bankOperationMonitor.BankOperation.State ==
                                        BankOperationState.CreatedWaitingForStart)
                                    {
                                        //Состояние операции не "Ожидает выполнения" (еще был вложенный этап)
                                        if (m_LinkChildOperationToParent == false)
                                        {
                                            //Отвязка от выполнения родительской операции
                                            RUnlinkOperationService unLinkSrv = new RUnlinkOperationService(bankOperationMonitor.BankOperation.ID);
                                            // Unlinking applies only to children still waiting for
                                            // start. It runs inside the shared transaction, so a
                                            // later failure in the loop undoes it.
                                            unLinkSrv.Execute(provider);
                                        }
                                    }
                                    // Unlink denial is set on every child, whatever its state. The
                                    // monitored operation is cast to RBankOperation to reach
                                    // SetUnlinkDenied.
                                    if (m_UnLinkDenied == true)
                                    {
                                        //Запретить отвязку
                                        RBankOperation bankOperation = bankOperationMonitor.BankOperation as RBankOperation;
                                        bankOperation.SetUnlinkDenied(provider);
                                    }
                                }
                                // Commit happens once, after all children. Any exception rolls
                                // back every change made in the loop and is rethrown to the
                                // caller.
                                provider.Commit();
                            }
                            catch (Exception)
                            {
                                provider.Rollback();
                                throw;
                            }
                        }
                    }
                }
                // After the optional transaction, every child still waiting for start is executed
                // by ID. Children that have already started or finished are left alone.
                foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                {
                    if (bankOperationMonitor.BankOperation.State ==
                        BankOperationState.CreatedWaitingForStart)
                    {
                        //Состояние операции не "Ожидает выполнения" (еще был вложенный этап)
                        base.OperationEngineHelper.ExecuteBankOperation(bankOperationMonitor.BankOperation.ID);
                    }
                }
                //Проверим - может уже все завершено
                bool finished = CheckToFinished();
                if (finished)
                {
                    ScriptState.ErrorCollection.Clear();
                    Activity.Terminate();
                }
            }
            // Base initialization always runs last, even when Terminate was called above.
            base.OnInitialize();
        }

        /// <summary>
        /// Counts the children that are done and compares that with the number of models. A monitor
        /// whose BankOperation is null is never counted, so it keeps the result false.
        /// </summary>
        protected override bool CheckToFinished()
        {
            bool result = false;
            int monitorCount = 0;

            //Возвращает признак завершения обслуживания
            //Если было ранее откачено выполнение операции - сразу считаем завершенной
            foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
            {
                var model = bankOperationMonitor.BankOperation;

                if (model != null)
                {
                    // In rollback a deleted child counts. A child still waiting for start, or
                    // whose current phase is unexecuted with PreviousOrderNumber 0, is deleted
                    // here in its own transaction and counted.
                    if (ScriptState.Rollback)
                    {
                        //Проверим завершено ли уже удаление
                        var phase = model.CurrentPhase;
                        if (model.State == BankOperationState.Deleted)
                        {
                            monitorCount++;
                        }
                        else if ((model.State == BankOperationState.CreatedWaitingForStart) ||
                            ((phase != null) && (phase.State == BankPhaseState.NotExecuted) && (phase.PreviousOrderNumber == 0)))
                        {
                            //Удаление дочерней операции
                            RDeleteChildBankOperationService srv = new RDeleteChildBankOperationService();
                            srv.OperationID = (long)model.ID;
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                lock (provider)
                                {
                                    provider.BeginTransaction();
                                    try
                                    {
                                        //Выполняем сервис удаления операции
                                        srv.Execute(provider);
                                        provider.Commit();
                                    }
                                    catch (Exception)
                                    {
                                        provider.Rollback();
                                        throw;
                                    }
                                }
                            }
                            // The child is counted as soon as the delete service commits; its
                            // state is not reread.
                            monitorCount++;
                        }
                    }
                    else
                    {
                        // On a forward run, Completed always counts, Started counts only in
                        // no-wait mode, and any other state is only logged. Example: with one
                        // Completed and one Started child, waiting on gives a count of 1 of 2 and
                        // false; with waiting off both count and the result is true.
                        BankOperationState bankOperationState = model.State;
                        long opid = Convert.ToInt64(model.ID);
                        if (bankOperationState == BankOperationState.Completed)
                        {
                            monitorCount++;
                            PutDebugMessage(string.Format("Операция {0} завершена", opid));
                        }
                        else if (!m_WaitFinishing &&
                            bankOperationState == BankOperationState.Started)
                        {
                            monitorCount++;
                            PutDebugMessage(string.Format("Операция {0} имеет состояние {1}, но установлен режим 'Без ожидания'", opid, bankOperationState));
                        }
                        else
                        {
                            PutDebugMessage(string.Format("Операция {0} имеет состояние {1}", opid, bankOperationState));
                        }
                    }
                }
            }

            // True when every model was counted. With no models this is 0 == 0, so the result is
            // true.
            result = OperationModels.Count == monitorCount;
            return result;
        }

    }
}
