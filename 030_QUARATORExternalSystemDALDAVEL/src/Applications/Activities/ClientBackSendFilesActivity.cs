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
    /// Может существовать только после подписи - После подписи на откат.
    /// </summary>
    public class ClientBackSendFilesActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ClientBackSendFilesActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public ClientBackSendFilesActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // This uses the shared send-files view. Behaviour differs only through the view model.
            return new ClientSendFilesView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // true here selects the back mode. ClientDeleteSendFilesActivity passes false to the
            // same view model.
            return new VMActivity(this, true);
        }
    }
}
