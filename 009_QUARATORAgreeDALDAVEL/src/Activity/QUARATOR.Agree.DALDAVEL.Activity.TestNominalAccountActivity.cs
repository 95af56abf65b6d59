/*
 * Pairs a TestNominalAccountViewModel, built with this activity as its argument, with a
 * TestNominalAccountView; the activity adds no parameters or start-up checks beyond passing the
 * script state to its base.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Security;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Activity
{
    public class TestNominalAccountActivity : RBasePhaseActivity
    {
        public TestNominalAccountActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        protected override IViewModel OnGetViewModel()
        {
            return new Application.ViewModels.TestNominalAccountViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new Application.Presentations.TestNominalAccountView();
        }
    }
}
