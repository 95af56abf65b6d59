/*
 * Grid activity for the reglament monitor. Before the base grid starts, it defaults the report
 * name and sets the filter behaviour to zero. After start-up it creates and starts two child
 * activities: one keeps the typical reglaments and advances their task groups, and the other runs
 * due reglament tasks.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;

namespace QUARATOR.Activity.Reglament
{
    /// <summary>
    /// Подсистема автоматического обслуживания
    /// </summary>
    public class ReglamentMonitorDataGridActivity : DataGridActivity
    {
        /// <exclude/>
        public ReglamentMonitorDataGridActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <exclude/>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Fills ReportName only when it is absent or null, so a name supplied by the caller is
            // kept. FilterBehavior, by contrast, is set to zero in every case.
            if (ReportName == null)
                ReportName = new StringWrapper();
            if (ReportName.IsNull)
            {
                ReportName.Value = "tblReglamentMonitor";
            }
            if (FilterBehavior == null)
                FilterBehavior = new NumberWrapper();
            FilterBehavior.Value = 0;

            base.OnStarting(parameters);
        }

        /// <exclude/>
        protected override void OnStarted()
        {
            base.OnStarted();
        }

        /// <exclude/>
        protected override void OnFinallyStarted()
        {
            // Both managers are children of this activity. The typical reglament manager starts
            // first, so its synchronous load of typical reglaments in OnStarting finishes before
            // the task manager starts.
            TypicalReglamentManagerActivity typActivity = QUARATOR.Activity.Core.RActivityFactory.Current.CreateChildActivity(typeof(TypicalReglamentManagerActivity), this) as TypicalReglamentManagerActivity;
			ReglamentManagerActivity reglTaskManager = QUARATOR.Activity.Core.RActivityFactory.Current.CreateChildActivity(typeof(ReglamentManagerActivity), this) as ReglamentManagerActivity;
			
            typActivity.Start(null);
            reglTaskManager.Start(null);

            base.OnFinallyStarted();
        }
    }
}
