/*
 * A phase activity that supplies a new view model and view on each request from its base class,
 * passing its script state only to that base.
 */
namespace QUARATOR.ClientServicing.LinkUsersOfAccounts
{
    using Core.OperationEngine;
    using Activity.Core;
    using ViewModel.Core;
    using View.Core;

    public class DistributionAccountsActivity : RBasePhaseActivity
    {
        public DistributionAccountsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            // The view model is given this activity, so it holds a reference to the activity that
            // created it.
            return new DistributionAccountsViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new DistributionAccountsView();
        }
    }
}
