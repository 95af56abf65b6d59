/*
 * Shows the grid report of issued checks, optionally filtered to one account. OnStarting fixes the
 * report name, makes sure the filter behavior holds a value, and copies the account ID into the
 * filter's ACNC parameter, all before base.OnStarting. OnGetViewModel builds a
 * CheckRKOReportViewModel over the report and SQL collection that SetReportAndCollection prepares.
 */
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	public class CheckRKOCanceledActivity : DataGridActivity
	{
		public CheckRKOCanceledActivity(IScriptState scriptState) : base(scriptState)
		{
		}

		#region Protected Members

		protected override IViewModel OnGetViewModel()
		{
			// This must run first, because the view model is constructed from SqlCollection and
			// Report.
			SetReportAndCollection();

			dataGridViewModel = new CheckRKOReportViewModel(this, SqlCollection, Report);

			return base.OnGetViewModel();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			// The report name is always overwritten, so an incoming one has no effect.
			ReportName = new StringWrapper("ListIssuedChecksCheckRKO");
			// FilterBehavior ends up 1 whether it was missing or present without a value. A value
			// that was already set is kept.
			if (FilterBehavior == null)
			{
				FilterBehavior = new NumberWrapper(1);
			}

			if (FilterBehavior.IsNull)
			{
				FilterBehavior.Value = 1;
			}

			// With no account ID the filter's ACNC parameter is left untouched. Otherwise the
			// decimal is written in as text.
			if (ACNC.Value != null)
			{
				((CheckRKOReportViewModel)ViewModel).FilterViewModel.ParameterCollection.GetByName("ACNC", false).Value = ((decimal)ACNC.Value).ToString();
			}

			base.OnStarting(parameters);
		}

		protected override void OnTerminating()
		{
			base.OnTerminating();
		}

		/// <summary>
		/// Ид счета. Входящий параметр.
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдСчета")]
		public NumberWrapper ACNC
		{
			get
			{
				if (objACNC == null)
				{
					objACNC = new NumberWrapper();
				}
				return objACNC;
			}
			set
			{
				objACNC = value;
			}
		}

		private NumberWrapper objACNC;
		#endregion
	}
}
