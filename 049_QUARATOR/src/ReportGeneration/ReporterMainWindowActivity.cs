/*
 * Loads a report for a data-grid activity and builds its view model from it. OnStarting fills in
 * an empty report name, OnGetViewModel loads the report through setReport and then builds the view
 * model. Errors from building the view model or view are logged, then rethrown.
 */
using System;
using QUARATOR.Core.DynamicMetadataBuilders; using QUARATOR.Core;  using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.PresentationCore;

namespace QUARATOR.ReportGeneration
{
	public class ReporterMainWindowActivity : QUARATOR.CoreActivities.DataGrid.DataGridActivity
	{
		#region Construct
  
		/// <summary>
		/// Only this constructor initialises RResourceDictionary; the base receives a null script
		/// state.
		/// </summary>
		public ReporterMainWindowActivity () : base((QUARATOR.Core.OperationEngine.IScriptState)null) 
		{
            RResourceDictionary.Init();
		}

		public ReporterMainWindowActivity (QUARATOR.Core.OperationEngine.IScriptState scriptState) : base(scriptState) 		{		}
		#endregion

		protected override void OnStarting(IActivityParameters parameters)
		{
			// A name that exists but holds no value becomes "Reports"; a null name is left as is,
			// and setReport falls back to "Reports" too.
			if (ReportName != null && ReportName.IsNull)
				ReportName = new QUARATOR.Core.StringWrapper("Reports");
			base.OnStarting(parameters);
		}

		protected override IViewModel OnGetViewModel()
		{

			try
			{
				// This must run first, since the view model takes SqlCollection and Report, which
				// setReport fills through the ref arguments.
				setReport();
				dataGridViewModel = new ReporterMainWindowViewModel(this, this.SqlCollection, Report);
				return base.OnGetViewModel();  
			}
			catch (Exception ex)
			{
				REnvironment.Current.Protocol.PutExceptionMessage(ex);
				throw;
			}
		}

		private void setReport()
		{
			// An already loaded report is reused, so repeated calls load it only once.
			if (Report == null)
			{
				String FolderName = "Reports";
				if (ReportName != null && !ReportName.IsNull) FolderName = ReportName.Value;
				base.Report = ReportHelper.GetReport(ScriptState, FolderName, ref _conteiner, ref m_SqlCollection);
                
			}
		}

		protected override IView OnGetView()
		{
			try
			{

				return base.OnGetView();
			}
			catch (Exception ex)
			{
				REnvironment.Current.Protocol.PutExceptionMessage(ex);
				throw;
			}
		}



	}
}
