/*
 * Starts a bank operation for the typical operation given by TypicalOperationID and ends this
 * activity once that operation reports back. OnStarting logs an error and terminates when the ID
 * is missing or zero. Outside rollback, OnStarted asks the resolved IOperationEngineHelper to
 * start the operation and passes two callbacks. Either callback detaches both handlers from the
 * sender and terminates this activity, so it ends when the started operation either starts or
 * terminates.
 */
using System;
using QUARATOR.Unity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Класс для работы с типовыми операциями.
    /// </summary>
    public class RRunTestOperationActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="scriptState">Состояние, в котором выполняется шаблон.</param>
        public RRunTestOperationActivity(IScriptState scriptState) 
            : base(scriptState)
        {
        }

        /// <summary>
        /// Идентификатор операции.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторТиповойОперации")]
        public NumberWrapper TypicalOperationID { get; set; }

        /// <summary>
        /// Выполняется при старте операции.
        /// </summary>
        /// <param name="parameters">Входящие параметры.</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // A null wrapper, a null value and zero all count as missing; base.OnStarting still
            // runs afterwards.
            if (TypicalOperationID == null || TypicalOperationID.IsNull || TypicalOperationID.Value.Value == 0)
            {
                ScriptState.ErrorCollection.Add(new RError("ERROR_PARAMS", "ИдентификаторТиповойОперации"));
                Terminate();
            }

            base.OnStarting(parameters);
        }

        /// <summary>
        /// Выполняется при активации операции.
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();

            // Stays true during rollback and for non-positive IDs, so the activity ends at once
            // without starting anything.
            bool terminate = true;

            if (!ScriptState.Rollback)
            {
                // The cast drops any fraction: 0.7 passes the nonzero check in OnStarting but
                // becomes 0 here and leads to termination.
                long Oid = (long)TypicalOperationID.Value.Value;
                if (Oid > 0)
                {
                    IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
                    // No input parameters are passed to the started operation.
                    helper.StartBankOperation((decimal)Oid, (INamedNullableValueList)null, OnTerminateTestingOperation, OnStartedTestingOperation);

                    terminate = false;
                }
            }

            if (terminate)
            {
                Terminate();
            }
        }

        private void OnTerminateTestingOperation(IActivity sender)
        {
            IActivity p = sender;
            if (p != null)
            {
                // Both handlers are removed so that further events from the sender no longer reach
                // this activity.
                p.Started -= OnStartedTestingOperation;
                p.Terminated -= OnTerminateTestingOperation;
            }

            Terminate();
        }

        private void OnStartedTestingOperation(object sender, EventArgs e)
        {
            // The sender arrives as object in this event-handler signature and is cast before
            // detaching.
            IActivity p = sender as IActivity;
            if (p != null)
            {
                p.Started -= OnStartedTestingOperation;
                p.Terminated -= OnTerminateTestingOperation;
            }

            Terminate();
        }
    }
}
