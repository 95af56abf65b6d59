/*
 * Sets up the phase for entering a collection amount. The collection ID and exchange-rate group
 * parameters are converted to long, each defaulting to 0 when its wrapper is missing or null. Both
 * are passed to CollectEnterSummaViewModel, which CollectEnterSummaWindow displays.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Operations;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.View.Documents;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.Documents
{
    /// <summary>
    /// Действие ввода суммы взыскания
    /// </summary>
    public class CollectEnterSummaActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public CollectEnterSummaActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion

        #region Параметры
        /// <summary>
        /// Идентификатор взыскания
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдентификаторВзыскания")]
        public NumberWrapper CollectID { get; set; }

        /// <summary>
        /// Группа курсовых ставок
        /// </summary>
        [ActivityParameter(AlternativeName = "ГруппаКурсовыхСтавок")]
        public NumberWrapper ExchangeRateID { get; set; }

        /// <summary>
        /// информация о взыскании в виде строки параметров
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыВзыскания")]
        public StringWrapper CollectInfo { get; set; }

        #endregion

        #region Методы

        #region Инициализация
        /// <summary>
        /// Создание View
        /// </summary>
        /// <returns>View</returns>
        protected override IView OnGetView()
        {
            return new CollectEnterSummaWindow();
        }

        protected override IViewModel OnGetViewModel()
        {
            // 0 in either variable means the parameter was not supplied.
            long collectID = 0;
            long exchangeRateID = 0;
            // Convert.ToInt64 rounds fractional values to the nearest integer with ties to even,
            // so 7.5 would become 8; values outside the long range throw OverflowException.
            if (CollectID!=null && !CollectID.IsNull)
                collectID = Convert.ToInt64(CollectID.Value);

            // The exchange-rate group goes through the same conversion and default.
            if (ExchangeRateID != null && !ExchangeRateID.IsNull)
                exchangeRateID = Convert.ToInt64(ExchangeRateID.Value);
            // Here the collection ID reaches the view model as long, while the collection editor
            // passes it as decimal.
            return new CollectEnterSummaViewModel(this, collectID, exchangeRateID);
        }

        #endregion

        #endregion
    }
}
