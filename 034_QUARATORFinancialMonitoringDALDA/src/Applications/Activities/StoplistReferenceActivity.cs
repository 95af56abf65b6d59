/*
 * Data grid activity for the stoplist reference. Before the base start, it sets the grid's report
 * name to tblStoplists and its filter behavior to 0, replacing any values the activity held.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Activity.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Деятельность справочника стоп-листов
    /// </summary>
    public class StoplistReferenceActivity : DataGridActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Скрипт</param>
        public StoplistReferenceActivity(IScriptState scriptState) : base(scriptState)
        {

        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            this.ReportName = new StringWrapper();
            this.ReportName.Value = "tblStoplists";

            this.FilterBehavior = new NumberWrapper() { Value = 0 };


            // Called last, so the base start runs with the report name and filter behavior
            // assigned above.
            base.OnStarting(parameters);
        }
    }
}
