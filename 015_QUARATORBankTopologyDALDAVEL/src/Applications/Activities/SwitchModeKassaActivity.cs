/*
 * Defines the stage for switching the working mode of a cash desk, pairing a SwitchModeKassaView
 * with a SwitchModeKassaViewModel bound to this activity. It carries three stage parameters: a
 * department-list string and limiting status and mode numbers. It does no start-up checks of its
 * own and leaves them to the base class.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core;
	using QUARATOR.Core.OperationEngine;


	/// <summary>
	///  Этап смены режима работы кассы.
	/// </summary>
	[ActivityParameters(typeof(ActivityParametersCollection))]
	internal class SwitchModeKassaActivity : RBasePhaseActivity
	{
		public SwitchModeKassaActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new SwitchModeKassaView();
		}

		/// <summary>
		/// The view model receives the activity itself rather than the separate parameter values.
		/// </summary>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new SwitchModeKassaViewModel(this);
		}

		/// <summary>
		/// Список подразделений.
		/// </summary>
		[ActivityParameter(AlternativeName = "СписокПодразделений")]
		public QUARATOR.Core.StringWrapper ListOfDepartments { get; set; }

		/// <summary>
		/// Ограничивающий статус
		/// </summary>
		[ActivityParameter(AlternativeName = "ОграничивающийСтатус")]
		public QUARATOR.Core.NumberWrapper LimitingStatus { get; set; }

		/// <summary>
		/// Ограничивающий режим
		/// </summary>
		[ActivityParameter(AlternativeName = "ОграничивающийРежим")]
		public QUARATOR.Core.NumberWrapper LimitingMode { get; set; }

	}
}
