/*
 * Drives a form for creating, viewing or editing one credit payment document (an RCreditPayment)
 * and saving it together with its operation document. The constructor either loads an existing
 * document or builds a new one, optionally pre-filled from a card-file document whose ID comes
 * from the activity. Each bound property setter writes into that business object, trims text, runs
 * a field check that adds or removes an error keyed by the property name, and raises change
 * notification. Account-number setters also resolve the account and fill payer or recipient
 * details. Tax fields are stored as coded parameters of the document's LegalPayment. Saving
 * validates, checks accounts for two document types, and writes everything in one provider
 * transaction, then prints on request through the operation engine.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;

using QUARATOR.Business;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.CardFile;
using QUARATOR.Business.Money;
using CPMoney = QUARATOR.Business.Money.RCurrency;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using CPBankTopology = QUARATOR.Business.BankTopology;

using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.ViewModel.Core;

using QUARATOR.BankOperation;
using QUARATOR.BankTopology;
using QUARATOR.Money;

using System.Windows;
using AB = QUARATOR.Business.Address;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Holds one payment document in m_CurrentItem for the form's lifetime. Validation results go
    /// into the base class error collection under property names, so a field's error appears and
    /// disappears as its setter runs its check.
    /// </summary>
    public class CreditPaymentViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields

        //Поля для бизнеслогики
        private CreditPaymentActivity m_Activity;
        /// <summary>
        /// Taken from the environment's pool in the constructor. saveForm opens one transaction on
        /// it and passes it to every Save call, so the operation document, card-file link, card
        /// file and payment commit or roll back together.
        /// </summary>
        private IRSaveProvider m_provider;
        /// <summary>
        /// Copied once from the activity. It decides whether the constructor creates or loads,
        /// which fields are editable, and which operation-document branch saveForm takes.
        /// </summary>
        private WorkModeType m_WorkMode;
        /// <summary>
        /// Loaded lazily by BasePayment and only read in the NewForReturnFromObscureSummAccount
        /// save path.
        /// </summary>
        private RBaseRemittance m_BasePayment;
        /// <summary>
        /// Set by CheckDebitAccount and lowered by updatePayerByAccount. It colours the debit
        /// account field, clears Payer.AgreeID when false, and blocks saving a type 755 document in
        /// IsCorrectAccounts.
        /// </summary>
        private Boolean m_IsCorrectDebit;
        /// <summary>
        /// Credit-side counterpart of m_IsCorrectDebit: it clears Recipient.AgreeID when false and
        /// blocks saving a type 785 document.
        /// </summary>
        private Boolean m_IsCorrectCredit;
        /// <summary>
        /// Account ID resolved from a 20-character debit number with AccountState.Valid. Null or
        /// non-positive means no account was found. saveForm uses it for the primary object of the
        /// operation document.
        /// </summary>
        private Decimal? m_DebitAccountId;
        /// <summary>
        /// Account ID resolved from the credit number. saveForm loads this account to fill the
        /// secondary object of the operation document.
        /// </summary>
        private Decimal? m_CreditAccountId;

        //Поля для представления
        private RCreditPayment m_CurrentItem;
        private static RStandardCollection m_ColPayTypes = null;
        /// <summary>
        /// Static, so one list is shared by every instance of this view model once PayReasons has
        /// built it. CurrentPayReason searches this field directly and so depends on PayReasons
        /// having been read first.
        /// </summary>
        private static RStandardCollection m_ColPayReasons = null;
        /// <summary>
        /// Static and shared the same way; built by TaxPayTypes and searched by CurrentTaxPayType.
        /// </summary>
        private static RStandardCollection m_ColTaxPayTypes = null;
        private static RStandardCollection m_ColPaymentOrders = null;
        /// <summary>
        /// Card-file sum read when the document is created from a card file. It is the prefilled
        /// sum and the upper bound that checkSumma enforces. Null when there is no card file.
        /// </summary>
        private Decimal? m_nMaxSum;
        /// <summary>
        /// Non-null only for a document created from a card file. Its presence makes saveForm link
        /// the payment to it and reduce its sum, and it switches on the card-file rules in
        /// checkSumma and IsSummEditableMode.
        /// </summary>
        private CardFile.RCardFileDocument m_CardFile;
        private Boolean m_bOkPressed;

        /// <summary>
        /// Per-instance list of payment conditions, built on first read of PayCondition.
        /// </summary>
        private RStandardCollection m_PayConditions;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="activity">
        /// Переданный в форму файл операции
        /// </param>
        public CreditPaymentViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            //Создаем объект провайдер и активность
            m_Activity = (CreditPaymentActivity)Activity;
            // Each view model gets its own provider, so its transaction is not shared with other
            // forms.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();
            m_WorkMode = m_Activity.WorkMode;

            // Creates a new document when the activity carries no document ID or the mode asks for
            // a new one. A document ID combined with mode New still produces a fresh document
            // rather than loading the stored one.
            if (!m_Activity.OperationDocumentID.HasValue ||
                m_WorkMode == WorkModeType.New ||
                m_WorkMode == WorkModeType.NewCardPayment)
            {
                /*
                 * Создаем платежный документ
                */
                InitNewPaymentDocument();
            }
            else
            {
                //Загружаем из активности объект документа
                m_CurrentItem = RBusinessObjectFactory.Current.GetObject(m_Activity.OperationDocumentID, typeof(RCreditPayment)) as RCreditPayment;
                // Load must run before Title reads MetadataObject and before any bound getter
                // reaches Payer or Recipient.
                m_CurrentItem.Load();
                m_IsCorrectDebit = true;

                // For example, metadata name "Платежное требование" and ID 1234 give the title
                // "Платежное требование (1234)".
                Title = m_CurrentItem.MetadataObject.Name + " (" + m_CurrentItem.ID.ToString() + ")";
            }

            // The debit flag is set to true only for a loaded document; a new document keeps
            // the result of the debit-account lookup during initialisation.
	        // This stays false until a successful save. OnCloseCommand uses it to report a user
	        // cancel.
	        m_bOkPressed = false;

            // Property setters called while building a new document have already run their checks
            // and filled the error collection. Clearing it lets the form open without error marks.
            // saveForm rebuilds the errors with OnValidate before it saves.
            ErrorCollection.Clear();
        }

        /// <summary>
        /// Инициализация нового платежного документа
        /// </summary>
        private void InitNewPaymentDocument()
        {
            // The type comes from the activity's TypicalSourceDocID, and 784 is used when its
            // Value is null. m_CurrentItem must exist before any of the property setters below,
            // because each of them writes through CurrentItem.
            m_CurrentItem = RBusinessObjectFactory.Current.CreateObject((Int64)(m_Activity.TypicalSourceDocID.Value ?? 784)) as RCreditPayment;
            m_CurrentItem.New = true;
            m_CurrentItem.CreateDate = DateTime.Now;
            m_CurrentItem.Direction = RemittanceDirection.Output;
            // Goes through the property so TransferType is set and the binding is notified.
            CurrentPayType = PaymentType.Quickly;
            m_CurrentItem.Order = 5;
            // Fallback chain for the typical operation document: the activity's value, then the
            // one on the script state's bank operation, then 0. The next line replaces 0 with 127,
            // so when both sources are null the type is loaded with ID 127.
            Decimal nTypicalOperDocID = m_Activity.TypicalOperDocID.Value ?? ScriptState.BankOperation.TypicalOperationDocumentID ?? 0;
            m_CurrentItem.Type = RBusinessObjectFactory.Current.GetObject((nTypicalOperDocID != 0 ? nTypicalOperDocID : 127), typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
            m_CurrentItem.Department = REnvironment.Current.Department;
            m_CurrentItem.Creator = REnvironment.Current.User;

            // Only a positive SEIDValue takes this branch. A null value compares false against 0,
            // so it falls to the else branch. The same ID is loaded twice, once as a debit-credit
            // payment and once as a card-file document.
            if (m_Activity.SEIDValue > 0 && m_Activity.SEIDValue.HasValue)
            {
                //Загружаем документ оплаты реестра
                RBaseDebitCreditPayment lpmBaseDocument = RBusinessObjectFactory.Current.GetObject(m_Activity.SEIDValue.Value, typeof(RBaseDebitCreditPayment)) as RBaseDebitCreditPayment;
                lpmBaseDocument.Load();

                // These assignments use the properties, so every field check runs. The
                // DebitAccountNumber setter also resolves the account and may overwrite the INN,
                // KPP and name set just above with the account owner's details.
                DebitINN = lpmBaseDocument.Payer.INN;
                DebitKPP = lpmBaseDocument.Payer.KPP;
                DebitName = lpmBaseDocument.Payer.Denomination;
                DebitAccountNumber = lpmBaseDocument.DebitAccountNumber;
                // Set after DebitAccountNumber, so it replaces whatever account the lookup in
                // updatePayerByAccount assigned to Debit.
                CurrentItem.Debit = lpmBaseDocument.Debit;
                

                CreditINN = lpmBaseDocument.Recipient.INN;
                CreditKPP = lpmBaseDocument.Recipient.KPP;
                CreditName = lpmBaseDocument.Recipient.Denomination;
                CreditAccountNumber = lpmBaseDocument.CreditAccountNumber;
                CurrentItem.Credit = lpmBaseDocument.Credit;
                
                // The CreditBankBIC setter looks the bank up and fills the correspondent account
                // and bank name. The next two lines then overwrite them with the source document's
                // values.
                CreditBankBIC = lpmBaseDocument.Recipient.Bank.BIK;
                CreditCorAccount = lpmBaseDocument.Recipient.Bank.LoroAccount;
                CreditBankName = lpmBaseDocument.Recipient.Bank.Name;

                Description = lpmBaseDocument.Description;

                // The cloned LegalPayment is marked New with ID 0, so saving inserts a separate
                // record instead of updating the source one.
                m_CurrentItem.LegalPayment = (RBaseProviderLegalPayment)lpmBaseDocument.LegalPayment.Clone();
                m_CurrentItem.LegalPayment.New = true;
                m_CurrentItem.LegalPayment.ID = 0;

                // A fresh collection replaces the cloned one, and each source parameter is copied
                // by Name and Value into a new parameter object. The new document therefore shares
                // no parameter objects with the source document.
                m_CurrentItem.LegalPayment.Parameters = new RProviderLegalPaymentParameterCollection(m_CurrentItem.LegalPayment);

                foreach (RProviderLegalPaymentParameter param in lpmBaseDocument.LegalPayment.Parameters)
                {
                    RProviderLegalPaymentParameter pm = new RProviderLegalPaymentParameter(true);
                    pm.Name = param.Name;
                    pm.Value = param.Value;
                    m_CurrentItem.LegalPayment.Parameters.Add(pm);
                }

                // m_CardFile being set here is what later enables the card-file link and sum
                // reduction in saveForm.
                m_CardFile = RBusinessObjectFactory.Current.GetObject(m_Activity.SEIDValue.Value, typeof(CardFile.RCardFileDocument)) as CardFile.RCardFileDocument;
                m_CardFile.Load();
                m_nMaxSum = m_CardFile.Sum.Amount;

                // Prefills the sum with the smaller of the debit account rest and the card-file
                // sum. For example, rest 300 and card sum 500 give 300. A rest of 0, null or 700
                // gives 500. The value is written straight into Sum, and the Summa = Summa line
                // below then runs checkSumma on it.
                if (m_CardFile.ID > 0 && m_CardFile.Flag == "1")
                {
                    m_CurrentItem.Sum.Amount = (CurrentItem.Debit.Rest.Amount != 0 && CurrentItem.Debit.Rest.Amount != null && 
                        CurrentItem.Debit.Rest.Amount < m_nMaxSum && CurrentItem.Debit.Rest.Amount != null && m_nMaxSum != null) ? CurrentItem.Debit.Rest.Amount : m_nMaxSum;
                }
            }
            else
            {
                // Without a card-file source, a client account ID from the activity only fills the
                // recipient account number, from the account's Name.
                Decimal nClientAccountID = m_Activity.ClientAccountID ?? 0;

                if (nClientAccountID != 0)
                {
                    RAccount acc = RBusinessObjectFactory.Current.GetObject(nClientAccountID, typeof(RAccount)) as RAccount;
                    if (acc != null)
                    {
                        CreditAccountNumber = acc.Name;
                    }
                }

                // Self-assignments pass the current values back through the setters. Each field
                // check then runs, and the account and BIC setters perform their lookups and
                // refill dependent fields.
                DebitAccountNumber = DebitAccountNumber;
                DebitINN = DebitINN;
                DebitKPP = DebitKPP;
                DebitName = DebitName;
                DebitBankBIC = DebitBankBIC;
                DebitCorAccount = DebitCorAccount;
                DebitBankName = DebitBankName;

                CreditAccountNumber = CreditAccountNumber;
                CreditINN = CreditINN;
                CreditKPP = CreditKPP;
                CreditName = CreditName;
                CreditBankBIC = CreditBankBIC;
                CreditCorAccount = CreditCorAccount;
                CreditBankName = CreditBankName;

                Description = Description;
            }

            // Runs for both branches, so date, number and sum are checked on every new document.
            Date = Date;
            Number = Number;
            Summa = Summa;

            // The setter ignores a null selection but still runs checkCurrentPayCondition, so a
            // type 785 document gets its condition checked here.
            CurrentPayCondition = CurrentPayCondition;

            Title = "Новый документ: " + m_CurrentItem.MetadataObject.Name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Базовый платежный документ
        /// </summary>
        public RBaseRemittance BasePayment
        {
            // Loads the document with the activity's OperationDocumentID as an RCreditPayment on
            // first access and caches it. Later reads return the same object.
            get
            {
                if (m_BasePayment == null)
                {
                    var act = (CreditPaymentActivity)Activity;
                    m_BasePayment = RBusinessObjectFactory.Current.GetObject(act.OperationDocumentID, typeof(RCreditPayment)) as RCreditPayment;
                    BasePayment.Load();
                }

                return m_BasePayment;
            }
        }

        public Boolean IsCreditEditableMode
        {
            // False in View mode and also in NewForReturnFromObscureSummAccount mode, where the
            // credit side comes from the base payment. IsSummEditableMode builds on it.
            get { return IsEditableMode && m_WorkMode != WorkModeType.NewForReturnFromObscureSummAccount; }
        }
        public Boolean IsCreditReadOnly
        {
            get { return !IsCreditEditableMode; }
        }

        public Visibility IsPaymentOrder
        {
            // Shown only for documents of type 758, the same test IsPaymentOrderBool uses.
            get { return CurrentItem.TypeID != 758 ? Visibility.Collapsed : Visibility.Visible; }
        }
        public Boolean IsPaymentOrderBool
        {
            get { return CurrentItem.TypeID == 758; }
        }

        public Visibility IsIncassoPayment
        {
            // Shown only for documents of type 755.
            get { return CurrentItem.TypeID != 755 ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Возвращает и устанавливает возможность редактирования полей.
        /// true - можно редактировать, false - нельзя
        /// </summary>
        public Boolean IsEditableMode
        {
            // Every mode except View allows editing.
            get { return m_WorkMode != WorkModeType.View; }
        }

        /// <summary>
        /// Возвращает и устанавливает возможность редактирования полей.
        /// true - нельзя редактировать, false - можно
        /// </summary>
        public Boolean IsReadOnly { get { return m_WorkMode == WorkModeType.View; } }


        /// <summary>
        /// Возможность ввода номера документа
        /// </summary>
        public Boolean IsNumberEditable
        {
            get
            {
                // The number can be typed only when the document type has an empty number
                // template. Otherwise saveForm generates the number from the template.
                return m_WorkMode != WorkModeType.View && m_CurrentItem.Type.NumberTemplate.Template.Length == 0;
            }
        }

        /// <summary>
        /// Возможность ввода номера документа
        /// </summary>
        public Boolean IsNumberReadOnly
        {
            get { return !IsNumberEditable; }
        }

        public Boolean IsSummEditableMode
        {
            get
            {
                // Editable when the credit side is editable and the document is not a type 758
                // order with a Flag "1" card file, unless that card file's Accept has type 804.
                // For example, type 758 with Flag "1" and accept type 804 is editable, with
                // another accept type it is read-only, and with no card file it is editable.
                return IsCreditEditableMode && (
                    !(IsPaymentOrderBool && m_CardFile != null && m_CardFile.Flag == "1") ||
                    (IsPaymentOrderBool && m_CardFile.Flag == "1" && m_CardFile.Accept.TypeID == 804)
                );
            }
        }

        public Boolean IsSummReadOnly
        {
            get { return !IsSummEditableMode; }
        }

        /// <summary>
        /// ТЕКУЩИЙ ОБЪЕКТ ПЛАТЕЖНОГО ДОКУМЕНТА,
        /// С КОТОРЫМ РАБОТАЕТ ФОРМА
        /// </summary>
        public RCreditPayment CurrentItem { get { return m_CurrentItem; } }

        /// <summary>
        /// ТЕКУЩИЙ ВИД ОПЛАТЫ
        /// </summary>
        public PaymentType CurrentPayType
        {
            get
            {
                return CurrentItem.TransferType;
            }
            set
            {
                // Writes only when a document exists but always notifies, so the binding re-reads
                // TransferType.
                if (CurrentItem != null) { CurrentItem.TransferType = value; }
                RaisePropertyChanged(() => CurrentPayType);
            }
        } 

        public IStandardCollectionItem CurrentPayReason
        {
            get
            {
                // Matches the list item whose StringID equals the stored PayReason code, parameter
                // "@4". It returns null when no item matches.
                if (CurrentItem != null) { return m_ColPayReasons.FirstOrDefault(p => { return p.StringID == PayReason; }); }
                else { return null; }
            }
            set
            {
                // Clearing the selection stores an empty string instead of removing the parameter.
                PayReason = (value == null) ? "" : value.StringID;
                RaisePropertyChanged(() => CurrentPayReason);
            }
        }

        public IStandardCollectionItem CurrentTaxPayType
        {
            get
            {
                // Same lookup against the PayType code, parameter "@8".
                if (CurrentItem != null) { return m_ColTaxPayTypes.FirstOrDefault(p => { return p.StringID == PayType; }); }
                else { return null; }
            }
            set
            {
                PayType = (value == null) ? "" : value.StringID;
                RaisePropertyChanged(() => CurrentTaxPayType);
            }
        }

        /// <summary>
        /// ПРИЧИНЫ ОПЛАТЫ
        /// </summary>
        public RStandardCollection PayReasons
        {
            get
            {
                // Built once: a blank item with ID 0 and empty strings is placed first so the user
                // can choose nothing. The standard TaxPaymentReasons items follow.
                if (m_ColPayReasons == null)
                {
                    m_ColPayReasons = new RStandardCollection();
                    m_ColPayReasons.Add(new RStandardCollectionItem(0, "", "", ""));
                    m_ColPayReasons.AddRange(RStandardCollectionPull.GetStandardCollection(Collection.RStandardCollectionTypes.TaxPaymentReasons));
                }

                return m_ColPayReasons;
            }
            // Empty setter, so binding write-backs to the list are ignored.
            set { }
        }

        /// <summary>
        /// ВИДЫ ОПЛАТ
        /// </summary>
        public RStandardCollection TaxPayTypes
        {
            get
            {
                if (m_ColTaxPayTypes == null)
                {
                    m_ColTaxPayTypes = new RStandardCollection();
                    m_ColTaxPayTypes.Add(new RStandardCollectionItem(0, "", "", ""));
                    m_ColTaxPayTypes.AddRange(RStandardCollectionPull.GetStandardCollection(Collection.RStandardCollectionTypes.TaxPaymentTypes));
                }

                return m_ColTaxPayTypes;
            }
            set { }
        }

        /// <summary>
        /// Статус составителя (Код статуса налогоплательщика)
        /// </summary>
        public String Status
        {
            // Each tax property from here to PayType reads and writes one coded parameter of
            // CurrentItem.LegalPayment. Getters return an empty string when the parameter does not
            // exist.
            get { return GetParametrValue("@1"); }
            set { SetParametsValue("@1", value); }
        }

        /// <summary>
        /// КБК (Код бюджетной классификации)
        /// </summary>
        public String KBK
        {
            get { return GetParametrValue("@2"); }
            set { SetParametsValue("@2", value); }
        }

        /// <summary>
        /// ОКАТО
        /// </summary>
        public String ОКАТО
        {
            get { return GetParametrValue("@3"); }
            set { SetParametsValue("@3", value); }
        }

        /// <summary>
        /// ОСНОВАНИЕ ПЛАТЕЖА
        /// </summary>
        public String PayReason
        {
            get { return GetParametrValue("@4"); }
            set { SetParametsValue("@4", value); }
        }

        /// <summary>
        /// Период совершения платежа
        /// </summary>
        public String Period
        {
            get { return GetParametrValue("@5"); }
            set { SetParametsValue("@5", value); }
        }

        /// <summary>
        /// Номер налогового документа
        /// </summary>
        public String DocNumber
        {
            get { return GetParametrValue("@6"); }
            set { SetParametsValue("@6", value); }
        }

        public DateTime? DocDate
        {
            get
            {
                // An empty "@7" value gives null, and text that Convert.ToDateTime cannot parse
                // with the current culture also gives null through the catch.
                String sDate = GetParametrValue("@7");
                if (sDate == "")
                {
                    return null;
                }

                try
                {
                    return Convert.ToDateTime(sDate);
                }
                catch
                {
                    return null;
                }
            }
            // A null DateTime? turns into an empty string through ToString, which the getter turns
            // back into null. Non-null dates are stored in the current culture's format.
            set { SetParametsValue("@7", value.ToString()); }
        }

        /// <summary>
        /// ТИП ПЛАТЕЖА
        /// </summary>
        public String PayType
        {
            get { return GetParametrValue("@8"); }
            set { SetParametsValue("@8", value); }
        }

        /// <summary>
        /// Colour name for the debit account field binding: "Red" whenever the debit account failed
        /// resolution or checks.
        /// </summary>
        public String DebitAccountColor { get { return (m_IsCorrectDebit == false) ? "Red" : "Black"; } }

        /// <summary>
        /// СЧЕТ ПЛАТЕЛЬЩИКА
        /// </summary>
        public String DebitAccountNumber
        {
            get
            {
                // Payer is read as RBaseRemittanceContractor to reach Acc.
                return ((RBaseRemittanceContractor)(CurrentItem.Payer)).Acc;
            }
            set
            {
                ((RBaseRemittanceContractor)CurrentItem.Payer).Acc = value;
                // The number is kept both on the payer and on the document. CheckDebitAccount may
                // resolve the account and rewrite payer name, INN, KPP and bank fields. It also
                // changes m_IsCorrectDebit, which is why the colour is re-notified.
                CurrentItem.DebitAccountNumber = value;
                CheckDebitAccount();
                RaisePropertyChanged(() => DebitAccountNumber);
                RaisePropertyChanged(() => DebitAccountColor);
            }
        }

        /// <summary>
        /// БИК банка плательщика
        /// </summary>
        public String DebitBankBIC
        {
            get { return CurrentItem.Payer.Bank.BIK; }
            set
            {
                ((RRemittanceContractor)CurrentItem.Payer).Bank.BIK = value;
                // The BIC is checked first. When GetBankByBIK finds a bank, its correspondent
                // account and name go through their own setters and checks. An unknown BIC leaves
                // those fields unchanged.
                checkDebitBankBIC();

                QUARATOR.Business.BankTopology.IBank bank = QUARATOR.Business.BankTopology.RBank.GetBankByBIK(value);

                if (bank != null)
                {
                    bank.Load();
                    DebitCorAccount = bank.LoroAccount;
                    DebitBankName = bank.Name;
                    RaisePropertyChanged(() => CurrentItem);
                }
            }
        }

        /// <summary>
        /// БИК банка получателя
        /// </summary>
        public String CreditBankBIC
        {
            get { return CurrentItem.Recipient.Bank.BIK; }
            set
            {
                ((RRemittanceContractor)CurrentItem.Recipient).Bank.BIK = value;
                // Besides the length rule, checkCreditBankBIC requires the current bank's BIC for
                // a type 785 document.
                checkCreditBankBIC();

                QUARATOR.Business.BankTopology.IBank bank = QUARATOR.Business.BankTopology.RBank.GetBankByBIK(value);

                if (bank != null)
                {
                    bank.Load();
                    CreditCorAccount = bank.LoroAccount;
                    CreditBankName = bank.Name;
                    RaisePropertyChanged(() => CurrentItem);
                }
            }
        }

        /// <summary>
        /// Дата документа
        /// </summary>
        public DateTime? Date
        {
            get { return CurrentItem.Date; }
            set
            {
                // A null input is stored as DateTime's default value (01.01.0001), not as null.
                CurrentItem.Date = value.GetValueOrDefault();
                checkDate();
                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// Номер документа
        /// </summary>
        public String Number
        {
            get
            {
                return CurrentItem.Number;
            }
            set
            {
                // Null passes through untrimmed. Other text is trimmed before it is stored and
                // checked.
                CurrentItem.Number = (value == null) ? value : value.Trim();
                checkNumber();
                RaisePropertyChanged(() => Number);
            }
        }

        /// <summary>
        /// Назначение платежа
        /// </summary>
        public String Description
        {
            get { return CurrentItem.Description; }
            set
            {
                CurrentItem.Description = (value == null) ? value : value.Trim();
                checkDescription();
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Наименование плательщика
        /// </summary>
        public String DebitName
        {
            get { return CurrentItem.Payer.Denomination; }
            set
            {
                CurrentItem.Payer.Denomination = (value == null) ? value : value.Trim();
                checkDebitName();
                RaisePropertyChanged(() => DebitName);
            }
        }
        
        /// <summary>
        /// Наименование получателя
        /// </summary>
        public String CreditName
        {
            get { return CurrentItem.Recipient.Denomination; }
            set
            {
                CurrentItem.Recipient.Denomination = (value == null) ? value : value.Trim();
                checkCreditName();
                RaisePropertyChanged(() => CreditName);
            }
        }

        /// <summary>
        /// ИНН плательщика
        /// </summary>
        public String DebitINN
        {
            get { return CurrentItem.Payer.INN; }
            set
            {
                CurrentItem.Payer.INN = (value == null) ? value : value.Trim();
                checkDebitINN();
                RaisePropertyChanged(() => DebitINN);
            }
        }

        /// <summary>
        /// ИНН получателя
        /// </summary>
        public String CreditINN
        {
            get { return CurrentItem.Recipient.INN; }
            set
            {
                CurrentItem.Recipient.INN = (value == null) ? value : value.Trim();
                checkCreditINN();
                RaisePropertyChanged(() => CreditINN);
            }
        }

        /// <summary>
        /// КПП плательщика
        /// </summary>
        public String DebitKPP
        {
            get { return CurrentItem.Payer.KPP; }
            set
            {
                CurrentItem.Payer.KPP = (value == null) ? value : value.Trim();
                checkDebitKPP();
                RaisePropertyChanged(() => DebitKPP);
            }
        }

        /// <summary>
        /// КПП получателя
        /// </summary>
        public String CreditKPP
        {
            get { return CurrentItem.Recipient.KPP; }
            set
            {
                CurrentItem.Recipient.KPP = (value == null) ? value : value.Trim();
                checkCreditKPP();
                RaisePropertyChanged(() => CreditKPP);
            }
        }

        /// <summary>
        /// Cумма
        /// </summary>
        public Decimal? Summa
        {
            get
            {
                return CurrentItem.Sum.Amount;
            }
            set
            {
                // Stored without trimming or rounding. checkSumma then compares it with m_nMaxSum
                // and the card-file rules.
                CurrentItem.Sum.Amount = value;
                checkSumma();
                RaisePropertyChanged(() => Summa);
            }
        }

        /// <summary>
        /// Счет получателя
        /// </summary>
        public String CreditAccountNumber
        {
            get
            {
                return ((RBaseRemittanceContractor)(CurrentItem.Recipient)).Acc;
            }
            set
            {
                ((RBaseRemittanceContractor)CurrentItem.Recipient).Acc = value;
                // Kept both on the recipient and on the document. checkCreditAccount resolves the
                // account and can refill all recipient fields.
                CurrentItem.CreditAccountNumber = value;
                checkCreditAccount();
                RaisePropertyChanged(() => CreditAccountNumber);
            }
        }
        /// <summary>
        /// Корсчет банка плательщика
        /// </summary>
        public String DebitCorAccount
        {
            get { return CurrentItem.Payer.Bank.LoroAccount; }
            set
            {
                CurrentItem.Payer.Bank.LoroAccount = (value == null) ? value : value.Trim();
                checkDebitCorAccount();
                RaisePropertyChanged(() => DebitCorAccount);
            }
        }

        /// <summary>
        /// Корсчет банка получателя
        /// </summary>
        public String CreditCorAccount
        {
            get { return CurrentItem.Recipient.Bank.LoroAccount; }
            set
            {
                CurrentItem.Recipient.Bank.LoroAccount = (value == null) ? value : value.Trim();
                checkCreditCorAccount();
                RaisePropertyChanged(() => CreditCorAccount);
            }
        }

        /// <summary>
        /// Наименование банка плательщика
        /// </summary>
        public String DebitBankName
        {
            get { return CurrentItem.Payer.Bank.Name; }
            set
            {
                CurrentItem.Payer.Bank.Name = (value == null) ? value : value.Trim();
                checkDebitBankName();
                RaisePropertyChanged(() => DebitBankName);
            }
        }

        /// <summary>
        /// Наименование банка получателя
        /// </summary>
        public String CreditBankName
        {
            get { return CurrentItem.Recipient.Bank.Name; }
            set
            {
                CurrentItem.Recipient.Bank.Name = (value == null) ? value : value.Trim();
                checkCreditBankName();
                RaisePropertyChanged(() => CreditBankName);
            }
        }

        /// <summary>
        /// УСЛОВИЯ ОПЛАТЫ В ПЛАТЕЖНОМ ТРЕБОВАНИИ
        /// </summary>
        public RStandardCollection PayCondition
        {
            get
            {
                if (m_PayConditions == null)
                {
                    // Loaded once per instance from the PurposesOfTradeTransactions collection,
                    // and the item with ID 1 is removed so it cannot be chosen.
                    m_PayConditions = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.PurposesOfTradeTransactions);
                    m_PayConditions.Remove(m_PayConditions.FirstOrDefault(cur => { return cur.ID == 1; }));
                }
                return m_PayConditions;
            }
        }
        
        /// <summary>
        /// ТЕКУЩЕЕ УСЛОВИЯ ОПЛАТЫ В ПЛАТЕЖНОМ ТРЕБОВАНИИ
        /// </summary>
        public IStandardCollectionItem CurrentPayCondition
        {
            get
            {
                // The document stores the condition as the item ID in text form. For example,
                // AdditionalInfo "2" selects the item whose ID is 2.
                return (CurrentItem == null) ? null : PayCondition.FirstOrDefault(p => { return p.ID.ToString() == CurrentItem.AdditionalInfo; });
            }
            set
            {
                // A null selection leaves AdditionalInfo unchanged. The check still runs, and no
                // change notification is raised.
                if (CurrentItem != null && value != null) { CurrentItem.AdditionalInfo = value.ID.ToString(); }
                checkCurrentPayCondition();
            }
        }

        /// <summary>
        /// ПРИЗНАК ЯВЛЯЕТСЯ ЛИ ДОКУМЕНТ ИНКАССОВЫМ ПОРУЧЕНИЕМ
        /// </summary>
        public Boolean IsInkassDocument
        {
            // Type 785 gates the payment-condition requirement, and checkCreditBankBIC and
            // IsCorrectAccounts test the same type.
            get { return CurrentItem.TypeID == 785; }
        }

        /// <summary>
        /// Команда закрытия формы
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                // A new command object is created on every read of the property.
                return new RDelegateCommand(
                    () =>
                    {
                        closeForm();
                    }
                );
            }
        }

        /// <summary>
        /// Команда сохранения формы
        /// </summary>
        public System.Windows.Input.ICommand SaveFormCommand
        {
            get { return new RDelegateCommand(() => { saveForm(); }); }
        }

        /// <summary>
        /// Команда печати документа
        /// </summary>
        public ICommand PrintCommand
        {
            // Printing is enabled only after the document has been saved and has a positive ID.
            // PrintDoc() passes "Print" as the report directory.
            get{ return new RDelegateCommand(PrintDoc, PrintIsEnabled); }
        }

        public Boolean PrintIsEnabled()
        {
            return CurrentItem.ID > 0;
        }

        /// <summary>
        /// Команда предварительного просмотра документа
        /// </summary>
        public ICommand PreviewPrintCommand
        {
            // Preview passes "Screen" as the report directory and has no enable condition, unlike
            // PrintCommand.
            get { return new RDelegateCommand(() => { PrintDoc("Screen"); }); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Загрузка данных плательщика при выборе лицевого счета
        /// </summary>
        private void updatePayerByAccount()
        {
            // Runs only for a resolved positive account ID. Otherwise only the final line runs,
            // clearing AgreeID when the debit flag is false.
            if (m_DebitAccountId > 0 && m_DebitAccountId != null)
            {
                try
                {
                    //Получаем объект счета
                    RAccount account = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                    // Debit is assigned before any detail is read, so it changes even if a later
                    // step throws.
                    CurrentItem.Debit = account;

                    // A technological account is marked incorrect, but its details are still
                    // copied into the form.
                    if (account.IsTechnological == true) { m_IsCorrectDebit = false; }

                    //Устанавливаем основные реквизиты
                    DebitCorAccount = account.SettlementBank.LoroAccount;
                    // The BIC is set last because its setter looks the bank up in the directory.
                    // For a known BIC, that lookup replaces the correspondent account and name
                    // taken from the account's settlement bank.
                    DebitBankName = account.SettlementBank.Name;
                    DebitBankBIC = account.SettlementBank.BIK;

                    //1. Счет клиента ЮЛ
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.LegalPersonAccount)
                    {
                        // All four owner-type branches set AgreeID to the owner's ID and copy
                        // name, INN and KPP from a legal entity. Only the entity's source differs:
                        // the legal agreement's owner, the department's legal person, or the
                        // parent department's legal person. An unmatched owner type leaves the
                        // payer details untouched.
                        CurrentItem.Payer.AgreeID = account.Owner.ID;
                        var legalAgree = RBusinessObjectFactory.Current.GetObject(account.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (legalAgree != null && legalAgree.Owner != null)
                        {
                            ILegal legal = legalAgree.Owner;

                            // Set through the properties, so each value is trimmed and validated
                            // as if the user had typed it.
                            DebitName = legal.JuridicalPersonName;

                            DebitINN = legal.INN;
                            DebitKPP = legal.CodeOfRegistration;
                            CurrentItem.Payer.Agent = legal;

                            // A non-resident-currency account adds an error on the debit number
                            // and lowers the flag, which later blocks saving a type 755 document.
                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //2. Счет клиента ФЛ
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.PhysicalPersonAccount)
                    {
                        CurrentItem.Payer.AgreeID = account.Owner.ID;
                        // Same agreement lookup as for a legal-person account: a physical-person
                        // account's owner ID is loaded as an RLegalAgree.
                        var legalAgree = RBusinessObjectFactory.Current.GetObject(account.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (legalAgree != null && legalAgree.Owner != null)
                        {
                            ILegal legal = legalAgree.Owner;

                            DebitName = legal.JuridicalPersonName;

                            DebitINN = legal.INN;
                            DebitKPP = legal.CodeOfRegistration;
                            CurrentItem.Payer.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //3. Счет подразделения банка
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.OurBranch ||
                        account.Owner.TypeID == (Decimal)BankOperationObjectTypes.OurProcessingCenter)
                    {
                        CurrentItem.Payer.AgreeID = account.Owner.ID;
                        // An owner that is not an RDepartment skips the branch, leaving the payer
                        // details unchanged.
                        RDepartment department = account.Owner as RDepartment;
                        if (department != null)
                        {
                            ILegal legal = department.LegalPerson;

                            DebitName = legal.JuridicalPersonName;

                            DebitINN = legal.INN;
                            DebitKPP = legal.CodeOfRegistration;
                            CurrentItem.Payer.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //4. Счет подразделения дочернего банка
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.FilialBranch ||
                        account.Owner.TypeID == (Decimal)BankOperationObjectTypes.FilialProcessingCenter)
                    {
                        CurrentItem.Payer.AgreeID = account.Owner.ID;
                        RDepartment department = account.Owner as RDepartment;
                        if (department != null)
                        {
                            // Filial departments take the legal person of their parent department
                            // instead of their own.
                            ILegal legal = (department.Parent as RDepartment).LegalPerson;

                            DebitName = legal.JuridicalPersonName;

                            DebitINN = legal.INN;
                            DebitKPP = legal.CodeOfRegistration;
                            CurrentItem.Payer.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure during lookup or copying only marks the debit incorrect. No
                    // message is added here, and the fields set before the failure stay as they
                    // are.
                    m_IsCorrectDebit = false;
                }
            }

            // An incorrect debit keeps no agreement reference on the payer.
            if (!m_IsCorrectDebit) { CurrentItem.Payer.AgreeID = 0; }
        }

        /// <summary>
        /// Загрузка данных получателя при выборе лицевого счета
        /// </summary>
        private void updateRecipientByAccount()
        {
            // Mirrors updatePayerByAccount for the recipient side. Unlike the debit version, an
            // unresolved account also adds a "not registered" error.
            if (m_CreditAccountId > 0 && m_CreditAccountId != null)
            {
                try
                {
                    RAccount account = RBusinessObjectFactory.Current.GetObject(m_CreditAccountId, typeof(RAccount)) as RAccount;
                    CurrentItem.Credit = account;

                    if (account.IsTechnological == true) { m_IsCorrectCredit = false; }

                    //Устанавливаем основные реквизиты
                    CreditCorAccount = account.SettlementBank.LoroAccount;
                    CreditBankName = account.SettlementBank.Name;
                    // Set last so the bank directory lookup and the type 785 BIC rule in
                    // checkCreditBankBIC apply to the final BIC.
                    CreditBankBIC = account.SettlementBank.BIK;

                    //1. Счет клиента ЮЛ
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.LegalPersonAccount)
                    {
                        CurrentItem.Recipient.AgreeID = account.Owner.ID;
                        var legalAgree = RBusinessObjectFactory.Current.GetObject(account.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (legalAgree != null && legalAgree.Owner != null)
                        {
                            ILegal legal = legalAgree.Owner;

                            CreditName = legal.JuridicalPersonName;
                            CreditINN = legal.INN;
                            CreditKPP = legal.CodeOfRegistration;
                            CurrentItem.Recipient.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //2. Счет клиента ФЛ
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.PhysicalPersonAccount)
                    {
                        CurrentItem.Recipient.AgreeID = account.Owner.ID;
                        var legalAgree = RBusinessObjectFactory.Current.GetObject(account.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (legalAgree != null && legalAgree.Owner != null)
                        {
                            ILegal legal = legalAgree.Owner;

                            CreditName = legal.JuridicalPersonName;
                            CreditINN = legal.INN;
                            CreditKPP = legal.CodeOfRegistration;
                            CurrentItem.Recipient.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //3. Счет подразделения банка
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.OurBranch ||
                        account.Owner.TypeID == (Decimal)BankOperationObjectTypes.OurProcessingCenter)
                    {
                        CurrentItem.Recipient.AgreeID = account.Owner.ID;
                        RDepartment department = account.Owner as RDepartment;
                        if (department != null)
                        {
                            ILegal legal = department.LegalPerson;

                            CreditName = legal.JuridicalPersonName;
                            CreditINN = legal.INN;
                            CreditKPP = legal.CodeOfRegistration;
                            CurrentItem.Recipient.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }

                    //4. Счет подразделения дочернего банка
                    if (account.Owner.TypeID == (Decimal)BankOperationObjectTypes.FilialBranch ||
                        account.Owner.TypeID == (Decimal)BankOperationObjectTypes.FilialProcessingCenter)
                    {
                        CurrentItem.Recipient.AgreeID = account.Owner.ID;
                        RDepartment department = account.Owner as RDepartment;
                        if (department != null)
                        {
                            ILegal legal = (department.Parent as RDepartment).LegalPerson;

                            CreditName = legal.JuridicalPersonName;
                            CreditINN = legal.INN;
                            CreditKPP = legal.CodeOfRegistration;
                            CurrentItem.Recipient.Agent = legal;

                            if (account.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                RaisePropertyChanged(() => CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                }
                catch (Exception)
                {
                    m_IsCorrectCredit = false;
                }
            }
            else
            {
                // Reached when the credit number is 20 characters long but the lookup found no
                // valid account.
                AddError("CreditAccountNumber", "Счет не зарегистрирован в системе");
                RaisePropertyChanged(() => CreditAccountNumber);
                m_IsCorrectCredit = false;
            }

            // An incorrect credit keeps no agreement reference on the recipient.
            if (!m_IsCorrectCredit) { CurrentItem.Recipient.AgreeID = 0; }
        }

        /// <summary>
        /// Метод возвращает значение параметра по указанному коду
        /// </summary>
        /// <param name="p_sCode">Код параметра платежного документа</param>
        /// <returns>Значение параметра по указанному коду</returns>
        private String GetParametrValue(String p_sCode)
        {
            // Walks CurrentItem, LegalPayment, Parameters and then FindByCode. Any absent link in
            // that chain yields an empty string rather than null.
            String sResult = String.Empty;

            if (CurrentItem != null)
            {
                if (CurrentItem.LegalPayment != null)
                {
                    if (CurrentItem.LegalPayment.Parameters != null)
                    {
                        RProviderLegalPaymentParameter paymentParameter = CurrentItem.LegalPayment.Parameters.FindByCode(p_sCode);
                        if (paymentParameter != null)
                        {
                            sResult = paymentParameter.Value;
                        }
                    }
                }
            }

            return sResult;
        }

        /// <summary>
        /// Метод устанавливает значение параметра по указанному коду
        /// </summary>
        /// <param name="p_sCode">Код параметра платежного документа</param>
        /// <param name="p_sValue">Значение параметра по указанному коду</param>
        private void SetParametsValue(String p_sCode, String p_sValue)
        {
            // Handles three cases. With no LegalPayment, a new one marked New is created and the
            // parameter is added. With no parameter collection, one bound to the LegalPayment is
            // created and the parameter is added. Otherwise an existing code is updated or a new
            // parameter is appended. For example, setting "@2" updates Value when "@2" exists and
            // appends a new parameter when it does not. Nothing happens when there is no document.
            if (CurrentItem != null)
            {
                RProviderLegalPaymentParameter paymentParameter;

                if (CurrentItem.LegalPayment != null)
                {
                    if (CurrentItem.LegalPayment.Parameters == null)
                    {
                        CurrentItem.LegalPayment.Parameters = new RProviderLegalPaymentParameterCollection(CurrentItem.LegalPayment);
                        paymentParameter = new RProviderLegalPaymentParameter(true);
                        paymentParameter.Name = p_sCode;
                        paymentParameter.Value = p_sValue;

                        CurrentItem.LegalPayment.Parameters.Add(paymentParameter);
                    }
                    else
                    {
                        paymentParameter = CurrentItem.LegalPayment.Parameters.FindByCode(p_sCode);
                        if (paymentParameter != null)
                        {
                            paymentParameter.Value = p_sValue;
                        }
                        else
                        {
                            paymentParameter = new RProviderLegalPaymentParameter(true);
                            paymentParameter.Name = p_sCode;
                            paymentParameter.Value = p_sValue;
                            // In this case the new parameter gets its LegalPayment back-reference
                            // explicitly before it is added.
                            paymentParameter.LegalPayment = CurrentItem.LegalPayment;

                            CurrentItem.LegalPayment.Parameters.Add(paymentParameter);
                        }
                    }
                }
                else
                {
                    CurrentItem.LegalPayment = new RBaseProviderLegalPayment();
                    CurrentItem.LegalPayment.New = true;

                    paymentParameter = new RProviderLegalPaymentParameter(true);
                    paymentParameter.Name = p_sCode;
                    paymentParameter.Value = p_sValue;

                    CurrentItem.LegalPayment.Parameters.Add(paymentParameter);
                }
            }
        }

        #region Property validation
        /// <summary>
        /// Проверка корректности введенного счета плательщика
        /// </summary>
        private void CheckDebitAccount()
        {
            // The length error is independent of the lookup. A 19-character number adds the error,
            // skips the lookup, and leaves m_DebitAccountId and m_IsCorrectDebit as they were.
            if (DebitAccountNumber.Length != 20)
            {
                AddError("DebitAccountNumber", "Некорректная длина счета плательщика");
            }
            else { RemoveError("DebitAccountNumber"); }

            // In View mode no lookup runs, and the debit is treated as correct so a loaded
            // document shows black and passes IsCorrectAccounts.
            if (IsEditableMode == false)
            {
                m_IsCorrectDebit = true;
                return;
            }
            if (DebitAccountNumber.Length == 20)
            {
                m_DebitAccountId = RAccount.GetAccountIDByName(CurrentItem.Payer.Acc, AccountState.Valid);
                // Only a positive ID counts as found. updatePayerByAccount may still lower the
                // flag for a technological or foreign-currency account.
                m_IsCorrectDebit = (m_DebitAccountId > 0 && m_DebitAccountId != null);
                updatePayerByAccount();
            }
        }

        /// <summary>
        /// Проверка заполнения даты документа
        /// </summary>
        private void checkDate()
        {
            // The error is keyed "Date" to match the property, so the binding shows it on the date
            // field.
            if (Date == null)
            {
                AddError("Date", "Не заполнена дата документа");
            }
            else { RemoveError("Date"); }
        }

        /// <summary>
        /// Проверка заполнения номера документа
        /// </summary>
        private void checkNumber()
        {
            // An empty number is an error only when the user must type it. Templated numbers are
            // filled in saveForm.
            if (Number.Length == 0 && IsNumberEditable == true)
            {
                AddError("Number", "Не заполнен номер документа");
            }
            else { RemoveError("Number"); }
        }

        /// <summary>
        /// Проверка заполнения назначения платежа
        /// </summary>
        private void checkDescription()
        {
            if (Description.Length == 0)
            {
                AddError("Description", "Не заполнено назначение платежа");
            }
            else { RemoveError("Description"); }
        }

        /// <summary>
        /// Проверка заполнения наименования плательщика
        /// </summary>
        private void checkDebitName()
        {
            if (DebitName.Length == 0)
            {
                AddError("DebitName", "Не заполнено наименование плательщика");
            }
            else { RemoveError("DebitName"); }
        }

        /// <summary>
        /// Проверка заполнения наименования получателя
        /// </summary>
        private void checkCreditName()
        {
            if (CreditName.Length == 0)
            {
                AddError("CreditName", "Не заполнено наименование получателя");
            }
            else { RemoveError("CreditName"); }
        }

        /// <summary>
        /// Проверка заполнения ИНН плательщика
        /// </summary>
        private void checkDebitINN()
        {
            // Accepts exactly 10 or 12 characters. Content is not checked, so "ABCDEFGHIJ" passes.
            if (DebitINN.Length != 10 && DebitINN.Length != 12)
            {
                AddError("DebitINN", "Некорректная длина ИНН плательщика");
            }
            else { RemoveError("DebitINN"); }
        }

        /// <summary>
        /// Проверка заполнения ИНН получателя
        /// </summary>
        private void checkCreditINN()
        {
            // Same 10-or-12 character rule for the recipient INN.
            if (CreditINN.Length != 10 && CreditINN.Length != 12)
            {
                AddError("CreditINN", "Некорректная длина ИНН получателя");
            }
            else { RemoveError("CreditINN"); }
        }

        /// <summary>
        /// Проверка заполнения КПП плательщика
        /// </summary>
        private void checkDebitKPP()
        {
            // KPP may be empty. Otherwise it must be exactly 9 characters, so 8 or 10 characters
            // is an error.
            if (DebitKPP.Length != 0 && DebitKPP.Length != 9)
            {
                AddError("DebitKPP", "Некорректная длина КПП плательщика");
            }
            else { RemoveError("DebitKPP"); }
        }

        /// <summary>
        /// Проверка заполнения КПП получателя
        /// </summary>
        private void checkCreditKPP()
        {
            // Same empty-or-9 rule for the recipient KPP.
            if (CreditKPP.Length != 0 && CreditKPP.Length != 9)
            {
                AddError("CreditKPP", "Некорректная длина КПП получателя");
            }
            else { RemoveError("CreditKPP"); }
        }

        /// <summary>
        /// Проверка заполнения суммы
        /// </summary>
        private void checkSumma()
        {
            // Rules are tried in order, and the first failing one sets the error and returns.
            // RemoveError runs only when all rules pass. For example, with m_nMaxSum 500: a sum of
            // 0 fails positivity, and 600 exceeds the maximum. A sum of 500 fails on a Flag "2"
            // card file with no 0xB3 links, or on a Flag "1" file with accept type 804. A sum of
            // 300 clears the error.
            if (CurrentItem.Sum.Amount == null || CurrentItem.Sum.Amount <= 0)
            {
                AddError("Summa", "Сумма документа должна быть положительной");
                return;
            }

            // The ceiling applies only with a positive card-file sum. Documents without a card
            // file have no upper limit.
            if (m_nMaxSum > 0 &&
                m_nMaxSum != null &&
                CurrentItem.Sum.Amount > m_nMaxSum)
            {
                AddError("Summa", "Сумма документа не должна превышать оставшуюся сумму для списания по картотеке: " + m_nMaxSum.ToString());
                return;
            }

            if (m_CardFile != null)
            {
                // Counts the card file's object links whose typical link ID is 0xB3. The full-sum
                // rule applies only when there are none.
                if (m_nMaxSum == CurrentItem.Sum.Amount && 0 == m_CardFile.ObjectLinkCollection.Where(p => p.TypicalLink.ID == (long)0xB3).ToList().Count)
                {
                    if (m_CardFile.Flag == "2")
                    {
                        AddError("Summa", "Для списания всей суммы с картотеки по документу воспользуйтесь операцией полного списания");
                        return;
                    }
                }
            }

            if (m_CardFile != null) 
            {
                if (m_nMaxSum == CurrentItem.Sum.Amount && m_CardFile.Flag == "1" && m_CardFile.Accept.TypeID == 804)
                {
                    AddError("Summa", "Для акцепта всей суммы на картотеке по документу воспользуйтесь операцией полного акцепта");
                    return;
                }
            }
            RemoveError("Summa");
        }

        /// <summary>
        /// Проверка корректности введенного счета получателя
        /// </summary>
        private void checkCreditAccount()
        {
            // Mirrors CheckDebitAccount for the recipient: a length error, then in edit mode a
            // lookup and refill through updateRecipientByAccount.
            if (CreditAccountNumber.Length != 20)
            {
                AddError("CreditAccountNumber", "Некорректная длина расчетного счета получателя");
            }
            else { RemoveError("CreditAccountNumber"); }

            // In View mode the credit is treated as correct without a lookup.
            if (IsEditableMode == false)
            {
                m_IsCorrectCredit = true;
                return;
            }
            if (CreditAccountNumber.Length == 20)
            {
                m_CreditAccountId = RAccount.GetAccountIDByName(CurrentItem.Recipient.Acc, AccountState.Valid);
                m_IsCorrectCredit = (m_CreditAccountId > 0 && m_CreditAccountId != null);
                updateRecipientByAccount();
            }
        }
        
        /// <summary>
        /// Проверка заполнения корсчета плательщика
        /// </summary>
        private void checkDebitCorAccount()
        {
            // The correspondent account must be exactly 20 characters, so an empty value is also
            // reported.
            if (DebitCorAccount.Length != 20)
            {
                AddError("DebitCorAccount", "Некорректная длина корсчета банка плательщика");
            }
            else { RemoveError("DebitCorAccount"); }
        }

        /// <summary>
        /// Проверка заполнения корсчета получателя
        /// </summary>
        private void checkCreditCorAccount()
        {
            // Same 20-character rule for the recipient bank's correspondent account.
            if (CreditCorAccount.Length != 20)
            {
                AddError("CreditCorAccount", "Некорректная длина корсчета банка получателя");
            }
            else { RemoveError("CreditCorAccount"); }
        }

        /// <summary>
        /// Проверка заполнения БИКа банка плательщика
        /// </summary>
        private void checkDebitBankBIC()
        {
            // The BIC must be exactly 9 characters.
            if (DebitBankBIC.Length != 9)
            {
                AddError("DebitBankBIC", "Некорректная длина БИКа банка плательщика");
            }
            else { RemoveError("DebitBankBIC"); }
        }

        /// <summary>
        /// Проверка заполнения БИКа банка получателя
        /// </summary>
        private void checkCreditBankBIC()
        {
            // A length error takes precedence. Only a 9-character BIC is compared with the
            // environment bank's BIK, and only for type 785 documents.
            if (CreditBankBIC.Length != 9)
            {
                AddError("CreditBankBIC", "Некорректная длина БИКа банка получателя");
            }
            else
                if (CurrentItem.TypeID == 785 && CreditBankBIC != QUARATOR.Common.REnvironment.Current.Bank.BIK)
                {
                    AddError("CreditBankBIC", "Получатель должен быть клиентом нашего банка");
                }
                else { RemoveError("CreditBankBIC"); }
        }

        /// <summary>
        /// Проверка заполнения наименования банка плательщика
        /// </summary>
        private void checkDebitBankName()
        {
            if (DebitBankName.Length == 0)
            {
                AddError("DebitBankName", "Не заполнено наименование банка плательщика");
            }
            else { RemoveError("DebitBankName"); }
        }

        /// <summary>
        /// Проверка заполнения наименования банка получателя
        /// </summary>
        private void checkCreditBankName()
        {
            // Only emptiness is checked. The name itself is not compared with the bank directory.
            if (CreditBankName.Length == 0)
            {
                AddError("CreditBankName", "Не заполнено наименование банка получателя");
            }
            else { RemoveError("CreditBankName"); }
        }

        /// <summary>
        /// Проверяет корректность указанных счетов
        /// </summary>
        /// <returns>
        /// true - если счета корректны. Иначе - false
        /// </returns>
        private Boolean IsCorrectAccounts()
        {
            // Only types 755 and 785 get extra checks, each shown as a blocking message box. Every
            // other type passes. For type 755 the debit must have resolved, and characters 6 to 8
            // of the credit number must equal the resident currency ID as text. For example,
            // "12345678901234567890".Substring(5, 3) is "678".
            if (CurrentItem.TypeID == 755)
            {
                if (m_IsCorrectDebit == false)
                {
                    MessageBox.Show(
                        "По дебету должен быть указан рублевый счет договора юридического лица, зарегистрированный в банке. Сохранение данных невозможно!",
                        "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Hand
                    );
                    return false;
                }
                // Substring(5, 3) needs at least 8 characters, so this line relies on the credit
                // number having passed the 20-character rule.
                if (CreditAccountNumber.Substring(5, 3) != RCurrency.ResidentCurrency.ID.ToString())
                {
                    MessageBox.Show(
                        "По кредиту должен быть указан рублевый счет. " +
                        "Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Hand
                    );
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (CurrentItem.TypeID == 785)
            {
                // Type 785 mirrors the 755 rule: the credit must have resolved, and the debit
                // number's currency characters must match the resident currency.
                if (m_IsCorrectCredit == false)
                {
                    MessageBox.Show(
                        "По кредиту должен быть указан рублевый счет договора юридического лица, зарегистрированный в банке. Сохранение данных невозможно!",
                        "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Hand
                    );
                    return false;
                }
                if (DebitAccountNumber.Substring(5, 3) != RCurrency.ResidentCurrency.ID.ToString())
                {
                    MessageBox.Show(
                        "По дебету должен быть указан рублевый счет. " +
                        "Сохранение данных невозможно!", "Ошибка сохранения",
                        MessageBoxButton.OK, MessageBoxImage.Hand
                    );
                    return false;
                }
                else 
                {   
                    return true;
                }
            }
            else { return true; }
        }


        private void checkCurrentPayCondition()
        {
            // For other document types the method neither adds nor removes the condition error.
            if (IsInkassDocument)
            {
                if (CurrentPayCondition == null) { AddError("CurrentPayCondition", "Не указано условие оплаты платежного требования"); }
                else { RemoveError("CurrentPayCondition"); }
            }
        }
        #endregion Property validation

        /// <summary>
        /// Метод сохранения документа
        /// </summary>
        private void saveForm()
        {
            // View mode never saves. Otherwise the order is: field validation, account rules, then
            // one transaction for all writes.
            if (m_WorkMode == WorkModeType.View) { return; }
            // OnValidate refreshes the errors before GetTemporaryErrors is read. Any error stops
            // the save before the database is touched.
            OnValidate();
            IErrorCollection errs = GetTemporaryErrors;
            if (errs.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }

            if (!IsCorrectAccounts()) { return; }

            // Holds the card file's old sum and state once they are changed in memory. Rollback
            // undoes only the database, so the catch blocks call this to undo the object too.
            Action restoreCardFile = null;
            try
            {
                m_provider.BeginTransaction(ScriptState);

                //Если документ новый, то создаем ему заявку
                if (m_WorkMode == WorkModeType.New || m_WorkMode == WorkModeType.NewCardPayment)
                {
                    //Новая заявка
                    ROperationDocument doc;
                    // Reuses the first operation document already on the script state. Only when
                    // there is none is a new one created on the bank operation.
                    if (m_Activity.ScriptState.OperationDocuments.Count == 0)
                    {
                        doc = new ROperationDocument(ScriptState.BankOperation);
                        doc.New = true;
                    }
                    else { doc = m_Activity.ScriptState.OperationDocuments[0] as ROperationDocument; }

                    // A template-numbered document gets its number now, interpreted from its
                    // CreateDate with an empty parameter dictionary.
                    if (IsNumberEditable == false) { m_CurrentItem.Number = m_CurrentItem.Type.NumberTemplate.Interpret(m_CurrentItem.CreateDate, new Dictionary<String, String>()).Value; }

                    //Сведения по вторичному объекту
                    RAccount acountCredit = RBusinessObjectFactory.Current.GetObject(m_CreditAccountId, typeof(RAccount)) as RAccount;
                    // The secondary object comes from the account resolved from the credit number,
                    // so this step needs m_CreditAccountId to point at a loadable account.
                    doc.SecondaryObjectID = acountCredit.ID;
                    doc.SecondaryObjectBaseTypeID = acountCredit.TypeID;
                    doc.SecondaryObjectDivisionID = acountCredit.OwnerDepartment.ID;

                    //Сведения по первичному объекту
                    if (m_DebitAccountId > 0 && m_DebitAccountId != null)
                    {
                        // Primary-object fields are filled only when the debit account resolved.
                        // Otherwise they keep whatever the operation document already held.
                        RAccount account = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                        account.Load();
                        doc.PrimaryObjectID = account.Owner.ID;
                        doc.PrimaryObjectBaseTypeID = account.Owner.TypeID;
                        doc.PrimaryObjectDivisionID = account.OwnerDepartment.ID;
                    }

                    // The operation document is saved first so its ID exists. The payment then
                    // takes that same ID.
                    doc.Save(m_provider);

                    //Сохраняем ID созданной заявки
                    m_CurrentItem.ID = doc.ID;
                }
                else if (m_WorkMode == WorkModeType.NewForReturnFromObscureSummAccount)
                {
                    // In return mode the existing first draft document is updated. The account is
                    // loaded from m_DebitAccountId. Its department and the account itself fill the
                    // division and secondary object, while the primary object comes from the base
                    // payment's BankCorrespondentAgreeID.
                    RAccount acountCredit = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID = (Decimal)(BasePayment.BankCorrespondentAgreeID);
                    
                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectDivisionID = acountCredit.OwnerDepartment.ID;
                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).TypicalOperationDocumentID = CurrentItem.Type.ID;

                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).SecondaryObjectID = acountCredit.ID;
                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).SecondaryObjectBaseTypeID = acountCredit.TypeID;

                    ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectBaseTypeID = (Int64)BankOperationObjectTypes.LegalPersonAccount;
                    ((ROperationDocument)ScriptState.OperationDocuments[0]).Save(m_provider);

                    //Сохраняем ID созданной заявки
                    m_CurrentItem.ID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).ID;
                }

                //Связываем документ с картотекой при необходимости
                if (m_CardFile != null)
                {
                    RObjectLink lko = new RObjectLink();
                    lko.New = true;
                    lko.Owner = CurrentItem;
                    lko.ApplicationState = RTypicalLinkMemberState.Active;
                    // The link member is chosen from typical link 179 by matching its
                    // SecondaryMemberTypeID to this payment's type. The card file is the linked
                    // object and the payment is the owner.
                    RTypicalLink link = RBusinessObjectFactory.Current.GetObject(179M, typeof(RTypicalLink)) as RTypicalLink;

                    lko.Create(
                        link.MemberCollection.FirstOrDefault(p =>
                            p.SecondaryMemberTypeID == CurrentItem.TypeID),
                        m_CardFile, null, CurrentItem, null,
                        DateTime.Now, null, REnvironment.Current.User, "", RTypicalLinkMemberState.Active
                    );
                    lko.Save(m_provider);

                    //сразу списать сумму с картотеки
                    Decimal? nOldCardFileSum = m_CardFile.Sum.Amount;
                    // Old values are captured before the change. For example, a card sum of 500
                    // and a payment of 300 leave 200. A Flag "1" card file is closed whatever
                    // remains, and other flags keep their state.
                    var oldCardFileState = m_CardFile.State;
                    restoreCardFile = () => { m_CardFile.Sum.Amount = nOldCardFileSum; m_CardFile.State = oldCardFileState; };
                    m_CardFile.Sum.Amount = m_CardFile.Sum.Amount - CurrentItem.Sum.Amount;
                    m_CardFile.State = (m_CardFile.Flag == "1") ? CardFile.RCardDocumentState.Closed : m_CardFile.State;
                    m_CardFile.Save(m_provider);
                }

                // The payment is saved after its operation document and card file, inside the same
                // transaction.
                m_CurrentItem.Save(m_provider);

                if (m_WorkMode == WorkModeType.NewForReturnFromObscureSummAccount)
                {
                    // The base payment is given a reference to the new payment and saved in the
                    // same transaction.
                    BasePayment.LinkedRemittance = CurrentItem;
                    BasePayment.Save(m_provider);
                }

                m_provider.Commit();
	            // The flag is set only after Commit, so CloseCommand's OnCloseCommand sees a
	            // successful save and does not add USER_CANCEL.
	            m_bOkPressed = true;
                CloseCommand.Execute(null);
            }
            catch (RGeneralException cpEx) 
            {
                // Business errors are shown from their error collection. The database and the
                // in-memory card file are then both restored.
                ShowErrors(cpEx.ErrorCollection);
                m_provider.Rollback();
                if (restoreCardFile != null) { restoreCardFile(); }
            }
            catch (Exception ex) 
            {
                // Any other failure rolls back, restores the card file, and shows the exception
                // message in a box.
                m_provider.Rollback();
                if (restoreCardFile != null) { restoreCardFile(); }
                System.Windows.MessageBox.Show(ex.Message, "Ошибка сохранения",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }     
        }

        private void closeForm()
        {
            OnCloseCommand();
        }

		protected override void OnCloseCommand()
		{
			base.OnCloseCommand ();
			// Runs after the base close. Any close without a successful save adds USER_CANCEL to
			// the error collection, which the caller can read as a cancel.
			if (!m_bOkPressed) ErrorCollection.Add(Common.RError.USER_CANCEL);
		}
        
        private void PrintDoc()
        {
            PrintDoc("Print");
        }

        private void PrintDoc(string reportDir)
        {
            try
            {
                // Builds the report parameters: report name from the DOCUMENT_FORM attribute's
                // default expression, the report directory passed in, and a parameter string. For
                // example, bank operation 42 gives "Операция=42;".
                RNamedNullableValueListBase operParams = new RNamedNullableValueList();
                RNamedNullableValue param;
                IAttribute attr = CurrentItem.MetadataObject.Attributes.FindBySystemName(AttributeSystemName.DOCUMENT_FORM);
                if (attr != null)
                {
                    param = new RNamedNullableValue("ReportName", new StringWrapper(attr.DefaultValueExpression));
                    operParams.Add(param);
                    param = new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1"));
                    operParams.Add(param);
                    param = new RNamedNullableValue("ReportDir", new StringWrapper(reportDir));
                    operParams.Add(param);
                    param = new RNamedNullableValue("ShowFilter", new StringWrapper("2"));
                    operParams.Add(param);
                    param = new RNamedNullableValue("ParametersString", new StringWrapper("Операция=" + ScriptState.BankOperation.ID + ";"));
                    operParams.Add(param);
                    // voidTerminated is the completion handler, so nothing happens in this form
                    // when the report operation ends.
                    ExecuteTypicalOperation(TypicalOperationSystemName.RP_RO_GRD, operParams, voidTerminated);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Атрибут \"DocumentForm\" не найден, заведите атрибут и попробуйте снова", "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
            catch (RGeneralException cpEx)
            {
                base.ShowErrors(cpEx.ErrorCollection);
            }
            catch (Exception ex)
            {
                // Non-business exceptions are wrapped so their message appears through the same
                // ShowErrors path.
                RGeneralException cpEx = new RGeneralException(String.Empty, ex);
                base.ShowErrors(cpEx.ErrorCollection);
            }
        }

        private void ExecuteTypicalOperation(Decimal operationCode, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            // The decimal code is cast to Int64, so a fractional part is dropped before the
            // operation is looked up.
            QUARATOR.Business.TypeManager.ITypicalOperation operation = QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation((Int64)(operationCode));
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }

        private void ExecuteTypicalOperation(QUARATOR.Business.TypeManager.TypicalOperationSystemName operationName, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            QUARATOR.Business.TypeManager.ITypicalOperation operation = QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(operationName);
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }

        private void ExecuteTypicalOperation(QUARATOR.Business.TypeManager.ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<QUARATOR.Activity.Core.IActivity> handlerTerminate)
        {
            // An unknown operation does nothing and reports nothing. A null or empty parameter
            // list is replaced by a new empty list.
            if (typicalOperation != null)
            {
                RNamedNullableValueListBase parameters;

                if (operationParameters != null && operationParameters.Count > 0)
                {
                    parameters = operationParameters;
                }
                else
                {
                    parameters = new RNamedNullableValueList();
                }

                // The operation engine is resolved from the service locator for each call. The
                // handler is attached before Start so it receives the termination event.
                QUARATOR.Activity.OperationEngine.IOperationEngineActivity operEngineAct = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Activity.OperationEngine.IOperationEngineActivity>();
                operEngineAct.Terminated += new QUARATOR.Activity.Core.TerminateEventHandler(handlerTerminate);
                operEngineAct.Start(typicalOperation, parameters);
            }
        }
        
        private void voidTerminated(QUARATOR.Activity.Core.IActivity sender)
        {
        }

        #endregion Methods
    }
}
