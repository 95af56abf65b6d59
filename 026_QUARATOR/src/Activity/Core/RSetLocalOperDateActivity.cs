/*
 * Phase activity for changing the workstation's local operation date. When the base phase activity
 * asks for its screen, it pairs a SetLocalOperDateView with an RSetLocalOperDateViewModel that is
 * given this activity.
 */
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core
{
    public class RSetLocalOperDateActivity : RBasePhaseActivity
    {
        public RSetLocalOperDateActivity(IScriptState scriptState) : base(scriptState) { }

        #region RBaseActivity

        protected override IView OnGetView()
        {
            return new SetLocalOperDateView();
        }
        protected override IViewModel OnGetViewModel()
        {
            return new RSetLocalOperDateViewModel(this);
        }
        #endregion
    }
}
