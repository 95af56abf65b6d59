using System.Data.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Card;
using QUARATOR.CardFile.DALDAVEL.Applications.Utility;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.CoreActivities;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.CardInterfaces;
using QUARATOR.Classifier.DALDAVEL.Business;
using QUARATOR.Core;
using QUARATOR.Core.Localization;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Business;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core.OperationEngine.ReportWriter;
using QUARATOR.Errors;
using QUARATOR.Errors.Business;
using QUARATOR.BankTopology;


namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Фаза создания пула карт, с последующим их выводом в XML
    /// </summary>
    public class StandInCardCreatePoolActivity : RBasePhaseActivity
    {

        /// <summary>
        /// Unlike the non-personalised card activity, this class is public. The constructor only
        /// passes the script state to the base phase activity.
        /// </summary>
        public StandInCardCreatePoolActivity(IScriptState ssScriptState)
            : base(ssScriptState)
        {
        }

        /// <summary>
        /// Возвращает форму для окна фазы активности
        /// </summary>
        /// <returns>Форма фазы активности</returns>
        protected override IView OnGetView()
        {
            return new StandInCardCreatePoolView();
        }

        /// <summary>
        /// Возвращает ViewModel для окна фазы активности
        /// </summary>
        /// <returns>ViewModel для окна фазы активности</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity. The per-range card counts, limits and groups
            // arrive as single strings, so any splitting by range is done by whoever reads them.
            return new StandInCardCreatePoolViewModel(this);
        }

        /// <summary>
        /// Валюта карт из пула
        /// </summary>
        [ActivityParameter(AlternativeName = "Валюта")]
        public NumberWrapper CurrencyID { get; set; }

        /// <summary>
        /// Числа карт в разрезе диапазонов
        /// </summary>
        [ActivityParameter(AlternativeName = "ЧислоКарт")]
        public StringWrapper CardCount { get; set; }

        /// <summary>
        /// Лимиты в разрезе диапазонов
        /// </summary>
        [ActivityParameter(AlternativeName = "ЛимитыПоДиапазонам")]
        public StringWrapper BinRangeAmounts { get; set; }

        /// <summary>
        /// Группы пулов в разрезе диапазонов
        /// </summary>
        [ActivityParameter(AlternativeName = "ГруппыПоДиапазонам")]
        public StringWrapper BinRangeCardGroups { get; set; }
    }
}
