/*
 * Exposes a PL/SQL phase's forward and rollback procedure names as activity parameters under the
 * alternative names ПроцедураНаката and ПроцедураОтката, and builds the view and view model that
 * run the phase. When the view model is requested, the script state's Rollback flag picks which of
 * the two names is passed on. A null wrapper, or one whose IsNull is set, becomes an empty string.
 */
using QUARATOR.Business.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.View.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.OperationEngine;

namespace QUARATOR.Activity.OperationEngine
{
    public class PLSQLPhaseActivityWithContinuation : RBasePhaseActivity
    {
        StringWrapper m_ForwardProcedureName;
        StringWrapper m_RollbackProcedureName;

        public PLSQLPhaseActivityWithContinuation(IScriptState scriptState) : base(scriptState)
        {
        }

        [ActivityParameter(AlternativeName = "ПроцедураНаката")]
        public StringWrapper ForwardProcedureName
        {
            get { return m_ForwardProcedureName; }
            set { m_ForwardProcedureName = value; }
        }

        [ActivityParameter(AlternativeName = "ПроцедураОтката")]
        public StringWrapper RollbackProcedureName
        {
            get { return m_RollbackProcedureName; }
            set { m_RollbackProcedureName = value; }
        }

        protected override IView OnGetView()
        {
            return new PLSQLPhaseViewWithContinuation();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives only the name for the current direction. If that name is
            // empty or blank, the view model's OnInitialize terminates the activity without
            // starting any child run.
            return new PLSQLPhaseWithContinuationViewModel(this, ScriptState.Rollback ? PrivRollbackProcedureName : PrivForwardProcedureName);
        }

        /// <summary>
        /// Normalises the parameter so callers get string.Empty rather than null when it is unset.
        /// PrivRollbackProcedureName below applies the same rule to the rollback name.
        /// </summary>
        private string PrivForwardProcedureName
        {
            get
            {
                string result = string.Empty;
                if (ForwardProcedureName != null && !ForwardProcedureName.IsNull)
                {
                    result = ForwardProcedureName.Value;
                }
                return result;
            }
        }

        private string PrivRollbackProcedureName
        {
            get
            {
                string result = string.Empty;
                if (RollbackProcedureName != null && !RollbackProcedureName.IsNull)
                {
                    result = RollbackProcedureName.Value;
                }
                return result;
            }
        }
    }
}
