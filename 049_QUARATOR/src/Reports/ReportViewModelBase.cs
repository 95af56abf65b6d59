using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Модель представления, работающая с одним отчетом. Opened by a report id or short name, it
    /// loads the report: for editing straight from the database, otherwise from the report cache.
    /// </summary>
    public abstract class ReportViewModelBase : RBaseEditableViewModel
    {
        private CydaLixReport m_Report;

        protected ReportViewModelBase(IActivity activity)
            : base(activity)
        {
        }

        protected ReportViewModelBase(IActivity activity, object reportReference, bool forEdit)
            : base(activity)
        {
            if (reportReference != null && !(reportReference is DBNull))
            {
                if (forEdit && reportReference is string)
                {
                    Report = CydaLixReport.LoadReport((string)reportReference);
                }
                else if (forEdit)
                {
                    CydaLixReport report = new CydaLixReport(Convert.ToDecimal(reportReference));
                    report.ForEdit = true;
                    report.Load();
                    Report = report;
                }
                else
                {
                    Report = CydaLixReport.GetReport(reportReference);
                }
            }
        }

        /// <summary>
        /// Отчет
        /// </summary>
        public virtual CydaLixReport Report
        {
            get { return m_Report; }
            set
            {
                m_Report = value;
                RaisePropertyChanged(() => Report);
            }
        }
    }
}
