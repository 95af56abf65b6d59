/*
 * Defines a phase activity for a credit repayment schedule screen. It exposes number wrapper
 * parameters, some bound to script parameter names through ActivityParameter, and builds a
 * GraphCreditPaysViewModel tied to this activity plus a GraphCreditPaysView.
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
    /// График погашения кредита
    /// </summary>
    internal class GraphCreditPaysActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public GraphCreditPaysActivity(IScriptState scriptState) : base(scriptState) { }

        #region Property

        /// <summary>
        /// AlternativeName gives the script-side parameter name that fills this property;
        /// properties without the attribute, such as BPGI and CLID_param, get no alternative name.
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper ReadOnly { get; set; }

        public NumberWrapper BPGI { get; set; }

        public NumberWrapper CLID_param { get; set; }

        /// <summary>
        /// Bound under an alternative name, like STATUS below; neither has a default, so each may
        /// be null.
        /// </summary>
        [ActivityParameter(AlternativeName = "РазрешениеУстановкиОтсрочки") ]
        public NumberWrapper POSTPONE { get; set; }

        [ActivityParameter(AlternativeName = "РазрешениеИзмененияСтатусаПлатежа")]
        public NumberWrapper STATUS { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Вернуть модель для данного действия
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets this activity, so it can read the parameter properties above.
            return new GraphCreditPaysViewModel(this);
        }

        /// <summary>
        /// Вернуть представление для данного действия
        /// </summary>
        protected override IView OnGetView()
        {
            return new GraphCreditPaysView();
        }

        #endregion
    }
}
