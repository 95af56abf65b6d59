/*
 * Defines the workstation stage, pairing a WorkPlaceView with a WorkPlaceViewModel bound to this
 * activity. WorkMode is a plain settable wrapper without an ActivityParameter attribute, and
 * start-up is left entirely to the base class.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;


	/// <summary>
	///  Этап автоматизированных рабочих мест QUARATOR
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	internal class WorkPlaceActivity : RBasePhaseActivity
	{
		public WorkPlaceActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new WorkPlaceViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new WorkPlaceView();
		}

		/// <summary>
		/// Режим работы формы
		/// </summary>
		public QUARATOR.Core.NumberWrapper WorkMode { get; set; }


	}
}
