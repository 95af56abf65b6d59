/*
 * Phase activity that only supplies its screen: OnGetView creates a CorrAccountPositionView and
 * OnGetViewModel a CorrAccountPositionViewModel bound to this activity, with no parameters or
 * start logic of its own.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Financial.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    public class CorrAccountPositionActivity : RBasePhaseActivity
    {
    public CorrAccountPositionActivity(IScriptState scriptState) : 
            base(scriptState)
        {
        }

        protected override IView OnGetView() => 
            new CorrAccountPositionView();

        protected override IViewModel OnGetViewModel() => 
            new CorrAccountPositionViewModel(this);
    }
}
