/*
 * Activity that shows a ProgressBarView bound to an RProgressBarModel supplied from outside
 * through OuterViewModel, so that property must be set before the base class asks for the view
 * model. After the activity has started it calls the model's onStarting hook, which lets a
 * subclass such as ObjectToFile terminate it.
 */
#region

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core.OperationEngine;
using QUARATOR.PresentationCore;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.CoreActivities.ProgressBar
{
    public class RProgressBarActivity : RBasePhaseActivity
    {
        private RProgressBarModel outerViewModel;
        public RProgressBarModel OuterViewModel
        {
            get { return outerViewModel;}
            set { outerViewModel = value;}
        }

        public RProgressBarActivity(IScriptState scriptState)
            : base(scriptState)
        {
            RResourceDictionary.Init();
        }

        protected override IView OnGetView()
        {
            return new ProgressBarView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return OuterViewModel;
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            base.OnStarting(parameters);
        }

        protected override void OnStarted()
        {
            // The as-cast yields null for any other view model type, and onStarting would then
            // throw a NullReferenceException.
            base.OnStarted();
            (ViewModel as RProgressBarModel).onStarting();
        }
    }
}
