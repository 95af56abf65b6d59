/*
 * Defines the user access-rights stage, pairing a UserAccessRightsView with a
 * UserAccessRightsViewModel bound to this activity. UserID and UserTypeID are plain settable
 * wrappers without ActivityParameter attributes, and no start-up checks are added beyond the base
 * class.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.Base.RWS.Activities;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Presentation;
	using QUARATOR.Core.OperationEngine;


	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class UserAccessRightsActivity : RBasePhaseActivity
	{
		public UserAccessRightsActivity(IScriptState scriptState)
			: base(scriptState)
		{ }


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new UserAccessRightsViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new UserAccessRightsView();
		}


		/// <summary>
		/// Идентификатор пользователя
		/// </summary>
		public QUARATOR.Core.NumberWrapper UserID { get; set; }

		/// <summary>
		/// Идентификатор типа пользователя
		/// </summary>
		public QUARATOR.Core.NumberWrapper UserTypeID { get; set; }
	}
}
