/*
 * A phase activity for the account plan screen. It gives the base activity its view model and
 * view. On start it requires an accounting plan id, which it passes to the view model, and it sets
 * the extension mode to zero when none is given.
 */
using System;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TranslationServices;

using QUARATOR.Activity.Core;
using QUARATOR.Interfaces.Applications.Commands;
using QUARATOR.Interfaces.Services;
using QUARATOR.ServiceAdapters.AccPlanListFill;
using QUARATOR.Security;

namespace QUARATOR.AccountPlan.Applications.Activities
{
	public class AccPlanActivity : RBasePhaseActivity
	{
		public AccPlanActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new ViewModels.AccPlanViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			try
			{
				return new Views.AccPlanView();
			}
			catch (Exception exc)
			{
				throw exc;
			}
		}

		protected override void OnStarted()
		{
			// Without a usable plan id, the activity records an error tagged with the operation id
			// and terminates. In that case the view model gets no id and base start logic is
			// skipped.
			if (this.IdAccountingPlan == null || IdAccountingPlan.IsNull || !IdAccountingPlan.Value.HasValue)
			{ 
                this.ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString()); 
                Terminate();
                return;
            }

			((ViewModels.AccPlanViewModel)this.ViewModel).IDAccountingPlan = IdAccountingPlan.Value.Value;

			if (this.ExtentionMode == null || ExtentionMode.IsNull || !ExtentionMode.Value.HasValue)
			{ this.ExtentionMode = new NumberWrapper(0m); }

			base.OnStarted();
		}

		public NumberWrapper IdAccountingPlan {get; set;}
		public NumberWrapper ExtentionMode {get; set;}
	}
}
