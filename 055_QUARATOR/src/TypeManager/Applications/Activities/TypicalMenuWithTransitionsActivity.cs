namespace QUARATOR.TypeManager.Applications.Activities
{
    // QUARATOR using
    using QUARATOR.Core;
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.View.Core;
    using QUARATOR.TypeManager.Applications.ViewModels;
    using QUARATOR.TypeManager.Applications.TypicalMenuWithTransitions;

    /// <summary>
    /// Действие для просмотра и выбора справочника типических операций и переходов
    /// </summary>
    public class TypicalMenuWithTransitionsActivity : RBasePhaseActivity
    {

        /// <summary>
        /// Конструктор действия.
        /// </summary>
        public TypicalMenuWithTransitionsActivity(IScriptState scriptState)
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
            return new TypicalMenuWithTransitionViewModel(this);
        }


        /// <summary>
        /// Метод, возвращающий представление для действия.
        /// </summary>
        /// <returns>Представление.</returns>
        protected override IView OnGetView()
        {
            // A new view instance is returned on every call.
            return new RTypicalMenuWithTransitions();                                
        }

        /// <summary>
        /// Идентификатор объекта 
        /// </summary>
        public NumberWrapper ObjectID { get; set; }

        /// <summary>
        /// Идентификатор тип объекта
        /// </summary>
        public NumberWrapper ObjectTypeID { get; set; }
    }
}
