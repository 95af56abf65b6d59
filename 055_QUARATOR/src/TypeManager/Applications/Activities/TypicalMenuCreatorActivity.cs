namespace QUARATOR.TypeManager.Applications.Activities
{
    // QUARATOR using
    using QUARATOR.Core;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.View.Core;
    using QUARATOR.TypeManager.Applications.ViewModels;
    using QUARATOR.TypeManager.Applications.TypicalMenuCreatorNamespace;

    /// <summary>
    /// Действие для просмотра и выбора справочника типических операций, типические пункты меню
    /// </summary>
    public class TypicalMenuCreatorActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор действия.
        /// </summary>
        public TypicalMenuCreatorActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод возвращающий модель представления.
        /// </summary>
        /// <returns>Модель представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            // A new view model is created on every call and is not cached.
            return new TypicalMenuCreatorViewModel(this);
        }

        /// <summary>
        /// Метод, возвращающий представление для действия.
        /// </summary>
        /// <returns>Представление.</returns>
        protected override IView OnGetView()
        {
            // A new view instance is returned on every call.
            return new TypicalMenuCreator(); 
        }

        /// <summary>
        /// Номер пункта меню
        /// </summary>
        public NumberWrapper MenuID { get; set; }

        /// <summary>
        /// Номер типа пункта меню
        /// </summary>
        public NumberWrapper MenuTypeID { get; set; }

        /// <summary>
        /// Режим работы.
        /// </summary>
        public NumberWrapper WorkMode { get; set; }
    }
}
