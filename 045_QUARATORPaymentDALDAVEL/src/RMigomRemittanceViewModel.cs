/*
 * View model for one editable phase of a Migom remittance operation, driving a form through
 * bindings and commands. In mode 1 the constructor fills the client and purpose of the lazily
 * loaded remittance. The user then picks the document, cash symbol and currency, and the calculate
 * command validates the form, saves the remittance and builds accounting transactions inside a
 * save-provider transaction. If that fails and the error form agrees, a second attempt ignores
 * warnings. OK is enabled only once transactions exist, and is refused while the remittance is
 * changed; closing without OK removes the transactions and records USER_CANCEL. In mode 2 the
 * break command terminates the activity and the close records USER_BREAK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Service;


namespace QUARATOR.Payment.DALDAVEL
{
    /// <summary>
    /// Most properties are lazy caches filled on first read from ScriptState or the remittance, so
    /// the order of first reads matters. Setters that write through to the remittance keep the form
    /// and the business object in step.
    /// </summary>
    public class RMigomRemittanceViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Type identifiers compared with Remittance.TypeID to choose between the sending and the
        /// paying branch throughout the class.
        /// </summary>
        private const long SendMigomRemittanceTypeID = 628;
        private const long PayMigomRemittanceTypeID = 626;
        /// <summary>
        /// Only used in Remittance: a primary object of this type is loaded as
        /// SendMigomRemittanceTypeID.
        /// </summary>
        private const long SendMigomRemittanceAsDraftTypeID = 200;
        /// <summary>
        /// Type identifier that filters the department's resources in AccessibleCurrencies.
        /// </summary>
        private const long CurrencyClassID = 203;

        /// <summary>
        /// Set only in OnOkCommand, after the unchanged-remittance check; OnClose reads it to
        /// decide between rollback/cancel and a normal close.
        /// </summary>
        private bool bOkPressed = false;
        private bool bCloseClick = false;
        /// <summary>
        /// Set by btnBreak_Click; in mode 2 OnClose reports USER_BREAK only when it is true.
        /// </summary>
        private bool bBreakClick = false;

        #region команды

        private ICommand objCalcCommand;
        private ICommand objBreakCommand;

        #endregion

        private decimal? nClientIdByOperation = null;
        /// <summary>
        /// Mode 1 is the registration phase handled by the constructor and OnClose; mode 2 is what
        /// IsInspectorPhase reports.
        /// </summary>
        private Int32 nWorkRegimeID = 0;
        private RMigomRemittance objRemit;
        private RAnyService objProviderService;
        private RHistoricalClientIdentDoc objSelectedDocument;
        private List<IAssignment> objAssigmentCollection;
        /// <summary>
        /// Nullable so the activity flag is read once and then reused.
        /// </summary>
        private bool? bIsBankCalculateClientFee = null;
        private IAssignment objSelectedAssignment;
        private ICurrency objPayingInCurrency;
        private ICashSymbol objCashSymbol;
        /// <summary>
        /// Wraps objAccountingTransactionCollection; the collection setter sets it back to null so
        /// the next read builds a view over the new collection.
        /// </summary>
        private RCollectionView objAccountingTransactions;
        private RAccountingTransactionCollection objAccountingTransactionCollection;
        private Int32 nTabSelectedIndex;
        /// <summary>
        /// Backing field of IsCalculated; true means transactions exist for the remittance, which
        /// enables OK.
        /// </summary>
        private Boolean bCalculated = false;

        private RCurrencyCollection objAccessibleCurrenciesView;
        private RAccountingSumOrFactorCollection objAccountingSumOrFactorCollection;
        private ICashSymbolCollection objCashSymbols;


        public RMigomRemittanceViewModel(QUARATOR.Activity.Core.IActivity activity, Int32 p_nWorkRegimeID, decimal? p_nClientIdByOperation)
            : base(activity)
        {
            // Goes through the IsCalculated setter, so a change notification is raised even at
            // construction.
            IsCalculated = bOkPressed = false;

            // These two must be assigned before the branch below reads them; the first read of
            // Remittance below also triggers its lazy load.
            WorkRegimeID = p_nWorkRegimeID;
            ClientIdByOperation = p_nClientIdByOperation;

            // Only mode 1 prepares the remittance; other modes leave it as loaded.
            if (WorkRegimeID == 1)//phase registration           
            {
                // With a client id, a sending remittance gets that client as payer and
                // source-document client; a paying one gets it only as source-document client, and
                // both copy its full address. Other type ids touch nothing. Without an id, the
                // source-document client is taken from the payer for sending, else from the
                // recipient.
                if (ClientIdByOperation != null)
                {
                    if (Remittance.TypeID == SendMigomRemittanceTypeID)
                    {
                        ((RServerMigomRemittance)Remittance).Payer.Client = RHistoricalClient.GetHistoricalClient((decimal)ClientIdByOperation);
                        Remittance.ClientSourceDoc.Client = ((RServerMigomRemittance)Remittance).Payer.Client;
                        Remittance.ClientSourceDoc.PayerAddress = Remittance.ClientSourceDoc.Client.GetRClientFullAddress();
                    }
                    else if (Remittance.TypeID == PayMigomRemittanceTypeID)
                    {
                        Remittance.ClientSourceDoc.Client = RHistoricalClient.GetHistoricalClient((decimal)ClientIdByOperation);
                        Remittance.ClientSourceDoc.PayerAddress = Remittance.ClientSourceDoc.Client.GetRClientFullAddress();
                    }
                }
                else
                    ((QUARATOR.Business.Payment.RBaseOnlineRemittance)Remittance).ClientSourceDoc.Client = Remittance.TypeID == SendMigomRemittanceTypeID ? ((RServerMigomRemittance)Remittance).Payer.Client : ((RServerMigomRemittance)Remittance).Recipient.Client;

                // With no description, the first assignment of the first bank operation document
                // is chosen only if it is marked IsDefault, interpreted for the operation date.
                // Otherwise the existing description is matched against AssigmentCollection by
                // Value: the first match wins, and no match leaves SelectedAssignment null. Either
                // assignment also rebuilds the cash symbols.
                if (String.IsNullOrEmpty(Remittance.Description))
                {
                    if (ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection.Count > 0 && ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection[0].IsDefault)
                        SelectedAssignment = ScriptState.BankOperation.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection[0].Interpret(ScriptState.BankOperation.OperDate, new Dictionary<String, String>());
                }
                else
                    foreach (IAssignment objElement in AssigmentCollection)
                        if (objElement.Value == Remittance.Description)
                        {
                            SelectedAssignment = objElement;
                            break;
                        }
            }

        }

        /// <summary>
        /// Runs when the form closes. It turns an unconfirmed close into a script error, so the
        /// operation does not continue as if accepted.
        /// </summary>
        protected override void OnClose()
        {
            if (WorkRegimeID == 1)
            {
                RErrorCollection objRC = new RErrorCollection();

                // Calculated but not confirmed: transactions are removed with a provider of its
                // own. Rollback errors are shown and appended to ScriptState.ErrorCollection, and
                // USER_CANCEL is added only when the rollback succeeded. Not calculated and not
                // confirmed adds USER_CANCEL directly.
                if ((IsCalculated) && (!bOkPressed))
                {
                    using (IRSaveProvider objPrv = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        objRC = RollBackAccountingTransaction(objPrv);
                        if (objRC.Count() > 0)
                        {
                            REnvironment.Current.ValidateResultForm.ShowErrors(objRC);
                            ScriptState.ErrorCollection.AddRange(objRC);
                        }
                    }

                    if (objRC.Count() == 0)
                        ScriptState.AddError("USER_CANCEL", "");
                }
                else if (!bOkPressed)
                    ScriptState.AddError("USER_CANCEL", "");
            }
            else if ((WorkRegimeID == 2) && (bBreakClick))
                ScriptState.AddError("USER_BREAK", "");

            base.OnClose();
        }

        #region Команды биндинга

        /// <summary>
        /// команда расчет для кнопки
        /// </summary>
        public ICommand CalcCommand
        {
            // Created on first read and cached, so the bound button always gets the same command
            // instance.
            get
            {
                if (objCalcCommand == null)
                {
                    objCalcCommand = new QUARATOR.Core.RDelegateCommand(btnCalc_Click);
                }
                return objCalcCommand;
            }
        }

        /// <summary>
        /// команда прервать для кнопки
        /// </summary>
        public ICommand BreakCommand
        {
            // Same single cached instance pattern as CalcCommand.
            get
            {
                if (objBreakCommand == null)
                {
                    objBreakCommand = new QUARATOR.Core.RDelegateCommand(btnBreak_Click);
                }
                return objBreakCommand;
            }
        }

        #endregion

        #region Свойства для биндинга

        /// <summary>
        /// идентификатор клиента, по которому совершается операция
        /// </summary>
        public decimal? ClientIdByOperation
        {
            get { return nClientIdByOperation; }
            set { nClientIdByOperation = value; }
        }


        /// <summary>
        /// вырабатывает выбраннфй подразделение пользователя
        /// </summary>
        public RDepartment Department
        {
            // Cast with as, so a department of another type yields null, which
            // AccessibleCurrencies would then dereference.
            get { return REnvironment.Current.Department as RDepartment; }
        }

        /// <summary>
        /// режим работы
        /// </summary>
        public Int32 WorkRegimeID
        {
            get { return nWorkRegimeID; }
            set { nWorkRegimeID = value; }
        }

        /// <summary>
        /// денежный перевод
        /// </summary>
        public RMigomRemittance Remittance
        {
            // Built from the first operation document's primary object id on first read, cast with
            // as and loaded once; later reads return the same instance, whose Changed flag
            // btnCalc_Click and OnOkCommand check.
            get
            {
                if (objRemit == null)
                {
                    // A draft primary type is asked for as the sending type, so the factory builds
                    // a sending remittance for drafts as well.
                    objRemit = (RBusinessObjectFactory.Current.GetObject(ScriptState.OperationDocuments[0].PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID == SendMigomRemittanceAsDraftTypeID ? SendMigomRemittanceTypeID : ScriptState.OperationDocuments[0].PrimaryObjectTypeID)) as RMigomRemittance;
                    objRemit.Load();
                }
                return objRemit;

            }
        }

        /// <summary>
        /// валюта обслуживания
        /// </summary>
        public RCurrencyCollection ServicingCurrency
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        /// <summary>
        /// поставщик услуг
        /// </summary>
        public RAnyService ProviderService
        {
            // Looked up by the remittance type id on first read unless the setter supplied a value
            // first.
            get
            {
                if (objProviderService == null)
                    objProviderService = RAnyService.GetProviderServiceByMeta(Remittance.TypeID);
                return objProviderService;
            }
            set { objProviderService = value; }
        }

        /// <summary>
        /// выбранный документ, предъявленный плательщиком
        /// </summary>
        public RHistoricalClientIdentDoc SelectedDocument
        {
            // Looked up in the payer client's identity documents for sending, or in the
            // source-document client's for paying; other types stay null. A null result is not
            // cached, so the lookup is retried on the next read.
            get
            {
                if (objSelectedDocument == null && Remittance.ClientSourceDoc != null)
                    if (Remittance.TypeID == SendMigomRemittanceTypeID)
                        objSelectedDocument = ((RServerMigomRemittance)Remittance).Payer.Client.IdentDocs.Find(Remittance.ClientSourceDoc.SelectedClientIdentDoc);
                    else if (Remittance.TypeID == PayMigomRemittanceTypeID)
                        objSelectedDocument = Remittance.ClientSourceDoc.Client.IdentDocs.Find(Remittance.ClientSourceDoc.SelectedClientIdentDoc);
                return objSelectedDocument;
            }
            set
            {
                objSelectedDocument = value;
                // Writes through the backing field, so Remittance must already have been read
                // once; the getter's lookup and the mode-1 constructor both do so.
                objRemit.ClientSourceDoc.SelectedClientIdentDoc = objSelectedDocument;
                RaisePropertyChanged("SelectedDocument");
            }
        }

        /// <summary>
        /// коллекция назначений перевода
        /// </summary>
        public List<IAssignment> AssigmentCollection
        {
            get
            {
                // Interpreted once against ScriptState.ODDT with an empty substitution dictionary,
                // then cached for the life of the view model.
                if (objAssigmentCollection == null)
                    objAssigmentCollection = ScriptState.OperationDocuments[0].TypicalOperationDocument.AssignmentCollection.Interpret(ScriptState.ODDT, new Dictionary<string, string>());
                return objAssigmentCollection;

            }
        }

        /// <summary>
        /// вычисляется ли размер комиссии за услуги по технологии провайдера
        /// </summary>
        public bool IsBankCalculateClientFee
        {
            get
            {
                // Read from the owning activity, which must be an RMigomRemittanceActivity or the
                // cast throws.
                if (bIsBankCalculateClientFee == null)
                    bIsBankCalculateClientFee = ((QUARATOR.Payment.DALDAVEL.Activities.RMigomRemittanceActivity)Activity).IsProviderFeeCalculating;
                return bIsBankCalculateClientFee.Value;
            }
        }

        /// <summary>
        /// выбранное назначение перевода
        /// </summary>
        public IAssignment SelectedAssignment
        {
            // Setting this drives the remittance purpose and, for sending, the list of allowed
            // cash symbols.
            get { return objSelectedAssignment; }
            set
            {
                objSelectedAssignment = value;
                // A null assignment stores an empty description, which ValidateForm then rejects.
                if (objSelectedAssignment != null)
                {
                    Remittance.Description = objSelectedAssignment.Value;
                }
                else
                    Remittance.Description = String.Empty;

                #region Формирование коллекции кассовых символов

                // Only sending remittances filter cash symbols. The service supplies symbols for
                // the assignment and the payer's point of service, and only those whose code also
                // exists in the typical operation document are kept. Example: service returns
                // codes A and B, the typical document has only B, so CashSymbols becomes {B} and a
                // chosen A is cleared.
                if (Remittance.TypeID == SendMigomRemittanceTypeID)
                {
                    RCashSymbolCollection objCashSymbolCollection = new RCashSymbolCollection();

                    using (IRSaveProvider objPrv = REnvironment.Current.SaveProviderPool.GetProvider())
                    {

                        RGetAvailableCashSymbolsByDescroptionService objRACSService = new RGetAvailableCashSymbolsByDescroptionService("Migom", RAnyService.GetProviderServiceByMeta(Remittance.TypeID),
                            ((RServerMigomRemittance)Remittance).Payer.PointOfService, objSelectedAssignment);

                        ICashSymbolCollection objCashSymbols = new RCashSymbolCollection();
                        RCashSymbolCollection objRCashSymbolCollection = new RCashSymbolCollection();

                        objRCashSymbolCollection.Adapter = objRACSService;
                        objRCashSymbolCollection.Load();

                        foreach (RCashSymbol objCS in objRCashSymbolCollection)
                        {
                            // Find by code returns a collection; an empty one means the typical
                            // document does not offer this symbol.
                            objCashSymbols = TypicalOperationDocument.CashSymbolCollection.Find(objCS.Code);
                            if (objCashSymbols.Count > 0)
                                objCashSymbolCollection.Add(objCS);
                        }

                        // Goes through the CashSymbols setter so a current cash symbol missing
                        // from the new list is cleared.
                        CashSymbols = objCashSymbolCollection;
                    }
                }
                #endregion

                RaisePropertyChanged("SelectedAssignment");
            }
        }


        /// <summary>
        /// валюта внесения
        /// </summary>
        public ICurrency PayingInCurrency
        {
            // Raises no notification; ValidateForm requires a non-null currency with a non-zero ID
            // for sending remittances.
            get { return objPayingInCurrency; }
            set { objPayingInCurrency = value; }
        }

        /// <summary>
        /// типовая операция
        /// </summary>
        public RTypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                // Cast with as from the first operation document; callers dereference it without a
                // null check.
                return this.ScriptState.OperationDocuments[0].TypicalOperationDocument as RTypicalOperationDocument;
            }
        }

        /// <summary>
        /// кассовый символ
        /// </summary>
        public ICashSymbol CashSymbol
        {
            get
            {
                // The first read prefers the symbol already on the source document and falls back
                // to the typical document's default. A null result is retried on the next read.
                if (objCashSymbol == null)
                {
                    if (Remittance.ClientSourceDoc.CashSymbol == null)
                        objCashSymbol = TypicalOperationDocument.CashSymbolCollection.Find(TypicalOperationDocument.DefaultCashSymbol, null);
                    else
                        objCashSymbol = Remittance.ClientSourceDoc.CashSymbol;
                }
                return objCashSymbol;
            }
            set
            {
                objCashSymbol = value;
                // Both branches store objCashSymbol, so clearing the property also clears the
                // remittance's cash symbol.
                if (objCashSymbol != null)
                {
                    Remittance.ClientSourceDoc.CashSymbol = objCashSymbol;
                }
                else
                    Remittance.ClientSourceDoc.CashSymbol = null;

                RaisePropertyChanged("CashSymbol");
            }
        }


        /// <summary>
        /// определяет фазу инспектора
        /// </summary>
        public bool IsInspectorPhase
        {
            get
            {
                // Mode 2 is reported as the inspector phase; any other mode is not.
                if (WorkRegimeID == 2)
                    return true;
                else
                    return false;
            }
        }


        /// <summary>
        /// проводки финансовой транзакции перевода
        /// </summary>
        public RCollectionView AccountingTransactions
        {
            get
            {
                // Built on demand over AccountingTransactionCollection, which may load
                // transactions from storage and set IsCalculated.
                if (objAccountingTransactions == null)
                    objAccountingTransactions = new RCollectionView(AccountingTransactionCollection);
                return objAccountingTransactions;
            }
        }

        /// <summary>
        /// Transactions of the remittance, loaded by its ID on first read. Assigning null after a
        /// failed calculation makes the next read reload from storage.
        /// </summary>
        private RAccountingTransactionCollection AccountingTransactionCollection
        {
            get
            {
                if (objAccountingTransactionCollection == null)
                {
                    objAccountingTransactionCollection = new RAccountingTransactionCollection();
                    objAccountingTransactionCollection.OperationDocumentID = Remittance.ID;
                    objAccountingTransactionCollection.Load();
                    // Existing transactions, for example when the operation is reopened after a
                    // calculation, mark the form as calculated and so enable OK.
                    if (objAccountingTransactionCollection.Count() > 0)
                        IsCalculated = true;
                }

                return objAccountingTransactionCollection;
            }
            set
            {
                objAccountingTransactionCollection = value;
                // The cached view is dropped so AccountingTransactions rebuilds it over the new
                // collection.
                objAccountingTransactions = null;
                RaisePropertyChanged("AccountingTransactionCollection");
                RaisePropertyChanged("AccountingTransactions");
            }
        }

        /// <summary>
        /// TabControl.SelectedIndex
        /// </summary>
        public Int32 TabSelectedIndex
        {
            get { return nTabSelectedIndex; }
            // btnCalc_Click sets this to 3 after calculating, which switches the bound tab
            // control.
            set
            {
                nTabSelectedIndex = value;
                RaisePropertyChanged("TabSelectedIndex");
            }
        }


        /// <summary>
        /// признак того, что расчет был произведен (существуют проводки)
        /// </summary>
        public bool IsCalculated
        {

            get { return bCalculated; }
            // Private so only loading, calculation and the constructor decide whether OK is
            // allowed.
            private set
            {
                bCalculated = value;
                RaisePropertyChanged("IsCalculated");
            }
        }

        /// <summary>
        /// коллекция доступных инспектору валют
        /// </summary>
        public RCurrencyCollection AccessibleCurrencies
        {
            get
            {
                if (objAccessibleCurrenciesView == null)
                {
                    // Department resources whose member type is CurrencyClassID are mapped to
                    // servicing currencies by member ID. With no such resource, the full servicing
                    // collection is used. The result is cached.
                    RObjectLinkCollection objRObjectLinkCollection = new RObjectLinkCollection(Department.Resources.Where(entry => entry.Member.TypeID == CurrencyClassID));
                    if (objRObjectLinkCollection.Count > 0)
                    {
                        RCurrencyCollection objRCurrencyCollection = new RCurrencyCollection();

                        foreach (RObjectLink objRObjectLink in objRObjectLinkCollection)
                            objRCurrencyCollection.Add(ServicingCurrency.Find(objRObjectLink.Member.ID));
                        objAccessibleCurrenciesView = objRCurrencyCollection;
                    }
                    else
                        objAccessibleCurrenciesView = ServicingCurrency;
                }
                return objAccessibleCurrenciesView;
            }
        }

        /// <summary>
        /// Показатели комиссий
        /// </summary>
        public RAccountingSumOrFactorCollection AccountingSumOrFactorCollection
        {
            get
            {
                // Never returns null: after a failed calculation sets it to null, the next read
                // yields a new empty collection.
                if (objAccountingSumOrFactorCollection == null)
                    objAccountingSumOrFactorCollection = new RAccountingSumOrFactorCollection();
                return objAccountingSumOrFactorCollection;
            }
            set
            {
                objAccountingSumOrFactorCollection = value;
                RaisePropertyChanged<RAccountingSumOrFactorCollection>(() => AccountingSumOrFactorCollection);
            }
        }


        #endregion

        #region Методы

        /// <summary>
        /// формирование проводок
        /// </summary>
        protected void MakeAccountingTransactions(IRSaveProvider pConnection, bool ignoreWarnings)
        {
            // Runs the accounting process for the first operation document and ScriptState.PHID.
            // Its two result collections are stored through their setters so bindings refresh. Any
            // exception is wrapped in RGeneralException, which the second calculation attempt
            // catches by type.
            RErrorCollection pObjRErrorCollectionErrors = new RErrorCollection();
            try
            {
                RAccountingProcessResult res = RAccountingProcess.MakeAccountingTransactions(pConnection, ScriptState.OperationDocuments[0], ScriptState.PHID, ignoreWarnings);
                AccountingTransactionCollection = res.AccountingTransactionCollection;
                AccountingSumOrFactorCollection = res.AccountingSumOrFactorCollection;
            }
            catch (Exception exc)
            {
                pObjRErrorCollectionErrors.Add(exc);
                throw new RGeneralException(pObjRErrorCollectionErrors);
            }
        }


        /// <summary>
        /// расчет и сохранение комиссии банка (если банк платит)
        /// </summary>
        protected void CalculateAndSaveBankPayerFee(IRSaveProvider pConnection)
        {
            // Only when the bank calculates the client fee. The fee is cleared first, then taken
            // from the PayerClientFeeSum entry only if it is marked for calculation and is a sum;
            // otherwise it stays null. Reads AccountingSumOrFactorCollection, so it must run after
            // MakeAccountingTransactions, as both calculation attempts do.
            if (IsBankCalculateClientFee)
            {
                ((RBaseClientSourceDoc)Remittance.ClientSourceDoc).OperationFeeSum = null;
                RAccountingSumOrFactor objFee = AccountingSumOrFactorCollection.GetStandardTypeSumOrFactor(RAccountingSumOrFactorStandardTypes.PayerClientFeeSum);
                if (objFee != null && objFee.IsForCalculation && objFee.IsSum)
                {
                    // With the bank calculating, this setter stores the value in the source
                    // document's OperationFeeSum.
                    PayerFeeAmount = objFee.Sum;
                }
                Remittance.IsSaveAlreadyCalled = false;//для того, что бы ушел в сохранение
                // Saved with NeedUserValidate false inside the caller's transaction.
                Remittance.NeedUserValidate = false;
                Remittance.Save(pConnection);
            }
        }

        /// <summary>
        /// откат транзакции
        /// </summary>
        private RErrorCollection RollBackAccountingTransaction(IRSaveProvider p_Connection)
        {
            // Removes the transactions in a transaction of its own. Only RDBSavedException is
            // caught: it is rolled back and its errors returned, while other exceptions propagate.
            // An empty result means success.
            RErrorCollection objRC = new RErrorCollection();
            try
            {
                p_Connection.BeginTransaction(ScriptState);
                RAccountingProcess.RemoveAccountingTransactions(p_Connection, ScriptState.OperationDocuments[0], ScriptState.PHID);
                p_Connection.Commit();
            }
            catch (RDBSavedException exc)
            {
                p_Connection.Rollback();
                objRC = exc.ErrorCollection;
            }
            return objRC;
        }


        /// <summary>
        /// валидация формы
        /// </summary>
        private void ValidateForm()
        {
            // Checks run in a fixed order and the first failure is thrown as RGeneralException,
            // which btnCalc_Click shows before touching storage.
            if (CashSymbol == null)
                throw new RGeneralException("Не выбран кассовый символ");

            if (Remittance.ClientSourceDoc != null)
                if (Remittance.ClientSourceDoc.SelectedClientIdentDoc == null || Remittance.ClientSourceDoc.SelectedClientIdentDoc.Type.ID == 0)
                    if (objRemit.TypeID == SendMigomRemittanceTypeID)
                        throw new RGeneralException("Не выбран документ, предъявленный плательщиком");
                    else
                        throw new RGeneralException("Не выбран документ, предъявленный получателем");

            // Compared with String.Empty, which is what SelectedAssignment stores when cleared.
            if (Remittance.Description == String.Empty)
                throw new RGeneralException("Не задано назначение перевода");

            // Sending needs a paying-in currency and the recipient's surname and first name. Other
            // types check those names on the source-document client, after trimming whitespace.
            if (objRemit.TypeID == SendMigomRemittanceTypeID)
            {
                if (PayingInCurrency == null || PayingInCurrency.ID == 0)
                    throw new RGeneralException("Не выбрана валюта внесения");
                if (((RServerMigomRemittance)Remittance).Recipient.Client.NAMF.Trim() == String.Empty)
                    throw new RGeneralException("Не задана фамилия получателя");
                if (((RServerMigomRemittance)Remittance).Recipient.Client.NAMI.Trim() == String.Empty)
                    throw new RGeneralException("Не задано имя получателя");
            }
            else
            {
                if (Remittance.ClientSourceDoc.Client.NAMF.Trim() == String.Empty)
                    throw new RGeneralException("Не задана фамилия получателя");
                if (Remittance.ClientSourceDoc.Client.NAMI.Trim() == String.Empty)
                    throw new RGeneralException("Не задано имя получателя");
            }
        }


        /// <summary>
        /// Defaults to the typical document's full collection; for sending remittances
        /// SelectedAssignment replaces it with the filtered list.
        /// </summary>
        public ICashSymbolCollection CashSymbols
        {
            get
            {
                if (objCashSymbols == null)
                    objCashSymbols = TypicalOperationDocument.CashSymbolCollection;
                return objCashSymbols;
            }
            private set
            {
                objCashSymbols = value;

                // The current symbol is kept only if its code is in the new collection; a null
                // collection or symbol also clears it. Reading CashSymbol here may first load its
                // default, which can then be cleared.
                if (objCashSymbols != null && CashSymbol != null)
                {
                    if (objCashSymbols.Find(CashSymbol.Code).Count == 0)
                        CashSymbol = null;
                }
                else
                    CashSymbol = null;

                RaisePropertyChanged("CashSymbols");

            }
        }




        /// <summary>
        /// возвращает или устанавливает сумму комиссии, удерживаемой из перевода
        /// </summary>
        public RSum PayerFeeAmount
        {
            // The fee lives in the source document's OperationFeeSum when the bank calculates it,
            // otherwise in the remittance's PayerFeeSum; get and set use the same choice.
            get
            {
                if (IsBankCalculateClientFee)
                    return ((RBaseClientSourceDoc)Remittance.ClientSourceDoc).OperationFeeSum;
                else
                    return Remittance.PayerFeeSum;

            }
            set
            {
                if (IsBankCalculateClientFee)
                    ((RBaseClientSourceDoc)Remittance.ClientSourceDoc).OperationFeeSum = value;
                else
                    Remittance.PayerFeeSum = value;

                RaisePropertyChanged<RSum>(() => PayerFeeAmount);
            }
        }

        #endregion

        #region События контрола

        protected override void OnCloseCommand()
        {
            // Errors are cleared before closing so OnClose starts from an empty
            // ScriptState.ErrorCollection and only adds its own.
            ScriptState.ErrorCollection.Clear();
            bCloseClick = true;
            base.OnCloseCommand();
        }

        /// <summary>
        /// Does the work only when the remittance changed or nothing is calculated yet; otherwise
        /// it just switches the tab.
        /// </summary>
        private void btnCalc_Click()
        {
            if (objRemit.Changed || IsCalculated == false)
            {
                try
                {
                    ValidateForm();
                }
                catch (RGeneralException exc)
                {
                    REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                    return;
                }

                bool isSaved = false;

                using (IRSaveProvider objPrv = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Transactions from an earlier calculation are removed first; if that fails,
                    // the errors are shown and nothing is saved.
                    if (IsCalculated)
                    {
                        RErrorCollection objRC;
                        objRC = RollBackAccountingTransaction(objPrv);
                        if (objRC.Count() > 0)
                        {
                            objPrv.Rollback();
                            REnvironment.Current.ValidateResultForm.ShowErrors(objRC);
                            return;
                        }
                    }
                    IsCalculated = false;//если будет ошибка, то надо пересчитать


                    //проверка на незаполненные поля и попытки составления проводок с игнорированием незаполненности

                    try
                    {
                        // First attempt: save, build transactions without ignoring warnings, store
                        // the fee and validate, each in its own try so all errors are gathered.
                        // Any error throws once so the whole transaction is undone.
                        RErrorCollection objErrorCollection = new RErrorCollection();

                        //1 попытка
                        objPrv.BeginTransaction(ScriptState);
                        try
                        {
                            objRemit.Save(objPrv);
                        }
                        catch (Exception exc)
                        {
                            objErrorCollection.Add(exc);
                        }

                        try
                        {
                            MakeAccountingTransactions(objPrv, false);
                            CalculateAndSaveBankPayerFee(objPrv);
                        }
                        catch (Exception exc)
                        {
                            objErrorCollection.Add(exc);
                        }

                        try
                        {
                            objRemit.Validate(objPrv);
                        }
                        catch (Exception exc)
                        {
                            objErrorCollection.Add(exc);
                        }

                        if (!objErrorCollection.IsEmpty)
                            throw new RGeneralException(objErrorCollection);

                        objPrv.Commit();

                    }
                    catch (Exception exc)
                    {
                        // On failure the transaction is rolled back and both collections are
                        // reset, so the form shows no stale transactions. ShowErrors's return
                        // value decides whether the second attempt runs.
                        RErrorCollection objErrorCollection = new RErrorCollection(exc);
                        if (objPrv.IsTransactionActive)
                            objPrv.Rollback();

                        AccountingTransactionCollection = null;
                        AccountingSumOrFactorCollection = null;

                        isSaved = REnvironment.Current.ValidateResultForm.ShowErrors(objErrorCollection);

                    }

                    // Second attempt in a new transaction, building transactions with warnings
                    // ignored. At each step an RGeneralException holding only warnings is passed
                    // over; any other error rolls back, is shown and returns with IsCalculated
                    // still false. Exceptions of other types are not caught here.
                    if (isSaved)
                    {
                        // надпопытка
                        try
                        {
                            objPrv.BeginTransaction(ScriptState);
                            objRemit.Save(objPrv);
                        }

                        catch (RGeneralException exc)
                        {
                            if (!exc.ErrorCollection.ContainsOnlyWarnings)
                            {
                                if (objPrv.IsTransactionActive)
                                    objPrv.Rollback();
                                isSaved = REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                                return;

                            }
                        }
                        try
                        {
                            MakeAccountingTransactions(objPrv, true);
                            CalculateAndSaveBankPayerFee(objPrv);
                        }
                        catch (RGeneralException exc)
                        {
                            if (!exc.ErrorCollection.ContainsOnlyWarnings)
                            {
                                if (objPrv.IsTransactionActive)
                                    objPrv.Rollback();
                                isSaved = REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                                return;

                            }
                        }

                        try
                        {
                            objPrv.Commit();
                        }
                        catch (RGeneralException exc)
                        {
                            if (!exc.ErrorCollection.ContainsOnlyWarnings)
                            {
                                if (objPrv.IsTransactionActive)
                                    objPrv.Rollback();
                                isSaved = REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                                return;
                            }

                        }
                    }
                }

                // Reading the property reloads from storage if it was reset, so IsCalculated
                // reflects what was actually committed.
                if (AccountingTransactionCollection != null && AccountingTransactionCollection.Count() > 0)
                    IsCalculated = true;
            }

            TabSelectedIndex = 3;
        }

        /// <summary>
        /// A changed remittance blocks OK until Calculate saves it again. bOkPressed is set before
        /// the base call so OnClose sees the confirmation.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (objRemit.Changed)
            {
                RErrorCollection objRC = new RErrorCollection();
                objRC.Add(new RError("SYS01", "Объект был изменен. Сначала проведите 'Расчет'"));
                REnvironment.Current.ValidateResultForm.ShowErrors(objRC);
                return;
            }
            bOkPressed = true;
            base.OnOkCommand();
        }

        /// <summary>
        /// OK is enabled exactly when IsCalculated is true.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            if (IsCalculated)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The flag is set before Terminate so that it is already true whenever OnClose reads it in
        /// mode 2.
        /// </summary>
        private void btnBreak_Click()
        {
            bBreakClick = true;
            this.Activity.Terminate();
        }


        #endregion



    }
}
