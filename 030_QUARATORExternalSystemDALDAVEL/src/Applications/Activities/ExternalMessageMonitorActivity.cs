using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Мониторинг по оборотам на внешние системы
    /// </summary>
    public class ExternalMessageMonitorActivity : RBasePhaseActivity
    {
        public ExternalMessageMonitorActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }

        /// <summary>
        /// Событие при начале работы библиотеки до непосредственного открытия окна
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();
        }

        /// <summary>
        /// Событие перед стартом библиотеки
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Each call returns a new view instance.
        /// </summary>
        protected override IView OnGetView()
        {
            return new ExternalMessageMonitorView();
        }

        /// <summary>
        /// The view model gets this activity so it can reach the script state and the parameters.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new ExternalMessageMonitorViewModel(this);
        }
    }
}
