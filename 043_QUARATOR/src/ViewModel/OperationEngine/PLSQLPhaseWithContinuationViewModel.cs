/*
 * Runs a single PL/SQL procedure as a child RPLSQLPhaseActivity, then decides how its errors end
 * the phase. The procedure name chosen by PLSQLPhaseActivityWithContinuation arrives in the
 * constructor, and the script state's error collection is cleared there. If the name is empty, the
 * errors are cleared again and the activity terminates without a child run.
 */
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Core.Resources;
using QUARATOR.Common;

using QUARATOR.ViewModel.Core;
using QUARATOR.View.OperationEngine;

namespace QUARATOR.ViewModel.OperationEngine
{
    internal class PLSQLPhaseWithContinuationViewModel : RBasePhaseViewModel
    {
        string m_ProcedureName;
        RPLSQLPhaseActivity m_RPLSQLPhaseActivity;

        public PLSQLPhaseWithContinuationViewModel(IActivity activity, string procedureName)
            : base(activity)
        {
            m_ProcedureName = procedureName;
            ScriptState.ErrorCollection.Clear();
        }

        protected override void OnInitialize()
        {
            if (string.IsNullOrWhiteSpace(m_ProcedureName))
            {
                ScriptState.ErrorCollection.Clear();
                Activity.Terminate();
            }
            else
            {
                m_RPLSQLPhaseActivity = new RPLSQLPhaseActivity(ScriptState);
                // The script refers to the procedures by the same alternative names under which
                // PLSQLPhaseActivityWithContinuation exposes its parameters, ПроцедураНаката and
                // ПроцедураОтката.
                Activity.Parameters.Add(new RNamedNullableValue("SQLPhaseScript", new StringWrapper("OPERATION_RUNNER.ExecutePLSQLProcedure(SS, ПроцедураНаката, ПроцедураОтката)")));
                StartChildActivityWithWait(m_RPLSQLPhaseActivity, "Выполнение процедуры " + m_ProcedureName + "...", Activity.Parameters);
            }
            base.OnInitialize();
        }

        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            base.OnChildModalActivityTerminate(activity);
            //Если была ошибка – показывается окно с информацией об ошибке
            if (ScriptState.ErrorCollection.Count > 0)
            {
                this.Visibility = Visibility.Collapsed;
                // If the user confirms, the errors are dropped and the phase ends with an empty
                // error collection. Otherwise they are replaced by a single USER_BREAK error.
                bool isUserConfirmedOperation = ShowErrors(ScriptState.ErrorCollection, this.Title);
                if (isUserConfirmedOperation)
                {
                    ScriptState.ErrorCollection.Clear();
                }
                else
                {
                    ScriptState.ErrorCollection.Clear();
                    ScriptState.ErrorCollection.Add(RError.USER_BREAK);
                }
            }                
            // Reached in every case, so the activity always terminates once the child activity has
            // finished.
            Activity.Terminate();
        }

    }
}
