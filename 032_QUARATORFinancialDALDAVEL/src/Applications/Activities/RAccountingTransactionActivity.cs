/*
 * Base activity for accounting transactions, with five subclasses that each fix a work mode number
 * from 0 to 4 in their constructor. All of them share RAccountingTransactionView and
 * RAccountingTransactionViewModel. The number is kept in WorkModeID, and the WorkMode property
 * exposes it as AccountingTransactionWorkModeType.
 */
using System;
using System.Xml.Serialization;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.Interface;
using QUARATOR.Financial.Data;
using QUARATOR.Financial.Interface;
using QUARATOR.BankOperation.Data;
using QUARATOR.Money;
using QUARATOR.Money.Core;
using QUARATOR.Common;
using QUARATOR.Common.Logging;
using QUARATOR.Indentification;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Базовая активность работы с учетными проводками
    /// </summary>
    public class RAccountingTransactionActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Backing field for WorkModeID. It stays null until first read or set.
        /// </summary>
        private NumberWrapper workModeID;

        /// <summary>
        /// Режим работы с учетными проводками. 
        /// -0-корректировки
        /// -1-сторнирования
        /// -2-корректировки через сторно
        /// -3-корректировки по аналитическим счетам
        /// -4-удаление учетных записей
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkModeID
        {
            get
            {
                // When nothing was set or bound, mode 0 is created here, so the base class used on
                // its own works in mode 0.
                if (workModeID == null) this.workModeID = new NumberWrapper(0);
                return workModeID;
            }
            set
            {
                workModeID = value;
            }
        }

        /// <summary>
        /// Режим работы с учетными проводками
        /// </summary>
        public AccountingTransactionWorkModeType WorkMode
        {
            get
            {
                // The decimal is truncated to Int32 and cast to the enum with no range check: 2.7
                // becomes 2, and 9 gives an undeclared enum value. A wrapper holding null makes
                // Value.Value throw InvalidOperationException.
                return (AccountingTransactionWorkModeType)(Int32)WorkModeID.Value.Value;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public RAccountingTransactionActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // Every mode shares this one view.
            return new RAccountingTransactionView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the activity and can read WorkMode from it.
            return new RAccountingTransactionViewModel(this);
        }
    }

    /// <summary>
    /// Fixes work mode 0.
    /// </summary>
    public class RAdjustmentTransactionsActivity : RAccountingTransactionActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public RAdjustmentTransactionsActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // This is the same value the getter would create by default, set here explicitly.
            WorkModeID = new NumberWrapper(0);
        }
    }

    /// <summary>
    /// Fixes work mode 1.
    /// </summary>
    public class RReverseTransactionsActivity : RAccountingTransactionActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public RReverseTransactionsActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Set in the constructor, so WorkMode is already 1 when OnGetViewModel later builds
            // the view model.
            this.WorkModeID = new NumberWrapper(1);
        }
    }

    public class RAdjustmentThroughTheReversalActivity : RAccountingTransactionActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public RAdjustmentThroughTheReversalActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Work mode 2.
            this.WorkModeID = new NumberWrapper(2);
        }
    }

    public class RAdjustmentTransactionsByAnalyticalAccountsActivity : RAccountingTransactionActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public RAdjustmentTransactionsByAnalyticalAccountsActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Work mode 3.
            this.WorkModeID = new NumberWrapper(3);
        }
    }

    public class RDeleteAccountingTransactionsActivity : RAccountingTransactionActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scriptState"></param>
        public RDeleteAccountingTransactionsActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // Work mode 4, the highest mode number used by these subclasses.
            this.WorkModeID = new NumberWrapper(4);
        }
    }
}
