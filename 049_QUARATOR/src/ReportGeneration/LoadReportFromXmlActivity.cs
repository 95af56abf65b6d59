using System;
using QUARATOR.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Активность для конвертации отчетов , ReportModel --> RReport
    /// </summary>
    public class LoadReportFromXmlActivity : RProgressBarActivity
    {
        /// <summary>
        /// Конструктор для инициализации состояния сценария
        /// </summary>
        /// <param name="ScriptState">Состояние сценария</param>
        public LoadReportFromXmlActivity(IScriptState ScriptState)
            : base(ScriptState)
        {
        }

        /// <summary>
        /// Creates the view model on the WPF application's dispatcher thread, because it is
        /// UI-bound. The activity itself may run on another thread.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            IViewModel ret = null;
            // Invoke is synchronous, so ret is assigned before it is returned. It throws if
            // Application.Current is null.
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                ret = new LoadReportFromXmlModel(this);
            }));

            return ret;
        }
    }
}
