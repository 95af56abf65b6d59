using QUARATOR.Activity.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.ReportGeneration;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Screen of the check of objects' parameters by a report; the activity stops the operation
    /// before it unless the report's name and parameters are given.
    /// </summary>
    public class CheckObjectsParameterByReportViewModel : RBaseEditablePhaseViewModel
    {
        private RReportContext reportContext = null;

        public CheckObjectsParameterByReportViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// The report that the step names, built with the step's parameters on first read.
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                if (reportContext == null)
                {
                    CheckObjectsParameterByReportActivity activity = (CheckObjectsParameterByReportActivity)Activity;
                    reportContext = new RReportContext();
                    reportContext.ParametersString = activity.ReportParameters.Value;
                    reportContext.ReportName = activity.ReportName.Value;
                    reportContext.ScriptState = ScriptState;
                }

                return reportContext;
            }
        }
    }
}
