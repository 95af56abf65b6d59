/*
 * Drives a form that creates, edits or views a debit payment document (RDebitPayment) inside an
 * activity-driven operation. The constructor takes one of three start paths from the activity's
 * work mode. It builds a fresh document, optionally prefilled from a source document and its card
 * file, or a return document built from an already saved payment, or it loads an existing document
 * by ID. Every bound property writes straight into the current payment and then runs a check
 * method that adds or removes a named error; the account-number setters also look up the
 * registered account and pull in bank and owner details. saveForm validates again, fills the
 * operation document, links any card file and saves everything in one transaction on the provider
 * taken at construction. The print commands start a report-choosing operation through the
 * operation engine.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Data;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Collections.Generic;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Accounting.TransactionType;
using QUARATOR.BusinessFactory;
using QUARATOR.TransactionManagement;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Payment.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.CardFile;
using QUARATOR.Business.BankTopology;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The base class supplies the members used here, such as AddError, RemoveError, OnValidate,
    /// GetTemporaryErrors, ShowErrors, ScriptState, Title and CloseCommand. The fields
    /// m_IsCorrectDebit, m_IsCorrectCredit, m_DebitAccountId, m_CreditAccountId, m_CardFile and
    /// m_nMaxSum are filled during construction and by property setters. IsCorrectAccounts,
    /// checkSumma and saveForm read them later, so the order in which the setters run decides what
    /// those methods see.
    /// </summary>
    public class DebitPaymentViewModel : RBaseEditablePhaseViewModel
    {
        #region Переменные
        /// <summary>
        /// Активность
        /// </summary>
        private DebitPaymentActivity m_Activity;

        /// <summary>
        /// Источник соединения.
        /// </summary>
        private IRSaveProvider m_provider;

        /// <summary>
        /// Режим работы формы.
        /// </summary>
        private WorkModeType m_WorkMode;

        /// <summary>
        /// Переменная соответствующая таблице DA_REMITTANCE.
        /// </summary>
        private RBaseRemittance m_BasePayment;

        /// <summary>
        /// Корректность объекта дебетуемого счета.
        /// </summary>
        private Boolean m_IsCorrectDebit;

        /// <summary>
        /// Корректность объекта кредитуемого счета.
        /// </summary>
        private Boolean m_IsCorrectCredit;

        /// <summary>
        /// ИД объекта по дебеутемому счету.
        /// </summary>
        private Decimal? m_DebitAccountId;

        /// <summary>
        /// ИД объекта по кредитуемому счета.
        /// </summary>
        private Decimal? m_CreditAccountId;

        /// <summary>
        /// Текущи платеж.
        /// </summary>
        private RDebitPayment m_CurrentItem;

        /// <summary>
        /// Коллекция элементов ТО "Виды платежа в рублях".
        /// </summary>
        private static RStandardCollection m_ColPayTypes;

        /// <summary>
        /// Коллекция элементов ТО "Кода оснований отвлечения средств".
        /// </summary>
        private static RStandardCollection m_ColPayReasons;

        /// <summary>
        /// Коллекция элементов ТО "Типы платежей при уплате налогов".
        /// </summary>
        private static RStandardCollection m_ColTaxPayTypes;

        /// <summary>
        /// Коллекция элементов ТО "Очераность платежа". 
        /// </summary>
        private static RStandardCollection m_ColPaymentOrders;

        /// <summary>
        /// Максимально возможная сумма к дебетованию.
        /// </summary>
        private Decimal? m_nMaxSum;

        /// <summary>
        /// Картотека, соответствующая данному документу.
        /// </summary>
        private RCardFileDocument m_CardFile;

        /// <summary>
        /// Нажатие кнопки Ок
        /// </summary>
        private Boolean m_bOkPressed;

        /// <summary>
        /// Полная картотека условий платежей ТО ИНКАЗО
        /// </summary>
        private RStandardCollection m_PayConditions;
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="activity">Активность.</param>
        public DebitPaymentViewModel(IActivity activity) : base(activity) 
        {
            // The direct cast means this view model works only with a DebitPaymentActivity; any
            // other activity fails here with InvalidCastException before anything else is set up.
            m_Activity = (DebitPaymentActivity)Activity;
            // One save provider is taken from the pool for the life of the form; saveForm opens,
            // commits and rolls back its transaction on this same instance.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();
            // The work mode is copied once, and every editable or read-only flag, and the branch
            // chosen in saveForm, reads this copy rather than the activity.
            m_WorkMode = m_Activity.WorkMode;


            //если режим создания нового документа или создания документа с картотеки, создаем новый документ
            if (!m_Activity.OperationDocumentID.HasValue || m_WorkMode == WorkModeType.New ||
                m_WorkMode == WorkModeType.NewCardPayment )
            {
                // A missing OperationDocumentID sends even a return-mode activity down this path,
                // so the return branch below is reached only when an ID exists, which BasePayment
                // needs in order to load the original payment.
                InitNewPaymentDocument();
            }
            else if (m_Activity.WorkMode == WorkModeType.NewForReturnFromObscureSummAccount)
            {
                // Builds a document that sends the money of the payment named by
                // OperationDocumentID back to that payment's payer.
                InitNewReturnFromObscureSummAccount();
            }
            else
            {
                // For every other mode the saved document is fetched by ID as an RDebitPayment and
                // loaded; the as-cast yields null for another object type, and the Load call that
                // follows needs a real object.
                m_CurrentItem = RBusinessObjectFactory.Current.GetObject(m_Activity.OperationDocumentID, typeof(RDebitPayment)) as RDebitPayment;
                m_CurrentItem.Load();
                m_IsCorrectDebit = true;

                // Заполняем заголовок окна.
                Title = m_CurrentItem.Type.Name + " (" + m_CurrentItem.ID + ")";
            }

            // The debit flag starts as true for an existing document so that it is not rejected
            // by IsCorrectAccounts. A new document keeps the result of its account lookup. The
            // credit flag is never set here and stays false until checkCreditAccount
            // runs.
            m_bOkPressed = false;

            //очищаем коллекцию ошибок
            ErrorCollection.Clear();
        }

        /// <summary>
        /// Создание нового платёжного документа
        /// </summary>
        private void InitNewPaymentDocument()
        {
            // The document is created from the activity's source document type; when that value is
            // null, 743 is passed instead.
            m_CurrentItem = RBusinessObjectFactory.Current.CreateObject((Int64)(m_Activity.TypicalSourceDocID.Value ?? 743)) as RDebitPayment;
            // New, CreateDate and Direction are set before any property setter runs, because the
            // setters and checks below all work on this object.
            m_CurrentItem.New = true;
            m_CurrentItem.CreateDate = DateTime.Now;
            m_CurrentItem.Direction = RemittanceDirection.DEBIT;
            // Going through the property rather than the field raises PropertyChanged for the
            // transfer type; CurrentItem is already assigned, so its null guard passes.
            CurrentPayType = PaymentType.Electronic;
            // New documents default to order 5; the return path uses 6.
            m_CurrentItem.Order = 5;
            // The type ID is the activity's TypicalOperDocID, else the bank operation's
            // TypicalOperationDocumentID, else 0, and a result of 0 is replaced by 127. Example:
            // both null gives 0, so 127 is used; activity null and bank operation 55 gives 55. The
            // chain is evaluated twice, once for the zero test and once for the value.
            m_CurrentItem.Type = (RBusinessObjectFactory.Current.GetObject((m_Activity.TypicalOperDocID.Value ?? base.ScriptState.BankOperation.TypicalOperationDocumentID ?? 0) == 0 ? 127 : m_Activity.TypicalOperDocID.Value ?? base.ScriptState.BankOperation.TypicalOperationDocumentID ?? 0, typeof(RTypicalOperationDocument)) as RTypicalOperationDocument);
            // Department and creator come from the current environment, so a document always
            // records the session that made it.
            m_CurrentItem.Department = REnvironment.Current.Department;
            m_CurrentItem.Creator = REnvironment.Current.User;

            // A positive SEIDValue names a source document to copy from; a null SEIDValue makes
            // the lifted comparison false, so the else branch runs.
            if (m_Activity.SEIDValue > 0 && m_Activity.SEIDValue != null)
            {
                // The source is loaded as the common debit/credit payment base type, so any
                // payment of that family can be used as a template.
                var docOriginal = RBusinessObjectFactory.Current.GetObject(m_Activity.SEIDValue.Value,
                        typeof(RBaseDebitCreditPayment)) as RBaseDebitCreditPayment;

                docOriginal.Load();

                // The account object is set first and the number afterwards. The
                // DebitAccountNumber setter runs CheckDebitAccount, which may overwrite INN, KPP
                // and name from the account's owner; the source payer's values assigned next
                // therefore take precedence.
                CurrentItem.Debit = docOriginal.Debit;
                this.DebitAccountNumber = docOriginal.DebitAccountNumber;
                this.DebitINN = docOriginal.Payer.INN;
                this.DebitKPP = docOriginal.Payer.KPP;
                this.DebitName = docOriginal.Payer.Denomination;

                // Same order on the credit side: the account number setter may fill recipient
                // details from the account owner, and the source recipient's INN, KPP and name
                // then replace them.
                CurrentItem.Credit = docOriginal.Credit;
                this.CreditAccountNumber = docOriginal.CreditAccountNumber;
                this.CreditINN = docOriginal.Recipient.INN;
                this.CreditKPP = docOriginal.Recipient.KPP;
                this.CreditName = docOriginal.Recipient.Denomination;

                // An empty loro account is replaced by twenty zeros, which is exactly the length
                // checkCreditCorAccount accepts, so the field passes validation.
                this.CreditCorAccount = String.IsNullOrEmpty(docOriginal.Recipient.Bank.LoroAccount) ? "00000000000000000000" : docOriginal.Recipient.Bank.LoroAccount;
                // The BIC is assigned after the correspondent account and bank name; its setter
                // looks the bank up again and, when found, replaces both from the bank record.
                this.CreditBankName = docOriginal.Recipient.Bank.Name;
                this.CreditBankBIC = docOriginal.Recipient.Bank.BIK;

                // The setter trims the description and flags it when empty.
                this.Description = docOriginal.Description;

                // The legal payment is cloned and then marked New with ID 0, so the copy is
                // handled as a separate new object and not as the source document's record.
                m_CurrentItem.LegalPayment = (RBaseProviderLegalPayment)docOriginal.LegalPayment.Clone();
                m_CurrentItem.LegalPayment.New = true;
                m_CurrentItem.LegalPayment.ID = 0;
                // A fresh parameter collection owned by the clone replaces whatever the clone
                // carried, and each source parameter's Name and Value is copied into a new
                // parameter object. The copy therefore holds its own parameter objects and not the
                // source's.
                m_CurrentItem.LegalPayment.Parameters = new RProviderLegalPaymentParameterCollection(m_CurrentItem.LegalPayment);
                foreach (RProviderLegalPaymentParameter oldparam in docOriginal.LegalPayment.Parameters)
                {
                    var param = new RProviderLegalPaymentParameter(true);
                    param.Name = oldparam.Name;
                    param.Value = oldparam.Value;
                    m_CurrentItem.LegalPayment.Parameters.Add(param);  
                }

                // The same SEIDValue ID is read a second time as a card file document, so the
                // source document is also treated as the card file this payment settles.
                m_CardFile = RBusinessObjectFactory.Current.GetObject(m_Activity.SEIDValue.Value,
                        typeof(RCardFileDocument)) as RCardFileDocument;
                m_CardFile.Load();

                // The card file's remaining sum becomes the upper limit that checkSumma enforces
                // on the payment amount.
                m_nMaxSum = m_CardFile.Sum.Amount;

                // For a saved card file with Flag "1" the amount is prefilled with the lesser of
                // the debit account's rest and the card sum, unless the rest is zero. Example:
                // card sum 1000 with rest 400 gives 400; rest 0 gives 1000; rest 1500 gives 1000.
                if (m_CardFile.ID > 0 && m_CardFile.Flag == "1")
                {
                    CurrentItem.Sum.Amount = (CurrentItem.Debit.Rest.Amount < m_nMaxSum && CurrentItem.Debit.Rest.Amount != 0)
                        ? CurrentItem.Debit.Rest.Amount
                        : m_nMaxSum;
                }

            }
            else
            {
               // A missing client account ID becomes 0, and the lookup is still made with that ID.
               Decimal clientAccID = m_Activity.ClientAccountID.GetValueOrDefault(0);
                RAccount accFromActivity = RBusinessObjectFactory.Current.GetObject(clientAccID, typeof(RAccount)) as RAccount;
                // Only a found account with a non-zero ID supplies the payer account number;
                // otherwise the current value is assigned back to itself.
                if (accFromActivity != null && accFromActivity.ID != 0)
                { DebitAccountNumber = accFromActivity.Name; }
                else
                { DebitAccountNumber = DebitAccountNumber; }
                
                
              
                // Assigning each property to itself runs its setter, so every field's check method
                // records or clears its error and PropertyChanged is raised for the initial,
                // usually empty, values.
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

            // Self-assignment again, so date, number and sum are validated and shown for every new
            // document, whichever branch ran above.
            Date = Date;
            Number = Number;
            Summa = Summa;

            // Runs the pay-condition setter with the current value, which triggers
            // checkCurrentPayCondition; for incasso documents with no condition yet this records
            // an error.
            CurrentPayCondition = CurrentPayCondition;

            // The title is prefixed with "Новый документ" followed by the type's name.
            Title = "Новый документ: " + m_CurrentItem.Type.Name;
        }

        /// <summary>
        /// Builds a return document in NewForReturnFromObscureSummAccount mode. The original payer
        /// becomes the recipient. The debit side is the account the original payment was credited
        /// to, and the payer is the bank itself. The new document and the original are linked both
        /// ways, the other direction being set in saveForm.
        /// </summary>
        private void InitNewReturnFromObscureSummAccount()
        {
            // BasePayment loads lazily from OperationDocumentID. Every originalPayment access below
            // assumes that load returned an RDebitPayment.
            RDebitPayment originalPayment = BasePayment as RDebitPayment;

            // Creation mirrors the new-document path, using the same 743 fallback, but with
            // telegraph transfer and order 6.
            m_CurrentItem = RBusinessObjectFactory.Current.CreateObject((Int64)(m_Activity.TypicalSourceDocID.Value ?? 743)) as RDebitPayment;
            m_CurrentItem.New = true;
            m_CurrentItem.CreateDate = DateTime.Now;
            m_CurrentItem.Direction = RemittanceDirection.DEBIT;
            m_CurrentItem.TransferType = PaymentType.Telegraph;
            m_CurrentItem.Order = 6;
            
            // The payer bank is first set to the settlement bank and is replaced by the
            // department's bank further down, after the debit fields have been filled.
            m_CurrentItem.Payer.Bank = RBusinessObjectFactory.Current.GetObject(REnvironment.Current.SettlementBank.ID, typeof(RBank)) as RBank;
            // Unlike the new-document path, 127 is used only when both IDs are null; an explicit 0
            // from either source is passed through unchanged.
            m_CurrentItem.Type = (RBusinessObjectFactory.Current.GetObject((m_Activity.TypicalOperDocID.Value ?? base.ScriptState.BankOperation.TypicalOperationDocumentID ?? 127), 
                typeof(RTypicalOperationDocument)) as RTypicalOperationDocument);
            
            m_CurrentItem.Department = REnvironment.Current.Department;
            m_CurrentItem.Creator = REnvironment.Current.User;
            // The accounting date is the environment's operation date, and the number template
            // below is interpreted against that date.
            m_CurrentItem.AccountingTransactionDate = REnvironment.Current.OperDate;

            // The number comes from the type's template with no extra keys, set through the setter
            // so checkNumber runs.
            Number = m_CurrentItem.Type.NumberTemplate.Interpret(m_CurrentItem.AccountingTransactionDate.Value, new Dictionary<String, String>()).Value;

            // The amount is taken from the original payment, so the return always equals the
            // original sum.
            m_CurrentItem.Sum = originalPayment.Sum;
            // The description template receives the original's number under "Numb" and its date
            // text under "CreateDate". Only the first assignment template is used; with none, the
            // description stays as created and checkDescription flags it when empty.
            var dictKeyValues = new Dictionary<String, String>();
            dictKeyValues.Add("Numb", originalPayment.Number);
            dictKeyValues.Add("CreateDate", originalPayment.Date.ToString());
            if (m_CurrentItem.Type.AssignmentCollection.Count > 0)
            {
                m_CurrentItem.Description = m_CurrentItem.Type.AssignmentCollection[0].Interpret(REnvironment.Current.OperDate, dictKeyValues).Value;
            }
            // The document date is set to the current moment through the setter, so checkDate
            // runs.
            Date =  DateTime.Now;
            // The current user is recorded as inspector of the return document.
            m_CurrentItem.Inspector = REnvironment.Current.User;
            // The original payer's INN, KPP, account, name and bank become the recipient side. An
            // empty loro account is again replaced by twenty zeros.
            CreditINN = originalPayment.Payer.INN;
            CreditKPP = originalPayment.Payer.KPP;
            CreditCorAccount = String.IsNullOrEmpty(originalPayment.Payer.Bank.LoroAccount) ? "00000000000000000000" : originalPayment.Payer.Bank.LoroAccount;
            CreditAccountNumber = originalPayment.Payer.Acc;
            CreditName = originalPayment.Payer.Denomination;
            CreditBankBIC = originalPayment.Payer.Bank.BIK;

            m_CurrentItem.Recipient.Bank.BIK = originalPayment.Payer.Bank.BIK;
            // For a department whose IntDepartmentStatus is 132 or 133, ParentOwner1 is used
            // instead, and the payer INN and KPP come from that department's legal person.
            var dep = REnvironment.Current.Department as RDepartment;
            if (dep.IntDepartmentStatus == 132 || dep.IntDepartmentStatus == 133)
                dep = dep.ParentOwner1 as RDepartment;
            DebitINN = dep.LegalPerson.INN;
            DebitKPP = dep.LegalPerson.CodeOfRegistration;

            // The debit account is the credit account of the original's first transaction. With no
            // transactions the debit number stays as created and is not validated here.
            if (originalPayment.Transactions.Count > 0)
                DebitAccountNumber = originalPayment.Transactions[0].CreditAccount.Name;

            // The account ID is looked up again from Payer.Acc whether or not the setter above
            // ran; saveForm reads this ID to find the debit account.
            m_DebitAccountId = RAccount.GetAccountIDByName(CurrentItem.Payer.Acc, AccountState.Opened);

            // The payer name and denomination become the bank's name, and the payer bank becomes
            // the department's bank, replacing the settlement bank set earlier.
            DebitName = REnvironment.Current.Bank.Name;
            m_CurrentItem.Payer.Denomination= REnvironment.Current.Bank.Name;
            m_CurrentItem.Payer.Bank = REnvironment.Current.Department.Bank as Business.BankTopology.RBank;
            // Links the new document to the original; saveForm sets the reverse link on the
            // original.
            m_CurrentItem.LinkedRemittance = originalPayment;
            
            // Self-assignments run each setter once more so every field is validated and announced
            // with its final value.
            Date = Date;
            Number = Number;
            Summa = Summa;
            
            Description = Description;

            DebitINN = DebitINN;
            DebitKPP = DebitKPP;
            DebitName = DebitName;
            DebitAccountNumber = DebitAccountNumber;
            
            CreditINN = CreditINN;
            CreditKPP = CreditKPP;
            CreditName = CreditName;
            CreditAccountNumber = CreditAccountNumber;

            CreditBankBIC = CreditBankBIC;
            CreditCorAccount = CreditCorAccount;
            CreditBankName = CreditBankName;

            // The title uses the return-document prefix followed by the type's name.
            Title = "Новый документ на возврат со счёта невыясненных сумм: " + m_CurrentItem.Type.Name;
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Базовый платеж
        /// </summary>
        public RBaseRemittance BasePayment
        {
            // The original payment is loaded on first access from the activity's
            // OperationDocumentID and cached; later calls return the same object without
            // reloading.
            get
            {
                DebitPaymentActivity actv = (DebitPaymentActivity)Activity;
                if (m_BasePayment == null)
                {
                    m_BasePayment = RBusinessObjectFactory.Current.GetObject(actv.OperationDocumentID, typeof(RDebitPayment)) as RDebitPayment;
                    m_BasePayment.Load();
                }
                return m_BasePayment;
            }
        }

        /// <summary>
        /// Признак редактирования блока кредита. Блок кредитует редактируется всегда, кроме возврата с НВСС
        /// </summary>
        public Boolean IsCreditEditableMode
        {
            // The credit block can be edited in any non-view mode except the return mode, where
            // the recipient is fixed to the original payer.
            get { return this.IsEditableMode && !(m_WorkMode == WorkModeType.NewForReturnFromObscureSummAccount); }
        }

        /// <summary>
        /// Признак редактирования блока кредита. Блок кредитует редактируется всегда, кроме возврата с НВСС
        /// </summary>
        public Boolean IsCreditReadOnly
        {
            // Plain negation, kept so XAML can bind a read-only flag directly.
            get { return !this.IsCreditEditableMode; }
        }

        /// <summary>
        /// Признак видимости поля для платежного поручения
        /// </summary>
        public Visibility IsPaymentOrder
        {
            // TypeID is cast to Int32 and then compared with the Int64 enum value; the field is
            // shown only for a payment order.
            get { return (Int32)CurrentItem.TypeID != (Int64)PaymentTypes.PaymentOrder ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Boolean IsPaymentOrderBool
        {
            // Boolean form of the same payment-order test, used by IsSummEditableMode.
            get { return (Int32)CurrentItem.TypeID == (Int64)PaymentTypes.PaymentOrder ? true : false; }
        }

        public Visibility IsIncassoPayment
        {
            // The incasso-only fields are visible only when the type matches
            // PaymentTypes.IncassoDoc.
            get { return (Int32)CurrentItem.TypeID != (Int64)PaymentTypes.IncassoDoc ? Visibility.Collapsed : Visibility.Visible; }
            
        }

        /// <summary>
        /// Признак редактирования всей формы.
        /// </summary>
        public Boolean IsEditableMode
        {
            // Every mode other than View is editable.
            get { return !(m_WorkMode == WorkModeType.View); }
        }

        /// <summary>
        /// Признак "только чтение" для всей формы.
        /// </summary>
        public Boolean IsReadOnly
        {
            // Read-only exactly when the mode is View.
            get { return (m_WorkMode == WorkModeType.View); }
        }

        /// <summary>
        /// Признак того, что поле "Номер документа" редактируется.
        /// </summary>
        public Boolean IsNumberEditable
        {
            // The number is typed by hand only outside view mode and only when the type has an
            // empty number template; otherwise the template supplies it and saveForm recomputes
            // it.
            get { return m_WorkMode == WorkModeType.View ? false : m_CurrentItem.Type.NumberTemplate.Template.Length == 0; }
        }

        /// <summary>
        /// Признак того, что поле "Номер документа" только для чтения.
        /// </summary>
        public Boolean IsNumberReadOnly
        {
            get { return !IsNumberEditable; }
        }

        /// <summary>
        /// Признак того, что поле "Сумма документа" редактируется.
        /// </summary>
        public Boolean IsSummEditableMode
        {
            // The sum is editable wherever the credit block is, except for a payment order taken
            // from a card file with Flag "1". For that case it is editable only when the card's
            // acceptance type is oppodrotpc. A payment order without a card file is editable.
            get
            {
                if (IsCreditEditableMode)
                {
                    if (IsPaymentOrderBool)
                    {
                        if (IsPaymentOrderBool && (m_CardFile == null || m_CardFile.Flag != "1"))
                        {
                            return true;
                        }
                        else if (IsPaymentOrderBool && m_CardFile.Flag == "1"
                                 && m_CardFile.Accept.TypeID == (Int64)TransactionTypes.oppodrotpc)
                        {
                            return true;
                        }
                        else
                            return false;
                    }
                    else
                        return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Признак того, что поле "Сумма документа" только для чтения.
        /// </summary>
        public Boolean IsSummReadOnly
        {
            get { return !IsSummEditableMode; }
        }

        /// <summary>
        /// Текущий платеж на форме.
        /// </summary>
        public RDebitPayment CurrentItem
        {
            get { return m_CurrentItem; }
        }

        /// <summary>
        /// Текущий тип платежа.
        /// </summary>
        public PaymentType CurrentPayType
        {
            // The getter reads CurrentItem without a null check, while the setter guards against
            // null; the setter raises PropertyChanged either way.
            get
            {
                return CurrentItem.TransferType;
            }
            set
            {
                if (CurrentItem != null)
                {
                    CurrentItem.TransferType = value;
                }

                RaisePropertyChanged(() => this.CurrentPayType);
            }
        }

        /// <summary>
        /// Текущее основание отвлечения средств.
        /// </summary>
        public IStandardCollectionItem CurrentPayReason
        {
            get
            {
                // The lookup reads the static field directly, so PayReasons must have been read
                // once, which fills it, before this getter runs. The match is on StringID against
                // the stored "@4" parameter.
                return CurrentItem != null ? m_ColPayReasons.FirstOrDefault(p => p.StringID == PayReason) : null;
            }
            set
            {
                // Clearing the selection stores an empty string, which matches the blank first
                // item in PayReasons.
                PayReason = value == null ? "" : value.StringID;
                RaisePropertyChanged(() => this.CurrentPayReason);
            }
        }

        /// <summary>
        /// Текущий код типа платежа для уплаты налога.
        /// </summary>
        public IStandardCollectionItem CurrentTaxPayType
        {
            get
            {
                // Same pattern for the tax payment type, stored as parameter "@8"; TaxPayTypes
                // must have filled the static field first.
                return CurrentItem != null ? m_ColTaxPayTypes.FirstOrDefault(p => p.StringID == PayType) : null;
            }
            set
            {
                // A null selection is stored as an empty string.
                PayType = value == null ? "" : value.StringID;
                RaisePropertyChanged(() => this.CurrentTaxPayType);
            }
        }

        /// <summary>
        /// Коллекция элементов ТО "Код оснований отвлечения средств".
        /// </summary>
        public RStandardCollection PayReasons
        {
            get
            {
                // The static list is built once and shared by every instance. A blank item with ID
                // 0 comes first so that the form can show "no reason".
                if (m_ColPayReasons == null)
                {
                    m_ColPayReasons = new RStandardCollection();
                    m_ColPayReasons.Add(new RStandardCollectionItem(0, "", "", ""));
                    m_ColPayReasons.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TaxPaymentReasons));
                }
                return m_ColPayReasons;
            }
            set { }
        }

        /// <summary>
        /// Коллекция элементов ТО "Типы платежей при уплате налогов".
        /// </summary>
        public RStandardCollection TaxPayTypes
        {
            get
            {
                if (m_ColTaxPayTypes == null)
                {
                    // Built once for all instances, with a leading blank item, from the
                    // TaxPaymentTypes standard collection.
                    m_ColTaxPayTypes = new RStandardCollection();
                    m_ColTaxPayTypes.Add(new RStandardCollectionItem(0, "", "", ""));
                    m_ColTaxPayTypes.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TaxPaymentTypes));
                }
                return m_ColTaxPayTypes;
            }
            set { }
        }

        /// <summary>
        /// Статус.
        /// </summary>
        public String Status
        {
            // Status, KBK, ОКАТО, PayReason, Period, DocNumber, DocDate and PayType are stored as
            // legal payment parameters under the codes "@1" to "@8". A missing parameter reads as
            // an empty string.
            get { return GetParametrValue("@1"); }
            set { SetParametsValue("@1", value); }
        }

        /// <summary>
        /// КБК.
        /// </summary>
        public String KBK
        {
            get { return GetParametrValue("@2"); }
            set { SetParametsValue("@2", value); }
        }

        /// <summary>
        /// ОКАТО.
        /// </summary>
        public String ОКАТО
        {
            get { return GetParametrValue("@3"); }
            set { SetParametsValue("@3", value); }
        }

        /// <summary>
        /// Основание плетежа.
        /// </summary>
        public String PayReason
        {
            get { return GetParametrValue("@4"); }
            set { SetParametsValue("@4", value); }
        }

        /// <summary>
        /// Налоговый период.
        /// </summary>
        public String Period
        {
            get { return GetParametrValue("@5"); }
            set { SetParametsValue("@5", value); }
        }

        /// <summary>
        /// Номер док. основания.
        /// </summary>
        public String DocNumber
        {
            get { return GetParametrValue("@6"); }
            set { SetParametsValue("@6", value); }
        }

        /// <summary>
        /// Дата док. основания.
        /// </summary>
        public DateTime? DocDate
        {
            get
            {
                String sDocDate = GetParametrValue("@7");
                // An empty stored value means no date. A value Convert.ToDateTime cannot parse,
                // under the current culture, also returns null instead of throwing.
                if (sDocDate == "")
                {
                    return null;
                }

                try
                {
                    return Convert.ToDateTime(sDocDate);
                }
                catch
                {
                    return null;
                }

            }
            // A null date is written as an empty string, because Nullable.ToString returns "" when
            // there is no value, so the getter reads it back as null.
            set { SetParametsValue("@7", value.ToString()); }
        }

        /// <summary>
        /// Код типа платежа.
        /// </summary>
        public String PayType
        {
            get { return GetParametrValue("@8"); }
            set { SetParametsValue("@8", value); }
        }

        public String DebitAccountColor
        {
            // Text colour for the payer account box; it turns red while m_IsCorrectDebit is false.
            get { return m_IsCorrectDebit ? "Black" : "Red"; }
        }

        /// <summary>
        /// Счет плательщика.
        /// </summary>
        public String DebitAccountNumber
        {
            get { return this.CurrentItem.Payer.Acc; }
            set
            {
                // The number goes into both Payer.Acc and the document's DebitAccountNumber so
                // that the two stay equal.
                this.CurrentItem.Payer.Acc = value;
                this.CurrentItem.DebitAccountNumber = value;

                // The check also looks the account up and may fill the payer's bank, name, INN and
                // KPP, so one assignment here can change several other fields.
                CheckDebitAccount();

                RaisePropertyChanged(() => this.DebitAccountNumber);
                // The colour depends on m_IsCorrectDebit, which CheckDebitAccount has just
                // recomputed.
                RaisePropertyChanged(() => this.DebitAccountColor);
            }
        }

        /// <summary>
        /// БИК банка плательщика.
        /// </summary>
        public String DebitBankBIC
        {
            get { return this.CurrentItem.Payer.Bank.BIK; }
            set
            {
                // The BIC is stored and checked for length before the bank lookup, so a BIC of the
                // wrong length is still recorded as typed.
                this.CurrentItem.Payer.Bank.BIK = value;

                checkDebitBankBIC();

                // When a bank with this BIC exists, its correspondent account (twenty zeros if
                // empty) and name replace the current ones; when none exists, those fields keep
                // their earlier values.
                IBank bank = RBank.GetBankByBIK(value);
                if (bank != null)
                {
                    bank.Load();
                    DebitCorAccount = String.IsNullOrEmpty(bank.LoroAccount) ? "00000000000000000000" : bank.LoroAccount;
                    DebitBankName = bank.Name;
                    RaisePropertyChanged(() => this.CurrentItem);
                }
            }
        }

        /// <summary>
        /// БИК банка получателя.
        /// </summary>
        public String CreditBankBIC
        {
            get { return this.CurrentItem.Recipient.Bank.BIK; }
            set
            {
                // Recipient counterpart of DebitBankBIC: store, check the length, then take the
                // correspondent account and name from the bank found by BIC.
                this.CurrentItem.Recipient.Bank.BIK = value;

                checkCreditBankBIC();

                IBank bank = RBank.GetBankByBIK(value);
                if (bank != null)
                {
                    bank.Load();
                    CreditCorAccount = String.IsNullOrEmpty(bank.LoroAccount) ? "00000000000000000000" : bank.LoroAccount;
                    CreditBankName = bank.Name;
                    RaisePropertyChanged(() => this.CurrentItem);
                }

            }
        }

        /// <summary>
        /// Дата документа.
        /// </summary>
        public DateTime? Date
        {
            get { return this.CurrentItem.Date; }
            set
            {
                // A null from the binding is stored as default(DateTime).
                this.CurrentItem.Date = value.GetValueOrDefault();

                checkDate();

                RaisePropertyChanged(() => this.Date);
            }
        }

        /// <summary>
        /// Номер документа.
        /// </summary>
        public String Number
        {
            get { return this.CurrentItem.Number; }
            set
            {
                // A null number is stored as null; anything else is trimmed before checkNumber
                // reads it.
                this.CurrentItem.Number = value == null ? value : value.Trim();

                checkNumber();

                RaisePropertyChanged(() => this.Number);
            }
        }

        /// <summary>
        /// Назначение платежа.
        /// </summary>
        public String Description
        {
            get { return this.CurrentItem.Description; }
            set
            {
                // The description is trimmed before checkDescription tests for emptiness, so text
                // made only of spaces counts as empty.
                this.CurrentItem.Description = value == null ? value : value.Trim();

                checkDescription();

                RaisePropertyChanged(() => this.Description);
            }
        }

        /// <summary>
        /// Наименование плательщика.
        /// </summary>
        public String DebitName
        {
            get { return this.CurrentItem.Payer.Denomination; }
            set
            {
                this.CurrentItem.Payer.Denomination = value == null ? value : value.Trim();

                checkDebitName();

                RaisePropertyChanged(() => this.DebitName);
            }
        }

        /// <summary>
        /// Наименование получателя.
        /// </summary>
        public String CreditName
        {
            get { return this.CurrentItem.Recipient.Denomination; }
            set
            {
                this.CurrentItem.Recipient.Denomination = value == null ? value : value.Trim();

                checkCreditName();

                RaisePropertyChanged(() => this.CreditName);
            }
        }

        /// <summary>
        /// ИНН плательщика.
        /// </summary>
        public String DebitINN
        {
            get { return this.CurrentItem.Payer.INN; }
            set
            {
                this.CurrentItem.Payer.INN = value == null ? value : value.Trim();

                checkDebitINN();

                RaisePropertyChanged(() => this.DebitINN);
            }
        }

        /// <summary>
        /// ИНН получателя.
        /// </summary>
        public String CreditINN
        {
            get { return this.CurrentItem.Recipient.INN; }
            set
            {
                this.CurrentItem.Recipient.INN = value == null ? value : value.Trim();

                checkCreditINN();

                RaisePropertyChanged(() => this.CreditINN);
            }
        }

        /// <summary>
        /// КПП плательщика.
        /// </summary>
        public String DebitKPP
        {
            get { return this.CurrentItem.Payer.KPP; }
            set
            {
                this.CurrentItem.Payer.KPP = value == null ? value : value.Trim();

                checkDebitKPP();

                RaisePropertyChanged(() => this.DebitKPP);
            }
        }

        /// <summary>
        /// КПП получателя.
        /// </summary>
        public String CreditKPP
        {
            get { return this.CurrentItem.Recipient.KPP; }
            set
            {
                this.CurrentItem.Recipient.KPP = value == null ? value : value.Trim();

                checkCreditKPP();

                RaisePropertyChanged(() => this.CreditKPP);
            }
        }

        /// <summary>
        /// Сумма платежа.
        /// </summary>
        public Decimal? Summa
        {
            get { return this.CurrentItem.Sum.Amount; }
            set
            {
                // The amount is stored as given, including null, and checkSumma then applies the
                // positive and card-file limits.
                this.CurrentItem.Sum.Amount = value;

                checkSumma();

                RaisePropertyChanged(() => this.Summa);
            }
        }

        /// <summary>
        /// Счет получателя.
        /// </summary>
        public String CreditAccountNumber
        {
            get { return this.CurrentItem.Recipient.Acc; }
            set
            {
                // Recipient counterpart of DebitAccountNumber: both stored fields are set, then
                // checkCreditAccount looks the account up and may fill the recipient details.
                this.CurrentItem.Recipient.Acc = value;
                this.CurrentItem.CreditAccountNumber = value;

                checkCreditAccount();

                RaisePropertyChanged(() => this.CreditAccountNumber);
            }
        }

        /// <summary>
        /// Корр. счет банка плательщика.
        /// </summary>
        public String DebitCorAccount
        {
            get { return this.CurrentItem.Payer.Bank.LoroAccount; }
            set
            {
                // Trimmed, then checked for the 20-character length of a correspondent account.
                this.CurrentItem.Payer.Bank.LoroAccount = value == null ? value : value.Trim();

                checkDebitCorAccount();

                RaisePropertyChanged(() => this.DebitCorAccount);
            }
        }

        /// <summary>
        /// Корр. счет банка получателя.
        /// </summary>
        public String CreditCorAccount
        {
            get { return this.CurrentItem.Recipient.Bank.LoroAccount; }
            set
            {
                this.CurrentItem.Recipient.Bank.LoroAccount = value == null ? value : value.Trim();

                checkCreditCorAccount();

                RaisePropertyChanged(() => this.CreditCorAccount);
            }
        }

        /// <summary>
        /// Наименование банка плательщика.
        /// </summary>
        public String DebitBankName
        {
            get { return this.CurrentItem.Payer.Bank.Name; }
            set
            {
                this.CurrentItem.Payer.Bank.Name = value == null ? value : value.Trim();

                checkDebitBankName();

                RaisePropertyChanged(() => this.DebitBankName);
            }
        }

        /// <summary>
        /// Наименование банка получателя.
        /// </summary>
        public String CreditBankName
        {
            get { return this.CurrentItem.Recipient.Bank.Name; }
            set
            {
                this.CurrentItem.Recipient.Bank.Name = value == null ? value : value.Trim();

                checkCreditBankName();

                RaisePropertyChanged(() => this.CreditBankName);
            }
        }

        /// <summary>
        /// Полная картотека условий платежей ТО ИНКАЗО
        /// </summary>
        public RStandardCollection PayCondition
        {
            get
            {
                // The incasso pay conditions are loaded once per instance and the item with ID 1
                // is removed, so it can never be chosen on this form.
                if (m_PayConditions == null)
                {
                    m_PayConditions = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PayConditionsForInkasso);
                    m_PayConditions.Remove(m_PayConditions.FirstOrDefault(cur => cur.ID == 1));
                }
                return m_PayConditions;
            }
        }

        /// <summary>
        /// Текущее условие оплаты платежного требования
        /// </summary>
        public IStandardCollectionItem CurrentPayCondition
        {
            get
            {
                if (CurrentItem == null)
                    return null;
                else 
                {
                    // AdditionalInfo holds the chosen condition's ID as text, and the match
                    // compares it with each item's ID converted to a string.
                    return PayCondition.FirstOrDefault(p => p.ID.ToString() == CurrentItem.AdditionalInfo);
                }
            }
            set
            {
                // A null selection leaves the stored condition as it was, but the check still runs
                // and may record an error for incasso documents.
                if (CurrentItem != null && value != null)
                {
                    CurrentItem.AdditionalInfo = value.ID.ToString();
                }
                checkCurrentPayCondition();
            }
        }

        /// <summary>
        /// Признак отношения документа к типу платежного требования
        /// </summary>
        public Boolean IsInkassDocument
        {
           get
            {
                return (Int32)CurrentItem.TypeID == (Int64)PaymentTypes.IncassoDoc;
            }
        }
        #endregion

        #region Команды

        /// <summary>
        /// Команда "Закрыть форму".
        /// </summary>
        public ICommand СloseFormCommand
        {
            // Each read builds a new command object around closeForm.
            get { return new RDelegateCommand(() => { this.closeForm(); }); }
        }

        /// <summary>
        /// Команда "Сохранить форму".
        /// </summary>
        public ICommand SaveFormCommand
        {
            get { return new RDelegateCommand(() => { this.saveForm(); }); }
        }

        /// <summary>
        /// Команда печати документа
        /// </summary>
        public ICommand PrintCommand
        {
            // Print is offered only for a document that already has an ID, that is, one that has
            // been saved.
            get { return new RDelegateCommand(() => this.PrintDoc(), this.PrintIsEnabled); }
        }

        /// <summary>
        /// возможность печати при условии, что это не новый документ
        /// </summary>
        /// <returns></returns>
        public Boolean PrintIsEnabled()
        {
            // New documents have ID 0 until saveForm copies the operation document's ID into them.
            return this.CurrentItem.ID > 0;
        }

        public ICommand PreviewPrintCommand
        {
            // The preview uses the "Screen" report directory instead of "Print" and has no enable
            // condition.
            get { return new RDelegateCommand(() => this.PrintDoc("Screen")); }
        }

    #endregion


    #region Методы (приватные)

        /// <summary>
        /// Обновить данные об плательщике по счету.
        /// </summary>
        private void updatePayerByAccount()
        {
            // Runs only when CheckDebitAccount found an opened account, since a null or zero ID
            // fails this lifted comparison. m_IsCorrectDebit has already been set to true by that
            // lookup, and here it can only be lowered.
            if (m_DebitAccountId > 0)
            {
                try
                {
                    RAccount debitacc = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                    CurrentItem.Debit = debitacc;

                    // A technological account marks the debit as incorrect, but the bank and owner
                    // details are still filled below.
                    if (debitacc.IsTechnological)
                    {
                        m_IsCorrectDebit = false;
                    }

                    // The correspondent account and bank name are set before the BIC, whose setter
                    // may then replace them with the values of the bank it finds.
                    DebitCorAccount = String.IsNullOrEmpty(debitacc.SettlementBank.LoroAccount) ? "00000000000000000000" : debitacc.SettlementBank.LoroAccount;
                    DebitBankName = debitacc.SettlementBank.Name;
                    DebitBankBIC = debitacc.SettlementBank.BIK;
                    // Four kinds of owner are handled. For a legal act or a payer agreement the
                    // legal person comes from the agreement's owner. For a transit department or
                    // office cash it is the department's own legal person. For department cash or
                    // office cash in transit it is the parent department's legal person. Any other
                    // owner type leaves the payer details untouched.
                    if (debitacc.Owner.TypeID == (Int64)RMetadataReferences.LegalAct)
                    {

                        this.CurrentItem.Payer.AgreeID = debitacc.Owner.ID;
                        RLegalAgree la = RBusinessObjectFactory.Current.GetObject(debitacc.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (la != null && la.Owner != null)
                        {
                            ILegal jp = la.Owner;
                            DebitName = jp.JuridicalPersonName;
                            DebitINN = jp.INN;
                            DebitKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Payer.Agent = (IObject)jp;
                            if (debitacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                // A non-resident-currency account both records an error on the
                                // account field and makes IsCorrectAccounts refuse the save.
                                base.AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }
                            RaisePropertyChanged(() => CurrentItem);
                        }

                    }
                    else if (debitacc.Owner.TypeID == (Int64)RMetadataReferences.PayerAgree)
                    {
                        this.CurrentItem.Payer.AgreeID = debitacc.Owner.ID;
                        RLegalAgree pa = RBusinessObjectFactory.Current.GetObject(debitacc.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (pa != null && pa.Owner != null)
                        {
                            ILegal jp = pa.Owner;
                            DebitName = jp.JuridicalPersonName;
                            DebitINN = jp.INN;
                            DebitKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Payer.Agent = (IObject)jp;
                            if (debitacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }
                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (debitacc.Owner.TypeID == (Int64)RMetadataReferences.TransitDepartment || debitacc.Owner.TypeID == (Int64)RMetadataReferences.OfficeCash)
                    {
                        // In this branch Payer.AgreeID is left unchanged; the credit-side branch
                        // for the same owner types sets Recipient.AgreeID.
                        RDepartment dep = debitacc.Owner as RDepartment;

                        if (dep != null)
                        {
                            ILegal jp = dep.LegalPerson;
                            DebitName = jp.JuridicalPersonName;
                            DebitINN = jp.INN;
                            DebitKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Payer.Agent = (IObject)jp;

                            if (debitacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);

                        }
                    }
                    else if (debitacc.Owner.TypeID == (Int64)RMetadataReferences.DepartmentCash || debitacc.Owner.TypeID == (Int64)RMetadataReferences.OfficeCashInTransit)
                    {
                        CurrentItem.Payer.AgreeID = debitacc.Owner.ID;

                        RDepartment dep = debitacc.Owner as RDepartment;

                        if (dep != null)
                        {
                            // The legal person is taken from the parent department, cast directly
                            // to RDepartment.
                            ILegal jp = ((RDepartment)dep.Parent).LegalPerson;
                            DebitName = jp.JuridicalPersonName;
                            DebitINN = jp.INN;
                            DebitKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Payer.Agent = (IObject)jp;

                            if (debitacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("DebitAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.DebitAccountNumber);
                                m_IsCorrectDebit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure while loading the account or its owner only marks the debit as
                    // incorrect; no error text is recorded for it.
                    m_IsCorrectDebit = false;
                }
            }

            // An account that did not pass leaves no agreement on the payer, whichever step
            // failed.
            if (!m_IsCorrectDebit)
            {
                this.CurrentItem.Payer.AgreeID = 0;
            }
        }

        /// <summary>
        /// Обновить данные о получателе по счету.
        /// </summary>
        private void updateRecipientByAccount()
        {
            // Recipient counterpart of updatePayerByAccount, with the same four owner cases. It
            // sets Recipient.AgreeID in every recognised case, and any failure clears the flag and
            // the agreement.
            if (m_CreditAccountId > 0)
            {
                try
                {
                    RAccount creditacc = RBusinessObjectFactory.Current.GetObject(m_CreditAccountId, typeof(RAccount)) as RAccount;

                    CurrentItem.Credit = creditacc;

                    if (creditacc.IsTechnological)
                    {
                        m_IsCorrectCredit = false;
                    }

                    // As on the debit side, the BIC setter runs last and may replace the
                    // correspondent account and bank name from its own bank lookup.
                    CreditCorAccount = String.IsNullOrEmpty(creditacc.SettlementBank.LoroAccount) ? "00000000000000000000" : creditacc.SettlementBank.LoroAccount;
                    CreditBankName = creditacc.SettlementBank.Name;
                    CreditBankBIC = creditacc.SettlementBank.BIK;
                    if (creditacc.Owner.TypeID == (Int64)RMetadataReferences.LegalAct)
                    {
                        CurrentItem.Recipient.AgreeID = creditacc.Owner.ID;
                        RLegalAgree la = RBusinessObjectFactory.Current.GetObject(creditacc.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (la != null && la.Owner != null)
                        {
                            ILegal jp = la.Owner;
                            CreditName = jp.JuridicalPersonName;
                            CreditINN = jp.INN;
                            CreditKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Recipient.Agent = (IObject)jp;
                            if (creditacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }
                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (creditacc.Owner.TypeID == (Int64)RMetadataReferences.PayerAgree)
                    {
                        CurrentItem.Recipient.AgreeID = creditacc.Owner.ID;
                        RLegalAgree pa = RBusinessObjectFactory.Current.GetObject(creditacc.Owner.ID, typeof(RLegalAgree)) as RLegalAgree;
                        if (pa != null && pa.Owner != null)
                        {
                            ILegal jp = pa.Owner;
                            CreditName = jp.JuridicalPersonName;
                            CreditINN = jp.INN;
                            CreditKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Recipient.Agent = (IObject)jp;
                            if (creditacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }
                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (creditacc.Owner.TypeID == (Int64)RMetadataReferences.TransitDepartment || creditacc.Owner.TypeID == (Int64)RMetadataReferences.OfficeCash)
                    {
                        CurrentItem.Recipient.AgreeID = creditacc.Owner.ID;

                        RDepartment dep = creditacc.Owner as RDepartment;

                        if (dep != null)
                        {
                            ILegal jp = dep.LegalPerson;
                            CreditName = jp.JuridicalPersonName;
                            CreditINN = jp.INN;
                            CreditKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Recipient.Agent = (IObject)jp;

                            if (creditacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                    else if (creditacc.Owner.TypeID == (Int64)RMetadataReferences.DepartmentCash || creditacc.Owner.TypeID == (Int64)RMetadataReferences.OfficeCashInTransit)
                    {
                        CurrentItem.Recipient.AgreeID = creditacc.Owner.ID;

                        RDepartment dep = creditacc.Owner as RDepartment;

                        if (dep != null)
                        {
                            ILegal jp = ((RDepartment)dep.Parent).LegalPerson;
                            CreditName = jp.JuridicalPersonName;
                            CreditINN = jp.INN;
                            CreditKPP = jp.CodeOfRegistration;
                            this.CurrentItem.Recipient.Agent = (IObject)jp;

                            if (creditacc.Currency.ID != RCurrency.ResidentCurrency.ID)
                            {
                                base.AddError("CreditAccountNumber", "Валюта счета не соответствует валюте резидента");
                                this.RaisePropertyChanged(() => this.CreditAccountNumber);
                                m_IsCorrectCredit = false;
                            }

                            RaisePropertyChanged(() => CurrentItem);
                        }
                    }
                }
                catch (Exception)
                {
                    // An exception during the lookup only lowers m_IsCorrectCredit;
                    // IsCorrectAccounts does not read this flag, and its credit test is on the
                    // account number text.
                    m_IsCorrectCredit = false;
                }
            }

            // Recipient.AgreeID is reset whenever the credit account did not pass, including when
            // no account was found.
            if (!m_IsCorrectCredit)
            {
                this.CurrentItem.Recipient.AgreeID = 0;
            }
        }



        /// <summary>
        /// Returns an empty string when there is no payment, no legal payment, no parameter
        /// collection or no parameter with this code, so callers never receive null from a missing
        /// parameter.
        /// </summary>
        private String GetParametrValue(String p_sCode)
        {
            String sResult = String.Empty;

            if ((CurrentItem != null) && (CurrentItem.LegalPayment != null) && (CurrentItem.LegalPayment.Parameters != null))
            {
                RProviderLegalPaymentParameter theParametrValue = CurrentItem.LegalPayment.Parameters.FindByCode(p_sCode);
                if (theParametrValue != null)
                {
                    sResult = theParametrValue.Value;
                }
            }

            return sResult;
        }



        /// <summary>
        /// Writes a parameter by code and creates whatever is missing: the legal payment, its
        /// parameter collection, or the parameter itself. An existing parameter has only its value
        /// replaced, so each code keeps one entry.
        /// </summary>
        private void SetParametsValue(String p_sCode, String p_sValue)
        {
            if (CurrentItem != null)
            {

                if (CurrentItem.LegalPayment != null)
                {
                    if (CurrentItem.LegalPayment.Parameters == null)
                    {
                        // With no collection yet, a new one owned by the legal payment is created
                        // and the first parameter is added to it.
                        CurrentItem.LegalPayment.Parameters = new RProviderLegalPaymentParameterCollection(CurrentItem.LegalPayment);

                        RProviderLegalPaymentParameter newParm = new RProviderLegalPaymentParameter(true);
                        newParm.Name = p_sCode;
                        newParm.Value = p_sValue;

                        CurrentItem.LegalPayment.Parameters.Add(newParm);
                    }
                    else
                    {
                        RProviderLegalPaymentParameter theParametrValue = CurrentItem.LegalPayment.Parameters.FindByCode(p_sCode);

                        if (theParametrValue != null)
                        {
                            theParametrValue.Value = p_sValue;
                        }
                        else
                        {
                            // Only this path sets LegalPayment on the new parameter before adding
                            // it.
                            RProviderLegalPaymentParameter newParm = new RProviderLegalPaymentParameter(true);
                            newParm.Name = p_sCode;
                            newParm.Value = p_sValue;
                            newParm.LegalPayment = CurrentItem.LegalPayment;

                            CurrentItem.LegalPayment.Parameters.Add(newParm);
                        }
                    }
                }
                else
                {
                    // With no legal payment at all, a new one is created and marked New, and its
                    // Parameters collection is used straight after construction.
                    CurrentItem.LegalPayment = new RBaseProviderLegalPayment();

                    CurrentItem.LegalPayment.New = true;

                    RProviderLegalPaymentParameter newParm = new RProviderLegalPaymentParameter(true);
                    newParm.Name = p_sCode;
                    newParm.Value = p_sValue;

                    CurrentItem.LegalPayment.Parameters.Add(newParm);
                }

            }
        }


        private void CheckDebitAccount()
        {
            // The 20-character length check is recorded before the lookup, so a wrong-length
            // number gets a length error and then also fails the lookup.
            if (DebitAccountNumber.Length != 20)
            {
                base.AddError("DebitAccountNumber", "Некорректная длина счета плательщика");
            }
            else
            {
                base.RemoveError("DebitAccountNumber");
            }

            // In view mode no lookup is made and the debit is simply treated as correct, so a
            // loaded document never shows a red account.
            if (!this.IsEditableMode)
            {
                m_IsCorrectDebit = true;
                return;
            }

            // Only an account in the Opened state is accepted; any positive ID marks the debit as
            // correct before updatePayerByAccount adds its own tests.
            m_DebitAccountId = RAccount.GetAccountIDByName(this.CurrentItem.Payer.Acc, AccountState.Opened);
            m_IsCorrectDebit = (m_DebitAccountId > 0);

            updatePayerByAccount();
        }

        /// <summary>
        /// Проверить дату документа.
        /// </summary>
        private void checkDate()
        {
            if (Date == null)
            {
                base.AddError("Date", "Не заполнена дата документа");
            }
            else
            {
                base.RemoveError("Date");
            }
        }

        /// <summary>
        /// Проверить номер платежа.
        /// </summary>
        private void checkNumber()
        {
            // An empty number is an error only when the user must type it; template-numbered
            // documents get their number at save time.
            if (Number.Length == 0 && IsNumberEditable)
            {
                base.AddError("Number", "Не заполнен номер документа");
            }
            else
            {
                base.RemoveError("Number");
            }
        }

        /// <summary>
        /// Проверить назначение платежа.
        /// </summary>
        private void checkDescription()
        {
            if (Description.Length == 0)
            {
                base.AddError("Description", "Не заполнено назначение платежа");
            }
            else
            {
                base.RemoveError("Description");
            }
        }

        /// <summary>
        /// Проверить наименование плательщика.
        /// </summary>
        private void checkDebitName()
        {
            if (DebitName.Length == 0)
            {
                base.AddError("DebitName", "Не заполнено наименование плательщика");
            }
            else
            {
                base.RemoveError("DebitName");
            }
        }

        /// <summary>
        /// Проверить наименование получателя.
        /// </summary>
        private void checkCreditName()
        {
            if (CreditName.Length == 0)
            {
                base.AddError("CreditName", "Не заполнено наименование получателя");
            }
            else
            {
                base.RemoveError("CreditName");
            }
        }

        /// <summary>
        /// Проверить ИНН плательщика.
        /// </summary>
        private void checkDebitINN()
        {
            // An INN passes with 10 or 12 characters; 11 characters or an empty value is an error.
            if (DebitINN.Length != 10 && DebitINN.Length != 12)
            {
                base.AddError("DebitINN", "Некорректная длина ИНН плательщика");
            }
            else
            {
                base.RemoveError("DebitINN");
            }
        }

        /// <summary>
        /// Проверить ИНН получателя.
        /// </summary>
        private void checkCreditINN()
        {
            if (CreditINN.Length != 10 && CreditINN.Length != 12)
            {
                base.AddError("CreditINN", "Некорректная длина ИНН получателя");
            }
            else
            {
                base.RemoveError("CreditINN");
            }
        }

        /// <summary>
        /// Проверить КПП плательщика.
        /// </summary>
        private void checkDebitKPP()
        {
            // The KPP may be left empty or must have exactly 9 characters; for example 8
            // characters is an error.
            if (DebitKPP.Length != 0 && DebitKPP.Length != 9)
            {
                base.AddError("DebitKPP", "Некорректная длина КПП плательщика");
            }
            else
            {
                base.RemoveError("DebitKPP");
            }
        }

        /// <summary>
        /// Проверить КПП получателя.
        /// </summary>
        private void checkCreditKPP()
        {
            if (CreditKPP.Length != 0 && CreditKPP.Length != 9)
            {
                base.AddError("CreditKPP", "Некорректная длина КПП получателя");
            }
            else
            {
                base.RemoveError("CreditKPP");
            }
        }

        /// <summary>
        /// Проверка суммы платежа
        /// </summary>
        private void checkSumma()
        {
            // The amount must be present and positive. For example, with a card limit of 1000:
            // 1200 fails the limit; exactly 1000 on a Flag "2" card with no conformity links is
            // sent to full write-off; exactly 1000 on a Flag "1" card whose acceptance type is
            // oppodrotpc is sent to full acceptance; 600 passes.
            if (this.CurrentItem.Sum.Amount == null || this.CurrentItem.Sum.Amount <= 0)
            { 
                base.AddError("Summa", "Сумма документа должна быть положительной"); 
            }
            else if (m_nMaxSum > 0 && CurrentItem.Sum.Amount > m_nMaxSum)
            {
                base.AddError("Summa", "Сумма документа не должна превышать оставшуюся сумму для списания по картотеке: " + m_nMaxSum);
            }
           else if (m_CardFile != null && (m_nMaxSum == CurrentItem.Sum.Amount && m_CardFile.ObjectLinkCollection.Where(p => p.TypicalLink.ID == (Int64)TypicalLinks.СONFORMITY_OF_DOCUMENTS_TO_CARDFILE_DOCUMENTS).ToList().Count == 0) && m_CardFile.Flag == "2")
           {
                base.AddError("Summa", "Для списания всей суммы с картотеки по документу воспользуйтесь операцией полного списания");
            }
            else if (m_CardFile != null && m_nMaxSum == CurrentItem.Sum.Amount && m_CardFile.Flag == "1" && m_CardFile.Accept.TypeID == (Int64)TransactionTypes.oppodrotpc)
            {
                base.AddError("Summa", "Для акцепта всей суммы на картотеке по документу воспользуйтесь операцией полного акцепта");
            }
            else
            {
                base.RemoveError("Summa");
            }
        }

        /// <summary>
        /// Проверить расчетный счет получателя.
        /// </summary>
        private void checkCreditAccount()
        {
            // Checked against the same 20-character length as the payer account, and then looked
            // up among opened accounts unless in view mode.
            if (CreditAccountNumber.Length != 20)
            {
                base.AddError("CreditAccountNumber", "Некорректная длина расчетного счета получателя");
            }
            else
            {
                base.RemoveError("CreditAccountNumber");
            }

            // In view mode the credit side is treated as correct without a lookup.
            if (!this.IsEditableMode)
            {
                m_IsCorrectCredit = true;
                return;
            }

            // A positive ID marks the credit as correct; m_CreditAccountId stays non-null after
            // this lookup, which saveForm tests when the recipient bank is the own bank.
            m_CreditAccountId = RAccount.GetAccountIDByName(this.CurrentItem.Recipient.Acc, AccountState.Opened);
            m_IsCorrectCredit = (m_CreditAccountId > 0);

            updateRecipientByAccount();
        }

        /// <summary>
        /// Проверить корр.счет банка плательщика.
        /// </summary>
        private void checkDebitCorAccount()
        {
            // Correspondent accounts must be exactly 20 characters; the twenty-zero default
            // satisfies this.
            if (DebitCorAccount.Length != 20)
            {
                base.AddError("DebitCorAccount", "Некорректная длина корсчета банка плательщика");
            }
            else
            {
                base.RemoveError("DebitCorAccount");
            }
        }

        /// <summary>
        /// Проверить корр.счет банка получателя.
        /// </summary>
        private void checkCreditCorAccount()
        {
            if (CreditCorAccount.Length != 20)
            {
                base.AddError("CreditCorAccount", "Некорректная длина корсчета банка получателя");
            }
            else
            {
                base.RemoveError("CreditCorAccount");
            }
        }

        /// <summary>
        /// Проверить БИК банка плательщика.
        /// </summary>
        private void checkDebitBankBIC()
        {
            // A BIC must be exactly 9 characters.
            if (DebitBankBIC.Length != 9)
            {
                base.AddError("DebitBankBIC", "Некорректная длина БИКа банка плательщика");
            }
            else
            {
                base.RemoveError("DebitBankBIC");
            }
        }

        /// <summary>
        /// Проверить БИК банка получателя.
        /// </summary>
        private void checkCreditBankBIC()
        {
            if (CreditBankBIC.Length != 9)
            {
                base.AddError("CreditBankBIC", "Некорректная длина БИКа банка получателя");
            }
            else
            {
                base.RemoveError("CreditBankBIC");
            }
        }

        /// <summary>
        /// Проверить наименование банка плательщика.
        /// </summary>
        private void checkDebitBankName()
        {
            // An empty payer bank name is an error; since the setter trims, whitespace counts as
            // empty.
            if (DebitBankName.Length == 0)
            {
                base.AddError("DebitBankName", "Не заполнено наименование банка плательщика");
            }
            else
            {
                base.RemoveError("DebitBankName");
            }
        }

        /// <summary>
        /// Проверить наименование банка получателя.
        /// </summary>
        private void checkCreditBankName()
        {
            if (CreditBankName.Length == 0)
            {
                base.AddError("CreditBankName", "Не заполнено наименование банка получателя");
            }
            else
            {
                base.RemoveError("CreditBankName");
            }
        }

        /// <summary>
        /// Проверить, что документ можно сохранить - счета корректны
        /// </summary>
        private Boolean IsCorrectAccounts()
        {
            // Runs after ordinary validation in saveForm. Both tests always run, so a user may see
            // two message boxes before the save stops.
            var result = true;
            // Дебетовый счет должен быть рублевый счет, зарег. в банке
            if (!this.m_IsCorrectDebit)
            {
                MessageBox.Show("По дебету должен быть указан рублевый счет договора юридического лица, зарегистрированный в банке. Сохранение данных невозможно!", "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
            }

            // Кредетовый счет должен быть рублевый
            if (CreditAccountNumber.Substring(5, 3) != RCurrency.ResidentCurrency.ID.ToString())
            {
                MessageBox.Show("По кредиту должен быть указан рублевый счет. Сохранение данных невозможно!", "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Error);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Проверка текущего условия оплаты платежа в системе ИНКАЗО
        /// </summary>
        private void checkCurrentPayCondition()
        {
            // The condition is required only for incasso documents; for other types this method
            // neither adds nor removes the error.
            if (IsInkassDocument)
            {
                if (CurrentPayCondition == null)
                {
                    base.AddError("CurrentPayCondition", "Не указано условие оплаты платежного требования");
                }
                else
                {
                    base.RemoveError("CurrentPayCondition");
                }
            }
        }

        /// <summary>
        /// Сохранить форму.
        /// </summary>
        private void saveForm()
        {
            // View mode never saves.
            if (m_WorkMode == WorkModeType.View)
            {
                return;
            }

            // Validation runs first and any temporary errors are shown, and the save stops before
            // a transaction is opened.
            this.OnValidate();

            IErrorCollection errors = GetTemporaryErrors;
            if (errors.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
                return;
            }

            if (!IsCorrectAccounts())
            {
                return;
            }

            // The card sum is remembered before the transaction because the in-memory card amount
            // is reduced during the save; both catch blocks put it back if anything fails.
            Decimal? cardFileSum = m_CardFile != null ? m_CardFile.Sum.Amount : (Decimal?)null;
          
            try
            {
                
                // Everything from here to Commit runs in one provider transaction. Early returns
                // inside it roll back explicitly, and exceptions roll back in the catch blocks.
                m_provider.BeginTransaction(this.ScriptState);
                //если нет - создать документ и запомнить в activity.OperationDocuments
                if (m_WorkMode == WorkModeType.New || m_WorkMode == WorkModeType.NewCardPayment)
                {
                    ROperationDocument operDoc;
                    // The first operation document already in the script state is reused; a new
                    // one is created from the bank operation only when there is none.
                    if (m_Activity.ScriptState.OperationDocuments.Count == 0)
                    {
                        IBankOperation bo = this.ScriptState.BankOperation;
                        operDoc = new ROperationDocument(bo);
                        operDoc.New = true;
                    }
                    else
                    {
                        operDoc = m_Activity.ScriptState.OperationDocuments[0] as ROperationDocument;
                    }

                    //заполняем свойства документа
                    RAccount debitacc = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                    // Reads m_DebitAccountId, which CheckDebitAccount set; the primary object of
                    // the operation document is the owner of the debit account.
                    debitacc.Load();

                    operDoc.PrimaryObjectID = debitacc.Owner.ID;
                    operDoc.PrimaryObjectBaseTypeID = debitacc.Owner.TypeID;
                    operDoc.PrimaryObjectDivisionID = debitacc.OwnerDepartment.ID;

                    // When the recipient bank has the same BIC as the own bank, the secondary
                    // object is the registered credit account. A null credit account ID aborts the
                    // save with a message and a rollback.
                    if (CreditBankBIC == REnvironment.Current.Bank.BIK)
                    {
                        if (m_CreditAccountId != null)
                        {
                            RAccount creditacc = RBusinessObjectFactory.Current.GetObject(m_CreditAccountId, typeof(RAccount)) as RAccount;
                            operDoc.SecondaryObjectID = creditacc.ID;
                            operDoc.SecondaryObjectBaseTypeID = creditacc.TypeID;
                            operDoc.SecondaryObjectDivisionID = creditacc.OwnerDepartment.ID;
                        }
                        else
                        {
                            RGeneralException err = new RGeneralException("Cчёт по кредиту не зарегестрирован в банке");
                            ShowErrors(err.ErrorCollection);
                            m_provider.Rollback();
                            return;
                        }
                    }
                    else
                    {
                            // For another bank, the correspondent agreement is found from the
                            // payer's correspondent account and the current department. It must
                            // have exactly one main account, and zero or several abort the save
                            // with a rollback.
                            RGetAgreeIDByBKAC srv = new RGetAgreeIDByBKAC(DebitCorAccount, REnvironment.Current.Department.ID);
                            srv.Execute();

                            RLegalAgree ba = RBusinessObjectFactory.Current.GetObject(srv.ResultAgreeID, typeof(RLegalAgree)) as RLegalAgree;
                            if (ba.MainAccounts.Count == 1)
                            {
                                operDoc.SecondaryObjectID = ba.MainAccounts[0].ID;
                                operDoc.SecondaryObjectBaseTypeID = ba.MainAccounts[0].TypeID;
                                operDoc.SecondaryObjectDivisionID = ba.MainAccounts[0].OwnerDepartment.ID;
                            }
                            else if (ba.MainAccounts.Count < 1)
                            {
                                var ex = new RGeneralException("В договоре о корреспондентских отношениях " + ba.Name + " не открыт основной счет");
                                ShowErrors(ex.ErrorCollection);
                                m_provider.Rollback();
                                return;
                            }
                            else if (ba.MainAccounts.Count > 1)
                            {
                                var ex = new RGeneralException("В договоре о корреспондентских отношениях " + ba.Name + " открыто несколько основных счетов");
                                ShowErrors(ex.ErrorCollection);
                                m_provider.Rollback();
                                return;
                            }
                    }

                    // The operation document takes the payment's typical document type.
                    operDoc.TypicalOperationDocumentID = CurrentItem.Type.ID;

                    // если номер рассчитывается в любом случае пересчитываем его при сохранении
                    if (!IsNumberEditable)
                    {
                        // Template-numbered documents get their number again at save time from
                        // CreateDate, replacing whatever was shown on the form.
                        m_CurrentItem.Number = m_CurrentItem.Type.NumberTemplate.Interpret(m_CurrentItem.CreateDate, new Dictionary<String, String>()).Value;
                    }
                    operDoc.Save(m_provider);
                    // The payment takes the operation document's ID, so the two share one ID when
                    // CurrentItem is saved below.
                    CurrentItem.ID = operDoc.ID;
                }
                else if (m_WorkMode == WorkModeType.NewForReturnFromObscureSummAccount)
                {
                    // Return mode fills the first script-state operation document, which must
                    // already exist. The primary object is the original payment's correspondent
                    // agreement, typed as a general agreement, and the secondary object is the
                    // debit account.
                    RAccount debitacc = RBusinessObjectFactory.Current.GetObject(m_DebitAccountId, typeof(RAccount)) as RAccount;
                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID = this.BasePayment.BankCorrespondentAgreeID.Value;
                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectDivisionID = debitacc.OwnerDepartment.ID;
                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).TypicalOperationDocumentID = CurrentItem.Type.ID;

                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).SecondaryObjectID = debitacc.ID;
                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).SecondaryObjectBaseTypeID = debitacc.TypeID;
                    ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectBaseTypeID = (Int64)RMetadataReferences.GeneralAgreement;
                    (this.ScriptState.OperationDocuments[0] as ROperationDocument).Save(m_provider);
                    CurrentItem.ID = ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).ID;
                }

                // Привязка платежного документа к картотеке
                if (m_CardFile != null)
                {
                    //связь платежа с картотекой
                    RObjectLink link = new RObjectLink();
                    // The link between the payment and its card file is created in work state and
                    // saved in the same transaction.
                    link.New = true;
                    link.Owner = CurrentItem;
                    link.ApplicationState = RTypicalLinkMemberState.InWork;

                    var typicalLink = RBusinessObjectFactory.Current.GetObject((Int64)TypicalLinks.СONFORMITY_OF_DOCUMENTS_TO_CARDFILE_DOCUMENTS, typeof(RTypicalLink)) as RTypicalLink;

                    // The link member is the first one whose secondary member type equals this
                    // payment's type; FirstOrDefault returns null if none matches.
                    ITypicalLinkMember typicalLinkMember = typicalLink.MemberCollection.FirstOrDefault(p => p.SecondaryMemberTypeID == CurrentItem.TypeID);
                     
                     link.Create(typicalLinkMember, m_CardFile, null, CurrentItem, null,
                                DateTime.Now, null,
                                REnvironment.Current.User, "", RTypicalLinkMemberState.InWork);
                    link.Save(m_provider);

                    // The paid amount is taken off the card's remaining sum. Example: 1000 on the
                    // card and 400 paid leaves 600.
                    m_CardFile.Sum.Amount -= CurrentItem.Sum.Amount;
                    // A card file with Flag "1" is closed by this payment whatever amount is left;
                    // other cards keep their state.
                    m_CardFile.State = m_CardFile.Flag == "1" ? RCardDocumentState.Closed : m_CardFile.State;
                    m_CardFile.Save(m_provider);
                }

                // The payment is saved after its card file and operation document, within the same
                // transaction.
                CurrentItem.Save(m_provider);

                if (m_WorkMode == WorkModeType.NewForReturnFromObscureSummAccount)
                {
                    // Completes the two-way link in return mode: the original payment now points
                    // to this return document.
                    this.BasePayment.LinkedRemittance = CurrentItem;
                    BasePayment.Save(m_provider);
                }

                m_provider.Commit();

                // Set after Commit, so only a successful save marks the form as confirmed and
                // OnCloseCommand then adds no cancel error.
                m_bOkPressed = true;

                CloseCommand.Execute(null);
            }
            catch (RGeneralException ex)
            {
                // Business errors are shown with their own error list; the transaction is rolled
                // back and the card amount restored.
                ShowErrors(ex.ErrorCollection);
                m_provider.Rollback();
                if (m_CardFile != null)
                    m_CardFile.Sum.Amount = cardFileSum;
            }
            catch (Exception ex)
            {
                // Any other exception also rolls back, restores the card amount and shows the
                // exception message.
                m_provider.Rollback();
                if (m_CardFile != null)
                    m_CardFile.Sum.Amount = cardFileSum;
                MessageBox.Show(ex.Message, "Ошибка сохранения", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Закрытие формы.
        /// </summary>
        private void closeForm()
        {
            // Closing without saving leaves m_bOkPressed false, so the override below records a
            // user cancel.
            this.OnCloseCommand();
        }

    /// <summary>
    /// Событие послезакрытием формы
    /// </summary>
       protected override void OnCloseCommand()
       {
           base.OnCloseCommand();

           // The activity's error collection gets USER_CANCEL whenever the form closes without a
           // committed save.
           if (!m_bOkPressed)
           {
               this.ErrorCollection.Add(RError.USER_CANCEL);
           }
       }

       #endregion


    #region Методы

        /// <summary>
        /// Печать документа.
        /// </summary>
        private void PrintDoc()
        {
            // The print command uses the "Print" report directory; the preview command passes
            // "Screen".
            PrintDoc("Print");
        }

        /// <summary>
        /// Печать документа.
        /// </summary>
        private void PrintDoc(string reportDir)
        {
            try
            {
                // The report name comes from the DOCUMENT_FORM attribute of the payment's metadata
                // object; without that attribute nothing is launched and a message box asks for it
                // to be created.
                RNamedNullableValueListBase opParams = new RNamedNullableValueList();
                // Получение имени отчета из атрибута
                IAttribute rptName = CurrentItem.MetadataObject.Attributes.FindBySystemName(AttributeSystemName.DOCUMENT_FORM);

                if (rptName != null)
                {
                    RNamedNullableValue param = new RNamedNullableValue("ReportName", new StringWrapper(rptName.DefaultValueExpression));
                    opParams.Add(param);
                    param = new RNamedNullableValue("CloseMasterWindowIfOk", new StringWrapper("1"));
                    opParams.Add(param);
                    param = new RNamedNullableValue("ReportDir", new StringWrapper(reportDir));
                    opParams.Add(param);
                    param = new RNamedNullableValue("ShowFilter", new StringWrapper("2"));
                    opParams.Add(param);
                    // The report receives the current bank operation's ID in a "Операция=<id>;"
                    // parameter string.
                    param = new RNamedNullableValue("ParametersString", new StringWrapper("Операция=" + base.ScriptState.BankOperation.ID + ";"));
                    opParams.Add(param);
                    // Starts the report-choosing typical operation with an empty completion
                    // handler, so nothing happens on this form when it ends.
                    ExecuteTypicalOperation(TypicalOperationSystemName.AccReportChooseReport, opParams, voidTerminated);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(@"Атрибут ""DocumentForm"" не найден, заведите атрибут и попробуйте снова",
                                    "Ошибка", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are wrapped in an RGeneralException so that they are shown
                // through the same error display.
                RGeneralException err = new RGeneralException(String.Empty, ex);
                ShowErrors(err.ErrorCollection);
            }
        }

        /// <summary>
        /// выполнение типовой операции (по известному коду операции)
        /// </summary>
        /// <param name="operationCode">код операции</param>
        private void ExecuteTypicalOperation(Decimal operationCode, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // Resolves the operation by numeric code and hands over to the overload that runs it.
            ITypicalOperation operation = RTypicalOperation.GetOperation((Int64)operationCode);
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }

        /// <summary>
        /// выполнение типовой операции (по известному системному имени)
        /// </summary>
        /// <param name="operationName">системное имя операции</param>
        private void ExecuteTypicalOperation(TypicalOperationSystemName operationName, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // Resolves the operation by system name and hands over to the overload that runs it.
            ITypicalOperation operation = RTypicalOperation.GetOperation(operationName);
            ExecuteTypicalOperation(operation, operationParameters, handlerTerminate);
        }


        /// <summary>
        /// выполнение типовой операции
        /// </summary>
        /// <param name="typicalOperation">типовая операция</param>
        private void ExecuteTypicalOperation(ITypicalOperation typicalOperation, RNamedNullableValueListBase operationParameters, Action<IActivity> handlerTerminate)
        {
            // An operation that could not be resolved is skipped without any message.
            if (typicalOperation != null)
            {
                RNamedNullableValueListBase operParams;
                // A null or empty parameter list is replaced by a new empty list, so the engine
                // always receives a list.
                if ((operationParameters != null) && (operationParameters.Count > 0))
                {
                    operParams = operationParameters;
                }
                else
                {
                    operParams = new RNamedNullableValueList();
                }

                // A fresh operation engine activity is taken from the service locator for each
                // run. The termination handler is attached before Start, so it is in place
                // whenever Terminated is raised.
                IOperationEngineActivity oea = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                oea.Terminated += new TerminateEventHandler(handlerTerminate);
                oea.Start(typicalOperation, operParams);
            }
        }

        /// <summary>
        /// No-op termination handler used by PrintDoc.
        /// </summary>
        private void voidTerminated(IActivity sender)
        {
        }
        #endregion
    }
}
