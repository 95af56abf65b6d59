namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using VMODocument = QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.EventSubscriptionListViewModel;
    using Presentation = QUARATOR.ExternalSystem.DALDAVEL.Presentation;

    /// <summary>
    /// Активити для просмотра подписки объекта на сообщения.
    /// </summary>
    internal class EventSubscriptionListActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EventSubscriptionListActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public EventSubscriptionListActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // The view type is fixed, and the subscribed object comes from the view model.
            return new Presentation.EventSubscriptionListView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads the single operation document that OnStarting requires.
            return new VMODocument(this);
        }

        /// <summary>
        /// Вызывает перед началом фазы.
        /// </summary>
        /// <param name="activityParameters">Параметры активности.</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Exactly one operation document is required. Zero documents gives VBS04, and more
            // than one gives OPERDOC004.
            if (this.ScriptState.OperationDocuments.Count == 0)
            {
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if (this.ScriptState.OperationDocuments.Count > 1)
            {
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                this.Terminate();
            }

            // The base start is called even after Terminate.
            base.OnStarting(activityParameters);
        }
    }
}
