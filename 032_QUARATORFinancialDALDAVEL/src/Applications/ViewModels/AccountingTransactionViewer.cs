/*
 * Wraps one accounting transaction for editing and turns it into a new transaction when saved. The
 * constructor takes the existing transaction (PrimaryTransaction) and a role, then creates an
 * empty NewTransaction. The bound properties mostly read and write PrimaryTransaction directly,
 * and VirtCheckValue checks them by property name. Save copies the edited fields into
 * NewTransaction, swapping debit and credit for the reverse role, and saves it. If
 * NewTransaction's save mode is DeleteTransaction, Save instead resubmits PrimaryTransaction for
 * deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Agree;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.TypeManager.Report;
using QUARATOR.SpecialControls.PageAccountDescriptionTypeSelector;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.FinancialMonitoring.Browser.Roles;
using QUARATOR.BusinessFactory;
using QUARATOR.BankOperation;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model for one row of the transaction editor; its state lives mostly in
    /// PrimaryTransaction, with a few local fields for values that must survive while no account is
    /// chosen.
    /// </summary>
    public class AccountingTransactionViewer : RBaseObject
    {
        /// <summary>
        /// Cache behind RoleToString; while it holds a value the role text is not recomputed, so
        /// setting it back to null forces a new lookup after Role changes.
        /// </summary>
        public string roleToString;

        #region - Конструкторы -

        /// <summary>
        /// Order matters: PrimaryTransaction must be assigned before the ValueDate setter and the
        /// sum reads, and NewTransaction must exist before CreateNewTransactionNumber, which writes
        /// NewTransaction.Number.
        /// </summary>
        public AccountingTransactionViewer(AccountingTransactionRole type, RAccountingTransaction transaction, AccountingTransactionWorkModeType workMode, RAccountingTransactionSaveMode saveMode, DateTime operDate)
        {
            this.Role = type;
            this.OperDate = operDate;
            this.WorkMode = workMode;
            this.PrimaryTransaction = transaction;
            // Keeps the starting exchange-difference amount (null read as 0) so the
            // ExchangeDifference setter can write it back once an account is chosen.
            exchangeDifferenceSumAmount = this.PrimaryTransaction.ExchangeRateDifferenceSum.Amount ?? 0;
            // Computed once: true for the primary role or for a transaction already exported, and
            // not refreshed when IsExportedToABS changes later.
            this.isEnabledIsExportedToABS = (this.Role == AccountingTransactionRole.PrimaryTransaction || this.PrimaryTransaction.IsExportedToABS) ? true : false;
            // Goes through the SameAsDebit setter, which copies the debit amount into credit when
            // the two are equal.
            this.SameAsDebit = (this.PrimaryTransaction.DebitSum.Amount == this.PrimaryTransaction.CreditSum.Amount) ? true : false;
            if (this.Role == AccountingTransactionRole.ReverseTransaction)
                this.ValueDate = REnvironment.Current.OperDate;

            this.NewTransaction = RBusinessObjectFactory.Current.CreateObject(typeof(RAccountingTransaction)) as RAccountingTransaction;

            if (this.Role == AccountingTransactionRole.ReverseTransaction)
                this.CreateNewTransactionNumber(OperDate);

            if (this.Role == AccountingTransactionRole.ReverseTransaction)
            {
                // Builds the reverse entry's assignment text from the document's storno template,
                // falling back to the default template and then to a fixed prefix; the result
                // replaces PrimaryTransaction.Assignment, which Save later copies into
                // NewTransaction.
                RStornoAssignmentTemplate template = this.PrimaryTransaction.TypicalAccountingTransactionDocument.StornoAssignmentTemplate;
                if (template == null)
                    template = RStornoAssignmentTemplate.GetDefaultTemplate();

                if (template != null)
                    this.PrimaryTransaction.Assignment = !string.IsNullOrEmpty(template.Template) ?
                                                         (this.PrimaryTransaction.EvaluateExpressionValue(template.Template) as string)
                                                         : "Сторно: " + this.PrimaryTransaction.Assignment;
                else
                    this.PrimaryTransaction.Assignment = "Сторно: " + this.PrimaryTransaction.Assignment;
            }

            // The save mode given to the constructor decides which branch Save takes.
            this.NewTransaction.SaveMode = saveMode;
            this.NewTransaction.New = true;
        }

        #endregion

        #region - Свойства -

        public AccountingTransactionRole Role { get; set; }

        /// <summary>
        /// Display text for Role: the Discription of the first DisplayStringAttribute on the enum
        /// member, otherwise the enum name. For a value with no enum member, both lookups give
        /// null, so the cache stays null and is retried on each read.
        /// </summary>
        public string RoleToString
        {
            get
            {
                if (roleToString == null)
                {
                    Type enumType = typeof(AccountingTransactionRole);
                    roleToString = Enum.GetName(enumType, Role);
                    System.Reflection.FieldInfo fieldInfo = enumType.GetField(Role.ToString());
                    if (fieldInfo != null)
                    {
                        object[] displayStrings = fieldInfo.GetCustomAttributes(typeof(DisplayStringAttribute), true);
                        if (displayStrings.Length > 0)
                        {
                            DisplayStringAttribute displayString = (DisplayStringAttribute)displayStrings[0];
                            roleToString = !string.IsNullOrEmpty(displayString.Discription) ? displayString.Discription : roleToString;
                        }
                    }
                }

                return roleToString;
            }
        }

        public RAccountingTransaction PrimaryTransaction
        {
            get
            {
                return this.primaryTransaction;
            }
            set
            {
                this.primaryTransaction = value;
                this.RaisePropertyChanged(() => this.PrimaryTransaction);
            }
        }
        public RAccountingTransaction NewTransaction { get; set; }

        /// <summary>
        /// True only when NewTransaction exists and its save mode is DeleteTransaction.
        /// </summary>
        public bool SaveModeIsDelete
        {
            get
            {
                return !(this.NewTransaction == null || this.NewTransaction.SaveMode != RAccountingTransactionSaveMode.DeleteTransaction);
            }
            set
            {
            }
        }

        /// <summary>
        /// Setting the debit account also notifies DebitCurrency and DebitSum, because both read
        /// through DebitAccount.
        /// </summary>
        [RValidateProperty]
        public IBaseAccount Debit
        {
            get
            {
                return ((this.PrimaryTransaction == null) ? null : this.PrimaryTransaction.DebitAccount);
            }
            set
            {
                if (this.PrimaryTransaction != null)
                {
                    this.PrimaryTransaction.DebitAccount = value;
                }
                this.RaisePropertyChanged(() => this.Debit);
                this.RaisePropertyChanged(() => this.DebitCurrency);
                this.RaisePropertyChanged(() => this.DebitSum);
            }
        }

        [RValidateProperty]
        public decimal? DebitSumAmount
        {
            get
            {
                if (this.PrimaryTransaction != null)
                {
                    return this.PrimaryTransaction.DebitSum.Amount;
                }
                return null;
            }
            // With SameAsDebit on, the value is mirrored into CreditSumAmount, which raises its
            // own notifications. For example, entering 100 on the debit side also sets the credit
            // amount to 100.
            set
            {
                if (this.PrimaryTransaction != null)
                {
                    this.PrimaryTransaction.DebitSum.Amount = value;
                }

                if(this.SameAsDebit)
                    this.CreditSumAmount = value;

                this.RaisePropertyChanged(() => this.DebitSumAmount);
                this.RaisePropertyChanged(() => this.DebitSum);
            }
        }

        /// <summary>
        /// Currency short name of the debit account; null while no transaction or no debit account
        /// is set.
        /// </summary>
        public string DebitCurrency
        {
            get
            {
                if (PrimaryTransaction != null && PrimaryTransaction.DebitAccount != null)
                    return PrimaryTransaction.DebitAccount.Currency.ShortName;
                else
                    return null;
            }
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.DebitAccount.Currency.ShortName = value;

                this.RaisePropertyChanged(() => this.DebitCurrency);
            }
        }

        /// <summary>
        /// Returns null until a debit account is chosen, even though the transaction already holds
        /// a debit sum.
        /// </summary>
        public RSum DebitSum
        {
            get
            {
                if (this.PrimaryTransaction != null && this.PrimaryTransaction.DebitAccount != null)
                    return this.PrimaryTransaction.DebitSum;
                else
                    return null;
            }
            set
            {
            }
        }

        [RValidateProperty]
        public IBaseAccount Credit
        {
            get
            {
                return ((this.PrimaryTransaction == null) ? null : this.PrimaryTransaction.CreditAccount);
            }
            set
            {
                if (this.PrimaryTransaction != null)
                {
                    this.PrimaryTransaction.CreditAccount = value;
                }
                this.RaisePropertyChanged(() => this.Credit);
                this.RaisePropertyChanged(() => this.CreditSum);
            }
        }

        [RValidateProperty]
        public decimal? CreditSumAmount
        {
            get
            {
                if (PrimaryTransaction != null)
                    return PrimaryTransaction.CreditSum.Amount;
                else
                    return null;
            }
            set
            {
                if (this.PrimaryTransaction != null)
                    this.PrimaryTransaction.CreditSum.Amount = value;

                this.RaisePropertyChanged(() => this.CreditSumAmount);
                this.RaisePropertyChanged(() => this.CreditSum);
            }
        }

        /// <summary>
        /// Like DebitSum, this returns null until a credit account is chosen.
        /// </summary>
        public RSum CreditSum
        {
            get
            {
                if (this.PrimaryTransaction != null && this.PrimaryTransaction.CreditAccount != null)
                    return this.PrimaryTransaction.CreditSum;
                else
                    return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Switching it on copies the current debit amount into credit at once. Switching it off
        /// leaves the credit amount as it is and stops later mirroring.
        /// </summary>
        public bool SameAsDebit
        {
            get
            {
                return this.sameAsDebit;
            }
            set
            {
                this.sameAsDebit = value;

                if(value)
                {
                    this.CreditSumAmount = this.DebitSumAmount;
                }
                
                this.RaisePropertyChanged(() => this.SameAsDebit);
            }
        }

        [RValidateProperty]
        public IBaseAccount ExchangeDifference
        {
            get
            {
                return ((this.PrimaryTransaction == null) ? null : this.PrimaryTransaction.ExchangeRateDifferenceAccount);
            }
            // Writes the locally held amount into the transaction with the new account, so an
            // amount typed before the account was picked is kept. ExchangeDifferenceName is
            // notified because it is derived from the account.
            set
            {
                if (PrimaryTransaction != null)
                {
                    PrimaryTransaction.ExchangeRateDifferenceAccount = value;
                    PrimaryTransaction.ExchangeRateDifferenceSum.Amount = this.exchangeDifferenceSumAmount;
                    this.RaisePropertyChanged(() => this.ExchangeDifferenceSumAmount);
                }

                this.RaisePropertyChanged(() => this.ExchangeDifference);
                this.RaisePropertyChanged(() => this.ExchangeDifferenceName);
            }
        }

        public string ExchangeDifferenceName
        {
            get
            {
                // Reads the account name as a number and lays its digits out in groups 5-3-1-4-7,
                // zero-padded on the left; for example a name of 123 gives
                // 00000-000-0-0000-0000123. A name that is not numeric makes Convert.ToDecimal
                // throw.
                if (this.ExchangeDifference != null)
                    return string.Format("{0:00000-000-0-0000-0000000}", Convert.ToDecimal(this.ExchangeDifference.Name));
                else
                    return string.Empty;
            }
            set
            {
                this.RaisePropertyChanged(() => this.ExchangeDifferenceName);
            }
        }

        public decimal ExchangeDifferenceSumAmount
        {
            // With an account chosen, the value comes from the transaction (null read as 0);
            // without one, it comes from the local field, so the amount survives while no account
            // is set.
            get
            {
                if (this.PrimaryTransaction != null && this.PrimaryTransaction.ExchangeRateDifferenceAccount != null)
                    return PrimaryTransaction.ExchangeRateDifferenceSum.Amount.GetValueOrDefault();
                else
                    return this.exchangeDifferenceSumAmount;
            }
            set
            {
                // The local copy is always updated; the transaction's sum is written only when an
                // account exists.
                this.exchangeDifferenceSumAmount = value;
                if (PrimaryTransaction != null && PrimaryTransaction.ExchangeRateDifferenceAccount != null)
                {
                    this.PrimaryTransaction.ExchangeRateDifferenceSum.Amount = exchangeDifferenceSumAmount;
                }

                // Assigning ExchangeDifference to itself reruns its setter, which pushes the
                // amount into the transaction and raises the account and name notifications for a
                // positive amount.
                if (this.exchangeDifferenceSumAmount > 0)
                    this.ExchangeDifference = this.ExchangeDifference;

                this.RaisePropertyChanged(() => this.ExchangeDifferenceSumAmount);
                this.RaisePropertyChanged(() => this.ExchangeDifferenceIsEnabled);
                this.RaisePropertyChanged(() => this.ExchangeDifferenceSum);
            }
        }

        public RSum ExchangeDifferenceSum
        {
            get
            {
                if (this.PrimaryTransaction != null && this.PrimaryTransaction.ExchangeRateDifferenceAccount != null)
                    return this.PrimaryTransaction.ExchangeRateDifferenceSum;
                else
                    return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// True only for a positive amount; a zero or negative amount disables the
        /// exchange-difference account input.
        /// </summary>
        public bool ExchangeDifferenceIsEnabled
        {
            get
            {
                return this.ExchangeDifferenceSumAmount > 0;
            }
        }

        [RValidateProperty]
        public string Assignment
        {
            get
            {
                return (this.PrimaryTransaction == null) ? null : this.PrimaryTransaction.Assignment;
            }
            set
            {
                if (this.PrimaryTransaction != null)
                {
                    this.PrimaryTransaction.Assignment = value;
                }
                this.RaisePropertyChanged(() => this.Assignment);
            }
        }

        [RValidateProperty]
        public DateTime? ValueDate
        {
            get
            {
                if (this.PrimaryTransaction != null)
                {
                    return this.PrimaryTransaction.ValueDate;
                }
                return null;
            }
            // A cleared date is stored as DateTime.MinValue, which ValueDate validation treats the
            // same as empty.
            set
            {
                if (this.PrimaryTransaction != null)
                {
                    this.PrimaryTransaction.ValueDate = (value.HasValue ? value.Value : DateTime.MinValue);
                }
                this.RaisePropertyChanged(() => this.ValueDate);
            }
        }

        /// <summary>
        /// Loaded on first read, sorted by Name, and cached for the life of this viewer.
        /// </summary>
        public List<RTypicalAccountingTransactionDocument> TypicalAccountingDocumentCollection
        {
            get
            {
                if (this.typicalAccountingDocumentCollection == null)
                    typicalAccountingDocumentCollection = RTypicalAccountingTransactionDocumentCollection.TypicalAccountingTransactionDocumentCollection.OrderBy(x => x.Name).ToList();

                return this.typicalAccountingDocumentCollection;
            }
        }

        [RValidateProperty]
        public RTypicalAccountingTransactionDocument SelectedTypicalAccountingDocument
        {
            // Looks up the matching item by ID in the cached list, so the instance returned is the
            // one the list holds; an ID of 0 counts as no selection.
            get
            {
                if (this.PrimaryTransaction != null && this.PrimaryTransaction.TypicalAccountingTransactionDocument != null && this.PrimaryTransaction.TypicalAccountingTransactionDocument.ID != 0)
                    return this.TypicalAccountingDocumentCollection.FirstOrDefault(x => x.ID == this.PrimaryTransaction.TypicalAccountingTransactionDocument.ID);
                else
                    return null;
            }
            // A null value is ignored. For the reverse role the number is regenerated, because the
            // number template comes from the typical document.
            set
            {
                if (this.PrimaryTransaction != null && value != null)
                {
                    this.PrimaryTransaction.TypicalAccountingTransactionDocument = value;
                    if(this.Role == AccountingTransactionRole.ReverseTransaction)
                        this.CreateNewTransactionNumber(this.OperDate);
                }
                this.RaisePropertyChanged(() => this.SelectedTypicalAccountingDocument);
            }
        }

        public string PrimaryTransactionNumber
        {
            get
            {
                if (PrimaryTransaction != null)
                    return PrimaryTransaction.Number;
                else
                    return null;
            }
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.Number = value;
                this.RaisePropertyChanged(() => this.PrimaryTransactionNumber);
            }
        }

        /// <summary>
        /// Writes straight to the transaction; IsEnabledIsExportedToABS does not follow this value.
        /// </summary>
        public bool IsExportedToABS
        {
            get
            {
                return PrimaryTransaction != null && PrimaryTransaction.IsExportedToABS;
            }
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.IsExportedToABS = value;
                this.RaisePropertyChanged(() => this.IsExportedToABS);
            }
        }

        public bool IsEnabledIsExportedToABS
        {
            get
            {
                return this.isEnabledIsExportedToABS;
            }
        }

        public bool IsGroupByConsolidatedAccount
        {
            get
            {
                return PrimaryTransaction != null && PrimaryTransaction.IsGroupByConsolidatedAccount;
            }
            // Turning grouping on clears IsDateOfAssigment, and that clears DateOfAssigment too.
            // Turning it off leaves the date flag alone.
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.IsGroupByConsolidatedAccount = value;

                if (value)
                    this.IsDateOfAssigment = false;
                this.RaisePropertyChanged(() => this.IsGroupByConsolidatedAccount);
            }
        }

        public bool IsRequiredPrint
        {
            get
            {
                return PrimaryTransaction != null && PrimaryTransaction.IsRequiredPrint;
            }
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.IsRequiredPrint = value;

                // Assigning SelectedReportForm to itself raises its notification, because its
                // validation depends on IsRequiredPrint; when a form is selected, it also rewrites
                // DocumentFormCode with the same short name.
                SelectedReportForm = SelectedReportForm;

                this.RaisePropertyChanged(() => this.IsRequiredPrint);
            }
        }

        /// <summary>
        /// Only reports of type SourceDocument, sorted by Name, loaded once and cached.
        /// </summary>
        public List<cutReport> ReportFormCollection
        {
            get
            {
                if (reportFormCollection == null)
                    this.reportFormCollection = RReportsList.Reports.Where(x => x.Type == RReportType.SourceDocument).OrderBy(x => x.Name).ToList();

                return reportFormCollection;
            }
        }

        [RValidateProperty]
        public cutReport SelectedReportForm
        {
            get
            {
                // The selection is stored on the transaction only as DocumentFormCode and matched
                // back by ShortName; a code with no matching report gives null.
                if (PrimaryTransaction != null && !string.IsNullOrEmpty(PrimaryTransaction.DocumentFormCode))
                {
                    return ReportFormCollection.FirstOrDefault(x => x.ShortName == PrimaryTransaction.DocumentFormCode);
                }
                return null;
            }
            // A null value does not clear DocumentFormCode.
            set
            {
                if (PrimaryTransaction != null && value != null)
                {
                    PrimaryTransaction.DocumentFormCode = value.ShortName;
                }
                this.RaisePropertyChanged(() => this.SelectedReportForm);
            }
        }

        public bool IsMemorial
        {
            get
            {
                return PrimaryTransaction != null && PrimaryTransaction.IsMemorial;
            }
            set
            {
                if (PrimaryTransaction != null)
                    PrimaryTransaction.IsMemorial = value;
                this.RaisePropertyChanged(() => this.IsMemorial);
            }
        }

        /// <summary>
        /// Local flag only, not stored on the transaction; it starts false whatever DateOfAssigment
        /// the transaction already holds.
        /// </summary>
        private bool isDateOfAssigment;
        public bool IsDateOfAssigment
        {
            get
            {
                return this.isDateOfAssigment;
            }
            set
            {
                this.isDateOfAssigment = value;

                // Turning the flag off clears the date. Turning it on assigns the date to itself
                // so its notification is raised and its validation reruns.
                if(!this.isDateOfAssigment)
                    this.DateOfAssigment = null;
                else
                    this.DateOfAssigment = this.DateOfAssigment;

                this.RaisePropertyChanged(() => this.IsDateOfAssigment);
            }
        }

        [RValidateProperty]
        public DateTime? DateOfAssigment
        {
            get
            {
                if (this.PrimaryTransaction != null)
                    return this.PrimaryTransaction.DateOfAssigment;
                else
                    return null;
            }
            set
            {
                if (this.PrimaryTransaction != null)
                    this.PrimaryTransaction.DateOfAssigment = value;
                this.RaisePropertyChanged(() => this.DateOfAssigment);
            }
        }

        #endregion

        #region - Методы -

        /// <summary>
        /// Callers should let validation pass first, since this method reads the debit and credit
        /// accounts' owners without null checks.
        /// </summary>
        public void Save(IRSaveProvider pConnection, ROperationDocument operDoc)
        {
            // Create path: copies the edited state from PrimaryTransaction into NewTransaction,
            // links it to the operation document and saves it.
            if (this.NewTransaction.SaveMode != RAccountingTransactionSaveMode.DeleteTransaction)
            {
                this.NewTransaction.TypicalAccountingTransactionDocument = this.PrimaryTransaction.TypicalAccountingTransactionDocument;
                // Keeps a number already generated, such as the one made in the constructor for
                // the reverse role; otherwise it generates one now from the typical document.
                if (string.IsNullOrEmpty(this.NewTransaction.Number))
                    this.CreateNewTransactionNumber(OperDate);
                this.NewTransaction.RateOfConvertion = this.PrimaryTransaction.RateOfConvertion;
                this.NewTransaction.EconomicContent = this.PrimaryTransaction.EconomicContent;
                this.NewTransaction.SettlementBankCode = this.PrimaryTransaction.SettlementBankCode;
                // Operating date and settlement element come from the operation document, not from
                // the primary transaction; PaymentID is cleared.
                this.NewTransaction.OperDate = operDoc.BankOperation.OperDate;
                this.NewTransaction.ValueDate = this.PrimaryTransaction.ValueDate;
                this.NewTransaction.SettlementElementID = operDoc.ID;
                this.NewTransaction.PaymentID = null;
                this.NewTransaction.IsExportedToABS = this.PrimaryTransaction.IsExportedToABS;
                this.NewTransaction.IsGroupByConsolidatedAccount = this.PrimaryTransaction.IsGroupByConsolidatedAccount;
                this.NewTransaction.IsRequiredPrint = this.PrimaryTransaction.IsRequiredPrint;
                this.NewTransaction.DocumentFormCode = this.PrimaryTransaction.DocumentFormCode;
                this.NewTransaction.Assignment = this.PrimaryTransaction.Assignment;
                this.NewTransaction.DateOfAssigment = this.PrimaryTransaction.DateOfAssigment;
                this.NewTransaction.SvodAssignment = this.PrimaryTransaction.SvodAssignment;
                this.NewTransaction.IsMemorial = this.PrimaryTransaction.IsMemorial;
                // Fixed starting values for a new entry: status 0, sequence number 1 and
                // UchDocPriznak 0.
                this.NewTransaction.Status = 0;
                this.NewTransaction.SequenceNumber = 1;
                this.NewTransaction.UchDocPriznak = 0;
                if(this.Role == AccountingTransactionRole.ReverseTransaction)
                {
                    // Reverse entry: the primary transaction's credit account and sum become the
                    // debit side, and its debit becomes the credit side.
                    this.NewTransaction.DebitAccount = this.PrimaryTransaction.CreditAccount;
                    this.NewTransaction.DebitSum = this.PrimaryTransaction.CreditSum;
                    this.NewTransaction.CreditAccount = this.PrimaryTransaction.DebitAccount;
                    this.NewTransaction.CreditSum = this.PrimaryTransaction.DebitSum;
                }
                else if (this.Role == AccountingTransactionRole.PrimaryTransaction)
                {
                    // For a role other than reverse or primary, neither branch runs and
                    // NewTransaction keeps its own accounts and sums.
                    this.NewTransaction.DebitAccount = this.PrimaryTransaction.DebitAccount;
                    this.NewTransaction.DebitSum = this.PrimaryTransaction.DebitSum;
                    this.NewTransaction.CreditAccount = this.PrimaryTransaction.CreditAccount;
                    this.NewTransaction.CreditSum = this.PrimaryTransaction.CreditSum;
                }
                this.NewTransaction.ExchangeRateDifferenceAccount = this.PrimaryTransaction.ExchangeRateDifferenceAccount;
                this.NewTransaction.ExchangeRateDifferenceSum = this.PrimaryTransaction.ExchangeRateDifferenceSum;
                // The agreement type code is taken from the first account whose owner has type ID
                // 101 or 109, checking debit, then credit, then the exchange-difference account,
                // and defaults to 0. That owner is cast to RBaseAgree.
                if (this.PrimaryTransaction.DebitAccount.Owner.TypeID == 101 || this.PrimaryTransaction.DebitAccount.Owner.TypeID == 109)
                {
                    this.NewTransaction.AgreementTypeCode = ((RBaseAgree)this.PrimaryTransaction.DebitAccount.Owner).AGTP;
                }
                else if (this.PrimaryTransaction.CreditAccount.Owner.TypeID == 101 || this.PrimaryTransaction.CreditAccount.Owner.TypeID == 109)
                {
                    this.NewTransaction.AgreementTypeCode =  ((RBaseAgree)this.PrimaryTransaction.CreditAccount.Owner).AGTP;
                }
                else if (this.PrimaryTransaction.ExchangeRateDifferenceAccount != null && (this.PrimaryTransaction.ExchangeRateDifferenceAccount.Owner.TypeID == 101 || this.PrimaryTransaction.ExchangeRateDifferenceAccount.Owner.TypeID == 109))
                {
                    this.NewTransaction.AgreementTypeCode = ((RBaseAgree)this.PrimaryTransaction.ExchangeRateDifferenceAccount.Owner).AGTP;
                }
                else
                {
                    this.NewTransaction.AgreementTypeCode = 0;
                }
                this.NewTransaction.Save(pConnection);
            }
            else if (this.NewTransaction.SaveMode == RAccountingTransactionSaveMode.DeleteTransaction)
            {
                this.PrimaryTransaction.New = true;
                this.PrimaryTransaction.SaveMode = RAccountingTransactionSaveMode.DeleteTransaction;
                this.PrimaryTransaction.SettlementElementID = operDoc.ID;
                this.PrimaryTransaction.Save(pConnection);
            }
        }

        //Генераци номера учетного документа
        public void CreateNewTransactionNumber(DateTime operDate)
        {
            // Does nothing without a typical document with a non-zero ID, so NewTransaction.Number
            // keeps its earlier value.
            if (PrimaryTransaction != null && PrimaryTransaction.TypicalAccountingTransactionDocument != null && PrimaryTransaction.TypicalAccountingTransactionDocument.ID != 0)
            {
                ITemplate template = PrimaryTransaction.TypicalAccountingTransactionDocument.NumberTemplate as ITemplate;
                // The template's NumberTemplate is interpreted for the given date with an empty
                // parameter dictionary; its Value becomes the new number.
                this.NewTransaction.Number = template.Interpret(operDate, new Dictionary<string, string>()).Value;
            }
        }

        #endregion

        #region - Реализация IIDataErrorInfo -

        /// <summary>
        /// Adds errors for each property marked RValidateProperty to the base result; any other
        /// property name returns the base result unchanged.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);
            IError error;
            switch (propName)
            {
                case "Debit":
                    if (this.Debit == null)
                    {
                        error = new RError("TEXT", "Счет по дебету: Не заполнено поле");
                        result.Add(error);
                    }
                    else
                    {
                        // In analytical-account adjustment mode, accounts with TypeID 106 are
                        // rejected; the same rule applies to the credit and exchange-difference
                        // accounts below.
                        if (this.WorkMode == AccountingTransactionWorkModeType.AdjustmentTransactionsByAnalyticalAccounts && Debit.TypeID == 106)
                        {
                            error = new RError("TEXT", "Счет по дебету: Использование сводных счетов в корректирующей проводке запрещено");
                            result.Add(error);
                        }
                    }
                    break;
                case "DebitSumAmount":
                    // GetValueOrDefault makes an empty amount and an amount of 0 fail alike;
                    // negative amounts pass this check.
                    if(this.DebitSumAmount.GetValueOrDefault() == 0)
                    {
                        error = new RError("TEXT", "Сумма по дебету: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "Credit":
                    if (this.Credit == null)
                    {
                        error = new RError("TEXT", "Счет по кредиту: Не заполнено поле");
                        result.Add(error);
                    }
                    else
                    {
                        if (this.WorkMode == AccountingTransactionWorkModeType.AdjustmentTransactionsByAnalyticalAccounts && Credit.TypeID == 106)
                        {
                            error = new RError("TEXT", "Счет по кредиту: Выбранный счет не доступен для использования в данной операции");
                            result.Add(error);
                        }
                    }
                    break;
                case "CreditSumAmount":
                    if(this.CreditSumAmount.GetValueOrDefault() == 0)
                    {
                        error = new RError("TEXT", "Сумма по кредиту: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "ExchangeDifference":
                    // An exchange-difference account is required only when its amount is positive.
                    if (this.ExchangeDifferenceSumAmount > 0 && this.ExchangeDifference == null)
                    {
                        error = new RError("TEXT", "Счет курсовой разницы: Не заполнено поле");
                        result.Add(error);
                    }
                    if(this.ExchangeDifference != null)
                    {
                        if (this.WorkMode == AccountingTransactionWorkModeType.AdjustmentTransactionsByAnalyticalAccounts && ExchangeDifference.TypeID == 106)
                        {
                            error = new RError("TEXT", "Счет курсовой разницы: Выбранный счет не доступен для использования в данной операции");
                            result.Add(error);
                        }
                    }
                    break;
                case "Assignment":
                    if (string.IsNullOrEmpty(this.Assignment))
                    {
                        error = new RError("TEXT", "Назначение учетного документа: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "ValueDate":
                    // MinValue is included because the ValueDate setter stores a cleared date that
                    // way.
                    if (this.ValueDate == null || this.ValueDate == DateTime.MinValue)
                    {
                        error = new RError("TEXT", "Дата отражения на остатках по счетам: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "SelectedTypicalAccountingDocument":
                    if (this.SelectedTypicalAccountingDocument == null)
                    {
                        error = new RError("TEXT", "Тип учетного документа: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "SelectedReportForm":
                    // A report form is required only when printing is required.
                    if (this.IsRequiredPrint && this.SelectedReportForm == null)
                    {
                        error = new RError("TEXT", "Выбранная форма отчета: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
                case "DateOfAssigment":
                    // Fails when the flag is on with no date, or when a date equal to
                    // DateTime.MinValue is stored, whether or not the flag is on.
                    if ((this.IsDateOfAssigment && this.DateOfAssigment == null) || (this.DateOfAssigment != null && this.DateOfAssigment == DateTime.MinValue))
                    {
                        error = new RError("TEXT", "Дата отнесения к финансовому результату: Не заполнено поле");
                        result.Add(error);
                    }
                    break;
            }

            return result;
        }

        #endregion

        #region - Поля -
        /// <summary>
        /// Fixed at construction; only validation reads it, to apply the adjustment-mode account
        /// rules.
        /// </summary>
        private AccountingTransactionWorkModeType WorkMode { get; set; }

        private RAccountingTransaction primaryTransaction;
        private bool sameAsDebit;
        /// <summary>
        /// Holds the exchange-difference amount while no exchange-difference account is chosen; see
        /// ExchangeDifferenceSumAmount.
        /// </summary>
        private decimal exchangeDifferenceSumAmount;

        /// <summary>
        /// Date used by the constructor and by reselecting a typical document for reverse-entry
        /// numbering, and by Save when NewTransaction still has no number.
        /// </summary>
        private DateTime OperDate { get; set; }

        private List<RTypicalAccountingTransactionDocument> typicalAccountingDocumentCollection = null;
        private bool isEnabledIsExportedToABS;
        private List<cutReport> reportFormCollection;
        #endregion
    }
}
