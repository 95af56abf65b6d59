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
    using VMODocument = ViewModels.ScanPostFolderToReceiveFileViewModel;

    /// <summary>
    /// Сканирование почтовой папки на получение файла
    /// </summary>
    public class ScanPostFolderToReceiveFileActivity : RBaseFileExchangeActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScanPostFolderToReceiveFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ScanPostFolderToReceiveFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // Each call gives a new view for scanning the post folder.
            return new ScanPostFolderToReceiveFileView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the activity, so it can read AutoLoad, AutoSave and
            // ContinueOnNoFiles from it.
            return new ViewModels.ScanPostFolderToReceiveFileViewModel(this);
        }

        /// <summary>
        /// Продолжать без файлов
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗавершатьПриОтсутствииФайлов")]
        public BoolWrapper ContinueOnNoFiles { get; set; }
    }
}
