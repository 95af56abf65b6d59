using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Общая базовая активность для фаз ввода операций
    /// </summary>
    public abstract class RCommonBaseOperPhaseActivity : RBasePhaseActivity, IBaseOperPhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public RCommonBaseOperPhaseActivity( IScriptState scriptState )
        : base(scriptState)
            {
            }// RCommonBaseOperPhaseActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Параметры активности
        /// <summary>
        /// Код клиента
        /// </summary>
        [ActivityParameter(
            AlternativeName = "КодКлиента"
            )]
        public NumberWrapper ClientID { get; set; }

        /// <summary>
        /// Закрытие с откатом
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ЗакрытиеСОткатом"
            )]
        public BoolWrapper RollbackOnClose { get; set; }

        /// <summary>
        /// Запрет редактирования назначения
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ЗапретРедактированияНазначения"
            )]
        public BoolWrapper DisableEditDestination { get; set; }

        /// <summary>
        /// Режим просмотра
        /// </summary>
        [ActivityParameter(
            AlternativeName = "РежимПросмотра"
            )]
        public BoolWrapper IsReadOnly { get; set; }
        #endregion Параметры активности
        }// class RCommonBaseOperPhaseActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
