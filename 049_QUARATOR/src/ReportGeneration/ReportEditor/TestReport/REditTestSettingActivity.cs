using System.Collections;
using QUARATOR.CoreActivities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.ReportGeneration.ReportEditor.test;

namespace QUARATOR.ReportGeneration.ReportEditor.TestReport
{
    /// <summary>
    /// Opens the test settings model for this activity with an empty list of reports.
    /// </summary>
    public class REditTestSettingActivity : RBaseEditableVisualActivity
    {
        public REditTestSettingActivity()
        {
        }
        
        protected override IViewModel OnGetViewModel()
        {
            return new RReportTestsSettingModel(this, new ArrayList());
        }
    }
}
