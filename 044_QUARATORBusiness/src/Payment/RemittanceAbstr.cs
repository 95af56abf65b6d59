/*
 * Builds the object model for external payment documents. Payer and recipient details are held in
 * two contractor objects, and many overridden base-class properties (INN, name, account, bank BIC,
 * loro account, bank ID, agreement) read and write through those contractors. Related objects
 * (accounts, department, users, budget extension, legal payment, accounting transactions) are
 * resolved lazily and cached. Setting an ID property clears the matching cache, so the next read
 * loads the object again. Saving first resolves the correspondent agreement, then saves the
 * document and its dependent objects in a fixed order. Two tree service adapters at the end pass a
 * document ID to validation services, and one of them turns returned error codes into an error
 * collection.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.ConfigAdapter;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Client;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Legal;
using QUARATOR.QueryAdapter;
using QUARATOR.Interface.Payment.OperationEngine.SpecialCommand.SpecialActionStatuses;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business._3DSecure;
using QUARATOR.Business;
using QUARATOR.Business.CreditCard;
using QUARATOR.Business.Payment.Service;
using QUARATOR.TypeManager;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Payment document whose counterpart details live in Payer and Recipient; subclasses add legal
    /// payments, bank-order setup and payment-request semantics.
    /// </summary>
    public class RBaseExternalPayment : RBaseValidatedRemittance
    {
        #region Fields

        /// <summary>
        /// Filled on first read of Payer or Recipient through StdGet, or replaced through their
        /// setters.
        /// </summary>
        private RCommonRemittanceContractor objPayer;
        private RCommonRemittanceContractor objRecipient;
        /// <summary>
        /// Account objects resolved from the account number strings; only the Debit and Credit
        /// setters replace them.
        /// </summary>
        private RAccount objPayerAccount;
        private RAccount objRecipientAccount;
        private IDepartment objDepartment;
        private IUser objCreator;
        private IUser objInspector;

        /// <summary>
        /// Accounting transactions linked to this document, read on first access.
        /// </summary>
        private RExternalPaymentTransactions m_Transactions;

        private RBaseExternalPaymentExtention objBudgetPayment;
        /// <summary>
        /// Backing value for TransferType, which is also exposed as an int through CANL.
        /// </summary>
        private PaymentType enumTransferType;
        #endregion //Fields

        #region Constructors

        public RBaseExternalPayment(decimal id, long type) : base(id, type)
        {
            Initialization();
        }
        
        public RBaseExternalPayment(decimal id) : base(id)
        {
            Initialization();
        }
        public RBaseExternalPayment()
        {
            Initialization();
        }
        private void Initialization()
        {
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Плательщик.
        /// </summary>
        public RCommonRemittanceContractor Payer
        {
            get
            {
                // CheckLoad runs before the cache test, as in the other lazy getters here. If
                // StdGet returns null, the field stays null and the next read tries again.
                CheckLoad();
                if (objPayer == null)
                {
                    objPayer = (RCommonRemittanceContractor)StdGet(objPayer, "Payer");
                }
                return objPayer;
            }
            set
            {
                objPayer = value;
                NotifyPropertyChanged("Payer");
            }
        }

        /// <summary>
        /// ИНН плательщика.
        /// </summary>
        public override string PayerINN
        {
            get
            {
                // There is no own storage here: reading or writing the INN goes through Payer and
                // can trigger its load.
                return Payer.INN;
            }
            set
            {
                Payer.INN = value;
            }
        }

        public override string PayerFIO
        {
            get
            {
                return Payer.Denomination;
            }
            set
            {
                // Written both to the base property and to the contractor, but the getter reads
                // only Payer.Denomination.
                base.PayerFIO = value;
                Payer.Denomination = value;
            }
        }

        protected override string DebitAccount
        {
            get
            {
                return base.DebitAccount;
            }
            set
            {
                // Keeps the base account string and Payer.Acc equal; the getter returns the base
                // value.
                base.DebitAccount = value;
                Payer.Acc = value;
                NotifyPropertyChanged("DebitAccount");
            }
        }

        /// <summary>
        /// Public access to the protected DebitAccount, including the synchronisation done by its
        /// setter.
        /// </summary>
        public string DebitAccountNumber
        {
            get { return DebitAccount; }
            set { DebitAccount = value; }
        }

        protected override string BankPayerBIC
        {
            get
            {
                return Payer.Bank.BIK;
            }
            set
            {
                Payer.Bank.BIK = value;
                // When a BIC is set on a bank that has no ID yet (0), the bank is replaced by the
                // one found for that BIC and marked New. A bank that already has an ID only gets
                // its BIK changed. The recipient BIC setter does no such lookup.
                if (!string.IsNullOrEmpty(objPayer.Bank.BIK) && objPayer.Bank.ID == 0)
                {
                    RBank bank = RBank.GetBankByBIK(objPayer.Bank.BIK) as RBank;
                    bank.New = true;
                    objPayer.Bank = bank;
                }
            }
        }

        protected override string BankPayerLoroAccount
        {
            get
            {
                return Payer.Bank.LoroAccount;
            }
            set
            {
                Payer.Bank.LoroAccount = value;
            }
        }

        protected override string BankPayerName
        {
            get
            {
                return Payer.Bank.Name;
            }
            set
            {
                Payer.Bank.Name = value;
            }
        }

        protected override decimal? PayerAgreeID
        {
            get
            {
                return Payer.AgreeID;
            }
            set
            {
                Payer.AgreeID = value;
            }
        }

        protected override decimal? BankPayerID
        {
            get
            {
                return Payer.Bank.ID;
            }
            set
            {
                // A null bank ID is stored as 0 on the contractor's bank.
                Payer.Bank.ID = value.HasValue ? value.Value : 0;
            }
        }

        public RAccount Debit
        {
            get
            {
                CheckLoad();
                // An empty account number leaves Debit null; otherwise the account is looked up
                // once by number and cached.
                if (objPayerAccount == null && DebitAccount.Length > 0)
                    objPayerAccount = RAccount.GetAccount(DebitAccount);
                return objPayerAccount;
            }
            set
            {
                objPayerAccount = value;
                // Only Payer.Acc follows the new account; base.DebitAccount, which DebitAccount
                // returns, is left as it was.
                if (value != null)
                    Payer.Acc = value.Name;
                else
                    Payer.Acc = string.Empty;
            }
        }

        protected override decimal? DACC
        {
            get
            {
                // When the stored value is null or not positive, falls back to the ID of the
                // resolved Debit account, or to 0 if there is none. For example, a null base value
                // with an empty account number gives 0.
                if (!(base.DACC > 0))
                    return Debit != null ? Debit.ID : 0;
                return base.DACC;
            }
            set
            {
                base.DACC = value;
            }
        }

        protected override long? DBST
        {
            get
            {
                // The payer agent's type ID, when an agent is present, takes precedence over the
                // stored base value.
                if (Payer.Agent != null)
                    return Payer.Agent.TypeID;
                return base.DBST;
            }
            set
            {
                base.DBST = value;
            }
        }

        /// <summary>
        /// Получатель.
        /// </summary>
        public RCommonRemittanceContractor Recipient
        {
            get
            {
                CheckLoad();
                if (objRecipient == null)
                {
                    objRecipient = (RCommonRemittanceContractor)StdGet(objRecipient, "Recipient");
                }
                return objRecipient;
            }
            set
            {
                objRecipient = value;
                NotifyPropertyChanged("Recipient");
            }
        }

        public override string RecipientFIO
        {
            get
            {
                return Recipient.Denomination;
            }
            set
            {
                Recipient.Denomination = value;
            }
        }

        public override string RecipientINN
        {
            get
            {
                return Recipient.INN;
            }
            set
            {
                Recipient.INN = value;
            }
        }

        protected override string CreditAccount
        {
            get
            {
                return base.CreditAccount;
            }
            set
            {
                base.CreditAccount = value;
                Recipient.Acc = value;
                NotifyPropertyChanged("CreditAccount");
            }
        }

        public string CreditAccountNumber
        {
            get { return CreditAccount; }
            set { CreditAccount = value; }
        }

        protected override string BankRecipientBIC
        {
            get
            {
                return Recipient.Bank.BIK;
            }
            set
            {
                Recipient.Bank.BIK = value;
            }
        }

        protected override string BankRecipientLoroAccount
        {
            get
            {
                return Recipient.Bank.LoroAccount;
            }
            set
            {
                Recipient.Bank.LoroAccount = value;
            }
        }

        protected override string BankRecipientName
        {
            get
            {
                return Recipient.Bank.Name;
            }
            set
            {
                Recipient.Bank.Name = value;
            }
        }

        protected override decimal? BankRecipientID
        {
            get
            {
                return Recipient.Bank.ID;
            }
            set
            {
                Recipient.Bank.ID = value.HasValue ? value.Value : 0;
            }
        }

        protected override RemittanceRecipientType RecipientType
        {
            get
            {
                // Recomputed from Recipient.Acc and written back on every read, so a value
                // assigned through the setter lasts only until the next read.
                Recipient.Type = CalculateTypeByAccount(Recipient.Acc);
                return Recipient.Type;
            }
            set
            {
                Recipient.Type = value;
            }
        }

        protected override decimal? RecipientAgreeID
        {
            get
            {
                return Recipient.AgreeID;
            }
            set
            {
                Recipient.AgreeID = value;
            }
        }

        public RAccount Credit
        {
            get
            {
                CheckLoad();
                // Same lookup-and-cache rule as Debit, applied to the recipient account.
                if (objRecipientAccount == null && CreditAccount.Length > 0)
                    objRecipientAccount = RAccount.GetAccount(CreditAccount);
                return objRecipientAccount;
            }
            set
            {
                objRecipientAccount = value;
                if (value != null)
                    Recipient.Acc = value.Name;
                else
                    Recipient.Acc = string.Empty;
            }
        }

        protected override decimal? CACC
        {
            get
            {
                // Same fallback as DACC, using the Credit account.
                if (!(base.CACC > 0))
                    return Credit != null ? Credit.ID : 0;
                return base.CACC;
            }
            set
            {
                base.CACC = value;
            }
        }

        public IDepartment Department
        {
            get
            {
                // Loaded through the factory by the base department ID and cached until
                // DepartmentID is set.
                if (objDepartment == null)
                    objDepartment = RBusinessObjectFactory.Current.GetObject(base.DepartmentID, typeof(IDepartment)) as IDepartment;
                return objDepartment;
            }
            set
            {
                objDepartment = value;
                // Requires a non-null department, because its ID is copied into the base value
                // here.
                base.DepartmentID = objDepartment.ID;
                NotifyPropertyChanged("Department");
            }
        }

        protected override decimal DepartmentID
        {
            get
            {
                // Reading the ID goes through Department, so it can trigger a factory load.
                return Department.ID;
            }
            set
            {
                // Links the department with the given ID; the next Department read loads it.
                base.DepartmentID = value;
                objDepartment = null;
                NotifyPropertyChanged("DepartmentID");
            }
        }

        public bool IsExternal
        {
            get
            {
                // True only when the payer's BIC equals the department bank's BIC and the
                // recipient's BIC differs. For example, payer at the department's bank and
                // recipient elsewhere gives true, while both at the department's bank gives false.
                return BankPayerBIC == Department.Bank.BIK && BankRecipientBIC != Department.Bank.BIK;
            }
        }

        public IUser Creator
        {
            get
            {
                if (objCreator == null)
                {
                    // Without a CreatorID, a new user object marked New is created and cached.
                    // Creator is therefore not null on that path, and CreatorID returns that new
                    // user's ID.
                    if (base.CreatorID.HasValue)
                        objCreator = RBusinessObjectFactory.Current.GetObject(base.CreatorID.Value, typeof(IUser)) as IUser;
                    else
                    {
                        objCreator = RBusinessObjectFactory.Current.CreateObject(typeof(IUser)) as IUser;
                        objCreator.New = true;
                    }
                }
                return objCreator;
            }
            set
            {
                objCreator = value;
                NotifyPropertyChanged("Creator");
            }
        }

        protected override decimal? CreatorID
        {
            get
            {
                // The ID comes from the Creator object, so reading it may load or create the user.
                if (Creator == null)
                    return null;
                return Creator.ID;
            }
            set
            {
                // Links the user with the given ID; the next Creator read loads it.
                base.CreatorID = value;
                objCreator = null;
                NotifyPropertyChanged("CreatorID");
            }
        }

        public IUser Inspector
        {
            get
            {
                CheckLoad();
                // Stays null when there is no InspectorID, unlike Creator, which creates a new
                // user.
                if (objInspector == null && base.InspectorID.HasValue)
                    objInspector = RBusinessObjectFactory.Current.GetObject(base.InspectorID.Value, typeof(IUser)) as IUser;
                return objInspector;
            }
            set
            {
                objInspector = value;
                NotifyPropertyChanged("Inspector");
            }
        }

        protected override decimal? InspectorID
        {
            get
            {
                if (Inspector == null)
                    return null;
                return Inspector.ID;
            }
            set
            {
                base.InspectorID = value;
                objInspector = null;
                NotifyPropertyChanged("InspectorID");
            }
        }

        public RBaseExternalPaymentExtention BudgetPayment
        {
            get
            {
                // Looked up by this document's ID and the Remittance source type, then linked back
                // to this payment.
                if (objBudgetPayment == null)
                {
                    objBudgetPayment = RBaseExternalPaymentExtention.GetBySEID(ID, RSpecialSourceDocPaymentTypes.Remittance);
                    objBudgetPayment.Payment = this;
                }
                return objBudgetPayment;
            }
            set
            {
                objBudgetPayment = value;
                NotifyPropertyChanged("BudgetPayment");
            }
        }

        public DateTime? SendToPayerDate
        {
            get
            {
                // Alias for EDDT.
                return EDDT;
            }
            set
            {
                EDDT = value;
                NotifyPropertyChanged("SendToPayerDate");
            }
        }

        [RLinkCollectionProperty("PaymentDocumentID", "ID")]
        public RExternalPaymentTransactions Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    CheckLoad();
                    // An unsaved document (ID 0 or less) gets an empty collection instead of a
                    // read. Saved documents read it through StdGet, with the attribute linking
                    // PaymentDocumentID to ID.
                    m_Transactions = ID > 0
                        ? (RExternalPaymentTransactions)StdGet(m_Transactions, "Transactions")
                        : new RExternalPaymentTransactions();
                }
                return m_Transactions;
            }
            set
            {
                m_Transactions = value;
            }
        }

        private int CANL
        {
            get
            {
                // Int view of TransferType. A negative value is clamped to 0, so -1 becomes the
                // PaymentType member with value 0.
                return (int)TransferType;
            }
            set
            {
                TransferType = (PaymentType)(value < 0 ? 0 : value);
            }
        }

        public PaymentType TransferType
        {
            get
            {
                return enumTransferType;
            }
            set
            {
                enumTransferType = value;
                NotifyPropertyChanged(() => TransferType);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Defaults to LegalPerson, which is also the result for null or numbers shorter than three
        /// characters. The three-character prefixes are checked first, then the five-character
        /// ones. For example, "40817…" misses every three-character test because it starts with
        /// "408", then matches "40817" and gives NaturalPerson.
        /// </summary>
        private RemittanceRecipientType CalculateTypeByAccount(string p_AccountNumber)
        {
            RemittanceRecipientType recipientType = RemittanceRecipientType.LegalPerson;
            if (p_AccountNumber != null && p_AccountNumber.Length >= 3)
            {
                string prefix = p_AccountNumber.Substring(0, 3);
                if (prefix == "401" || prefix == "402" || prefix == "403" || prefix == "404" || prefix == "405")
                    recipientType = RemittanceRecipientType.Budget;
                else if (prefix == "423" || prefix == "426")
                    recipientType = RemittanceRecipientType.NaturalPerson;
                else if (p_AccountNumber.Length >= 5)
                {
                    prefix = p_AccountNumber.Substring(0, 5);
                    if (prefix == "40817" || prefix == "40820")
                        recipientType = RemittanceRecipientType.NaturalPerson;
                }
            }
            return recipientType;
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The correspondent agreement is resolved from the direction and the sum currency,
            // using the same connection, and is set before base.VirtSave runs.
            RGetBankCoraccountAdapter coraccountAdapter = new RGetBankCoraccountAdapter();
            coraccountAdapter.DIRT = (int)Direction;
            coraccountAdapter.CURC = Sum.Currency.ID;
            coraccountAdapter.Execute(pConnection);
            BankCorrespondentAgreeID = coraccountAdapter.CorAccountID;
            base.VirtSave(pConnection);
            // Reading BudgetPayment loads the extension if it is not cached, so whenever the
            // lookup returns an object, the extension is saved after the document on every save.
            if (BudgetPayment != null)
            {
                BudgetPayment.Payment = this;
                BudgetPayment.Save(pConnection);
            }
        }

        #endregion Methods
    }


    /// <summary>
    /// Банковский ордер.
    /// </summary>
    public class RBankOrder : RBaseExternalPayment
    {
        #region Constructors
        /// <summary>
        /// Конструирует объект банковского ордера.
        /// </summary>
        /// <param name="id">Номер документа.</param>
        public RBankOrder(decimal id) : base(id) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RBankOrder() {}

        /// <summary>
        /// Инициализация объекта.
        /// </summary>
        /// <param name="p_objBankOperation">Операция.</param>
        /// <param name="p_objBankPayer">Банк плательщика.</param>
        /// <param name="p_objBankRecepient">Банк получателя.</param>
        /// <param name="p_objDepartment">Подразделение операции.</param>
        /// <param name="p_objUser">Операционист, создавший операцию.</param>
        public void Create(IBankOperation p_objBankOperation, RBank p_objBankPayer, RBank p_objBankRecepient, IDepartment p_objDepartment, IUser p_objUser)
        {
            // Copies dates, phase and typical document from the operation. Department and Creator
            // go through their setters, which also set the base IDs. The banks are set on the
            // contractors, which loads Payer and Recipient first.
            CreateDate = p_objBankOperation.CreateDate;
            PhaseID = p_objBankOperation.CurrentPhaseNumber;
            Date = p_objBankOperation.OperDate;
            AccountingTransactionDate = p_objBankOperation.OperDate;
            FHTP = p_objBankOperation.TypicalOperationDocumentID;
            Department = p_objDepartment;
            Creator = p_objUser;
            Payer.Bank = p_objBankPayer;
            Recipient.Bank = p_objBankRecepient;
            Order = 6;
            Direction = RemittanceDirection.Inside;
            TransferType = PaymentType.Electronic;
        }
        #endregion //Constructors
    }

    public class RBaseDebitCreditPayment : RBaseExternalPayment
    {
        #region Fields
        /// <summary>
        /// Cached legal payment, loaded or created on first read of LegalPayment.
        /// </summary>
        private RBaseProviderLegalPayment objLegalPayment;
        #endregion //Fields

        #region Constructors
        public RBaseDebitCreditPayment(decimal id)
            : base(id) 
        {
            Initialization();
        }
        public RBaseDebitCreditPayment()
        {
            Initialization();
        }
        private void Initialization()
        {
        }
        #endregion //Constructors

        #region Properties

        public RBaseProviderLegalPayment LegalPayment
        {
            get
            {
                CheckLoad();
                if (objLegalPayment == null)
                {
                    // An existing ID is loaded through the factory. Otherwise a new legal payment
                    // is created, marked New, and given a template requested from the factory with
                    // ID -1.
                    if (LegalPaymentID != null) 
                        objLegalPayment = RBusinessObjectFactory.Current.GetObject(LegalPaymentID.Value, typeof(RBaseProviderLegalPayment)) as RBaseProviderLegalPayment;
                    else 
                    {
                        objLegalPayment = new RBaseProviderLegalPayment();
                        objLegalPayment.New = true;
                        objLegalPayment.Template = RBusinessObjectFactory.Current.GetObject(-1, typeof(RTypicalLegalPaymentTemplate)) as RTypicalLegalPaymentTemplate;
                    }
                }
                return objLegalPayment;
            }
            set
            {
                objLegalPayment = value;
                if (value != null)
                    LegalPaymentID = value.ID;
                NotifyPropertyChanged("LegalPayment");
            }
        }
        
        public override string PayerKPP
        {
            get
            {
                return Payer.KPP;
            }
            set
            {
                Payer.KPP = value;
            }
        }

        public override string RecipientKPP
        {
            get
            {
                return Recipient.KPP;
            }
            set
            {
                Recipient.KPP = value;
            }
        }

        public override bool NeedToSave
        {
            get
            {
                // Reading this materialises LegalPayment, which creates a new one when no ID is
                // set.
                return base.NeedToSave || LegalPayment.NeedToSave;
            }
        }

        #endregion Properties

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection warnings = new RErrorCollection();
            // The legal payment is saved first so that its ID is in LegalPaymentID before the
            // document is saved. An exception carrying only warnings is collected, and any other
            // exception is rethrown.
            if (NeedToSave)
            {
                try
                {
                    LegalPayment.Save(pConnection);
                    LegalPaymentID = LegalPayment.ID;
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        warnings.AddRange(ex.ErrorCollection);
                    else
                        throw;
                }
            }
            // The document itself is saved only when it is new or changed; its warning-only
            // exceptions are collected in the same way.
            if (New || Changed)
            {
                try
                {
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException ex)
                {
                    if (ex.ErrorCollection.ContainsOnlyWarnings)
                        warnings.AddRange(ex.ErrorCollection);
                    else
                        throw;
                }
            }
            // Collected warnings are rethrown together after both saves. For example, if the legal
            // payment raises a warning and the base save succeeds, one RGeneralException holding
            // that warning is thrown after everything is saved.
            if (warnings.Count > 0)
                throw new RGeneralException(warnings);
        }
    }

    /// <summary>
    /// Оплата
    /// </summary>
    public class RDebitPayment : RBaseDebitCreditPayment
    {
        #region Constructors
        public RDebitPayment(decimal id) : base(id) 
        { 
            Initialization();
        }
        public RDebitPayment()
        {
            Initialization();
        }
        private void Initialization()
        {
        }
        #endregion //Constructors
    }

    /// <summary>
    /// Получение
    /// </summary>
    public class RCreditPayment : RBaseDebitCreditPayment
    {
        #region Constructors
        public RCreditPayment(decimal id) : base(id) 
        { 
            Initialization();
        }
        public RCreditPayment()
        {
            Initialization();
        }
        private void Initialization()
        {
        }
        #endregion //Constructors
    }


    /// <summary>
    /// Платежное требование
    /// </summary>
    public class RPayRequest : RBaseExternalPayment
    {
        #region Constructors
        public RPayRequest(decimal id) : base(id) 
        {
            Initialization();
        }
        public RPayRequest()
        {
            Initialization();
        }
        private void Initialization()
        {
            // Fixes this document's type to the payment-request type at construction.
            SetTypeID(RObjectStandardTypes.PayRequest);
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Срок акцепта (в днях, с даты подтверждения получателем средств о принятии Требования.
        /// </summary>
        public decimal? AcceptDays
        {
            // The acceptance period in days is stored in the SettlmentID field.
            get { return SettlmentID; }
            set { SettlmentID = value; }
        }
        #endregion
    }

    /// <summary>
    /// Reads accounting transactions for a document through the named service, passing
    /// PaymentDocumentID as p_nSEID.
    /// </summary>
    [RReadCollection("SOURCEDOC.GetFinDocForPrimaryDoc", Method = RReadMethod.BLCollection, AutoAddErrorParam=false, ColID="n29fdid")]
    public class RExternalPaymentTransactions
        : RObjectCollection<RAccountingTransaction>
    {
        #region Fields
        private decimal m_PaymentDocumentID;
        #endregion

        #region Constructors
        
        public RExternalPaymentTransactions()
        {            
            // 0 means no document; the constructor that takes a document ID overwrites it
            // afterwards.
            m_PaymentDocumentID = 0;
        }

        public RExternalPaymentTransactions(decimal paymentDocumentID)
            : this()
        {
            m_PaymentDocumentID = paymentDocumentID;
        }

        #endregion

        #region Properties

        /// <summary>
        /// ID платежа.
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public decimal PaymentDocumentID
        {
            get { return m_PaymentDocumentID; }
            set { m_PaymentDocumentID = value; }
        }

        #endregion
    }

    namespace Service
    {
        #region TreeService
        /// <summary>
        /// Синхронизация статусов документа между ядром и процессингом.
        /// </summary>
        [RServiceName("TREE.ValidOperServicePhase")]
        public class ROperPhaseUserValidationService : RExecServiceAdapter
        {
            #region Fields
            private IObject objOperationDocument;
            #endregion

            #region Constructors
            public ROperPhaseUserValidationService(IObject p_objOperationDocument)
            {
                objOperationDocument = p_objOperationDocument;
            }
            #endregion

            #region Properties
            [RNonServiceProperty]
            public IObject OperationDocument
            {
                get { return objOperationDocument; }
            }

            /// <summary>
            /// Идентификатор документа.
            /// </summary>
            [RServiceProperty("SEID")]
            public decimal? DocumentID
            {
                get
                {
                    // Sends null when no document was given.
                    if (objOperationDocument != null)
                        return objOperationDocument.ID;
                    else
                        return null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Sends the document ID, and receives error codes and their parameters through two
        /// InputOutput parameters of up to 32000 characters each.
        /// </summary>
        [RServiceName("TREE.ValidFinControl", AutoAddErrorParam = false)]
        public class RFinControlPhaseUserValidationService : RExecServiceAdapter
        {
            #region Fields
            private IDraftOperationDocument objOperationDocument;
            private IErrorCollection validationErrors;
            #endregion

            #region Constructors
            public RFinControlPhaseUserValidationService(IDraftOperationDocument p_objOperationDocument) : base()
            {
                objOperationDocument = p_objOperationDocument;
            }
            #endregion

            #region Properties
            [RNonServiceProperty]
            public IDraftOperationDocument OperationDocument
            {
                get { return objOperationDocument; }
            }

            /// <summary>
            /// Идентификатор документа.
            /// </summary>
            [RServiceProperty("SEID")]
            public decimal? DocumentID
            {
                get
                {
                    if (objOperationDocument != null) 
                        return objOperationDocument.ID;
                    else return null;
                }
            }

            /// <summary>
            /// Список кодов сообщений об ошибках
            /// </summary>
            [RServiceProperty("p_Error", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.VarChar, Size = 32000)]
            private string ErrorCodes { get; set; }

            /// <summary>
            /// Список параметров сообщений об ошибках
            /// </summary>
            [RServiceProperty("p_Error_Param", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.VarChar, Size = 32000)]
            public string ErrorParameters { get; set; }


            /// <summary>
            /// Коллекция ошибок, возвращенная процессингом
            /// </summary>
            [RNonServiceProperty]
            public IErrorCollection ValidationErrors
            {
                get
                {
                    // Built once and cached. Empty ErrorCodes give an empty collection, so reading
                    // this before the service has filled the codes caches an empty result.
                    if (validationErrors == null)
                    {
                        validationErrors = new RErrorCollection();
                        if (!string.IsNullOrEmpty(ErrorCodes))
                        {
                            validationErrors.AddRange(new RErrorCollection(ErrorCodes, ErrorParameters));
                        }
                    }
                    return validationErrors;
                }
            }
            #endregion
        }
        #endregion TreeService
    }

}
