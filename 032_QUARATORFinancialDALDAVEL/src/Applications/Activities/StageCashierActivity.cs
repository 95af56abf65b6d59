using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность кассира
    /// </summary>
    public class StageCashierActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Cashier stage. The flags below come from script parameters, and the view model reads
        /// them through this instance.
        /// </summary>
        public StageCashierActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Наименование отчета
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        public StringWrapper ReportName
        { get; set; }

        /// <summary>
        /// Флаг неактуальности контекста (ситуация, когда для клиента есть накопившиеся 
        /// операции с неактуальным контекстом)
        /// </summary>
        [ActivityParameter(AlternativeName = "NoActual")]
        public NumberWrapper NoActual
        { get; set; }

        /// <summary>
        /// Флаг ситуации - для клиента нет ККО с контекстом сокровищницы
        /// </summary>
        [ActivityParameter(AlternativeName = "NoTreasure")]
        public NumberWrapper NoTreasure
        { get; set; }

        /// <summary>
        /// Флаг режима - только просмотр
        /// </summary>
        [ActivityParameter(AlternativeName = "ViewOnly")]
        public NumberWrapper ViewOnly 
        { get; set; }

        /// <summary>
        /// Флаг ситуации - в сокровищнице есть СВОД (свод открыт)
        /// </summary>
        [ActivityParameter(AlternativeName = "SwodWork")]
        public NumberWrapper SwodWork
        { get; set; }

        /// <summary>
        /// Действия при старте активности
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Adds nothing to the base start. All stage state comes from the parameters bound by
            // the base.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Получение представления
        /// </summary>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // The view type is PhaseCashierView, not a Stage-named view.
            return new QUARATOR.Financial.DALDAVEL.Presentation.PhaseCashierView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new QUARATOR.Financial.DALDAVEL.Applications.ViewModels.StageCashierViewModel(this);
        }
    }
}
