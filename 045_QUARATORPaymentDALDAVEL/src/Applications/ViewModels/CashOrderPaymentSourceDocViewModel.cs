using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that enters the source document of a cash order in the activity's work
    /// mode: saved, or deleted in the deletion mode, when the phase is confirmed; one made in the
    /// creation mode is named then by the operation's document
    /// </summary>
    public class CashOrderPaymentSourceDocViewModel : RBaseEditablePhaseViewModel
    {
        private RClientSourceDoc sourceDoc;

        public CashOrderPaymentSourceDocViewModel(IActivity activity)
            : base(activity)
        {
            WorkModeType workMode = ((CashOrderPaymentSourceDocActivity)activity).WorkMode;
            EditMode = workMode == WorkModeType.View ? ViewModelEditMode.ViewObject
                : workMode == WorkModeType.New ? ViewModelEditMode.NewObject
                : workMode == WorkModeType.Delete ? ViewModelEditMode.DeleteObject
                : ViewModelEditMode.EditObject;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
        }

        /// <summary>
        /// Документ клиента по операции: the one the operation document names, loaded as the cash
        /// operation loads it (a new one where the load fails), or a new one where there is none yet
        /// </summary>
        public RClientSourceDoc SourceDoc
        {
            get
            {
                if (sourceDoc == null)
                {
                    decimal? documentID = ((CashOrderPaymentSourceDocActivity)Activity).OperationDocumentID;
                    if (documentID.HasValue)
                    {
                        sourceDoc = new RClientSourceDoc(documentID.Value);
                        sourceDoc.IsCreateNewIfLoadFail = true;
                        sourceDoc.Load();
                    }
                    else
                    {
                        sourceDoc = new RClientSourceDoc(true);
                    }
                }
                return sourceDoc;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                SourceDoc.Delete(provider);
                return;
            }
            SourceDoc.Save(provider);
            // A document created here is named by the operation's document, where the next step
            // finds it.
            if (EditMode == ViewModelEditMode.NewObject && ScriptState.OperationDocuments.Count > 0)
            {
                IOperationDocument operationDocument = ScriptState.OperationDocuments[0];
                operationDocument.PrimaryObjectID = SourceDoc.ID;
                operationDocument.PrimaryObjectBaseTypeID = SourceDoc.TypeID;
                operationDocument.Save(provider);
            }
        }
    }
}
