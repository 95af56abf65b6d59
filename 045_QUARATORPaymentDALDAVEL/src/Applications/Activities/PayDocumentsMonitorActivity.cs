/*
 * Configures a data-grid activity for the pay documents monitor. Before the base start runs, it
 * fills a missing report name with "PayDocumentsMonitor" and a missing filter behaviour with 1.
 * When the view model is requested, it prepares the report and SQL collection first and then
 * builds a PayDocumentsMonitorViewModel from them.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class PayDocumentsMonitorActivity : DataGridActivity
    {
        public PayDocumentsMonitorActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // This must run before the view model is built, because SqlCollection and Report are
            // passed to its constructor.
            SetReportAndCollection();

            dataGridViewModel = new PayDocumentsMonitorViewModel(this, this.SqlCollection, this.Report);

            return base.OnGetViewModel();
        }

        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters parameters)
        {
            // Both a missing wrapper and a wrapper with no value fall back to the default, so
            // callers may omit the parameter entirely.
            if (ReportName == null)
            {
                ReportName = new StringWrapper();
            }

            if (ReportName.IsNull)
            {
                ReportName.Value = "PayDocumentsMonitor";
            }

            if (FilterBehavior == null)
            {
                FilterBehavior = new NumberWrapper();
            }

            if (FilterBehavior.IsNull)
            {
                //по умолчанию склонировалось с операциониста
                FilterBehavior.Value = 1;
            }

            base.OnStarting(parameters);
        }
    }

}
