namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Assistants;
    using QUARATOR.Business.Tablo;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Unity.Core;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;
    using VMRABSExportFileView = ViewModels.RABSExportFileViewViewModel;

    /// <summary>
    /// Предназначеная для показа информации по сформированному файлу выгрузки
    /// </summary>
    internal class RABSExportFileViewActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RABSExportFileViewActivity"/>.
        /// </summary>
        /// <param name="scriptState">Переменные состояния выполнения.</param>
        public RABSExportFileViewActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        [ActivityParameter(AlternativeName = "ИмяФайла")]
        public StringWrapper FileName { get; set; }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Возвращает реализацию представления.</returns>
        protected override IView OnGetView()
        {
            // The view is created fresh on every call, so no view state is shared between runs of
            // this phase.
            return new QUARATOR.ExternalSystem.DALDAVEL.Presentation.RABSExportFileViewView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Возвращает реализацию модели представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model receives the activity itself and reads FileName from it, rather than
            // being handed the file name.
            return new VMRABSExportFileView(this);
        }
    }
}
