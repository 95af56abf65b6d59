/*
 * Starts the notification screen in one of three modes taken from РежимПросмотра and sets the
 * matching flags on RNotificationViewModel. A missing mode counts as 0. An operation document is
 * required except in mode 2, which creates a new notification.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RNotificationActivity : RBasePhaseActivity
    {
        private NumberWrapper nWorkRegime;

        public RNotificationActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new Presentation.RNotificationView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RNotificationViewModel(this);
        }


        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkRegime.IsNull)
            {
                WorkRegime.Value = new decimal?(0);
            }

            // Because the mode was defaulted above, this reduces to: zero documents and a mode
            // other than 2 fail with VBS04. For example, mode 2 with no document passes, while
            // mode 1 with no document stops here.
            if ((base.ScriptState.OperationDocuments.Count == 0) && (!WorkRegime.Value.HasValue || (WorkRegime.Value != 2)))
            {
                base.ScriptState.AddError("VBS04", base.ScriptState.OPID.ToString());
                base.Terminate();
                return;
            }

            if (base.ScriptState.OperationDocuments.Count > 1)
            {
                base.ScriptState.AddError("OPERDOC004", base.ScriptState.OPID.ToString());
                base.Terminate();
            }

            // Mode 0 opens for editing, 1 read-only, and 2 as a new record in edit mode. Any other
            // value leaves the view model flags as they are.
            if (WorkRegime.Value == 0)
            {
                ((RNotificationViewModel)ViewModel).IsEditMode = true;
            }
            else if (WorkRegime.Value == 1)
            {
                ((RNotificationViewModel)ViewModel).IsEditMode = false;
            }
            else if (WorkRegime.Value == 2)
            {
                ((RNotificationViewModel)ViewModel).IsCreateNew = true;
                ((RNotificationViewModel)ViewModel).IsEditMode = true;
            }

            base.OnStarting(activityParameters);
        }

        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public NumberWrapper WorkRegime
        {
            get { return nWorkRegime; }
            set { nWorkRegime = value; }
        }
    }
}
