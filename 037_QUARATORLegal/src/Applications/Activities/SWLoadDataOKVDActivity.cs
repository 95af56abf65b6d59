/*
 * Pairs SWLoadDataOKVDView with SWLoadDataOKVDViewModel and passes the activity itself to the view
 * model. It also exposes a GridItems string property.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Legal.Applications.ViewModels;
using QUARATOR.Legal.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Legal.Applications.Activities
{
	class SWLoadDataOKVDActivity : RBasePhaseActivity
	{
        public SWLoadDataOKVDActivity(IScriptState scriptState) : base(scriptState) { }
        /// <summary>
        /// An auto-property with no initial value, so it is null until assigned.
        /// </summary>
        public StringWrapper GridItems
        {
            get;
            set;
        }

        protected override IViewModel OnGetViewModel()
        {
            return new SWLoadDataOKVDViewModel(this);
        }
        
        protected override IView OnGetView()
        {
            return new SWLoadDataOKVDView();
        }
	}
}
