/*
 * Runs as a stage without an interface. Process creates a UserDeleteViewModel bound to this
 * activity and calls its DeleteUserProcess, so all of the work happens in the view model and no
 * view is built.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.RWS;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Мастер-этап подготовки удаления субъекта доступа.
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class UserDeleteActivity : RNonInterfacePhaseActivity
	{
		public UserDeleteActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		protected override void Process(IActivityParameters parameters)
		{
			UserDeleteViewModel vm = new UserDeleteViewModel(this);
			vm.DeleteUserProcess();
		}

	}
}
