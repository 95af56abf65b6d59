/*
 * Sets up a report-selection screen as a script activity: its view is a MasterSelectReportView,
 * and its view model is a MasterReportSelectViewModel bound to this activity. The static
 * constructor calls RResourceDictionary.Init once, before the type is first used.
 */
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.PresentationCore;
using QUARATOR.ReportGeneration;
using QUARATOR.ReportGeneration.MasterReport;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration
{
    public class RMasterSelectReportActivity : RBasePhaseActivity
    {
        static RMasterSelectReportActivity()
        {
            RResourceDictionary.Init();

        }

        public RMasterSelectReportActivity() : base(null)
        {
        }

        public RMasterSelectReportActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new MasterSelectReportView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Creates a new view model on each call, holding this activity.
            return new QUARATOR.Reports.MasterReportSelectViewModel(this);
        }

        protected override void OnStarted()
        {
            base.OnStarted();
 
           
        }
    }
}
