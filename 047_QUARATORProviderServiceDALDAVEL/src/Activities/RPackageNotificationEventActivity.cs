/*
 * Starts the notification event package screen. It checks the mode and operation documents like
 * the other notification activities, then always gives the view model a fresh
 * RPackageNotificationEvent. For viewing or editing, that object only receives the document's
 * primary object id. For creation, it is flagged new and given an initial application state.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RPackageNotificationEventActivity : RBasePhaseActivity
    {
        private NumberWrapper nWorkRegime;

        public RPackageNotificationEventActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new Presentation.RPackageNotificationEventView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RPackageNotificationEventViewModel(this);
        }


        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkRegime.IsNull)
            {
                WorkRegime.Value = new decimal?(0);
            }

            // Zero documents pass only in mode 2, the create mode; for example, mode 1 without a
            // document fails with VBS04.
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
          ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage = new RPackageNotificationEvent();
            // The package is replaced on every start. Modes 0 and 1 set only its ID from document
            // 0, and mode 0 also enables editing; no other fields are filled here.
            if (WorkRegime.Value == 0)
            {
              ((RPackageNotificationEventViewModel)ViewModel).IsEditMode = true;
              ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage.ID = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
            }
            else if (WorkRegime.Value == 1)
            {
              ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage.ID = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
            }
            else if (WorkRegime.Value == 2)
            {
              ((RPackageNotificationEventViewModel)ViewModel).IsCreateNew = true;
              ((RPackageNotificationEventViewModel)ViewModel).IsEditMode = true;
              ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage.New = true;
              // In create mode, the package's metadata is asked for the application state with id
              // 1. If there is none, State is left unset rather than failing.
              IState stateRecord = ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
              if (stateRecord != null)
              {
                ((RPackageNotificationEventViewModel)ViewModel).NotifyEventPackage.State = stateRecord;
              }
            }

            base.OnStarting(activityParameters);
        }

        /// <summary>
        /// Bound under РежимПросмотра; null is treated as 0.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public NumberWrapper WorkRegime
        {
            get { return nWorkRegime; }
            set { nWorkRegime = value; }
        }
    }
}
