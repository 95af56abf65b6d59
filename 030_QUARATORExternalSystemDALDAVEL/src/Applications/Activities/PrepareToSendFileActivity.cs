namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.BankOperation.Assistants;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Dialogs;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using VMRProcessFileExchange = ViewModels.PrepareToSendFileViewModel;

    /// <summary>
    /// Актвити подготовки файла к выгрузке - при вызове формирует файл и вызывает форму просмотра.
    /// </summary>
    public class PrepareToSendFileActivity : RBaseFileExchangeActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PrepareToSendFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Состояние выполнения скрипта.</param>
        public PrepareToSendFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // The view shows the prepared file. The view model drives its preparation.
            return new PrepareToSendFileView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the activity and reads the report parameters and auto flags from
            // it.
            return new VMRProcessFileExchange(this);
        }
    }
}
