/*
 * Defines the stage for the access rights of one object to another, pairing an
 * ObjectToObjectAccessRightsView with an ObjectToObjectAccessRightsViewModel bound to this
 * activity. ObjectID, ObjectTypeID and UserStatusID are plain settable NumberWrapper properties
 * without ActivityParameter attributes, and this class neither checks nor reads them.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.Base.RWS.Activities;
	using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
	using QUARATOR.BankTopology.DALDAVEL.Applications.Views;
	using QUARATOR.Core.OperationEngine;


	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class ObjectToObjectAccessRightsActivity : RBasePhaseActivity
	{
		public ObjectToObjectAccessRightsActivity(IScriptState scriptState)
			: base(scriptState)
		{ }


		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			return new ObjectToObjectAccessRightsViewModel(this);
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			return new ObjectToObjectAccessRightsView();
		}

		/// <summary>
		/// Идентификатор объекта
		/// </summary>
		public QUARATOR.Core.NumberWrapper ObjectID { get; set; }

		/// <summary>
		/// Идентификатор типа объекта
		/// </summary>
		public QUARATOR.Core.NumberWrapper ObjectTypeID { get; set; }

		/// <summary>
		/// Идентификатор статуса субъекта доступа
		/// </summary>
		public QUARATOR.Core.NumberWrapper UserStatusID { get; set; }
	}
}
