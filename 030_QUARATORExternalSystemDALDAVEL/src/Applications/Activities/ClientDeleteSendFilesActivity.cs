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
    using VMActivity = QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.ClientBackSendFilesViewModel;

    /// <summary>
    /// Форма подтверждения удаления файла из почтовой папки исходящих.
    /// </summary>
    public class ClientDeleteSendFilesActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ClientDeleteSendFilesActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public ClientDeleteSendFilesActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // This reuses the shared view and the ClientBackSendFilesViewModel.
            return new ClientSendFilesView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // false selects the delete mode of the shared view model.
            return new VMActivity(this, false);
        }
    }
}
