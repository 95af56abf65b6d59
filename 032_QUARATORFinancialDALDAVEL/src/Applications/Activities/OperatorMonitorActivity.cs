/*
 * Data-grid activity for the operator monitor. It defaults the report name to "OperatorMonitor",
 * forces filter behaviour to 1 before start, and uses an OperatorMonitorViewModel built from the
 * base class's SQL collection and report.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность для открытия представления "Монитор операциониста"
    /// </summary>
    public class OperatorMonitorActivity : DataGridActivity
    {
        public OperatorMonitorActivity(IScriptState scriptState) 
            : base(scriptState) 
        { }
        
        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // Only defers to the data-grid base view.
            return base.OnGetView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // This must run first so SqlCollection and Report are filled before they are passed to
            // the custom view model.
            base.SetReportAndCollection();
            this.dataGridViewModel= new OperatorMonitorViewModel(this, base.SqlCollection, base.Report);
            // dataGridViewModel is already set when the base method runs, so the base works with
            // the operator monitor model.
            return base.OnGetViewModel();
        }

        /// <summary>
        /// Определение опций активности. Вызывается перед OnStarted.
        /// </summary>
        /// <param name="parameters">Список параметров активности</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null) ReportName = new StringWrapper();
            // A report name supplied by the caller is kept; only a missing value gets the default.
            if (ReportName.IsNull) ReportName.Value = "OperatorMonitor";
            // Задаем опцию автоматического поиска.
            if (FilterBehavior == null) FilterBehavior = new NumberWrapper();
            // Always 1, which replaces any value supplied as a parameter.
            FilterBehavior.Value = 1;
            base.OnStarting(parameters);
        }
    }
}
