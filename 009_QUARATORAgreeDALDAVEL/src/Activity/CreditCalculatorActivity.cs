/*
 * Defines a phase activity for a credit calculator screen. It holds credit inputs and results as
 * number and string wrapper properties, and on request it builds a CreditCalculatorViewModel tied
 * to this activity along with a CreditCalculatorView.
 */
namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Действие "Кредитный калькулятор"
    /// </summary>
    internal class CreditCalculatorActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public CreditCalculatorActivity(IScriptState ScriptState)
            : base(ScriptState)
        { }

        #region Реализация свойств!

        /// <summary>
        /// Идентификатор банковского продукта
        /// </summary>
        public NumberWrapper IdBankProduct { get; set; }
        /// <summary>
        /// None of these properties has an ActivityParameter attribute or an initializer, so each
        /// stays null until it is assigned. TermCredit, Schema and Tariffs are string wrappers; the
        /// rest hold numbers.
        /// </summary>
        public NumberWrapper SumCredit { get; set; }
        public StringWrapper TermCredit { get; set; }
        public StringWrapper Schema { get; set; }
        public StringWrapper Tariffs { get; set; }
        public NumberWrapper SumPayment { get; set; }
        public NumberWrapper FirstPayment { get; set; }
        public NumberWrapper LastPayment { get; set; }
        public NumberWrapper NumberPayment { get; set; }
        public NumberWrapper MonthlyIncome { get; set; }
        public NumberWrapper PriceObject { get; set; }
        public NumberWrapper InitialPayment { get; set; }
        #endregion

        #region Реализация методов

        /// <summary>
        /// Реализация метода получения представления модели
        /// </summary>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Passes the activity itself, so the view model can reach the properties above. A new
            // instance is made on each call.
            return new CreditCalculatorViewModel(this);
        }

        /// <summary>
        /// Реализация метода получения представления
        /// </summary>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // Creates a new, parameterless view on each call.
            return new CreditCalculatorView();
        }
        #endregion
    }
}
