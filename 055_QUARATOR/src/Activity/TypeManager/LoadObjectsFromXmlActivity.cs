/*
 * A progress-bar activity whose only own behavior is supplying an RLoadObjectsFromXmlModel bound
 * to itself as its view model; everything else comes from RProgressBarActivity.
 */
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Activity.TypeManager
{
    class LoadObjectsFromXmlActivity : RProgressBarActivity
    {
        public LoadObjectsFromXmlActivity(IScriptState ScriptState)
            : base(ScriptState)
        {
        }

        protected override IViewModel OnGetViewModel()
        {
            // Builds a new model on each call and passes this activity to it.
            return new RLoadObjectsFromXmlModel(this);
        }
    }
}
