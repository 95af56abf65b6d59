using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для окна редактора диапазонов БИН
    /// </summary>
    public class CardBinRangeEditActivity : RBasePhaseActivity
    {
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public CardBinRangeEditActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Параметры ФА

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        public ViewModelEditMode WorkingMode{ get; private set; }

        #endregion

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view is built on every call, and it is paired with the view model created in
            // OnGetViewModel.
            return new CardBinRangeEditView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model is handed this activity, so it can read WorkingMode, which OnStarting
            // has already set.
            return new CardBinRangeEditViewModel(this);
        }

        /// <summary>
        /// Инициализировать ФА. Метод устанавливает значения параметров ФА.
        /// </summary>
        /// <param name="activityParameters">Параметры ФА</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // WorkingModePhaseProperty is dereferenced without a null check here, so the wrapper
            // object must exist even when its value is null.
            if (WorkingModePhaseProperty.IsNull != true)
            {
                // The number is cast straight to the enum, so a value that matches no member
                // becomes an unnamed ViewModelEditMode.
                WorkingMode = (ViewModelEditMode)WorkingModePhaseProperty.Value.Value;
            }
            else
                WorkingMode = ViewModelEditMode.Insert;

            // WorkingMode is set before the base start runs, so it is ready by the time the base
            // asks for the view model.
            base.OnStarting(activityParameters);
        }
    }
}
