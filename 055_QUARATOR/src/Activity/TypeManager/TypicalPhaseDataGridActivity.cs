/*
 * Data-grid activity that, before the base start logic runs, makes sure a report name object
 * exists and gives it the typical-phases table name when no value was supplied.
 */
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.TypeManager
{
    public class TypicalPhaseDataGridActivity : DataGridActivity
    {
        public TypicalPhaseDataGridActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null)
                ReportName = new StringWrapper();

            if (ReportName.IsNull == true)
                ReportName.Value = "tblTypicalPhases";

            // Called last so the base start logic sees the defaulted report name.
            base.OnStarting(parameters);
        }
    }
}
