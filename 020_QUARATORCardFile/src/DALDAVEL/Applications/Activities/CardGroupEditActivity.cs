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
    /// Активность формы редактирования группы карт
    /// </summary>
    public class CardGroupEditActivity : RBasePhaseActivity
    {
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public CardGroupEditActivity(IScriptState scriptState)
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
            // A new view is built on every call, and it pairs with the view model returned below.
            return new CardGroupEditView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model is handed this activity, so it can read WorkingMode, which OnStarting
            // has already set.
            return new CardGroupEditViewModel(this);
        }

        /// <summary>
        /// Инициализировать ФА. Метод устанавливает значения параметров ФА.
        /// </summary>
        /// <param name="activityParameters">Параметры ФА</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // The wrapper is dereferenced without a null check, so only a null value falls back to
            // Insert.
            if (WorkingModePhaseProperty.IsNull != true)
            {
                // The number is cast to the enum without checking it, so values that match no
                // member pass through unchanged.
                WorkingMode = (ViewModelEditMode)WorkingModePhaseProperty.Value.Value;
            }
            else
                WorkingMode = ViewModelEditMode.Insert;

            // The mode is set before the base start runs, so the view model created later sees it.
            base.OnStarting(activityParameters);
        }
    }
}
