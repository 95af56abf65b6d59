/*
 * Supplies the view and view model for choosing an address reference book element to replace with
 * a synonym. OnStarting and OnTerminating add nothing and pass straight to the base class.
 */
using QUARATOR.Core.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.Framework;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.Interfaces.References;
using QUARATOR.Interfaces;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Address.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Address.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Интерактивный процесс выбора элемента справочника адресов для замены на синоним
	/// </summary>
	public class RAddressReferenceBookSynonymActivity : RBasePhaseActivity
	{
        public RAddressReferenceBookSynonymActivity(IScriptState scriptState) : base(scriptState) { }


        protected override IView OnGetView()
        {
            return new RAddressReferenceBookSynonymView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity, so it can reach the activity from its own
            // code.
            return new RAddressReferenceBookSynonymViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {

			base.OnStarting(activityParameters);
        }

        protected override void OnTerminating()
        {
			

			base.OnTerminating();
        }
	}
}
