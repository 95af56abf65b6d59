using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.Application.ViewModels;
using QUARATOR.Financial.DALDAVEL.Views;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Application.Activities
{
    /// <summary>
    /// Состояние фаз операции "Погашение задолженности с расчётного счета"
    /// </summary>
    public class RRepaymentDebtFromAccountActivity : RBasePhaseActivity
    {
        public RRepaymentDebtFromAccountActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Properties

        /// <summary>
        /// Разрешить произвольный набор видов погашения
        /// </summary>
        [ActivityParameter(AlternativeName = "РазрешитьПроизвольныйНаборВидовПогашения")]
        public BoolWrapper CanMultiSelect
        {
            // These properties have no default, so they are null when the parameter is not passed.
            get;
            set;
        }

        /// <summary>
        /// Отдельные счета получателя
        /// </summary>
        [ActivityParameter(AlternativeName = "ListSouAcc")]
        public StringWrapper SourceAccounts
        {
            get;
            set;
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Возвращает модель представления,
        /// с которой связано <see cref="IView"/>
        /// осуществляющая работу выполняющей задачу
        /// данной активности.
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new RRepaymentDebtFromAccountViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new RepaymentDebtFromAccountView();
        }

        #endregion


    }
}
