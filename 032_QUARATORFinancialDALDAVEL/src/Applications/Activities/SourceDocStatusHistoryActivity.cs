/*
 * A phase activity that opens the source document status history view and gives its view model
 * only the activity itself, through which the ObjectID parameter can be read.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class SourceDocStatusHistoryActivity : RBasePhaseActivity
    {
        /// <summary>
        /// The script state goes straight to the phase base class; no other setup is done.
        /// </summary>
        public SourceDocStatusHistoryActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Presentation.SourceDocStatusHistoryView();
        }

        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new QUARATOR.Financial.DALDAVEL.Applications.ViewModels.SourceDocStatusHistoryViewModel(this);
        }

        /// <summary>
        /// Bound to the activity parameter ObjectID; unlike the lazily created wrappers elsewhere,
        /// it has no default and stays null unless assigned.
        /// </summary>
        [ActivityParameter(AlternativeName = "ObjectID")]
        public NumberWrapper ObjectID
        { get; set; }
    }
}
