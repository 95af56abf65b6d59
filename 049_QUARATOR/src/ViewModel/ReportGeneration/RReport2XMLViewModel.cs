/*
 * Phase view model for the report-to-XML window. It exposes the report name given by the activity
 * and keeps the close command unavailable, so the user cannot close the window through that
 * command.
 */
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.ViewModel.ReportGeneration
{
    /// <summary>
    /// Модель представления для формирования отчета в XML
    /// </summary>
    internal class RReport2XMLViewModel: RBasePhaseViewModel
    {
        string m_ReportName;

        public RReport2XMLViewModel(IActivity activity, string reportName)
            : base(activity)
        {
            m_ReportName = reportName;
        }

        public string ReportName
        {
            get
            {
                return m_ReportName;
            }
        }

		protected override bool OnCanCloseCommand()
		{
			return false;
		}
    }
}
