/*
 * Lists the credit documents on an account, lets the user pick one, and runs bank operations on
 * it. The constructor turns the activity's correspondent account into the account ID, and the
 * lazily loaded collection then uses that ID and the operating date. Changing the selected
 * document refreshes every property that is derived from it. For a free-form message,
 * showFreeFormMessage opens the form and fills in the text; exportFreeMessage then saves an MT199
 * message in one transaction and, after the commit, starts the export operation. The other
 * commands and context-menu items start child operations on the selected document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Collections.ObjectModel;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Agree;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Holds the resolved account IDs, the document list, the current selection and the free-form
    /// form state that the commands read.
    /// </summary>
    public class RSWIFTObscureSumsAccountDocumentsViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// The report is resolved once per instance and given to the collection as its query
        /// definition.
        /// </summary>
        private CydaLixReport m_CreditDocumentReport = CydaLixReport.GetReport("SWIFTObscureSumsAccountPaymentDocuments");

        /// <summary>
        /// Set to -1 when the activity supplies no value; only a positive value triggers the
        /// account lookup.
        /// </summary>
        private decimal m_CorrespondentAccountID;
        /// <summary>
        /// Stays 0 when there is no correspondent account or the lookup throws; AccountNumber and
        /// the collection then read account 0.
        /// </summary>
        private decimal m_AccountID;

        private RSWIFTObscureSumsDocumentsCollection m_CreditDocuments;
        private RSWIFTObscureSumsDocument m_SelectedDocument;

        private bool m_IsFreeMesFormOpen;

        private string m_DocExportQueryReceiverSWIFT;
        private string m_DocExportText;

        public RSWIFTObscureSumsAccountDocumentsViewModel(IActivity activity) : base(activity)
        {
            RSWIFTObscureSumsAccountDocumentsActivity act = (RSWIFTObscureSumsAccountDocumentsActivity)Activity;

            // Example: a null wrapper gives -1, a wrapper without a value gives -1, and a value of
            // 15 gives 15.
            m_CorrespondentAccountID = (act.CorrespondentAccountID != null && act.CorrespondentAccountID.Value.HasValue) ? act.CorrespondentAccountID.Value.Value : -1;

            if (m_CorrespondentAccountID > 0)
            {
                try
                {
                    RAccount accCorr = RAccount.GetAccount(m_CorrespondentAccountID);
                    // Picks the first account of the correspondent account's owning agreement
                    // whose name starts with "47416". An owner that is not an RBaseAgree, no
                    // matching account, or a name shorter than five characters each raises an
                    // exception into the catch.
                    m_AccountID = ((accCorr.Owner as RBaseAgree).Accounts.FirstOrDefault(cur => cur.Name.Substring(0, 5) == "47416")).ID;
                }
                catch (Exception)
                {
                    // Shown at once, on the interface thread, because ErrorCollection.Clear() further
                    // down removes every error gathered during construction.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        ShowErrors(new RGeneralException("Счет невыясненных сумм не найден").ErrorCollection)));
                }
            }

            // Reading CreditDocuments here loads the list, so it has to follow the account lookup
            // that sets m_AccountID.
            if (CreditDocuments != null && CreditDocuments.Count > 0)
            {
                SelectedDocument = CreditDocuments[0];
            }

            // Clears every error gathered during construction; the "account not found" message
            // above has already been shown.
            ErrorCollection.Clear();
            Title = "Документы на счете невыясненных сумм - " + AccountNumber;
        }

        #region Properties

        /// <summary>
        /// Номер счета
        /// </summary>
        public string AccountNumber 
        {
            get
            {
                // Looks the account up again on every read; nothing is cached.
                return RAccount.GetAccount(m_AccountID).Name;
            }
        }

        /// <summary>
        /// Список кредитовых документов на выбранном счете
        /// </summary>
        public RSWIFTObscureSumsDocumentsCollection CreditDocuments
        {
            get 
            {
                // Loads once, for the current environment's operating date; later reads return the
                // same instance, which RefreshCommand reloads in place.
                if (m_CreditDocuments == null)
                {
                    m_CreditDocuments = new RSWIFTObscureSumsDocumentsCollection(m_AccountID, REnvironment.Current.OperDate, m_CreditDocumentReport);
                    m_CreditDocuments.Load();
                }
                
                foreach (RSWIFTOperation cur in m_CreditDocuments)
                {
                    if (cur.LinkedRemittance != null && cur.LinkedRemittance.ID > 0)
                    {
                        string linkedName = cur.LinkedRemittance.Name;
                    }
                }
                return m_CreditDocuments; 
            }
            set
            {
                m_CreditDocuments = value;
                RaisePropertyChanged(() => CreditDocuments);
            }
        }

        /// <summary>
        /// Выбранный документ
        /// </summary>
        public RSWIFTObscureSumsDocument SelectedDocument
        {
            get { return m_SelectedDocument; }
            set
            {
                // There is no equality check, so every assignment raises all four notifications
                // and bound views read the selection-derived values again.
                m_SelectedDocument = value;

                RaisePropertyChanged(() => SelectedDocument);
                RaisePropertyChanged(() => DocExportQueryReceiver);

                RaisePropertyChanged(() => BindedDocumentsToCurrent);

                RaisePropertyChanged(() => DocExportText);
            }
        }

        /// <summary>
        /// Привязанные документы к выбранному
        /// </summary>
        public ObservableCollection<RSWIFTObscureSumsDocument> BindedDocumentsToCurrent
        {
            get 
            {
                // A new collection is built on each read, holding at most one item: the linked
                // remittance, fetched again through the business object factory under this
                // document type.
                ObservableCollection<RSWIFTObscureSumsDocument> docCol = new ObservableCollection<RSWIFTObscureSumsDocument>();
                if (SelectedDocument != null && SelectedDocument.LinkedRemittance != null)
                {
                    RSWIFTObscureSumsDocument doc = RBusinessObjectFactory.Current.GetObject(SelectedDocument.LinkedRemittance.ID, typeof(RSWIFTObscureSumsDocument)) as RSWIFTObscureSumsDocument;
                    docCol.Add(doc);
                }
                return docCol; 
            }
            set
            {
                RaisePropertyChanged(() => BindedDocumentsToCurrent);
            }
        }

        /// <summary>
        /// Окно просмотра произвольного формата
        /// </summary>
        public bool IsFreeMesFormOpen
        {
            get { return m_IsFreeMesFormOpen; }
            set
            {
                m_IsFreeMesFormOpen = value;
                RaisePropertyChanged(() => IsFreeMesFormOpen);
            }
        }

        /// <summary>
        /// Получатель
        /// </summary>
        public string DocExportQueryReceiver
        {
            get 
            {
                if (SelectedDocument == null) return String.Empty;

                // Gives the payer bank's SWIFT code and name, on two lines.
                return SelectedDocument.Payer.Bank.SWIFT + "\n" + SelectedDocument.Payer.Bank.Name;
            }
        }

        public string DocExportText
        {
            get { return m_DocExportText; }
            set
            {
                m_DocExportText = value;
                RaisePropertyChanged(() => DocExportText);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command getter returns a fresh RDelegateCommand that calls the matching helper
        /// method below.
        /// </summary>
        public ICommand CloseExitFormFormCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    closeFreeFormMessage();
                });
            }
        }

        public ICommand ExportFreeMessageCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    exportFreeMessage();
                });
            }
        }

        public ICommand RefreshCommand
        {
            get 
            {
                return new RDelegateCommand(delegate()
                {
                    refreshCreditDocList();
                });
            }
        }

        public ICommand ReturnPayDocumentCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    returnPayDocument();
                });
            }
        }

        public ICommand CreateBankOrderCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    createBankOrder();
                });
            }
        }

        public ICommand ShowFreeFormMessageCommand
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    showFreeFormMessage();
                });
            }
        }

        public ICommand ShowFreeMessagesListCommand 
        {
            get
            {
                return new RDelegateCommand(delegate()
                {
                    showFreeMessagesList();
                });
            }
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Every save shares one provider transaction, so a failure at any step rolls back the
        /// whole message; the export starts only after the commit.
        /// </summary>
        protected void exportFreeMessage()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                provider.BeginTransaction(ScriptState);

                RSWIFTMessageMT mes = new RSWIFTMessageMT();
                mes.New = true;
                mes.Status = SWIFTMTStatuses.NEW;
                mes.TypeSymbol = ";";
                mes.Name = "MT199";
                mes.Save(provider);

                //Создать поля
                RCreateFieldByMessageAndOptionAdapter adapter = new RCreateFieldByMessageAndOptionAdapter(mes.ID, ScriptState.PHID, ScriptState.OperationDocuments.Count > 0 ? (decimal?)ScriptState.OperationDocuments[0].ID : (decimal?)null, ScriptState.OPID);
                // Field 20 is created through the adapter, which links it to the script's header,
                // the first operation document (when one exists) and the operation.
                adapter.CreateField("20", string.Empty, null, 0, provider);

                // Finds the message the selected document was imported from. A null
                // SelectedDocument or a missing message throws, and the transaction is rolled
                // back.
                RSWIFTMessageMT messageMT = RSWIFTMessageMT.GetSWIFTMessageBySourceDocument(SelectedDocument.ID);

                RSWIFTMessageField field21 = RSWIFTMessageField.CreateNewSWIFTMessageField("21", String.Empty, messageMT.Reference, "MT199", mes.ID, ScriptState, null);
                field21.Save(provider);

                // Field 79 carries DocExportText, which showFreeFormMessage prefills and the user
                // can then edit.
                RSWIFTMessageField field79 = RSWIFTMessageField.CreateNewSWIFTMessageField("79", String.Empty, DocExportText, "MT199", mes.ID, ScriptState, null);
                field79.Save(provider);

                // The system fields set the sender to the department's bank and the recipient to
                // the payer's bank, with 1 and 2 as their final arguments.
                RSWIFTMessageField sysFieldSenderBank = RSWIFTMessageField.
                    CreateNewSWIFTMessageSystemField(String.Empty, "HEADER_SENDER_BANK_SWIFT",
                    ScriptState.Department.Bank.SWIFT, "MT199", mes.ID, ScriptState, 1);
                sysFieldSenderBank.Save(provider);

                RSWIFTMessageField sysFieldRecipientBank = RSWIFTMessageField.
                    CreateNewSWIFTMessageSystemField(string.Empty, "HEADER_RECIPIENT_BANK_SWIFT",
                    SelectedDocument.Payer.Bank.SWIFT, "MT199", mes.ID, ScriptState, 2);
                sysFieldRecipientBank.Save(provider);

                provider.Commit();
                // This method catches its own errors, so a failed export is shown to the user
                // without undoing the committed message.
                exportFreeRectificationSWIFTMessage(mes);
            }
            catch (Exception ex)
            {
                provider.Rollback();
                RGeneralException exc = new RGeneralException("Ошибка формирования сообщения банку в произвольной форме", ex);
                ShowErrors(exc.ErrorCollection);
            }
        }

        private void exportFreeRectificationSWIFTMessage(RSWIFTMessageMT mes)
        {
            try
            {
                List<IDraftOperationDocument> operDocs = new List<IDraftOperationDocument>();

                RDraftOperationDocument doc = new RDraftOperationDocument();
                // The draft document points at the saved message under a fixed base type ID.
                doc.PrimaryObjectID = mes.ID;
                doc.PrimaryObjectBaseTypeID = 10066;
                operDocs.Add(doc);

                this.StartChildOperation(TypicalOperationSystemName.ExportRectifyingSWIFTMessageMTMessage, null, null, operDocs);

                // The form closes only if the child operation started without throwing.
                closeFreeFormMessage();
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void returnPayDocument()
        {
            RNamedNullableValueList operationParametersList = new RNamedNullableValueList();
            // Passes the account ID under the parameter name the return operation reads.
            RNamedNullableValue number = new RNamedNullableValue("ObscureSummAccountID", new NumberWrapper(m_AccountID));
            operationParametersList.Add(number);

            this.StartChildrenOperation(TypicalOperationSystemName.RETURN_SWIFT_DOC_FROM_OBSCURE_SUMM_ACC, operationParametersList);
        }

        private void createBankOrder()
        {
            this.StartChildrenOperation(TypicalOperationSystemName.ThreeDSum, null);
        }

        /// <summary>
        /// Makes one draft document from the selected document's ID and type. Returns true only if
        /// the child operation started; errors are shown to the user, not rethrown.
        /// </summary>
        protected bool StartChildrenOperation(TypicalOperationSystemName operationID, RNamedNullableValueList parameters = null)
        {
            bool result = false;
            try
            {
                List<IDraftOperationDocument> operDocs = new List<IDraftOperationDocument>();
                RDraftOperationDocument doc = new RDraftOperationDocument();
                doc.PrimaryObjectID = SelectedDocument.ID;
                doc.PrimaryObjectBaseTypeID = SelectedDocument.TypeID;
                operDocs.Add(doc);
                this.StartChildOperation(operationID, null, parameters, operDocs);
                result = true;
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }
            return result;
        }

        protected override ObservableCollection<IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
        {
            ObservableCollection<IViewModelMenuItem> collection = base.GetBusinessObjectTransitionsContextMenuItems();
            // The base items are discarded, so only the items added below appear in the menu.
            collection.Clear();
            // The menu stays empty when exactly one object with either of these two type IDs is
            // selected. Otherwise the free-form item is always shown, and the two write-off items
            // appear only for a selected document with no linked remittance.
            bool isDiffSumSelected = m_SelectedObjectsForContextMenu.Count == 1 && (m_SelectedObjectsForContextMenu[0].TypeID == 772 || m_SelectedObjectsForContextMenu[0].TypeID == 10065);
            if (isDiffSumSelected == false)
            {
                RBaseVisualViewModelTreeItem itemForm = new RBaseVisualViewModelTreeItem();
                itemForm.Header = "Посылка произвольного сообщения";
                itemForm.ItemCommand = ShowFreeFormMessageCommand;
                collection.Add(itemForm);

                if (SelectedDocument != null && SelectedDocument.LinkedRemittance == null)
                {
                    RBaseVisualViewModelTreeItem itemReturn = new RBaseVisualViewModelTreeItem();
                    itemReturn.Header = "Списать документ плательщику";
                    itemReturn.ItemCommand = ReturnPayDocumentCommand;
                    collection.Add(itemReturn);

                    RBaseVisualViewModelTreeItem itemBankOrder = new RBaseVisualViewModelTreeItem();
                    itemBankOrder.Header = "Списать документ получателю";
                    itemBankOrder.ItemCommand = CreateBankOrderCommand;
                    collection.Add(itemBankOrder);
                }
            }
            return collection;
        }
        
        protected void showFreeFormMessage()
        {
            IsFreeMesFormOpen = true;

            // Needs a selected document that has a source message; its reference is put into the
            // prefilled text.
            RSWIFTMessageMT messageMT = RSWIFTMessageMT.GetSWIFTMessageBySourceDocument(SelectedDocument.ID);
            DocExportText = "ERROR IN IMPORT DOCUMENT /IPI/" + messageMT.Reference + " RECEIVER NOT FOUND. SEND TRANSFER DETAILS";

        }

        protected void closeFreeFormMessage()
        {
            IsFreeMesFormOpen = false;
        }

        private void refreshCreditDocList() 
        {
            // Reloads the existing instance; the CreditDocuments setter is bypassed, so no
            // property-change notification is raised for it.
            this.CreditDocuments.Load();
        }

        private void showFreeMessagesList()
        {
            RNamedNullableValueList operationParametersList = new RNamedNullableValueList();
            RNamedNullableValue number = new RNamedNullableValue("PARAMETERS_STRING", new StringWrapper(";B98RCID=MT199"));
            operationParametersList.Add(number);
            // Starts the list operation with one fixed parameter string and no documents.
            StartChildOperation(TypicalOperationSystemName.BankRemittanceMTRectification, null, operationParametersList, null);
        }
        #endregion
    }
}
