/*
 * Starts the child operations of the current bank operation and monitors them until they finish.
 * If the search phase has no children, OnInitialize either launches an
 * RStartChildOperationActivity as a child activity behind a long-action text or terminates at
 * once. Otherwise it rolls the children back or executes those waiting for start.
 * OnChildActivityTerminate takes the children produced by the start activity and then either
 * terminates or restarts the refresher thread. CheckToFinished decides completion, deletes
 * children that never really started during rollback, and treats no-wait mode on a forward run as
 * finished immediately.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Exec;
using QUARATOR.ViewModel.BankOperation;

namespace QUARATOR.ViewModel.OperationEngine
{
    /// <summary>
    /// Запуск дочерней операции
    /// </summary>
    internal class RRunChildOperationViewModel : ROperationsFinishingMonitorViewModel
    {
        /// <summary>
        /// ИД фазы для поиска дочерних операций
        /// </summary>
        private int m_SearchPHID;

        /// <summary>
        /// Признак запуска дочерних без предварительной проверки их наличия
        /// </summary>
        private bool m_StartChildOperations = false;

        /// <summary>
        /// Ожидать завершение
        /// </summary>
        private bool m_WaitFinish;

        /// <summary>
        /// startChildOperations allows launching a start activity when the phase has no children.
        /// With waitFinish false, a forward run counts as finished the first time the check runs.
        /// </summary>
        public RRunChildOperationViewModel(
            IActivity activity,
            int searchPHID,
            bool startChildOperations, 
            bool waitFinish)
            : base(activity)
        {
            m_SearchPHID = searchPHID;
            m_StartChildOperations = startChildOperations;

            m_WaitFinish = waitFinish;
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

        protected override void OnInitialize()
        {
            // Children are looked up by the search phase in both modes, rollback included.
            var childOperations = ScriptState.BankOperation.GetChildOperationsForPhase(this.SearchPHID);
            if (childOperations == null || childOperations.Count == 0)
            {
                // A start activity is created only on a forward run with the start flag set. In
                // every other empty case the stage ends at once with cleared errors.
                if (ScriptState.Rollback == false && m_StartChildOperations == true)
                {
                    // The refresher thread is held back while the start activity runs.
                    // OnChildActivityTerminate sets the flag again and starts the thread.
                    m_bStartRefreshThread = false;
                    // The start activity receives the parent operation ID. It is registered as a
                    // child of this activity and started with this activity's parameters, and its
                    // result arrives in OnChildActivityTerminate.
                    RStartChildOperationActivity runChildOperationElement = new RStartChildOperationActivity((long)ScriptState.BankOperation.ID);
                    this.LongActionText = "Запуск дочерней операции...";
                    // While IsLongAction is true, CheckToFinished never reports completion through
                    // the child count.
                    this.IsLongAction = true;
                    this.Activity.AddChildActivity(runChildOperationElement);
                    runChildOperationElement.Start(this.Activity.Parameters);
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    Activity.Terminate();
                }
            }
            else
            {
                this.ChildOperations = childOperations;

                if (ScriptState.Rollback)
                {
                    // Unlike the resume view model, a child that can only be deleted keeps
                    // allCanRollback true. Only a child that can be neither rolled back nor
                    // deleted stops the loop and cancels the script.
                    bool allCanRollback = true;
                    foreach (RBankOperationMonitor model in this.OperationModels)
                    {
                        if (!model.IsCanExecuteRollback && !model.IsCanExecuteDelete)
                        {
                            allCanRollback = false;
                            break;
                        }
                    }

                    if (allCanRollback)
                    {
                        //все операции имеют признак IsCanExecuteRollback - отменим выполнение
                        foreach (RBankOperationMonitor model in this.OperationModels)
                        {
                            // Children that can only be deleted are skipped here. CheckToFinished
                            // deletes a child only when it is waiting for start or on an
                            // unexecuted phase with PreviousOrderNumber 0. Rollback here uses the
                            // Roll option, not Delta.
                            if (model.IsCanExecuteRollback)
                            {
                                base.OperationEngineHelper
                                    .RollbackBankOperation(model.BankOperation.ID, RollbackOptions.ExecServices | RollbackOptions.Roll); ;
                            }
                        }
                    }
                    else
                    {
                        // The script is cancelled, but the finish check below still runs, and if
                        // it succeeds these errors are cleared.
                        ScriptState.ErrorCollection.Add(new RError("SM007", string.Empty));
                        ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
                        Activity.Terminate();
                    }
                    //Проверим - может уже все завершено
                    bool finished = CheckToFinished();
                    if (finished)
                    {
                        ScriptState.ErrorCollection.Clear();
                        Activity.Terminate();
                    }
                }
                else
                {
                    foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                    {
                        if (bankOperationMonitor.BankOperation.State ==
                            BankOperationState.CreatedWaitingForStart)
                        {
                            //Состояние операции не "Ожидает выполнения" (еще был вложенный этап)
                            base.OperationEngineHelper.ExecuteBankOperation(bankOperationMonitor.BankOperation);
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
            }
            base.OnInitialize();
        }

        /// <summary>
        /// Reacts only to the start activity created in OnInitialize. The base handler runs for
        /// every child activity, this one included.
        /// </summary>
        protected override void OnChildActivityTerminate(IActivity activity)
        {
            RStartChildOperationActivity startChildOperationActivity = activity as RStartChildOperationActivity;
            if (startChildOperationActivity != null)
            {
                IActivityResult activityResult = activity.Result;
                IBankOperationCollection childOperations = null;
                bool terminateActivity = false;

                // On success the result object must be a bank operation collection. If it is not,
                // USER_BREAK is added and monitoring continues instead of terminating.
                if (activityResult.Status == ActivityResultStatus.Ok)
                {
                    childOperations = activityResult.ResultObject as IBankOperationCollection;
                    if (childOperations != null)
                    {
                        this.ChildOperations = childOperations;

                        // IsLongAction is cleared before the finish check, because CheckToFinished
                        // compares counts only when no long action is in progress.
                        this.IsLongAction = false;

                        //Проверим нужно ли закрывать окно ожидания
                        terminateActivity = CheckToFinished();
                        if (terminateActivity == true)
                        {
                            //Сброс всех ошибок (в частности USER_BREAK установленной на кнопку "Отмена")
                            ScriptState.ErrorCollection.Clear();
                        }
                    }
                    else
                    {
                        ScriptState.ErrorCollection.Add(RError.USER_BREAK);
                        terminateActivity = false;
                    }
                }
                else
                {
                    // On failure the stage always terminates. Errors are reset, the exception's
                    // errors are copied in, and USER_BREAK is added if that leaves the collection
                    // empty.
                    terminateActivity = true;

                    //Сброс всех ошибок (в частности USER_BREAK установленной на кнопку "Отмена")
                    ScriptState.ErrorCollection.Clear();

                    ScriptState.ErrorCollection.AddRange(new RErrorCollection(activityResult.ActivityException));
                    if (ScriptState.ErrorCollection.Count == 0)
                    {
                        ScriptState.ErrorCollection.Add(RError.USER_BREAK);
                    }
                }

                if (terminateActivity)
                {
                    Activity.Terminate();
                }
                else
                {
                    //Продолжаем обновлять список
                    m_bStartRefreshThread = true;
                    // Refreshing restarts when the new children are not yet finished or the result
                    // was not a collection.
                    StartRefresherThread();
                }
            }

            base.OnChildActivityTerminate(activity);
        }

        /// <summary>
        /// Overridden to false. When there are no children, OnInitialize handles the case itself by
        /// starting children or terminating.
        /// </summary>
        protected override bool IsTerminateIfEmpty
        {
            get
            {
                return false;
            }
        }

        protected override bool CheckToFinished()
        {
            bool result = false;

            // On a forward run with waiting off, the result is true at once and no child is
            // checked.
            if (ScriptState.Rollback == false)
            {
                result = m_WaitFinish == false;
            }

            //Возвращает признак завершения обслуживания
            //Если было ранее откачено выполнение операции - сразу считаем завершенной
            if (result == false)
            {
                int monitorCount = 0;

                foreach (RBankOperationMonitor bankOperationMonitor in this.OperationModels)
                {
                    var model = bankOperationMonitor.BankOperation;

                    if (model != null)
                    {
                        // In rollback a deleted child counts. A child waiting for start, or on an
                        // unexecuted phase with PreviousOrderNumber 0, is deleted in its own
                        // transaction and counted.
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
                        else if (((model.IsCreatedWaitingEndOfParentOperation == false) || (model.State == BankOperationState.Completed) || (model.State == BankOperationState.Deleted)))
                        {
                            monitorCount++;
                        }
                    }
                    else
                    {
                        // A monitor without an operation counts as done here, unlike in the resume
                        // view model's check.
                        monitorCount++;
                    }
                }

                // During a long action the result stays false whatever the count. Example: with
                // three models all Completed and IsLongAction false, the comparison is 3 == 3 and
                // the result is true.
                if (base.IsLongAction == false)
                {
                    result = OperationModels.Count == monitorCount;
                }
            }

            return result;
        }

    }
}
