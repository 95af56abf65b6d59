using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;


namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность формы редактирования карты
    /// </summary>
    internal class CardBlockTypesActivity : RBasePhaseActivity
    {
        #region Конструкторы
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="ssScriptState">Состояние операции</param>
        public CardBlockTypesActivity(IScriptState ssScriptState)
            : base(ssScriptState)
        {
        }
        #endregion

        #region Параметры ФА

        /// <summary>
        /// WorkingModeParam
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkingModeParam { get; set; }

        /// <summary>
        /// WorkingMode
        /// </summary>
        public int WorkingMode
        {
            // This throws if the parameter wrapper is missing or its value is null, because no
            // default is applied.
            get { return (int)WorkingModeParam.Value.Value; }
        }

        /// <summary>
        /// CollectionTypeParam
        /// </summary>
        [ActivityParameter(AlternativeName = "ВидСписка")]
        public NumberWrapper CollectionTypeParam { get; set; }

        /// <summary>
        /// CollectionType
        /// </summary>
        public int CollectionType
        {
            // Like WorkingMode, this reads the value with no fallback, so a parameter that was not
            // passed throws when the property is read.
            get { return (int)CollectionTypeParam.Value.Value; }
        }
        #endregion
        #region Методы
        /// <summary>
        /// Инициализировать ФА. Метод устанавливает значения параметров ФА.
        /// </summary>
        /// <param name="activityParameters">Параметры ФА</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // This override only calls the base and adds no checks of its own, so the parameters
            // are never validated here.
            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view is built on every call, and it pairs with the view model returned below.
            return new CardBlockTypesView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model keeps this activity and reads WorkingMode and CollectionType from it
            // when it needs them.
            return new CardBlockTypesViewModel(this);
        }
        #endregion
    }
}
