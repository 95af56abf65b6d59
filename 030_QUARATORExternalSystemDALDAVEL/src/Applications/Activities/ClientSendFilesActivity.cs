namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Business.Tablo;
    using QUARATOR.Core.DataProviders;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using VMActivity = ViewModels.ClientSendFilesViewModel;

    /// <summary>
    /// Перечень критериев для файлов отправки.
    /// </summary>
    public class ClientSendFilesActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ClientSendFilesActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public ClientSendFilesActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // This same view type is used by the back, delete-send and delete-receive activities.
            return new ClientSendFilesView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // This constructor has no mode flag, unlike ClientBackSendFilesViewModel.
            return new VMActivity(this);
        }
    }
}
