/*
 * Sets up the account statement grid activity. OnStarting defaults the report name and fixes the
 * filter behaviour at 1. OnGetViewModel prepares the report and collection and wraps them in an
 * AccountStatementViewModel. OnGetView places the base grid view inside an AccountStatementView.
 */
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Entity.Core;
using QUARATOR.Core;

using QUARATOR.Logics;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Reporting;
using System.Windows;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class AccountStatementActivity : DataGridActivity
    {
        public AccountStatementActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            IView view = base.OnGetView();
            // This is an `as` cast, so a base view that is not a FrameworkElement gives null
            // content instead of an exception. The nested initializer sets Content on the new
            // view's existing ReportContent object.
            FrameworkElement content = view as FrameworkElement;
            return new QUARATOR.Financial.DALDAVEL.Presentation.AccountStatementView() { ReportContent = { Content = content } };
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // This runs first, because the view model constructor below takes SqlCollection and
            // Report.
            SetReportAndCollection();

            dataGridViewModel = new AccountStatementViewModel(this, SqlCollection, Report);

            return base.OnGetViewModel();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            if (ReportName == null)
            {
                ReportName = new StringWrapper();
            }
            // A name supplied by the caller is kept; only a missing or null-valued name falls back
            // to AccountStatement.
            if (ReportName.IsNull)
            {
                ReportName.Value = "AccountStatement";
            }
            if (FilterBehavior == null)
            {
                FilterBehavior = new NumberWrapper();
            }
            // Unlike the name, the filter behaviour is overwritten with 1 whatever the caller
            // passed.
            FilterBehavior.Value = (decimal)1;
            base.OnStarting(parameters);
        }
    }
}
