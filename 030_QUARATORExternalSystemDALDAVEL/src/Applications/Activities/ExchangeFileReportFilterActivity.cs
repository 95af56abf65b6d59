namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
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
    using VMReportForm = ViewModels.ExchangeFileReportFilterViewModel;

    /// <summary>
    /// Activity для форм фильтрации отчетов
    /// </summary>
    public class ExchangeFileReportFilterActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Реализация представления.</returns>
        protected override IView OnGetView()
        {
            // The view is created per call.
            return new ExchangeFileReportFilterView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Реализация модели представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The name and parameters are passed as plain strings when the view model is built,
            // and must be set first.
            return new VMReportForm(this, this.ReportName, this.ReportParameters);
        }

        /// <summary>
        /// Gets or sets имя отчета.
        /// </summary>
        public string ReportName { get; set; }

        /// <summary>
        /// Gets or sets Параметры отчета.
        /// </summary>
        public string ReportParameters { get; set; }
    }
}
