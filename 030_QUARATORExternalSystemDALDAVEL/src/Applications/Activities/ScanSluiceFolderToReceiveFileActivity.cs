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
    using VMODocument = ViewModels.ScanSluiceFolderToReceiveFileViewModel;

    /// <summary>
    /// Получение файла из папка шлюза.
    /// </summary>
    public class ScanSluiceFolderToReceiveFileActivity : RBaseFileExchangeActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScanSluiceFolderToReceiveFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ScanSluiceFolderToReceiveFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // The view is created per call for receiving files from the gateway folder.
            return new ScanSluiceFolderToReceiveFileView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the activity, so it can reach the inherited report and auto
            // flags.
            return new ViewModels.ScanSluiceFolderToReceiveFileViewModel(this);
        }
    }
}
