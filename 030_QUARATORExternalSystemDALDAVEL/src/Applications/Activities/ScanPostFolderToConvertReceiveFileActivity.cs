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
    using VMODocument = ViewModels.ScanPostFolderToConvertReceiveFileViewModel;

    /// <summary>
    /// Конвертация принятых файлов с почтовыз папок для обработки
    /// </summary>
    public class ScanPostFolderToConvertReceiveFileActivity : RBaseFileExchangeActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScanPostFolderToConvertReceiveFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменные состояния выполнения операции.</param>
        public ScanPostFolderToConvertReceiveFileActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Представление и ViewModel.</returns>
        protected override IView OnGetView()
        {
            // The view is created per call, and its data comes from the view model.
            return new ScanPostFolderToConvertReceiveFileView();
        }

        /// <summary>
        /// Возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Модель представления и ViewModel</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads the result, file and directory parameters through the activity.
            return new ViewModels.ScanPostFolderToConvertReceiveFileViewModel(this);
        }

        /// <summary>
        /// Gets or sets Результат конвертации - Конвертация файла из формата в формат
        /// </summary>
        [ActivityParameter(AlternativeName = "РезультатКонвертации")]
        public StringWrapper ConvertationResult { get; set; }

        /// <summary>
        /// Документы подлежащие обработке
        /// </summary>
        [ActivityParameter(AlternativeName = "ФайлыДляУчастника")]
        public StringWrapper FilesResult { get; set; }

        /// <summary>
        /// Перечень каталогов для приема
        /// </summary>
        [ActivityParameter(AlternativeName = "НастройкаДиректорий")]
        public StringWrapper DirectoriesResult { get; set; }

        /// <summary>
        /// Продолжать без файлов
        /// </summary>
        [ActivityParameter(AlternativeName = "ЗавершатьПриОтсутствииФайлов")]
        public BoolWrapper ContinueOnNoFiles { get; set; }
    }
}
