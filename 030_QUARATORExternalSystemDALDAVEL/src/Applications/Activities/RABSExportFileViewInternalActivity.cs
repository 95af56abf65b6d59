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
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;

    /// <summary>
    /// Предназначеная для просмотра информации по сформированному файлу выгрузки
    /// </summary>
    internal class RABSExportFileViewInternalActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Возвращает реализацию представления.</returns>
        protected override IView OnGetView()
        {
            // This is the same view type as the phase activity uses, so both activities must feed
            // it a compatible view model.
            return new RABSExportFileViewView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Возвращает реализацию модели представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The file name is passed by value when the view model is built, so later changes to
            // FileName do not reach an existing view model.
            return new ViewModels.RABSExportFileViewViewModel(this, this.FileName);
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }
    }
}
