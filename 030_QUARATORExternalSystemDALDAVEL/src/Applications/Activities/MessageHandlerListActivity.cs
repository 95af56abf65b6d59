/*
 * Opens the message handler list view for a script step. Before start-up, it requires the
 * operation to carry exactly one document.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Types.Business.Entities;
using QUARATOR.BankOperations.Business.Entities;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.ExternalSystems.Business.Entities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    internal class MessageHandlerListActivity : RBasePhaseActivity
    {
        public MessageHandlerListActivity(IScriptState scriptState)
            : base(scriptState)
        {
            
        }

        protected override IView OnGetView()
        {
            return new MessageHandlerListView();
        }


        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity instance.
            return new MessageHandlerListViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Проверка платежа
            if (this.ScriptState.OperationDocuments.Count == 0)
            {
                // Zero documents give VBS04 with the operation id, and more than one gives
                // OPERDOC004. Terminate is called in either case.
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if (this.ScriptState.OperationDocuments.Count > 1)
            {
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            // Runs even after Terminate, because neither error branch returns.
            base.OnStarting(activityParameters);
        }
    }
}
