using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Базовая активность для фаз ввода операций с суммой, валютой и шаблонами платежа
    /// </summary>
    public abstract class RBaseOperPhaseActivity : RCommonBaseOperPhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public RBaseOperPhaseActivity( IScriptState scriptState )
        : base(scriptState)
            {
            }// RBaseOperPhaseActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Параметры активности
        /// <summary>
        /// Первоначальная сумма операции
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ПервоначальнаяСуммаОперации"
            )]
        public NumberWrapper SourceAmount { get; set; }

        /// <summary>
        /// Первоначальная валюта
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ПервоначальнаяВалюта"
            )]
        public StringWrapper SourceCurrency { get; set; }

        /// <summary>
        /// Дерево выбора групп курсовых ставок
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ДеревоВыбораГруппКурсовыхСтавок"
            )]
        public NumberWrapper ExchangeRateGetTreeID { get; set; }

        /// <summary>
        /// Идентификатор шаблона платежа
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДШаблонаПлатежа"
            )]
        public NumberWrapper SourceTemplateID { get; set; }

        /// <summary>
        /// Видимость шаблонов по подразделению
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ВидимостьШаблоновПоПодразделению"
            )]
        public BoolWrapper UseTemplateDepartmentVisibility { get; set; }

        /// <summary>
        /// Подтверждать сохранение шаблона
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ПодтверждатьСохранениеШаблона"
            )]
        public BoolWrapper ConfirmSaveTemplate { get; set; }

        /// <summary>
        /// Разрешение валюты операции
        /// </summary>
        [ActivityParameter(
            AlternativeName = "РазрешениеВалютыОперации"
            )]
        public StringWrapper OperationCurrencyPermission { get; set; }
        #endregion Параметры активности
        }// class RBaseOperPhaseActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
