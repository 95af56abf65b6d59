/*
 * Data-grid activity that lists authorisations from the report tblAuthorisationList unless another
 * report name is bound. OnStarting gathers the NMode value into dict_PreSetParams. It takes the
 * bound activity parameter first, then a bank operation parameter of the same name, and otherwise
 * an empty string. It writes that value into ReportParameters before starting the base grid.
 * OnGetViewModel later reads the same dictionary entry to give the view model an integer mode, so
 * it depends on OnStarting having filled the entry.
 */
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using System.Collections.Generic;

using QUARATOR.Business.BankOperation;

using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using System;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
	public class RAuthorisationListActivity : DataGridActivity
	{
		/// <summary>
		/// Keyed by parameter name. It is filled with Add during OnStarting, so each name appears
		/// at most once per start.
		/// </summary>
		internal Dictionary<string, object> dict_PreSetParams;
		/// <summary>
		/// Names that must end up in dict_PreSetParams. pr_getParamsIfNoSet supplies a value for
		/// each name the activity parameters did not set.
		/// </summary>
		List<string> lst_params_names;
		[ActivityParameter(AlternativeName = "Режим")]
		public NumberWrapper NMode {
			get {
				if (_nMode == null) {
					_nMode = new NumberWrapper();
				}
				return _nMode;
			}
			set {
				_nMode = value;
			}
		}
		NumberWrapper _nMode;

		public RAuthorisationListActivity(IScriptState scriptState) : base(scriptState)
		{
			dict_PreSetParams = new Dictionary<string, object>();
			lst_params_names = new List<string>();
			lst_params_names.Add("NMode");
		}
		protected override IViewModel OnGetViewModel()
		{
			SetReportAndCollection();
			int i_mode = 0;
			// The key is present once OnStarting has run, because missing values are stored as "".
			// For example, "3" becomes 3m and then 3, and "" leaves the mode at 0.
			string sMode = dict_PreSetParams["NMode"].ToString();
			if (!string.IsNullOrEmpty(sMode)) {
				i_mode = (int)Convert.ToDecimal(sMode);
			}
			dataGridViewModel = new RAuthorisationListViewModel(this, SqlCollection, Report, i_mode);
			return base.OnGetViewModel();
		}

		protected override IView OnGetView()
		{
			return base.OnGetView();
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			if (ReportName == null) {
				ReportName = new StringWrapper();
			}
			if (ReportName.IsNull) {
				ReportName.Value = "tblAuthorisationList";
			}

			pr_getPreSetParams();
			pr_getParamsIfNoSet();
			pr_setParamsToReport();
			
			FilterBehavior = new NumberWrapper(0);
			
			base.OnStarting(parameters);
		}

		private void pr_getPreSetParams()
		{
			// Only a wrapper that actually holds a value counts as preset. An empty one leaves the
			// name for the bank operation lookup.
			if (NMode != null) {
				if (!NMode.IsNull) {
					dict_PreSetParams.Add("NMode", NMode.GetValue());
				}
			}
		}

		private void pr_getParamsIfNoSet()
		{
			foreach (string sParamName in lst_params_names) {
				if (!dict_PreSetParams.ContainsKey(sParamName)) {
					
					IBankOperationParameter bop_prm = ScriptState.BankOperation.Parameters.Find(sParamName);
					if (bop_prm != null) {
						// A null parameter value is stored as "", so the later ToString and
						// string.Format never meet null.
						dict_PreSetParams.Add(sParamName, bop_prm.Value ?? "");
					} else {
						dict_PreSetParams.Add(sParamName, "");
					}
					
				}
			}
		}

		private void pr_setParamsToReport()
		{
			// For example, NMode 1 gives "NMODE=1", and an unset mode gives "NMODE=".
			ReportParameters = new StringWrapper(
				string.Format("NMODE={0}", dict_PreSetParams["NMode"])
			);
		}
	}
}
