/*
 * Shows a data grid report through a CorrAccountDocumentsViewModel, using the CorrAccountDocuments
 * report unless a name is given. OnStarting fills in the report name only when none was supplied
 * and sets filter behavior to 1 before base.OnStarting. OnGetViewModel builds the view model from
 * the report and SQL collection that SetReportAndCollection prepares.
 */
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Core.Exceptions;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.OperationEngine;

using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.CoreActivities.DataGrid.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class CorrAccountDocumentsActivity : DataGridActivity
	{
		public CorrAccountDocumentsActivity(IScriptState scriptState) : base(scriptState)
		{}

        protected override IView OnGetView()
        {
            return base.OnGetView();
        }

        protected override IViewModel OnGetViewModel()
		{
			SetReportAndCollection();

			dataGridViewModel = new CorrAccountDocumentsViewModel(this, SqlCollection, Report);

			return base.OnGetViewModel();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			if (ReportName == null)
			{
				ReportName = new StringWrapper();
			}
			// A report name passed by the caller is kept. Only a missing or null-valued one gets
			// the default.
			if (ReportName.IsNull)
			{
				ReportName.Value = "CorrAccountDocuments";
			}
			
			if (FilterBehavior == null)
			{
				FilterBehavior = new NumberWrapper();
			}

			// Unlike the report name, filter behavior is overwritten with 1 even when a value was
			// passed in.
			FilterBehavior.Value = 1;
			base.OnStarting(parameters);
		}
	}
}
