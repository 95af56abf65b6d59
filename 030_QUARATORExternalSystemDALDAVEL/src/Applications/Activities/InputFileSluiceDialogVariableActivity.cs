namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Business.Tablo;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.DataProviders;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using VMActivity = ViewModels.InputFileSluiceDialogVariableViewModel;

    /// <summary>
    /// Показать список входящих ЭС - Показать список документов, полученных с ЭС в виде диалогов.
    /// </summary>
    public class InputFileSluiceDialogVariableActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="InputFileSluiceDialogVariableActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public InputFileSluiceDialogVariableActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Группировать по шлюзу
        /// </summary>
        [ActivityParameter(AlternativeName = "ГруппироватьПоШлюзу")]
        public BoolWrapper GroupBySluice { get; set; }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // The view is created per call. The grouping flag reaches it through the view model.
            return new InputFileSluiceDialogVariableView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads GroupBySluice from the activity. The flag may be unset.
            return new VMActivity(this);
        }
    }
}
