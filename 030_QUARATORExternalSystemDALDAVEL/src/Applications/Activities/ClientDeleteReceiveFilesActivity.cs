namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Business.Tablo;
    using QUARATOR.Common;
    using QUARATOR.Core.DataProviders;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using VMActivity = QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.ClientDeleteReceiveFilesViewModel;

    /// <summary>
    /// Форма подтверждения удаления файла из почтовой папки Входящих.
    /// </summary>
    public class ClientDeleteReceiveFilesActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ClientDeleteReceiveFilesActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public ClientDeleteReceiveFilesActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            return new ClientSendFilesView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // This view model is separate from the send-side one and takes no mode flag.
            return new VMActivity(this);
        }
    }
}
