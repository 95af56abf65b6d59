/*
 * Drives a form for creating, viewing and editing a bank order (RBankOrder) in three work modes: a
 * fresh order, an existing order loaded by ID, or an order built from a debit payment in
 * NewBankOrderFromObscureSummAccount mode. The constructor calls Initialize, which builds or loads
 * the order and then assigns several properties to themselves so that their setters run validation
 * and keep the debit and credit sums consistent through a resident-currency NationalAmount. Saving
 * validates, packs the four free fields into AdditionalInfo, and inside one m_provider transaction
 * saves the order, builds or updates an operation document, posts accounting transactions and
 * commits. m_bOkPressed tells OnCloseCommand whether the close follows a successful save or a
 * cancel. Account choice and printing start typical operations through the operation engine and
 * react in their Terminated handlers.
 */
using System;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Accounting.Log;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Agreements;
using QUARATOR.Business.HumanResource;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Security;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.WorkingCalendar;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport;
using QUARATOR.DataExport.ContextFieldData;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.DALDAVEL.Printing;
using QUARATOR.ProviderServices.Payment;
using QUARATOR.TypicalOperation;
using QUARATOR.Unity.Core;
using QUARATOR.Utility;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Editable view model over one RBankOrder held in objCurrentItem; most properties read and
    /// write that order directly and record validation errors by property name through AddError and
    /// RemoveError.
    /// </summary>
    class BankOrderViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Cached debit payment behind BasePayment; it stays null until BasePayment is first read.
        /// </summary>
        RBaseRemittance m_BasePayment;

        public RBaseRemittance BasePayment
        {
            get
            {
                // Loaded on first access and then reused. In NewBankOrderFromObscureSummAccount
                // mode OperationDocumentID identifies this debit payment, not the order being
                // built.
                if (m_BasePayment == null)
                {
                    BankOrderActivity objActivity = (BankOrderActivity)Activity;
                    m_BasePayment = RBusinessObjectFactory.Current.GetObject(objActivity.OperationDocumentID, typeof(RDebitPayment)) as RDebitPayment;
                    m_BasePayment.Load();
                }
                return m_BasePayment;
            }
        }

        /// <summary>
        /// Same activity as base.Activity, cast once in the constructor; Initialize,
        /// makeOperationDocument and the flag logic read its mode, IDs and ScriptState.
        /// </summary>
        BankOrderActivity objActivity;
        /// <summary>
        /// Save provider taken from the pool in Initialize; saveForm opens, commits or rolls back
        /// its transaction, and makeOperationDocument saves through it.
        /// </summary>
        IRSaveProvider m_provider;
        /// <summary>
        /// Copied from the activity before Initialize runs, because Initialize, the editable-mode
        /// properties and saveForm all branch on it.
        /// </summary>
        WorkModeType m_WorkMode;

        RBankOrder objCurrentItem;
        /// <summary>
        /// Set by the account-number setters (true only when the account is found and Opened) and
        /// read by checkDebitAccountNumber and checkCreditAccountNumber.
        /// </summary>
        bool m_bIsCorrectDebit = false;
        bool m_bIsCorrectCredit = false;

        /// <summary>
        /// Four free text fields stored together in the order's AdditionalInfo as "f1|f2|f3|f4";
        /// Initialize splits that value and saveForm joins it again.
        /// </summary>
        string m_FreeField1 = null;
        string m_FreeField2 = null;
        string m_FreeField3 = null;
        string m_FreeField4 = null;
        bool m_bIsFlagsEditable = false;
        /// <summary>
        /// Five-character string of '0' and '1'. Positions 0, 1 and 2 back IsUploadBS,
        /// IsConsolidated and IsPrint, and each setter keeps the other characters unchanged. It
        /// holds DefaultFlagsValue for new orders and the first transaction's Flags for loaded
        /// ones.
        /// </summary>
        string m_sDocumentFlag = "00000";
        /// <summary>
        /// Set from the first loaded transaction's ID (0 when none is found) or, after a new
        /// operation document is saved, from the order's ID.
        /// </summary>
        decimal m_nUchDocID = 0;
        /// <summary>
        /// Exchange-rate lookup used by calcNationalAmount and calcSecondSum. New orders read rates
        /// on the operational date, and loaded orders read them on the order's own date.
        /// </summary>
        RGetNationalAmountAdapter getCourseAdapter;
        MakeUchDocForSimpleDocument makeUchDocAdapter = null;
        /// <summary>
        /// Becomes true just before CloseCommand runs after a successful commit, so OnCloseCommand
        /// can tell a save from a cancel.
        /// </summary>
        bool m_bOkPressed = false;

        public bool IsCreditEditableMode
        {
            // The credit side is read-only in View mode and also in
            // NewBankOrderFromObscureSummAccount mode, while the debit side follows IsEditableMode
            // alone.
            get { return IsEditableMode && m_WorkMode != WorkModeType.NewBankOrderFromObscureSummAccount; }
        }

        public RBankOrder CurrentItem { get { return objCurrentItem; } }

        public bool IsEditableMode
        {
            get
            {
                return m_WorkMode != WorkModeType.View;
            }
        }

        /// <summary>
        /// Returns false in View mode whatever the stored value is. The constructor seeds the
        /// stored value from the activity's EditFlagsValue (true when it is above 0).
        /// </summary>
        public bool IsFlagsEditable {
            get
            {
                if (IsEditableMode == false)
                    return false;
                else
                    return m_bIsFlagsEditable;
            }
            set
            {
                m_bIsFlagsEditable = value;
                RaisePropertyChanged(() => IsFlagsEditable);
            }
        }

        /// <summary>
        /// Resident-currency equivalent of the order, stored in objCurrentItem.Sum.
        /// calcNationalAmount writes it and calcSecondSum reads it to convert into the other side's
        /// currency.
        /// </summary>
        public decimal? NationalAmount
        {
            get
            {
                return objCurrentItem.Sum.Amount;
            }
            set
            {
                objCurrentItem.Sum.Amount = value;
                RaisePropertyChanged(() => this.NationalAmount);
            }
        }

        /// <summary>
        /// Reads and writes character 0 of m_sDocumentFlag. Example: with "01000", setting true
        /// gives "1" + "1000" = "11000".
        /// </summary>
        public bool IsUploadBS {
            get
            {
                return m_sDocumentFlag.Substring(0, 1) == "1";
            }
            set
            {
                m_sDocumentFlag = (value == true ? "1" : "0") + m_sDocumentFlag.Substring(1);
            }
        }

        /// <summary>
        /// Reads and writes character 1. Example: with "10000", setting true gives "1" + "1" +
        /// "000" = "11000".
        /// </summary>
        public bool IsConsolidated {
            get
            {
                return m_sDocumentFlag.Substring(1, 1) == "1";
            }
            set
            {
                m_sDocumentFlag = m_sDocumentFlag.Substring(0, 1) + (value == true ? "1" : "0") + m_sDocumentFlag.Substring(2);
            }
        }

        /// <summary>
        /// Reads and writes character 2, so the flag string needs at least three characters for the
        /// Substring calls to succeed. Example: "11000" set true gives "11" + "1" + "00" = "11100".
        /// </summary>
        public bool IsPrint {
            get
            {
                return m_sDocumentFlag.Substring(2, 1) == "1";
            }
            set
            {
                m_sDocumentFlag = m_sDocumentFlag.Substring(0, 2) + (value == true ? "1" : "0") + m_sDocumentFlag.Substring(3);
            }
        }

        /// <summary>
        /// Setting the debit amount drives the whole recalculation. It stores the value, validates
        /// it, computes NationalAmount from the debit sum, derives the credit amount from it,
        /// validates that too and notifies all three properties. Example: 100 in a foreign currency
        /// at rate 90, with a resident-currency credit side, gives NationalAmount 9000 and a credit
        /// amount of 9000.
        /// </summary>
        public decimal? DebitAmount
        {
            get
            {
                return objCurrentItem.PayerFeeSum.Amount;
            }
            set
            {
                objCurrentItem.PayerFeeSum.Amount = value;
                checkDebitSumma();
                calcNationalAmount(objCurrentItem.PayerFeeSum);
                calcSecondSum(objCurrentItem.PayerFeeSum, objCurrentItem.RecipientFeeSum);
                checkCreditSumma();
                RaisePropertyChanged(() => this.DebitAmount);
                RaisePropertyChanged(() => this.CreditAmount);
                RaisePropertyChanged(() => this.NationalAmount);
            }
        }

        /// <summary>
        /// Mirror of DebitAmount: the credit side becomes the source and the debit side is derived.
        /// Example: credit 10 at rate 100 gives NationalAmount 1000, and a debit currency at rate
        /// 90 then gets 1000 / 90 ≈ 11.11.
        /// </summary>
        public decimal? CreditAmount
        {
            get
            {
                return objCurrentItem.RecipientFeeSum.Amount;
            }
            set
            {
                objCurrentItem.RecipientFeeSum.Amount = value;
                checkCreditSumma();
                calcNationalAmount(objCurrentItem.RecipientFeeSum);
                calcSecondSum(objCurrentItem.RecipientFeeSum, objCurrentItem.PayerFeeSum);
                checkDebitSumma();
                RaisePropertyChanged(() => this.CreditAmount);
                RaisePropertyChanged(() => this.DebitAmount);
                RaisePropertyChanged(() => this.NationalAmount);
            }
        }

        public string FreeField1
        {
            get
            {
                return m_FreeField1;
            }
            set
            {
                m_FreeField1 = value;
                RaisePropertyChanged(() => this.FreeField1);
            }
        }

        public string FreeField2
        {
            get
            {
                return m_FreeField2;
            }
            set
            {
                m_FreeField2 = value;
                RaisePropertyChanged(() => this.FreeField2);
            }
        }

        public string FreeField3
        {
            get
            {
                return m_FreeField3;
            }
            set
            {
                m_FreeField3 = value;
                RaisePropertyChanged(() => this.FreeField3);
            }
        }

        public string FreeField4
        {
            get
            {
                return m_FreeField4;
            }
            set
            {
                m_FreeField4 = value;
                RaisePropertyChanged(() => this.FreeField4);
            }
        }

        public string DebitName
        {
            get
            {
                return CurrentItem.Payer.Denomination;
            }
            // The value is trimmed before it is stored, so it must not be null. checkDebitName
            // then flags an empty name.
            set
            {
                CurrentItem.Payer.Denomination = value.Trim();
                checkDebitName();
                RaisePropertyChanged(() => this.DebitName);
            }
        }

        public string DebitAccountNumber
        {
            get
            {
                return CurrentItem.Payer.Acc;
            }
            // A null or empty value skips the lookup, leaves the order untouched and only re-runs
            // the check with the previous m_bIsCorrectDebit. A non-empty number is stored on both
            // Payer.Acc and DebitAccountNumber even when no account is found, in which case Debit
            // becomes null and the field is marked invalid.
            set
            {
                if (value != null && value.Length > 0)
                {
                    RAccount objAccount = RAccount.GetAccount(value);
                    CurrentItem.Payer.Acc = value;
                    CurrentItem.DebitAccountNumber = value;
                    CurrentItem.Debit = objAccount;
                    if (objAccount != null)
                    {
                        // Only an account in the Opened state counts as valid. The name, currency
                        // and amount update still runs for accounts in other states.
                        m_bIsCorrectDebit = objAccount.ApplicationState == AccountState.Opened;
                        DebitName = objAccount.Comment;
                        CurrentItem.PayerFeeSum.Currency = objAccount.Currency;
                        DebitAmount = DebitAmount; // пересчитывает вторую сумму
                        // For owners of these two type IDs the owner's ID becomes the payer
                        // AgreeID, which makeOperationDocument later uses as PrimaryObjectID. For
                        // any other owner the previous AgreeID stays in place.
                        if (objAccount.Owner != null && (objAccount.Owner.TypeID == 109 || objAccount.Owner.TypeID == 101))
                        {
                            CurrentItem.Payer.AgreeID = objAccount.Owner.ID;
                        }
                    }
                    else
                    {
                        m_bIsCorrectDebit = false;
                    }
                }
                checkDebitAccountNumber();
                RaisePropertyChanged(() => this.DebitAccountNumber);
                RaisePropertyChanged(() => this.DebitName);
            }
        }

        public string CreditName
        {
            get
            {
                return CurrentItem.Recipient.Denomination;
            }
            set
            {
                CurrentItem.Recipient.Denomination = value.Trim();
                checkCreditName();
                RaisePropertyChanged(() => this.CreditName);
            }
        }

        public string CreditAccountNumber
        {
            get
            {
                return CurrentItem.Recipient.Acc;
            }
            // Same lookup as DebitAccountNumber applied to the recipient side. Here it is the
            // credit amount that is reassigned, so the debit amount is recalculated from the
            // credit side.
            set
            {
                if (value != null && value.Length > 0)
                {
                    RAccount objAccount = RAccount.GetAccount(value);
                    CurrentItem.Recipient.Acc = value;
                    CurrentItem.CreditAccountNumber = value;
                    CurrentItem.Credit = objAccount;
                    if (objAccount != null)
                    {
                        m_bIsCorrectCredit = objAccount.ApplicationState == AccountState.Opened;
                        CreditName = objAccount.Comment;
                        CurrentItem.RecipientFeeSum.Currency = objAccount.Currency;
                        CreditAmount = CreditAmount; //пересчитать вторую сумму
                        // Same owner-type rule as on the debit side, filling Recipient.AgreeID.
                        if (objAccount.Owner != null && (objAccount.Owner.TypeID == 109 || objAccount.Owner.TypeID == 101))
                        {
                            CurrentItem.Recipient.AgreeID = objAccount.Owner.ID;
                        }
                    }
                    else
                    {
                        m_bIsCorrectCredit = false;
                    }
                }
                checkCreditAccountNumber();
                RaisePropertyChanged(() => this.CreditAccountNumber);
                RaisePropertyChanged(() => this.CreditName);
            }
        }

        public string Description
        {
            get
            {
                return CurrentItem.Description;
            }
            // Trimmed like the names, so a null value is not accepted. An empty result is flagged
            // by checkDescription.
            set
            {
                CurrentItem.Description = value.Trim();
                checkDescription();
                RaisePropertyChanged(() => this.Description);
            }
        }

        public BankOrderViewModel(IActivity activity)
            : base(activity)
        {
            // The order matters: m_WorkMode must be set before Initialize, because Initialize and
            // the property setters it triggers branch on it.
            this.objActivity = (BankOrderActivity)base.Activity;
            m_WorkMode = objActivity.WorkMode;

            Initialize(objActivity);

            m_bOkPressed = false;
            // Flag editing is enabled only when the activity's EditFlagsValue is positive;
            // IsFlagsEditable still returns false in View mode.
            this.m_bIsFlagsEditable = objActivity.EditFlagsValue > 0 ? true : false;
            makeUchDocAdapter = new MakeUchDocForSimpleDocument();
            ErrorCollection.Clear();
        }

        /// <summary>
        /// Picks one of three paths. The new-order path is tested first, so a missing or zero
        /// OperationDocumentID leads there even in NewBankOrderFromObscureSummAccount mode. The
        /// last path loads an existing order and serves both View and edit.
        /// </summary>
        void Initialize(BankOrderActivity objActivity)
        {
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            // Reset before branching so the flag properties always have five characters to slice,
            // even when no flags are loaded later.
            m_sDocumentFlag = "00000";

            if (objActivity.OperationDocumentID == null || objActivity.OperationDocumentID == 0 || m_WorkMode == WorkModeType.New)
            {
                objCurrentItem = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.BankPayOrder) as RBankOrder;
                objCurrentItem.New = true;
                RBank objBankDebit = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
                // The settlement bank is passed as both the payer's and the recipient's bank.
                objCurrentItem.Create(objActivity.ScriptState.BankOperation, objBankDebit, objBankDebit, objActivity.ScriptState.Department, objActivity.ScriptState.User);

                m_sDocumentFlag = objActivity.DefaultFlagsValue;

                getCourseAdapter = new RGetNationalAmountAdapter(REnvironment.Current.OperDate);

                // Building from an accounting transaction: the account objects come first, and
                // then DebitAccountNumber is reassigned to itself so its setter re-runs the
                // lookup, validity flag, name and currency on whatever Payer.Acc holds. The sums
                // are replaced only afterwards, so the amount recalculation inside that setter
                // works on the sums that Create left in place.
                if (objActivity.AccountingTransactionID != null)
                {
                    //Создание ордера на основании бух.проводки
                    RAccountingTransaction objAccountingTransaction = RBusinessObjectFactory.Current.GetObject(objActivity.AccountingTransactionID, typeof(RAccountingTransaction)) as RAccountingTransaction;
                    objAccountingTransaction.Load();
                    objCurrentItem.Credit = objAccountingTransaction.CreditAccount as RAccount;
                    objCurrentItem.Debit = objAccountingTransaction.DebitAccount as RAccount;
                    DebitAccountNumber = DebitAccountNumber;
                    objCurrentItem.RecipientFeeSum = objAccountingTransaction.CreditSum;
                    objCurrentItem.PayerFeeSum = objAccountingTransaction.DebitSum;
                }
                else
                {
                    //Создание ордера с произвольными бух.проводками
                    decimal clientAccoountID = objActivity.ClientAccountID ?? 0;
                    // A missing ClientAccountID becomes 0. When that lookup yields no RAccount,
                    // the debit number is reassigned to itself so the setter still runs.
                    RAccount accClient = RBusinessObjectFactory.Current.GetObject(clientAccoountID, typeof(RAccount)) as RAccount;
                    // Both sides start at zero in the resident currency, so calcSecondSum copies
                    // amounts one to one until an account changes a currency.
                    objCurrentItem.PayerFeeSum = new RSum(RCurrency.ResidentCurrency, 0);
                    objCurrentItem.RecipientFeeSum = new RSum(RCurrency.ResidentCurrency, 0);
                    DebitAccountNumber = accClient != null ? accClient.Name : DebitAccountNumber;
                    // Self-assignments that only run each setter's validation, so empty name and
                    // description fields show errors as soon as the form opens.
                    DebitName = DebitName;
                    CreditName = CreditName;
                    Description = Description;
                }
                CreditAccountNumber = CreditAccountNumber;
                // Running debit and then credit leaves the credit amount derived from the debit
                // amount, and then derives the debit amount back from it. When the currencies
                // match, both end up equal to the debit amount.
                DebitAmount = DebitAmount;
                CreditAmount = CreditAmount;
                this.Title = "Новый документ: " + objCurrentItem.Type.Name;

            }
            else if(objActivity.WorkMode == WorkModeType.NewBankOrderFromObscureSummAccount)
            {
                // Reading BasePayment here loads the source debit payment through
                // OperationDocumentID on first use.
                RDebitPayment objDebitPayment = BasePayment as RDebitPayment;
                objCurrentItem = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.BankPayOrder) as RBankOrder;
                objCurrentItem.New = true;
                RBank objBankDebit = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
                objCurrentItem.Create(objActivity.ScriptState.BankOperation, objBankDebit, objBankDebit, objActivity.ScriptState.Department, objActivity.ScriptState.User);

                m_sDocumentFlag = objActivity.DefaultFlagsValue;

                getCourseAdapter = new RGetNationalAmountAdapter(REnvironment.Current.OperDate);

                objCurrentItem.CreateDate = DateTime.Now;
                objCurrentItem.Direction = RemittanceDirection.PaymentOrderTypeOut;
                objCurrentItem.TransferType = PaymentType.Mail;
                objCurrentItem.Order = 5;    
                objCurrentItem.Payer.Bank = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
                // When the bank operation has no typical document ID (null or 0), the fixed type
                // 133 is used.
                decimal typOperDoc = base.ScriptState.BankOperation.TypicalOperationDocumentID ?? 0;
                typOperDoc = typOperDoc == 0 ? 133 : typOperDoc; // !!! NOT CHANGE ID - 133!
                objCurrentItem.Type = RBusinessObjectFactory.Current.GetObject(typOperDoc, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument;
                objCurrentItem.Department = REnvironment.Current.Department;
                objCurrentItem.Creator = REnvironment.Current.User;
                objCurrentItem.AccountingTransactionDate = REnvironment.Current.OperDate;
                // The number comes from the document type's template for the accounting date, with
                // no substitution parameters.
                objCurrentItem.Number = objCurrentItem.Type.NumberTemplate.Interpret(objCurrentItem.AccountingTransactionDate.Value, new System.Collections.Generic.Dictionary<string, string>()).Value;
                // Both sides start from the receipt's currency and amount, so the order pays out
                // the full receipt amount.
                RSum objBaseSum = objDebitPayment.Sum as QUARATOR.Business.Money.RSum;
                objCurrentItem.PayerFeeSum = new RSum(objBaseSum.Currency) { Amount = objBaseSum.Amount };
                objCurrentItem.RecipientFeeSum = new RSum(objBaseSum.Currency) { Amount = objBaseSum.Amount };
                // The payment's number and date fill the first assignment template of the type to
                // form the description. When the type has no templates, the description is left as
                // Create set it.
                System.Collections.Generic.Dictionary<String, String> dicParams = new System.Collections.Generic.Dictionary<string, string>();
                dicParams.Add("Numb", objDebitPayment.Number);
                dicParams.Add("CreateDate" ,objDebitPayment.Date.ToString());
                if (objCurrentItem.Type.AssignmentCollection.Count > 0)
                {
                    objCurrentItem.Description = objCurrentItem.Type.AssignmentCollection[0].Interpret(REnvironment.Current.OperDate, dicParams).Value;
                }
                objCurrentItem.Inspector = REnvironment.Current.User;
                // The recipient's tax identifiers are copied from the payer of the source debit
                // payment.
                objCurrentItem.Recipient.INN = objDebitPayment.Payer.INN;
                objCurrentItem.Recipient.KPP = objDebitPayment.Payer.KPP;
                RDepartment currentDepartment = REnvironment.Current.Department as RDepartment;
                // For departments with these two status values, the payer's INN and KPP come from
                // ParentOwner1's legal person instead of the current department's.
                currentDepartment = currentDepartment.IntDepartmentStatus == 132 || currentDepartment.IntDepartmentStatus == 133 ? currentDepartment.ParentOwner1 as RDepartment : currentDepartment;
                objCurrentItem.Payer.INN = currentDepartment.LegalPerson.INN;
                objCurrentItem.Payer.KPP = currentDepartment.LegalPerson.CodeOfRegistration;
                // The debit account is the credit account of the payment's first transaction. When
                // the payment has no transactions, Payer.Acc stays as Create left it.
                if (objDebitPayment.Transactions.Count > 0)
                {
                    DebitAccountNumber = objDebitPayment.Transactions[0].CreditAccount.Name;
                }
                // These lines come after the account assignment above, whose setter would
                // otherwise set the payer name from the account's Comment. Payer.Bank is also
                // replaced here by the department's bank.
                DebitName = REnvironment.Current.Bank.Name;
                objCurrentItem.Payer.Denomination = REnvironment.Current.Bank.Name;
                objCurrentItem.Payer.Bank = REnvironment.Current.Department.Bank as RBank;
                objCurrentItem.LinkedRemittance = objDebitPayment;

                // Self-assignments that re-run validation and the amount recalculation. Both sums
                // share the receipt's currency, so calcSecondSum copies the amount unchanged.
                DebitName = DebitName;
                CreditName = CreditName;
                Description = Description;
                
                DebitAmount = DebitAmount;
                CreditAmount = CreditAmount;


                DebitAccountNumber = DebitAccountNumber;
                // When Recipient.Acc is still empty, this setter only runs the check, which keeps
                // a credit-account error in place until an account is chosen.
                CreditAccountNumber = CreditAccountNumber;
                this.Title = "Новый банковский ордер для отправки со счёта невыясненных сумм: " + objCurrentItem.Type.Name;

            }
            else
            {
                objCurrentItem = RBusinessObjectFactory.Current.GetObject(objActivity.OperationDocumentID, typeof(RBankOrder)) as RBankOrder;
                objCurrentItem.Load();

                // The cast needs the loaded order to have a Date, because rates for an existing
                // order are read on that date.
                getCourseAdapter = new RGetNationalAmountAdapter((DateTime)objCurrentItem.Date);

                // The currency is taken from characters 5-7 of the account number and matched
                // against the currency IDs padded to three digits. The account number must
                // therefore have at least 8 characters. When no ID matches, Currency becomes null
                // and the amount recalculation below reads Currency.ID.
                string currDebitAcc = objCurrentItem.Payer.Acc.Substring(5, 3);
                objCurrentItem.PayerFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == currDebitAcc);

                string currCreditAcc = objCurrentItem.Recipient.Acc.Substring(5, 3);
                objCurrentItem.RecipientFeeSum.Currency = RCurrencyCollection.CurrencyCollection.FirstOrDefault(p => p.ID.ToString().PadLeft(3, '0') == currCreditAcc);
                // Recalculates NationalAmount and the derived sum with the currencies just found,
                // and also records any amount errors for the loaded values.
                DebitAmount = DebitAmount;
                CreditAmount = CreditAmount;

                Description = Description;

                this.Title = objCurrentItem.Type.Name + " (" + objCurrentItem.ID.ToString() + ")";

                if (objCurrentItem.AdditionalInfo != null)
                {
                    // Splits into at most four fields, and any fragments after the fourth are
                    // ignored. Example: "a|b" sets FreeField1 to "a" and FreeField2 to "b", and
                    // FreeField3 and FreeField4 stay null.
                    string[] frags = objCurrentItem.AdditionalInfo.Split('|');
                    FreeField1 = frags[0];
                    if (frags.Length > 1)
                    {
                        FreeField2 = frags[1];
                        if (frags.Length > 2)
                        {
                            FreeField3 = frags[2];
                            if (frags.Length > 3)
                            {
                                FreeField4 = frags[3];
                            }
                        }
                    }
                }

                //загрузка флагов
                if (objActivity.SEID > 0 && objActivity.SEID != null)
                {
                    RAccountingTransactionCollection objTransCollection = new RAccountingTransactionCollection();
                    objTransCollection.OperationDocumentID = (decimal)objActivity.SEID;
                    objTransCollection.Load();
                    if (objTransCollection.Count > 0)
                    {
                        m_sDocumentFlag = objTransCollection[0].Flags;
                        m_nUchDocID = objTransCollection[0].ID;
                    }
                    else
                    {
                        m_nUchDocID = 0;
                    }
                }
            }
        }

        /// <summary>
        /// base.OnCloseCommand runs first. USER_CANCEL is then added unless saveForm set
        /// m_bOkPressed, so a close without a successful save reports a user cancel.
        /// </summary>
        protected override void OnCloseCommand()
        {
            base.OnCloseCommand();
            //Если выход был осуществлен не спомощью OK, то добавляем ошибку
            if (!m_bOkPressed)
            {
                ErrorCollection.Add(RError.USER_CANCEL);
            }
        }

        /// <summary>
        /// Resident-currency amounts are copied as they are. Any other currency is multiplied by
        /// the rate that getCourseAdapter returns for its ID, e.g. 100 at rate 90 gives 9000. The
        /// result goes through the NationalAmount setter, which raises its change notification.
        /// </summary>
        void calcNationalAmount(QUARATOR.Business.Money.ISum sum)
        {
            if (sum.Currency.ID == RCurrency.ResidentCurrency.ID)
            {
                NationalAmount = sum.Amount;
            }
            else
            {
                getCourseAdapter.CurrencyID = sum.Currency.ID;
                getCourseAdapter.Execute();
                NationalAmount = sum.Amount * (decimal)getCourseAdapter.Course;
            }
        }

        /// <summary>
        /// Derives sum2 from sum1 and must run after calcNationalAmount(sum1), because two of its
        /// three cases read NationalAmount. When the currencies are equal, the amount is copied. A
        /// resident-currency target receives NationalAmount. Any other target receives
        /// NationalAmount divided by its own rate, e.g. 9000 / 100 = 90.
        /// </summary>
        void calcSecondSum(QUARATOR.Business.Money.ISum sum1, QUARATOR.Business.Money.ISum sum2)
        {
            if (sum1.Currency.ID == sum2.Currency.ID)
            {
                sum2.Amount = sum1.Amount;
            }
            else
            {
                if (sum2.Currency.ID == RCurrency.ResidentCurrency.ID)
                {
                    sum2.Amount = NationalAmount;
                }
                else
                {
                    getCourseAdapter.CurrencyID = sum2.Currency.ID;
                    getCourseAdapter.Execute();
                    sum2.Amount = NationalAmount / (decimal)getCourseAdapter.Course;
                }
            }
        }

        void closeForm()
        {
            // Goes straight to OnCloseCommand without setting m_bOkPressed, so this path always
            // records USER_CANCEL.
            OnCloseCommand();
        }

        /// <summary>
        /// Does nothing in View mode. Otherwise validation errors stop the save before any
        /// transaction starts. Then the order is saved, makeOperationDocument runs, and the
        /// transaction commits, in that order inside one m_provider transaction.
        /// </summary>
        void saveForm()
        {
            if (m_WorkMode == WorkModeType.View)
            {
                return;
            }
            else
            {
                OnValidate();
                if (this.GetTemporaryErrors.Count > 0)
                {
                    ShowErrors(this.GetTemporaryErrors);
                    return;
                }
                // Null fields join as empty text, so four null fields give "|||". The joined value
                // is cut to its first 200 characters.
                CurrentItem.AdditionalInfo = FreeField1 + "|" + FreeField2 + "|" + FreeField3 + "|" + FreeField4;
                if (CurrentItem.AdditionalInfo.Length > 200)
                {
                    CurrentItem.AdditionalInfo = CurrentItem.AdditionalInfo.Substring(0, 200);
                }
                try
                {
                    m_provider.BeginTransaction(ScriptState);
                    
                    // An empty number is filled from the type's template inside the transaction,
                    // right before the first save.
                    if (objCurrentItem.Number.Length == 0)
                    {
                        objCurrentItem.Number = objCurrentItem.Type.NumberTemplate.Interpret(objCurrentItem.AccountingTransactionDate.Value, new System.Collections.Generic.Dictionary<string, string>()).Value;
                    }
                    CurrentItem.Save(m_provider);

                    makeOperationDocument();
                    m_provider.Commit();
                    m_bOkPressed = true;
                    CloseCommand.Execute(null);

                }
                catch (RGeneralException ex)
                {
                    // When ShowErrors returns true for a business error, the order save is not
                    // repeated. Only makeOperationDocument and the commit are retried, and any
                    // failure there rolls back and shows its errors. When ShowErrors returns
                    // false, the transaction is rolled back.
                    if (this.ShowErrors(ex.ErrorCollection))
                    {
                        try
                        {
                            makeOperationDocument();
                            m_provider.Commit();
                        }
                        catch (Exception innerEx)
                        {
                            m_provider.Rollback();
                            RGeneralException innerRex = innerEx as RGeneralException ?? new RGeneralException(string.Empty, innerEx);
                            this.ShowErrors(innerRex.ErrorCollection);
                            return;
                        }
                        m_bOkPressed = true;
                        CloseCommand.Execute(null);
                    }
                    else
                    {
                        m_provider.Rollback();
                    }
                }
                catch (Exception exO)
                {
                    // Any other exception rolls back and is wrapped in an RGeneralException so it
                    // appears through the same ShowErrors path.
                    m_provider.Rollback();
                    RGeneralException rex = new RGeneralException(string.Empty, exO);
                    this.ShowErrors(rex.ErrorCollection);
                }
            }

        }

        void PrintDoc()
        {
            // Sends "Print" as the report directory. PreviewPrintCommand sends "Screen" through
            // the overload instead.
            PrintDoc("Print");
        }

        void PrintDoc(string reportDir)
        {
            try
            {
                RNamedNullableValueListBase reportParameters = new RNamedNullableValueList();
                // The report name is the default value of the order type's ReportBankOrder
                // attribute. The parameters also carry the report directory and the current bank
                // operation ID, and the report operation runs with the no-op voidTerminated
                // handler.
                QUARATOR.Business.TypeManager.IAttribute reportAttribute = ((QUARATOR.Business.TypeManager.IMetadataType)CurrentItem.MetadataObject).Attributes.FindBySystemName(QUARATOR.Business.TypeManager.AttributeSystemName.ReportBankOrder);
                if (reportAttribute != null)
                {
                    RNamedNullableValue parameter = new RNamedNullableValue("ReportName", new StringWrapper(reportAttribute.DefaultValueExpression));
                    reportParameters.Add(parameter);
                    parameter = new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1"));
                    reportParameters.Add(parameter);
                    parameter = new RNamedNullableValue("ReportDir", new StringWrapper(reportDir));
                    reportParameters.Add(parameter);
                    parameter = new RNamedNullableValue("ShowFilter", new StringWrapper("2"));
                    reportParameters.Add(parameter);
                    parameter = new RNamedNullableValue("ParametersString", new StringWrapper("Операция=" + ScriptState.BankOperation.ID + ";"));
                    reportParameters.Add(parameter);
                    this.ExecuteTypicalOperation(TypicalOperationSystemName.ReportManagerWithoutFilter, reportParameters, voidTerminated);
                }
                else
                {
                    // Without the attribute no report is started, and a message box asks the user
                    // to create the attribute.
                    System.Windows.Forms.MessageBox.Show("Атрибут \"DocumentForm\" не найден, заведите атрибут и попробуйте снова", "Ошибка",
                                                          System.Windows.Forms.MessageBoxButtons.OK,
                                                          System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (System.Exception exG)
            {
                RGeneralException gen = new RGeneralException(String.Empty, exG);
                ShowErrors(gen.ErrorCollection);
            }
        }

        void makeOperationDocument()
        {
            ROperationDocument opDoc = null;
            // A new operation document is built when the script has none yet or the mode is New.
            // Otherwise the first operation document of the script state is updated.
            if (objActivity.ScriptState.OperDocCount == 0 || this.m_WorkMode == WorkModeType.New)
            {
                IBankOperation objbankOperation = RBankOperation.GetOperation((long)ScriptState.OPID);
                opDoc = new ROperationDocument(objbankOperation);
                opDoc.New = true;

                RAccount registeredAccount = RAccount.GetAccount(this.CurrentItem.Payer.Acc);

                // The payer account must exist and have an owner, and Payer.AgreeID must be set,
                // because the owner's type ID and the AgreeID cast to decimal become the primary
                // object.
                opDoc.PrimaryObjectBaseTypeID = registeredAccount.Owner.TypeID;
                opDoc.PrimaryObjectID = (decimal)(this.CurrentItem.Payer.AgreeID);
                opDoc.PrimaryObjectDivisionID = this.CurrentItem.Department.ID;
                opDoc.SecondaryObjectDivisionID = this.CurrentItem.Department.ID;
                opDoc.SourceDocumentID = this.CurrentItem.ID;

                // Only in NewBankOrderFromObscureSummAccount mode does a new document also get the
                // recipient account as its secondary object, using base type 105.
                if (m_WorkMode == WorkModeType.NewBankOrderFromObscureSummAccount)
                {
                    RAccount objAccount = RAccount.GetAccount(CurrentItem.Recipient.Acc);
                    opDoc.SecondaryObjectBaseTypeID = 105;//RObjectStandardTypes.Account;
                    opDoc.SecondaryObjectID = objAccount.ID;
                }
                m_provider.ErrorCollection.Clear();
                opDoc.Save(m_provider);
                // Records the saved order's ID in m_nUchDocID once a new operation document
                // exists.
                m_nUchDocID = this.CurrentItem.ID;
            }
            else
            {
                // In the reuse path the secondary object is always reset to the recipient account.
                // The primary object changes only in NewBankOrderFromObscureSummAccount mode,
                // where it becomes the payer account.
                opDoc = ScriptState.OperationDocuments[0] as ROperationDocument; // ключевой документ

                if (m_WorkMode == WorkModeType.NewBankOrderFromObscureSummAccount)
                {
                    RAccount objAccount = RAccount.GetAccount(CurrentItem.Payer.Acc);
                    opDoc.PrimaryObjectBaseTypeID = 105;//RObjectStandardTypes.Account;
                    opDoc.PrimaryObjectID = objAccount.ID;
                }

                RAccount objAccountRecipient = RAccount.GetAccount(CurrentItem.Recipient.Acc);
                opDoc.SecondaryObjectBaseTypeID = 105;//RObjectStandardTypes.Account;
                opDoc.SecondaryObjectID = objAccountRecipient.ID;
                opDoc.SourceDocumentID = this.CurrentItem.ID;

                opDoc.Save(m_provider);
            }

            // Делаем проводки
            RAccountingProcess.MakeAccountingTransactions(REnvironment.Current.SaveProviderPool.GetProvider(), opDoc, ScriptState.PHID, true);
            //Привязываем связанный документ
            if (m_WorkMode == WorkModeType.NewBankOrderFromObscureSummAccount)
            {
                BasePayment.LinkedRemittance = CurrentItem as RBaseRemittance;
                BasePayment.Save(m_provider);
            }
        }

        void ExecuteTypicalOperation(decimal operationCode, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // Resolves the operation by numeric code and hands it to the overload that starts it.
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((long)operationCode);
            ExecuteTypicalOperation(typicalOperation, operationParameters, handlerTerminate);
        }

        void ExecuteTypicalOperation(TypicalOperationSystemName operationName, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // Resolves the operation by system name and hands it to the same starting overload.
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(operationName);
            ExecuteTypicalOperation(typicalOperation, operationParameters, handlerTerminate);
        }

        /// <summary>
        /// Does nothing when the operation was not found. A null or empty parameter list is
        /// replaced by a new empty list. Each call resolves its own engine activity and subscribes
        /// the handler before Start, so the handler is attached before the operation begins.
        /// </summary>
        void ExecuteTypicalOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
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
                IOperationEngineActivity engineActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                engineActivity.Terminated += new TerminateEventHandler(handlerTerminate.Invoke);
                engineActivity.Start(typicalOperation, parameters);
            }
        }

        /// <summary>
        /// Termination handler for report operations, whose result is not needed.
        /// </summary>
        void voidTerminated(IActivity sender)
        {
        }

        /// <summary>
        /// Opens the account chooser pre-filtered by the start of the current debit number: the
        /// first five characters when there are at least five, the first three when there are three
        /// or four, and no filter otherwise. The current number is expected to be non-null here.
        /// </summary>
        void selectDebit()
        {
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();
            RNamedNullableValue parameter = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            parameters.Add(parameter);
            if (DebitAccountNumber.Length >= 5)
            {
                parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(DebitAccountNumber.Substring(0,5)));
                parameters.Add(parameter);
            }
            else if (DebitAccountNumber.Length >= 3)
            {
                parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(DebitAccountNumber.Substring(0, 3)));
                parameters.Add(parameter);
            }
            this.ExecuteTypicalOperation(TypicalOperationSystemName.AccountChoice, parameters, selectDebit_Terminated);
        }

        /// <summary>
        /// Same prefix filter as selectDebit, based on the credit number.
        /// </summary>
        void selectCredit()
        {
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();
            RNamedNullableValue parameter = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
            parameters.Add(parameter);
            if (CreditAccountNumber.Length >= 5)
            {
                parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(CreditAccountNumber.Substring(0, 5)));
                parameters.Add(parameter);
            }
            else if (CreditAccountNumber.Length >= 3)
            {
                parameter = new RNamedNullableValue("AccountBalance", new StringWrapper(CreditAccountNumber.Substring(0, 3)));
                parameters.Add(parameter);
            }
            this.ExecuteTypicalOperation(TypicalOperationSystemName.AccountChoice, parameters, selectCredit_Terminated);
        }

        /// <summary>
        /// Acts only on an OK result. A positive ID loads the account and assigns its Name through
        /// DebitAccountNumber, which re-runs lookup, validation and the amount recalculation. The
        /// empty catch means a result that cannot be converted or loaded leaves the form as it was.
        /// </summary>
        void selectDebit_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.OK)
            {
                (((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value).ToString();

                try
                {
                    decimal accountID = System.Convert.ToDecimal(((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value);
                    if (accountID > 0)
                    {
                        RAccount objSelectedObj = RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount)) as RAccount;
                        objSelectedObj.Load();
                        DebitAccountNumber = objSelectedObj.Name;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Credit counterpart of selectDebit_Terminated, ending in the CreditAccountNumber setter
        /// and its recalculation.
        /// </summary>
        void selectCredit_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.OK)
            {
                (((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value).ToString();

                try
                {
                    decimal accountID = System.Convert.ToDecimal(((QUARATOR.Business.BankOperation.IBankOperationResult)sender.Result.ResultObject).Value);
                    if (accountID > 0)
                    {
                        RAccount objSelectedObj = RBusinessObjectFactory.Current.GetObject(accountID, typeof(RAccount)) as RAccount;
                        objSelectedObj.Load();
                       
                        CurrentItem.Credit = objSelectedObj;
                        CreditAccountNumber = objSelectedObj.Name;
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Errors are keyed by the property name, so they attach to the matching field. A non-empty
        /// name removes the earlier error.
        /// </summary>
        void checkDebitName()
        {
            if (DebitName.Length == 0)
            {
                AddError("DebitName", "Не заполнено наименование плательщика");
                return;
            }
            RemoveError("DebitName");
        }

        void checkCreditName()
        {
            if (CreditName.Length == 0)
            {
                AddError("CreditName", "Не заполнено наименование получателя");
                return;
            }
            RemoveError("CreditName");
        }

        /// <summary>
        /// Uses the flag left by the last account lookup instead of checking the number again.
        /// </summary>
        void checkDebitAccountNumber()
        {
            if (!m_bIsCorrectDebit)
            {
                AddError("DebitAccountNumber", "По дебету должен быть указан зарегистрированный действующий счет");
                return;
            }
            RemoveError("DebitAccountNumber");
        }

        void checkCreditAccountNumber()
        {
            if (!m_bIsCorrectCredit)
            {
                AddError("CreditAccountNumber", "По кредиту должен быть указан зарегистрированный действующий счет");
                return;
            }
            RemoveError("CreditAccountNumber");
        }

        void checkDescription()
        {
            if (Description.Length == 0)
            {
                AddError("Description", "Не заполнено назначение платежа");
                return;
            }
            RemoveError("Description");
        }

        /// <summary>
        /// A null, zero or negative amount is an error, e.g. 0.00 fails. Any positive amount clears
        /// the error.
        /// </summary>
        void checkDebitSumma()
        {
            if (DebitAmount == null || DebitAmount <= 0)
            {
                AddError("DebitAmount", "Сумма по дебету должна быть положительной");
                return;
            }
            RemoveError("DebitAmount");
        }

        /// <summary>
        /// Same rule as checkDebitSumma, applied to the credit amount.
        /// </summary>
        void checkCreditSumma()
        {
            if (CreditAmount == null || CreditAmount <= 0)
            {
                AddError("CreditAmount", "Сумма по кредиту должна быть положительной");
                return;
            }
            RemoveError("CreditAmount");
        }

        public ICommand SelectDebitCommand
        {
            // Each read of a command property creates a new RDelegateCommand wrapping the private
            // method.
            get { return new RDelegateCommand(() => { selectDebit(); }); }
        }

        public ICommand SelectCreditCommand
        {
            get { return new RDelegateCommand(() => { selectCredit(); }); }
        }

        /// <summary>
        /// Closing through this command goes through closeForm and so records USER_CANCEL.
        /// </summary>
        public ICommand СloseFormCommand
        {
            get { return new RDelegateCommand(() => { closeForm(); }); }
        }

        public ICommand SaveFormCommand
        {
            get { return new RDelegateCommand(() => { saveForm(); }); }
        }

        public ICommand PrintCommand
        {
            get
            {
                // Printing is enabled through PrintIsEnabled, while PreviewPrintCommand has no
                // enable condition.
                return new RDelegateCommand(
                    PrintDoc,
                    PrintIsEnabled
                   );
            }
        }

        public bool PrintIsEnabled()
        {
            // Enabled only once the order has a positive ID, that is after it has been saved or
            // loaded.
            return CurrentItem.ID > 0;
        }

        public ICommand PreviewPrintCommand
        {
            get { return new RDelegateCommand(() => { PrintDoc("Screen"); }); }
        }
    }
}
