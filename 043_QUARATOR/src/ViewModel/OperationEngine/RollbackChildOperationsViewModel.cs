/*
 * Rolls back the child operations of the current phase one at a time during a script rollback.
 * OnInitialize fills a stack with the IDs of children that can be rolled back, or cancels the
 * script with SM007 listing the deletable ones. Each CheckToFinished call tests whether the child
 * being undone has reached a removable state; if it has, the call pops the next ID and starts that
 * child's rollback. Once the stack is empty, the check deletes children that never really started
 * and reports completion when every child counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.ViewModel.BankOperation;

namespace QUARATOR.ViewModel.OperationEngine
{
    /// <summary>
    /// Rollback дочерних операций
    /// </summary>
    internal class RollbackChildOperationsViewModel : ROperationsFinishingMonitorViewModel
    {
        /// <summary>
        /// Очередь на откат
        /// </summary>
        private Stack<long> m_OperationsRollbackQueue = null;

        /// <summary>
        /// Текущая отрабатываемая операция 
        /// </summary>
        private long m_CurrentOPID = 0L;

        /// <summary>
        /// Valid only during a rollback; on a forward run construction throws
        /// InvalidOperationException. The stack starts empty, so CheckToFinished works even when
        /// OnInitialize queues nothing.
        /// </summary>
        public RollbackChildOperationsViewModel(IActivity activity)
            : base(activity)
        {
            if ((ScriptState.Rollback != true))
            {
                throw new InvalidOperationException();
            }

            m_OperationsRollbackQueue = new Stack<long>();
        }

        /// <summary>
        /// Decides once how the children are undone. If all of them can be rolled back, their IDs
        /// are queued and undone one at a time from CheckToFinished. Otherwise, if some can be
        /// deleted, the script is cancelled with SM007 carrying their IDs.
        /// </summary>
        protected override void OnInitialize()
        {
            bool result = false;
            //Получим список операций
            IBankOperationCollection childOperations = 
                ScriptState.BankOperation.GetChildOperationsForPhase(ScriptState.PHID);
            this.ChildOperations = childOperations;
            {
                // A child that cannot be rolled back may still be deletable (its rollback failed
                // at the first phase); those children are collected for SM007.
                bool allCanRollback = true;
                bool canDelete = false;
                List<long> opids = new List<long>();
                foreach (RBankOperationMonitor model in this.OperationModels)
                {
                    if (!model.IsCanExecuteRollback)
                    {
                        allCanRollback = false;
                        if (model.IsCanExecuteDelete)
                        {
                            canDelete = true;
                            opids.Add(Convert.ToInt64(model.BankOperation.ID));
                        }
                    }
                }

                //Все операции имеют признак IsCanExecuteRollback - отменим выполнение
                if (allCanRollback)
                {
                    // The IDs are sorted ascending before they are pushed, so the stack pops the
                    // highest OPID first. Example: IDs 12, 5 and 9 are pushed as 5, 9, 12 and
                    // undone in the order 12, 9, 5.
                    List<long> listOpids = new List<long>();
                    foreach (RBankOperationMonitor model in this.OperationModels)
                    {
                        if (model.IsCanExecuteRollback)
                        {
                            listOpids.Add(Convert.ToInt64(model.BankOperation.ID));
                        }
                    }
                    //Сортировка по OPID
                    m_OperationsRollbackQueue = new Stack<long>(listOpids.OrderBy(opid => opid));
                }
                //Операция может быть удалена
                else if (canDelete)
                {
                    // Joins the deletable IDs with a comma and a space, for example "5, 9", to
                    // form the SM007 argument.
                    StringBuilder builder = new StringBuilder();
                    for (int i = 0; i < opids.Count; i++)
                    {
                        if (i > 0)
                        {
                            builder.Append(',');
                            builder.Append(' ');
                        }
                        builder.Append(opids[i]);
                    }
                    ScriptState.ErrorCollection.Add(new RError("SM007", builder.ToString()));
                    ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                    Activity.Terminate();
                }

                //Проверим - может уже все завершено
                result = CheckToFinished();
                // The first check pops and starts the top child, because m_CurrentOPID is still 0.
                // With an empty stack it goes straight to counting. After the cancel branch it
                // still runs and can clear SM007.
                if (result)
                {
                    ScriptState.ErrorCollection.Clear();
                    Activity.Terminate();
                }
            }

            // Base initialization always runs last, even after Terminate.
            base.OnInitialize();
        }

        /// <summary>
        /// Returns false while IDs remain on the stack, and each call advances at most one child.
        /// Counting starts only once the stack is empty.
        /// </summary>
        protected override bool CheckToFinished()
        {
            bool result = false;

            //Возвращает признак завершения обслуживания
            //Если была ранее отменена операция - сразу считаем завершенной

            if (m_OperationsRollbackQueue.Count > 0)
            {
                bool bCanRemove = false;
                //Проверим завершено ли текущее выполнение
                var opid = m_CurrentOPID;
                // An m_CurrentOPID of 0 means no child is in progress yet, so the next ID is
                // popped without checking state.
                if(opid != 0)
                {
                    foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                    {
                        var model = bankOperationMonitor.BankOperation;

                        // The current child may be replaced once it is Deleted, waiting for start,
                        // or on an unexecuted phase with PreviousOrderNumber 0. Any other state
                        // leaves it in progress, and the loop stops at that match.
                        if (model != null && Convert.ToInt64(model.ID) == opid)
                        {
                            if (model.State == BankOperationState.Deleted)
                            {
                                bCanRemove = true;
                                break;
                            }
                            else
                            {
                                var phase = model.CurrentPhase;
                                if (model.State == BankOperationState.CreatedWaitingForStart ||
                                    ((phase != null) && (phase.State == BankPhaseState.NotExecuted) && (phase.PreviousOrderNumber == 0)))
                                {
                                    //Удаление дочерней операции (FD:Before_Phase_Try_MultiRollback)
                                    bCanRemove = true;
                                    break;
                                }

                                break;
                            }
                        }
                    }
                }
                else
                {
                    //Откат нет - продолжим удаление
                    bCanRemove = true;
                }

                //Продолжим удаление
                if (bCanRemove)
                {
                    // The popped ID becomes the current child and its rollback starts at once with
                    // exec services and Delta. The next call checks its state.
                    this.m_CurrentOPID = m_OperationsRollbackQueue.Pop();
                    opid = this.m_CurrentOPID;

                    //Удаление дочерней операции
                    // из-за контекстного обслуживания (родитель + детывсе 
                    //одной транзакцией)
                    base.OperationEngineHelper
                                .RollbackBankOperation(
                                opid, RollbackOptions.ExecServices | RollbackOptions.Delta);
                }
            }
            else
            {
                // Counts as the other monitors do: deleted children count, and unstarted ones are
                // deleted in their own transaction and counted. A monitor without an operation is
                // not counted.
                int monitorCount = 0;
                foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                {
                    var model = bankOperationMonitor.BankOperation;

                    if (model != null)
                    {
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
                                monitorCount++;
                            }
                        }
                    }
                }

                // Example: with four models, three Deleted and one still rolling back, the count
                // is 3 of 4 and the result is false.
                result = OperationModels.Count == monitorCount;
            }

            return result;
        }
    }
}
