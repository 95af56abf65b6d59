/*
 * Starts the notification event screen in edit, view or create mode and checks that the object
 * type involved is listed in the view model's NotifyEventTypeCollection. In modes 0 and 1 the type
 * comes from the first operation document's primary object. In mode 2 no document is needed, and
 * the type comes from the ТипОбъекта parameter. Each failed check records an SM047 or document
 * error and terminates the activity.
 */
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.ProviderService.DALDAVEL.Activities
{
    class RNotificationEventActivity : RBasePhaseActivity
    {
        private NumberWrapper nWorkRegime;
        /// <summary>
        /// Type id used only in mode 2, where no document supplies the object's type.
        /// </summary>
        private NumberWrapper nCreateTypeId;

        public RNotificationEventActivity(IScriptState scriptState) : base(scriptState) { }

        protected override IView OnGetView()
        {
            return new Presentation.RNotificationEventView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RNotificationEventViewModel(this);
        }


        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (WorkRegime.IsNull)
            {
                WorkRegime.Value = new decimal?(0);
            }

            // Zero documents are accepted only in mode 2; for example, mode 0 with no document
            // fails with VBS04.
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

            // Mode 0 edits an existing event. The type declaration of the document's object is
            // searched with == in NotifyEventTypeCollection, and a miss reports the type id
            // followed by ^DCTP.
            if (WorkRegime.Value == 0)
            {
              ((RNotificationEventViewModel)ViewModel).IsEditMode = true;
              IMetadataType type = ((RNotificationEventViewModel)ViewModel).NotifyEventTypeCollection.FirstOrDefault(t => t == TypeManager.RTypePull.GetTypeDeclaration(base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID));
              if (type == null)
              {
                base.ScriptState.AddError("SM047", base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID.ToString() + "^DCTP");
                base.Terminate();
              }
            }
            else if (WorkRegime.Value == 1)
            {
              // Mode 1 runs the same type check but does not set IsEditMode, so the screen keeps
              // whatever mode the view model starts with.
              IMetadataType type = ((RNotificationEventViewModel)ViewModel).NotifyEventTypeCollection.FirstOrDefault(t => t == TypeManager.RTypePull.GetTypeDeclaration(base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID));
              if (type == null)
              {
                base.ScriptState.AddError("SM047", base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID.ToString() + "^DCTP");
                base.Terminate();
              }
            }
            else if (WorkRegime.Value == 2)
            {
              ((RNotificationEventViewModel)ViewModel).IsCreateNew = true;
              ((RNotificationEventViewModel)ViewModel).IsEditMode = true;
              // Create mode needs ТипОбъекта. A missing value is reported as <null>^ТипОбъекта,
              // and an unlisted one as its id followed by ^ТипОбъекта.
              if (CreateTypeId.IsNull)
              {
                base.ScriptState.AddError("SM047", "<null>^ТипОбъекта");
                base.Terminate();
              }
              else
              {
                IMetadataType type = ((RNotificationEventViewModel)ViewModel).NotifyEventTypeCollection.FirstOrDefault(t => t == TypeManager.RTypePull.GetTypeDeclaration(CreateTypeId.Value.Value));
                if (type == null)
                {
                  base.ScriptState.AddError("SM047", CreateTypeId.Value.Value.ToString() + "^ТипОбъекта");
                  base.Terminate();
                }
              }
            }

            base.OnStarting(activityParameters);
        }

        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public NumberWrapper WorkRegime
        {
            get { return nWorkRegime; }
            set { nWorkRegime = value; }
        }

        /// <summary>
        /// Bound under ТипОбъекта; Value.Value is read, so a non-null wrapper is expected to carry
        /// a number.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипОбъекта")]
        public NumberWrapper CreateTypeId
        {
            get { return nCreateTypeId; }
            set { nCreateTypeId = value; }
        }
    }
}
