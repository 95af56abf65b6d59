/*
 * Backs a window listing the credit documents on one account, loaded through the
 * ObscureSumsAccountPaymentDocuments report for the current operating date. The constructor
 * resolves the account ID, either from the correspondent account's owning agreement or by account
 * number, then selects the first document. Selecting a document pulls its outgoing ESID collection
 * and the payer bank's BIK, and refreshes the single-item linked-document list. The context menu
 * offers clarification, free-message and write-off actions depending on that selection. Commands
 * save records in their own transactions or start child operations, and incoming events reload the
 * lists they affect.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Activities;
    using Collection;
    using Core;
    using Core.Event;
    using Core.OperationEngine;
    using Core.RelationshipBase;
    using Core.Transitions;
    using Information;
    using Lot;
    using Payment;
    using Payment.TagsParser;
    using TypeManager.Report;
    using TypeManager.TopologyObject;
    using ViewModel;
    using ViewModel.Core;
    using System.Collections.Generic;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Payment;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.PresentationCore.ViewModels;

    public class RObscureSumsAccountDocumentsViewModel : ContextMenuViewModel
    {
        #region Fields
        /// <summary>
        /// Fetched once per view model and handed to the document collection when CreditDocuments
        /// first builds it.
        /// </summary>
        private CydaLixReport m_CreditDocumentReport = CydaLixReport.GetReport("ObscureSumsAccountPaymentDocuments");

        private string m_AccountNumber;
        private decimal m_AccountID;
        private QUARATOR.Common.IRSaveProvider m_provider;
        /// <summary>
        /// Built on the first read of CreditDocuments and then reused; Load and the setter act on
        /// it later.
        /// </summary>
        private RObscureSumsAccountDocuments m_CreditDocuments;
        private RObscureSummCreditDocument m_SelectedDocument;
        private IncomingPaymentDocumentESIDCollection m_SelectedDocumentOutputESIDs;
        /// <summary>
        /// Bound flag for the free-message form; only the show and close commands change it.
        /// </summary>
        private Boolean m_IsFreeMesFormOpen;
        private string m_DocExportQueryReceiverBIK;
        private string m_DocExportText;
        /// <summary>
        /// Set to -1 when the activity carries no correspondent account; only a positive value
        /// selects the agreement lookup in the constructor.
        /// </summary>
        private decimal m_CorrespondentAccountID;
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: m_AccountID must be set before CreditDocuments is first read, because
        /// that getter caches a collection built with whatever ID is current at that moment.
        /// </summary>
        public RObscureSumsAccountDocumentsViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
        {
            m_provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            RObscureSumsAccountDocumentsActivity currentObject = (RObscureSumsAccountDocumentsActivity)Activity;
            // Empty string when the activity has no account number or its value is null; the title
            // then ends with the dash.
            m_AccountNumber = ((currentObject.AccountNumber != null) && (currentObject.AccountNumber.Value != null)) ? currentObject.AccountNumber.Value : string.Empty;

            m_CorrespondentAccountID = (currentObject.CorrespondentAccountID != null) && (currentObject.CorrespondentAccountID.Value.HasValue)
                        ? currentObject.CorrespondentAccountID.Value.Value : -1;
            // Zero and -1 both fall back to looking the account up by number.
            if (m_CorrespondentAccountID > 0)
            {
                try
                {
                    var result = RAccount.GetAccount(m_CorrespondentAccountID);
                    // Takes the correspondent account's owner as an agreement and uses the first
                    // of its accounts whose name starts with "47416". If any step fails, for
                    // example no such account, an owner that is not an agreement, or a name
                    // shorter than five characters, control goes to the catch and m_AccountID
                    // stays 0.
                    m_AccountID = ((QUARATOR.Business.Core.IBDObjectReference)((result.Owner as QUARATOR.Business.Agree.RBaseAgree).Accounts).FirstOrDefault(cur => cur.Name.Substring(0, 5) == "47416")).ID;
                }
                catch (Exception)
                {
                    // Shown on the interface thread; the view model is built on the starting thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        ShowErrors(new QUARATOR.Common.RGeneralException("Счет невыясненных сумм не найден").ErrorCollection)));
                }
            }
            else
            {
                // This lookup has no catch of its own, so an exception here leaves the
                // constructor.
                m_AccountID = RAccount.GetAccount(m_AccountNumber).ID;
            }

            // This read triggers the first load of the list, and the SelectedDocument setter then
            // loads that document's ESIDs and payer BIK.
            if (CreditDocuments != null && CreditDocuments.Count > 0)
            {
                SelectedDocument = CreditDocuments[0];
            }
            // Clears every error gathered during construction; the "account not found" message
            // above has already been shown.
            ErrorCollection.Clear();
            Title = "Документы на счете невыясненных сумм - " + m_AccountNumber;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read also touches the Name of every linked remittance whose ID is positive before
        /// returning the cached collection.
        /// </summary>
        public RObscureSumsAccountDocuments CreditDocuments
        {
            get
            {
                if (m_CreditDocuments == null)
                {
                    m_CreditDocuments = new RObscureSumsAccountDocuments(m_AccountNumber,
                        m_AccountID, QUARATOR.Common.REnvironment.Current.OperDate, m_CreditDocumentReport);
                    m_CreditDocuments.Load();
                }

                foreach (var remittance in m_CreditDocuments)
                {
                    if (remittance.LinkedRemittance != null && remittance.LinkedRemittance.ID > 0)
                    {
                        var dp = remittance.LinkedRemittance.Name;
                    }
                }
                return m_CreditDocuments;
            }
            set
            {
                // Raises the notification even when the same instance is assigned; the event
                // handler relies on this to refresh bindings after an in-place Load.
                m_CreditDocuments = value;
                RaisePropertyChanged(() => CreditDocuments);
            }
        }

        /// <summary>
        /// The value is stored first so that BindedDocumentsToCurrent, raised below, reads the new
        /// selection. Setting null only stores and notifies; the ESID collection and BIK keep the
        /// previous document's values.
        /// </summary>
        public RObscureSummCreditDocument SelectedDocument
        {
            get { return m_SelectedDocument; }
            set
            {
                m_SelectedDocument = value;
                if (value != null)
                {
                    // On a document's first selection this read loads its ESID collection from the
                    // store.
                    SelectedDocumentOutputESIDs = m_SelectedDocument.DocumentOutputESIDs;
                    RaisePropertyChanged(() => BindedDocumentsToCurrent);
                    // Expects the payer to be an RRemittanceContractor; a failed cast propagates
                    // out of the setter.
                    DocExportQueryReceiverBIK = ((RRemittanceContractor)m_SelectedDocument.Payer).Bank.BIK;
                }
                RaisePropertyChanged(() => SelectedDocument);
            }
        }

        public IncomingPaymentDocumentESIDCollection SelectedDocumentOutputESIDs
        {
            get { return m_SelectedDocumentOutputESIDs; }
            set
            {
                m_SelectedDocumentOutputESIDs = value;
                RaisePropertyChanged(() => SelectedDocumentOutputESIDs);
            }
        }


        public Boolean IsFreeMesFormOpen
        {
            get { return m_IsFreeMesFormOpen; }
            set
            {
                m_IsFreeMesFormOpen = value;
                RaisePropertyChanged(() => IsFreeMesFormOpen);
            }
        }


        public string DocExportQueryReceiverBIK
        {
            get { return m_DocExportQueryReceiverBIK; }
            set
            {
                m_DocExportQueryReceiverBIK = value;
                RaisePropertyChanged(() => DocExportQueryReceiverBIK);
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

        /// <summary>
        /// Rebuilt on every read: empty when nothing is selected or there is no linked remittance,
        /// otherwise one item fetched by ID from the business object factory. If the factory
        /// returns another type, the as cast yields null and that null is added.
        /// </summary>
        public ObservableCollection<RObscureSummCreditDocument> BindedDocumentsToCurrent
        {
            get 
            {
                ObservableCollection<RObscureSummCreditDocument> bindedDocumentsToCurrent = new ObservableCollection<RObscureSummCreditDocument>();
                if (SelectedDocument != null && SelectedDocument.LinkedRemittance != null)
                {
                    var linkedObject = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(SelectedDocument.LinkedRemittance.ID, typeof(RObscureSummCreditDocument)) as RObscureSummCreditDocument;

                    bindedDocumentsToCurrent.Add(linkedObject);

                }
                return bindedDocumentsToCurrent;
            }
            // Ignores the assigned value; assigning anything only raises the change notification
            // so views re-read the computed list.
            set {
                RaisePropertyChanged(() => BindedDocumentsToCurrent);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// This and each command below build a new RDelegateCommand on every read, wrapping one
        /// private method with no can-execute condition.
        /// </summary>
        public System.Windows.Input.ICommand ExportSystemESIDCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { ExportSystemESID(); });
            }
        }

        public System.Windows.Input.ICommand ShowClobCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { showClob(); });
            }
        }

        public System.Windows.Input.ICommand ShowFreeFormMessageCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { showFreeFormMessage(); });
            }
        }

        public System.Windows.Input.ICommand CloseExitFormFormCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { closeFreeFormMessage(); });
            }
        }


        public System.Windows.Input.ICommand ExportFreeMessageCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { exportFreeMessage(); });
            }
        }

        public System.Windows.Input.ICommand ShowImportObscureSumsQueriesCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { showImportObscureSumsQueries(); });
            }
        }

        public System.Windows.Input.ICommand ReturnPayDocumentCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { returnPayDocument(); });
            }
        }

        public System.Windows.Input.ICommand CreateBankOrderCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { createBankOrder(); });
            }
        }


        public System.Windows.Input.ICommand ShowParsedClobCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { showParsedClob(); });
            }
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                return new QUARATOR.Core.RDelegateCommand(() => { refreshCreditDocList(); });
            }
        }


        #endregion

        #region Help methods

        private void showClob()
        {
            // Acts only when the first ESID collection entry holds at least one ESID; otherwise
            // the command does nothing.
            if (SelectedDocumentOutputESIDs != null && SelectedDocumentOutputESIDs.Count > 0 && ((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs.Count > 0)
            {
                try
                {
                    QUARATOR.Core.RNamedNullableValueListBase parameters = null;
                    // The ClobId of that first ESID is passed as a parameter only when positive;
                    // otherwise the operation starts with null parameters.
                    if (((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs[0].ClobId > 0)
                    {
                        parameters = new QUARATOR.Core.RNamedNullableValueList();
                        QUARATOR.Core.RNamedNullableValue clobParameter = new QUARATOR.Core.RNamedNullableValue("ClobId", new QUARATOR.Core.NumberWrapper(((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs[0].ClobId));
                        parameters.Add(clobParameter);
                    }
                    StartChildOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.ShowClob, null, parameters);
                }
                catch (QUARATOR.Common.RGeneralException ex)
                {
                    this.ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    this.ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
                }
            }
        }


        private void showParsedClob()
        {
            // Same guard and ClobId rule as showClob; only the operation started differs.
            if (SelectedDocumentOutputESIDs != null && SelectedDocumentOutputESIDs.Count > 0 && ((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs.Count > 0)
            {
                try
                {
                    QUARATOR.Core.RNamedNullableValueListBase parameters = null;
                    if (((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs[0].ClobId > 0)
                    {
                        parameters = new QUARATOR.Core.RNamedNullableValueList();
                        QUARATOR.Core.RNamedNullableValue clobParameter = new QUARATOR.Core.RNamedNullableValue("ClobId", new QUARATOR.Core.NumberWrapper(((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs[0].ClobId));
                        parameters.Add(clobParameter);
                    }
                    StartChildOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.ShowParsedClob, null, parameters);
                }
                catch (QUARATOR.Common.RGeneralException ex)
                {
                    this.ShowErrors(ex.ErrorCollection);
                }
                catch (Exception ex)
                {
                    this.ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Creates a new outgoing ESID with fixed type values and the selected document's ID as
        /// text, saves it in its own transaction, then starts the export. SaveESID reports its
        /// errors instead of rethrowing, so the export starts even if the save failed.
        /// </summary>
        private void ExportSystemESID()
        {
            OutcomingESID esid = new OutcomingESID();
            esid.New = true;
            esid.TypeID = 10053;
            esid.TypeCode = 2;
            esid.MessageTypeNumber = 243;
            esid.AdditionalInfoString = SelectedDocument.ID.ToString();
            SaveESID(esid);
            exportESIDWithoutPocketESID();
        }

        /// <summary>
        /// The message text is saved first because its stored file ID becomes the ESID's TypeCode;
        /// the receiver BIK is sent as the additional info.
        /// </summary>
        protected void exportFreeMessage()
        {
            OutcomingESID esid = new OutcomingESID();
            esid.New = true;
            esid.TypeID = 10053;
            esid.TypeCode = SaveMesText();
            esid.MessageTypeNumber = 501;
            esid.AdditionalInfoString = this.DocExportQueryReceiverBIK.ToString();
            SaveESID(esid);

            exportESIDWithoutPocketESID();
        }

        /// <summary>
        /// Saves DocExportText as a plain-coded file object owned by the script's bank operation
        /// and returns its ID. On failure the transaction is rolled back and the errors are shown,
        /// and clob.ID is returned regardless.
        /// </summary>
        private Decimal SaveMesText()
        {
            QUARATOR.Business.Core.RFileObject clob = new QUARATOR.Business.Core.RFileObject();
            clob.New = true;
            clob.Body = new QUARATOR.Common.RLargeStringObject();
            // Encoding.ASCII replaces every character outside ASCII with '?', so text in other
            // scripts is stored as question marks.
            clob.FileBodyBytes = System.Text.Encoding.ASCII.GetBytes(DocExportText);
            clob.CurrentOwner = ScriptState.BankOperation as QUARATOR.BankOperation.RBankOperation;
            clob.TypeID = 128;
            clob.Name = "Пусто";
            clob.DataCoding = QUARATOR.Business.Core.RFileObject.RFileDataCoding.Plaine;
            QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);
                clob.Save(provider);
                provider.Commit();
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                provider.Rollback();
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                provider.Rollback();
                QUARATOR.Common.RGeneralException wrapped = new QUARATOR.Common.RGeneralException(String.Empty, ex);
                ShowErrors(wrapped.ErrorCollection);
            }
            return clob.ID;
        }

        /// <summary>
        /// Uses a provider of its own and a transaction tied to ScriptState. Errors are rolled back
        /// and shown, not rethrown, so callers always continue to their next step.
        /// </summary>
        private void SaveESID(RBaseED esid)
        {
            QUARATOR.Common.IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);
                esid.Save(provider);
                provider.Commit();
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                provider.Rollback();
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                provider.Rollback();
                QUARATOR.Common.RGeneralException wrapped = new QUARATOR.Common.RGeneralException(String.Empty, ex);
                ShowErrors(wrapped.ErrorCollection);
            }
        }

        private void exportESIDWithoutPocketESID()
        {
            try
            {
                // Starts the export operation with no primary object and no parameters.
                StartChildOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.EXPORT_One_UFEBM_ESID, null, null);
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        protected void showFreeFormMessage()
        {
            IsFreeMesFormOpen = true;
        }

        protected void closeFreeFormMessage()
        {
            IsFreeMesFormOpen = false;
        }

        private void returnPayDocument()
        {
            try
            {
                // StartChildrenOperation already catches its own errors, so these handlers mainly
                // catch failures in reading SelectedDocument, such as a null selection.
                StartChildrenOperation(21783, SelectedDocument.ID, SelectedDocument.TypeID, null);
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void createBankOrder()
        {
            try
            {
                // Same pattern as returnPayDocument, with operation 21790 started on the selected
                // document.
                StartChildrenOperation(21790, SelectedDocument.ID, SelectedDocument.TypeID, null);
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        protected override ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> GetBusinessObjectTransitionsContextMenuItems()
        {
            // Of the base items, only the first one whose transition is named "Просмотр" is kept;
            // every other base item is discarded.
            ObservableCollection<QUARATOR.ViewModel.Core.IViewModelMenuItem> menuItems = base.GetBusinessObjectTransitionsContextMenuItems();
            var defaultMenuItem = menuItems.FirstOrDefault(cur => cur.ItemCommandParameter is RExecuteTransitionParameter && (cur.ItemCommandParameter as RExecuteTransitionParameter).TransitionName == "Просмотр");

            menuItems.Clear();
            if (defaultMenuItem != null)
                menuItems.Add(defaultMenuItem);

            // When exactly one selected object has type 743 or 772, the menu stays at that single
            // view item. Two selected objects of those types give a false result and produce the
            // full menu.
            bool isESID = m_SelectedObjectsForContextMenu.Count == 1 && ((m_SelectedObjectsForContextMenu[0].TypeID == 743 || m_SelectedObjectsForContextMenu[0].TypeID == 772));
            if (!isESID)
            {
                RBaseVisualViewModelTreeItem separator = new RBaseVisualViewModelTreeItem();
                separator.Separator = true;
                menuItems.Add(separator);

                // Uses the same condition as showClob: if the first ESID entry already holds
                // ESIDs, the two viewing items are offered. Otherwise a clarification request can
                // be exported.
                if (SelectedDocumentOutputESIDs != null && SelectedDocumentOutputESIDs.Count > 0 && ((RBaseED)SelectedDocumentOutputESIDs[0]).ESIDs.Count > 0)
                {


                    RBaseVisualViewModelTreeItem showClobCommand = new RBaseVisualViewModelTreeItem();
                    showClobCommand.Header = "Просмотр  XML сообщения c уточнением реквизитов";
                    showClobCommand.ItemCommand = ShowClobCommand;
                    menuItems.Add(showClobCommand);

                    RBaseVisualViewModelTreeItem showParsedClob = new RBaseVisualViewModelTreeItem();
                    showParsedClob.Header = "Просмотр сообщения с уточнением реквизитов";
                    showParsedClob.ItemCommand = ShowParsedClobCommand;
                    menuItems.Add(showParsedClob);

                }
                else
                {
                    RBaseVisualViewModelTreeItem clobCommand = new RBaseVisualViewModelTreeItem();
                    clobCommand.Header = "Уточнить реквизиты получателя";
                    clobCommand.ItemCommand = ExportSystemESIDCommand;
                    menuItems.Add(clobCommand);



                }

                // Offered whenever the full menu is built, even with no selected document.
                RBaseVisualViewModelTreeItem freeMesFormOpen = new RBaseVisualViewModelTreeItem();
                freeMesFormOpen.Header = "Посылка произвольного сообщения";
                freeMesFormOpen.ItemCommand = ShowFreeFormMessageCommand;
                menuItems.Add(freeMesFormOpen);

                // Write-off items appear only for a selected document with no linked remittance.
                if (SelectedDocument != null && SelectedDocument.LinkedRemittance == null)
                {

                    RBaseVisualViewModelTreeItem returnPayDoc = new RBaseVisualViewModelTreeItem();
                    returnPayDoc.Header = "Списать документ плательщику";
                    returnPayDoc.ItemCommand = ReturnPayDocumentCommand;
                    menuItems.Add(returnPayDoc);


                    RBaseVisualViewModelTreeItem createBankOrder = new RBaseVisualViewModelTreeItem();
                    createBankOrder.Header = "Списать документ получателю";
                    createBankOrder.ItemCommand = CreateBankOrderCommand;
                    menuItems.Add(createBankOrder);

                }
            }
            return menuItems;
        }

        protected override void ContextMenuOnEvent(IEvent e)
        {
            // ESID changes reload only the ESID data, while changes to objects of types 743 and
            // 772 reload the whole document list.
            if (e.EventType == QUARATOR.Core.Event.REventType.ObjectModified)
            {
                if (e.ObjectTypeID == 10050)
                {
                    if (SelectedDocumentOutputESIDs != null && SelectedDocumentOutputESIDs.Count > 0)
                    {
                        ((RBaseED) SelectedDocumentOutputESIDs[0]).ESIDs.Load();
                    }
                }else if (e.ObjectTypeID == 10053)  //То есть на входящем документе добавили
                {                                   //ещё один исходящий (изменили)
                    // Skipped while no document's ESID list is loaded yet.
                    if (SelectedDocumentOutputESIDs != null)
                        SelectedDocumentOutputESIDs.Load();
                }else if (e.ObjectTypeID == 743 || e.ObjectTypeID == 772)
                {
                    // Keeps the old selection so it can be matched by ID after the reload replaces
                    // the items.
                    RObscureSummCreditDocument rem = SelectedDocument;
                    CreditDocuments.Load();

                    // Load changes the same instance in place, so assigning it back is what raises
                    // the change notification for bound views.
                    CreditDocuments = CreditDocuments;
                    // Becomes null if the document is no longer on the account, or if nothing was
                    // selected.
                    SelectedDocument = CreditDocuments.FirstOrDefault(cur => rem != null && cur.ID == rem.ID);

                }


            }
            else if (e.EventType == QUARATOR.Core.Event.REventType.ObjectAdded)
            {
                // Added objects of this type reload the list but do not reselect a document,
                // unlike the modified-object branch.
                if (e.ObjectTypeID == 10054)
                {
                    CreditDocuments.Load();
                }
            }
        }


        /// <summary>
        /// Wraps one draft document that carries the primary object's ID and base type, then starts
        /// the bank operation. Returns true only if StartBankOperation returns without throwing; on
        /// an error it shows the errors and returns false.
        /// </summary>
        protected bool StartChildrenOperation(decimal operationID, decimal primaryObjectID, long primaryObjectTypeID, QUARATOR.Core.RNamedNullableValueListBase parameters)
        {
            bool operationStarted = false;
            try
            {

                List<IDraftOperationDocument> draftOperationDocuments = new List<IDraftOperationDocument>(); ;

                QUARATOR.BankOperation.RDraftOperationDocument draftOperationDocument = new QUARATOR.BankOperation.RDraftOperationDocument();
                draftOperationDocument.PrimaryObjectID = primaryObjectID;
                draftOperationDocument.PrimaryObjectBaseTypeID = primaryObjectTypeID;

                draftOperationDocuments.Add(draftOperationDocument);

                this.OperationEngineHelper.StartBankOperation(operationID, draftOperationDocuments, parameters);
                operationStarted = true;

            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
            }

            return operationStarted;
        }

        private void showImportObscureSumsQueries()
        {
            try
            {
                // Starts the import operation with no primary object or parameters, so the import
                // does not depend on the current selection.
                StartChildOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName.UFEBM_IMPORT_OBSCURE_ACC_QUERIES, null, null);
            }
            catch (QUARATOR.Common.RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new QUARATOR.Common.RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void refreshCreditDocList()
        {
            // Reloads the cached collection in place without raising a property change, and
            // SelectedDocument keeps pointing at the previously chosen object.
            CreditDocuments.Load();
        }

        #endregion
    }
}
