/*
 * Edits a report name and a parameter string and hands the parameter string back to the owning
 * activity as its result when the user confirms. The OK and Close handlers each build an activity
 * result, store it with SetResult and then let the base class finish the command. Cancelling
 * carries no data.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Concrete.Windows;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI;
using System.Windows.Controls;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class ExchangeFileReportFilterViewModel : RBaseEditableViewModel
    {
        private string reportName;
        private string reportParameters;

        public ExchangeFileReportFilterViewModel(IActivity activity, string reportName, string reportParameters)
            : base(activity)
        {
            this.ReportName = reportName;
            this.ReportParameters = reportParameters;
        }

        public string ReportName
        {
            get
            {
                // A null or empty backing field is replaced by String.Empty when read, so bindings
                // and the OK result get an empty string instead of null.
                if (string.IsNullOrEmpty(reportName)) reportName = String.Empty;
                return reportName;
            }
            set
            {
                reportName = value;
                RaisePropertyChanged(() => ReportName);
            }
        }

        public string ReportParameters
        {
            get
            {
                if (string.IsNullOrEmpty(reportParameters)) reportParameters = String.Empty;
                return reportParameters;
            }
            set
            {
                reportParameters = value;
                RaisePropertyChanged(() => ReportParameters);
            }
        }

        protected override void OnOkCommand()
        {
            // The parameter string is the result payload. SetResult runs before the base handler,
            // so the result is in place when the base command completes.
            IActivityResult result = new RActivityResult(ActivityResultStatus.UserPressedOk, ReportParameters);
            SetResult(result);
            base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            // Cancelling passes a null payload with the UserCancelled status.
            IActivityResult result = new RActivityResult(ActivityResultStatus.UserCancelled, null);
            SetResult(result);
            base.OnCloseCommand();
        }
    }
}
