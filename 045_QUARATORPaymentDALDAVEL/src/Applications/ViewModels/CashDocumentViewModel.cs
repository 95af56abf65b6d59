using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that enters a cash document (a receipt, a disbursement or a check, by
    /// the activity's type): in the creation mode a new document of that type on the activity's
    /// account with its amount and cash symbol, named then by the operation's document, otherwise the
    /// document the activity names; saved, or deleted in the deletion mode, when the phase is confirmed
    /// </summary>
    public class CashDocumentViewModel : RBaseEditablePhaseViewModel
    {
        private readonly CashDocumentActivity m_Activity;
        private RClientSourceDoc m_Document;

        public CashDocumentViewModel(IActivity activity)
            : base(activity)
        {
            m_Activity = (CashDocumentActivity)activity;
            EditMode = m_Activity.WorkMode == WorkModeType.View ? ViewModelEditMode.ViewObject
                : m_Activity.WorkMode == WorkModeType.New ? ViewModelEditMode.NewObject
                : m_Activity.WorkMode == WorkModeType.Delete ? ViewModelEditMode.DeleteObject
                : ViewModelEditMode.EditObject;
            UseStandardUserConfirmFramework = EditMode != ViewModelEditMode.ViewObject;
        }

        /// <summary>
        /// Кассовый документ
        /// </summary>
        public RClientSourceDoc Document
        {
            get
            {
                if (m_Document == null)
                {
                    m_Document = EditMode == ViewModelEditMode.NewObject ? CreateDocument()
                        : RBusinessObjectFactory.Current.GetObject<RClientSourceDoc>(m_Activity.SourceDocumentID);
                }
                return m_Document;
            }
        }

        /// <summary>
        /// A new document of the activity's type, numbered by the operation's format; the account
        /// gives the sum its currency before the amount in minimal units is set.
        /// </summary>
        private RClientSourceDoc CreateDocument()
        {
            RClientSourceDoc document = new RClientSourceDoc(true);
            document.TypeID = (long)m_Activity.TypeID.Value.Value;
            document.CreateDocumentNumber(ScriptState, null);
            if (m_Activity.ClientAccountID != 0)
            {
                document.Acc = RBusinessObjectFactory.Current.GetObject<RAccount>(m_Activity.ClientAccountID);
                document.Sum.AmountInMinimalUnit = m_Activity.InputAmountInMinimalUnit;
            }
            document.CashSymbolCode = m_Activity.InputCashSymbol;
            return document;
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode == ViewModelEditMode.DeleteObject)
            {
                Document.Delete(provider);
                return;
            }
            Document.Save(provider);
            // A document created here is named by the operation's document, where the next step
            // finds it.
            if (EditMode == ViewModelEditMode.NewObject && ScriptState.OperationDocuments.Count > 0)
            {
                IOperationDocument operationDocument = ScriptState.OperationDocuments[0];
                operationDocument.PrimaryObjectID = Document.ID;
                operationDocument.PrimaryObjectBaseTypeID = Document.TypeID;
                operationDocument.Save(provider);
            }
        }
    }
}
