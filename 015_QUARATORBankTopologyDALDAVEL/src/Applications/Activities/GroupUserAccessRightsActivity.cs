/*
 * Defines the group user access-rights stage, pairing a GroupUserAccessRightsView with a
 * GroupUserAccessRightsViewModel bound to this activity. WorkMode has no ActivityParameter
 * attribute, unlike the mode properties of the other stages, and no start checks are added.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.Base.RWS.Activities;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Presentation;
	using QUARATOR.Core.OperationEngine;


	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class GroupUserAccessRightsActivity : RBasePhaseActivity
	{
		public GroupUserAccessRightsActivity(IScriptState scriptState)
			: base(scriptState)
		{ }


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new GroupUserAccessRightsViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new GroupUserAccessRightsView();
		}

		/// <summary>
		/// Режим работы формы
		/// </summary>
		public QUARATOR.Core.NumberWrapper WorkMode { get; set; }
	}
}
