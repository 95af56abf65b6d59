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
    using ViewModels;

    /// <summary>
    /// Activity для формы просмотра отчета выполнения операции
    /// </summary>
    internal class RABSExportLastPhaseActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RABSExportLastPhaseActivity"/> class.
        /// </summary>
        /// <param name="scriptState">Переменные состояния выполнения.</param>
        public RABSExportLastPhaseActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию представления.
        /// </summary>
        /// <returns>Реализация представления.</returns>
        protected override IView OnGetView()
        {
            // The report form is created per call, and its data comes only through the view model
            // below.
            return new RABSExportLastPhaseView();
        }

        /// <summary>
        /// При переопределении метода возвращает реализацию модели представления.
        /// </summary>
        /// <returns>Реализация модели представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets the activity, so it can reach the script state of this phase.
            return new RABSExportLastPhaseViewModel(this);
        }
    }
}
