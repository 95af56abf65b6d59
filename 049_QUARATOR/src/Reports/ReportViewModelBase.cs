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
    public abstract class ReportViewModelBase : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The report; a screen that overrides Report keeps it here too.
        /// </summary>
        protected CydaLixReport _report;

        /// <summary>
        /// A flag of the report screen; a newly set report clears it.
        /// </summary>
        protected bool _blokFlag;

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
            get { return _report; }
            set
            {
                _report = value;
                RaisePropertyChanged(() => Report);
            }
        }
    }
}
