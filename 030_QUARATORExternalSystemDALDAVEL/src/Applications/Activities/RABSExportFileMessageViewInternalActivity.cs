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
    using ViewModels;

    /// <summary>
    /// Предназначеная для просмотра информации по сформированному файлу выгрузки
    /// </summary>
    internal class RABSExportFileMessageViewInternalActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Возвращает реализацию представления.</returns>
        protected override IView OnGetView()
        {
            // This view is built separately from the file-level view and is fed one record
            // together with its file name.
            return new RABSExportFileMessageViewInternalView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Возвращает реализацию модели представления.</returns>
        protected override IViewModel OnGetViewModel()
        {
            // Message and FileName must be set before the view model is requested, because it
            // receives their current values.
            return new RABSExportFileMessageViewInternalViewModel(this, this.Message, this.FileName);
        }

        /// <summary>
        /// Message.
        /// </summary>
        /// <value>
        /// The message record of the file.
        /// </value>
        public RABSExportFileRecord Message { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }
    }
}
