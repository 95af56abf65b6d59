/*
 * Phase activity that pairs the size-to-content test view with its view model, supplying each
 * through an override.
 */
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Foundation.Log;


namespace QUARATOR.View.Core
{
    public class SizeToContentTestActivity : RBasePhaseActivity
    {
        public SizeToContentTestActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RSizeToContentTest();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The activity passes itself, so the view model is tied to it; every call creates a
            // new instance.
            return new SizeToContentTestViewModel(this);
        }
    }
}
