/*
 * Opens a view that checks a report's parameters. The report name and its parameters arrive as
 * activity parameters. OnStarting checks both before it calls base.OnStarting and records a TEXT
 * error with its own message for each one that is null.
 */
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;

using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	class CheckObjectsParameterByReportActivity : RBasePhaseActivity
	{

		#region Ctr\Dtr
		public CheckObjectsParameterByReportActivity( IScriptState scriptState ) :
			base( scriptState )
		{
		}
		#endregion

		#region Protected Members
		protected override IView OnGetView()
		{
			return new CheckObjectsParameterByReportView();
		}

		protected override IViewModel OnGetViewModel()
		{
			return new CheckObjectsParameterByReportViewModel(this);
		}

		protected override void OnStarting(IActivityParameters activityParameters)
		{
			// The two checks are separate, each with its own message, so a missing report name and
			// missing parameters produce different errors.
			if (ReportName.IsNull)
			{
				ScriptState.AddError("TEXT", "Не задано имя отчета");
				Terminate();
			}
			if (ReportParameters.IsNull)
			{
				ScriptState.AddError("TEXT", "Не заданы параметры отчета");
				Terminate();
			}
			base.OnStarting(activityParameters);
		}


		[ActivityParameter(AlternativeName = "ИмяОтчета")]
		public StringWrapper ReportName { get; set; }

		[ActivityParameter(AlternativeName = "ПараметрыОтчета")]
		public StringWrapper ReportParameters { get; set; }

		#endregion
	}
}
