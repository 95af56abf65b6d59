/*
 * Defines a department stage that shows DepsChangeView with a DepsChangeViewModel bound to this
 * activity. It adds no start checks or parameters, and its view and view model pairing is the same
 * as DepsChangeActivity's.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{

	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;


	/// <summary>
	///  Этап подразделения BT
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class DepsActivity : RBasePhaseActivity
	{
		public DepsActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new DepsChangeViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new DepsChangeView();
		}


	}
}
