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
    /// Активность формы корректировки карт
    /// </summary>
    public class EditCardsActivity : RBasePhaseActivity
    {
        #region Конструктор

        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public EditCardsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion

        /// <summary>
        /// Признак запрета корректировки дизайна карты. 
        /// Параметр позволяет определить, может ли пользователь корректировать дизайн карты,  при корректировке данных карты.
        /// Параметр имеет значение False, если для указанных карт нужно корректировать дизайн.
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗапретИзмененияДизайна")]
        public BoolWrapper DesignIsReadOnly { get; set; }

        #region Методы

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view is built on every call, and it pairs with the view model returned below.
            return new EditCardsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads DesignIsReadOnly from this activity. The wrapper may be missing
            // or hold null, and how that case is treated is up to the view model.
            return new EditCardsViewModel(this);
        }
        #endregion
    }
}
