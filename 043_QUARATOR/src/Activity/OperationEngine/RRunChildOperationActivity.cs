/*
 * Script activity that starts the child operations of the current bank operation. It reads the
 * optional wait-finish parameter and builds an RRunChildOperationViewModel that searches the
 * current phase, with child start enabled.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Docs.FlyPapers;
using System.Windows.Threading;
using QUARATOR.ViewModel.OperationEngine;
using QUARATOR.ViewModel.BankOperation;
using QUARATOR.View.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Exec;
using QUARATOR.Core.Internal;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// Запуск дочерней операции.
    /// </summary>
    public class RRunChildOperationActivity : ROperationsFinishingMonitorActivity
    {
        /// <summary>
        /// Зачение параметрa "ЖдатьЗавершения"
        /// </summary>
        private NumberWrapper m_WaitFinish;

        public RRunChildOperationActivity(IScriptState scriptState)
            : base(scriptState)
        { 
        }

        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Waiting is the default when the parameter is absent or holds null. Otherwise
            // Convert.ToBoolean turns zero into false and any other number into true.
            bool waitFinish = true;
            if ((this.WaitFinish != null) && (!this.WaitFinish.IsNull))
            {
                waitFinish = Convert.ToBoolean(this.WaitFinish.Value.Value);
            }

            // The script's current phase is passed as the search phase. The true flag lets the
            // view model start child operations itself when that phase has none.
            return new RRunChildOperationViewModel(this,
                base.ScriptState.PHID, true, waitFinish);
        }

        /// <summary>
        /// Зачение параметрa "ЖдатьЗавершения"
        /// </summary>
        [ActivityParameter(AlternativeName = "ОжидатьЗавершения")]
        public NumberWrapper WaitFinish
        {
            get { return m_WaitFinish; }
            set { m_WaitFinish = value; }
        }
    };
}
