namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Activity.Core.LongProcedure;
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
    using VMODocument = ViewModels.ScanPostFolderToConvertSendFileViewModel;

    /// <summary>
    /// Конвертация исходящих файлов с почтовых папок
    /// </summary>
    public class ScanPostFolderToConvertSendFileActivity : RBaseFileExchangeActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScanPostFolderToConvertSendFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ScanPostFolderToConvertSendFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // Each call creates a new view for converting outgoing files.
            return new ScanPostFolderToConvertSendFileView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads AutoLoad and AutoSave from the activity through the base class.
            return new ViewModels.ScanPostFolderToConvertSendFileViewModel(this);
        }
    }
}
