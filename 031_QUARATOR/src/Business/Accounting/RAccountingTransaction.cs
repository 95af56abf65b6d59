/*
 * Keeps one accounting entry, loaded by ID through FF.GetUchDoc and saved through FF.SaveUchDoc;
 * on save, ID goes as an input-output parameter and New as an input. Each account, each sum and
 * the typical document exists in two forms: a stored ID (and amount) exchanged with the database
 * through private attribute-mapped properties, and an object built from them on first read. The
 * public setters and the private getters keep the stored values in step with the objects, so edits
 * made through DebitSum or DebitAccount reach the save. The private setters drop the built object,
 * so it is rebuilt from the new stored value on the next read. The remaining properties are plain
 * values that raise change notifications.
 */
using System;
using System.ComponentModel;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Бухгалтерская проводка (учетный документ): the debit and the credit account with their sums,
    /// the exchange rate difference, the purpose texts and the flags of the posting. The accounts,
    /// the sums' currencies and the typical document are kept as IDs and looked up on first read.
    /// </summary>
    [RLoadProcedure("FF.GetUchDoc")]
    [RSavedProcedure("FF.SaveUchDoc")]
    [RSavedClassProperty("p_nFDID", "p_nFDID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    public class RAccountingTransaction : RObject
    {
        #region Поля

        /// <summary>
        /// Each account is kept as an ID plus a cached object; the ID is what gets saved, and the
        /// object is only a lookup result.
        /// </summary>
        private decimal? m_DebitAccountID;
        private decimal? m_CreditAccountID;
        private decimal? m_ExchangeRateDifferenceAccountID;
        private IBaseAccount m_DebitAccount;
        private IBaseAccount m_CreditAccount;
        private IBaseAccount m_ExchangeRateDifferenceAccount;

        /// <summary>
        /// The amounts and currency IDs are the stored values. Once an RSum field has been built or
        /// assigned, it takes over as the source of the saved amount and currency.
        /// </summary>
        private decimal? m_DebitAmount;
        private decimal? m_DebitCurrencyID;
        private decimal? m_CreditAmount;
        private decimal? m_CreditCurrencyID;
        private decimal? m_ExchangeRateDifferenceAmount;
        private decimal? m_ExchangeRateDifferenceCurrencyID;
        private RSum m_DebitSum;
        private RSum m_CreditSum;
        private RSum m_ExchangeRateDifferenceSum;

        /// <summary>
        /// The same ID-plus-cache pairing as the accounts, for the typical document.
        /// </summary>
        private decimal? m_TypicalDocumentID;
        private RTypicalAccountingTransactionDocument m_TypicalAccountingTransactionDocument;

        private string m_Number;
        private string m_Assignment;
        private string m_EconomicContent;
        private string m_SvodAssignment;
        /// <summary>
        /// The non-nullable dates hold DateTime.MinValue until they are set or loaded.
        /// </summary>
        private DateTime m_OperDate;
        private DateTime m_ValueDate;
        private DateTime? m_DateOfAssigment;
        private decimal? m_RateOfConvertion;
        private string m_SettlementBankCode;
        private decimal? m_SettlementElementID;
        private decimal? m_PaymentID;
        private decimal m_Status;
        private decimal m_SequenceNumber;
        private decimal m_UchDocPriznak;
        private decimal m_AgreementTypeCode;
        private string m_DocumentFormCode;
        private bool m_IsExportedToABS;
        private bool m_IsGroupByConsolidatedAccount;
        private bool m_IsRequiredPrint;
        private bool m_IsMemorial;
        /// <summary>
        /// Defaults to the enum's zero value until it is set.
        /// </summary>
        private RAccountingTransactionSaveMode m_SaveMode;

        #endregion

        #region Счета

        [RSavedProperty("DebitAccountID", "p_nDebitAccountID")]
        private decimal? DebitAccountID
        {
            get { return m_DebitAccountID; }
            // Clearing the cached account means an ID set here, for instance by loading, is not
            // shadowed by an account looked up earlier; the next DebitAccount read fetches the
            // account for the new ID.
            set { m_DebitAccountID = value; m_DebitAccount = null; }
        }

        [RSavedProperty("CreditAccountID", "p_nCreditAccountID")]
        private decimal? CreditAccountID
        {
            get { return m_CreditAccountID; }
            set { m_CreditAccountID = value; m_CreditAccount = null; }
        }

        [RSavedProperty("ExchangeRateDifferenceAccountID", "p_nExchangeRateDifferenceAccountID")]
        private decimal? ExchangeRateDifferenceAccountID
        {
            get { return m_ExchangeRateDifferenceAccountID; }
            set { m_ExchangeRateDifferenceAccountID = value; m_ExchangeRateDifferenceAccount = null; }
        }

        /// <summary>
        /// Счет дебета
        /// </summary>
        public IBaseAccount DebitAccount
        {
            // Resolved from the stored ID on the first read through GetAccount; the cached object
            // is reused on later reads.
            get { return GetAccount(m_DebitAccountID, ref m_DebitAccount); }
            set
            {
                m_DebitAccount = value;
                // Assigning an account also stores its ID, so the save sends it; assigning null
                // clears both.
                m_DebitAccountID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => DebitAccount);
            }
        }

        /// <summary>
        /// Счет кредита
        /// </summary>
        public IBaseAccount CreditAccount
        {
            get { return GetAccount(m_CreditAccountID, ref m_CreditAccount); }
            set
            {
                m_CreditAccount = value;
                m_CreditAccountID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => CreditAccount);
            }
        }

        /// <summary>
        /// Счет курсовой разницы
        /// </summary>
        public IBaseAccount ExchangeRateDifferenceAccount
        {
            get { return GetAccount(m_ExchangeRateDifferenceAccountID, ref m_ExchangeRateDifferenceAccount); }
            set
            {
                m_ExchangeRateDifferenceAccount = value;
                m_ExchangeRateDifferenceAccountID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => ExchangeRateDifferenceAccount);
            }
        }

        private static IBaseAccount GetAccount(decimal? id, ref IBaseAccount account)
        {
            // Looks up only when nothing is cached and the ID is present and non-zero, so ID 0
            // counts as no account. If the factory result is not an IBaseAccount, the cache stays
            // null and the lookup repeats on the next read.
            if (account == null && id.HasValue && id.Value != 0)
            {
                account = RBusinessObjectFactory.Current.GetObject(id.Value, typeof(IBaseAccount)) as IBaseAccount;
            }
            return account;
        }

        #endregion

        #region Суммы

        [RSavedProperty("DebitAmount", "p_nDebitAmount")]
        private decimal? DebitAmount
        {
            // Once an RSum exists, its Amount is what gets saved, so an amount edited through
            // DebitSum replaces the loaded one. The setter discards the RSum so that it is rebuilt
            // from the new value.
            get { return m_DebitSum != null ? m_DebitSum.Amount : m_DebitAmount; }
            set { m_DebitAmount = value; m_DebitSum = null; }
        }

        [RSavedProperty("DebitCurrencyID", "p_nDebitCurrencyID")]
        private decimal? DebitCurrencyID
        {
            // Taken from the RSum's currency when it has one, otherwise from the stored ID. The
            // setter drops the RSum, so the rebuilt sum uses the new currency ID.
            get { return CurrencyIdOf(m_DebitSum, m_DebitCurrencyID); }
            set { m_DebitCurrencyID = value; m_DebitSum = null; }
        }

        [RSavedProperty("CreditAmount", "p_nCreditAmount")]
        private decimal? CreditAmount
        {
            // Follows the same preference as DebitAmount: the built credit sum's Amount, otherwise
            // the stored value.
            get { return m_CreditSum != null ? m_CreditSum.Amount : m_CreditAmount; }
            set { m_CreditAmount = value; m_CreditSum = null; }
        }

        [RSavedProperty("CreditCurrencyID", "p_nCreditCurrencyID")]
        private decimal? CreditCurrencyID
        {
            get { return CurrencyIdOf(m_CreditSum, m_CreditCurrencyID); }
            set { m_CreditCurrencyID = value; m_CreditSum = null; }
        }

        [RSavedProperty("ExchangeRateDifferenceAmount", "p_nExchangeRateDifferenceAmount")]
        private decimal? ExchangeRateDifferenceAmount
        {
            get { return m_ExchangeRateDifferenceSum != null ? m_ExchangeRateDifferenceSum.Amount : m_ExchangeRateDifferenceAmount; }
            set { m_ExchangeRateDifferenceAmount = value; m_ExchangeRateDifferenceSum = null; }
        }

        [RSavedProperty("ExchangeRateDifferenceCurrencyID", "p_nExchangeRateDifferenceCurrencyID")]
        private decimal? ExchangeRateDifferenceCurrencyID
        {
            get { return CurrencyIdOf(m_ExchangeRateDifferenceSum, m_ExchangeRateDifferenceCurrencyID); }
            set { m_ExchangeRateDifferenceCurrencyID = value; m_ExchangeRateDifferenceSum = null; }
        }

        /// <summary>
        /// Сумма по дебету. Never null: an entry without a stored sum gets an empty one in the
        /// debit account's currency.
        /// </summary>
        public RSum DebitSum
        {
            // An account is passed only when one is cached or its ID is known, and it supplies the
            // currency only when no currency ID was stored. Assigning null makes the next read
            // build a fresh sum from the stored amount and currency ID.
            get { return GetSum(ref m_DebitSum, m_DebitAmount, m_DebitCurrencyID, m_DebitAccount != null || m_DebitAccountID.HasValue ? DebitAccount : null); }
            set { m_DebitSum = value; NotifyPropertyChanged(() => DebitSum); }
        }

        /// <summary>
        /// Сумма по кредиту
        /// </summary>
        public RSum CreditSum
        {
            // Built the same way as the debit sum, from the credit amount, the credit currency ID
            // and the credit account.
            get { return GetSum(ref m_CreditSum, m_CreditAmount, m_CreditCurrencyID, m_CreditAccount != null || m_CreditAccountID.HasValue ? CreditAccount : null); }
            set { m_CreditSum = value; NotifyPropertyChanged(() => CreditSum); }
        }

        /// <summary>
        /// Сумма курсовой разницы
        /// </summary>
        public RSum ExchangeRateDifferenceSum
        {
            // No account is passed, so without a stored currency ID this sum has no currency and
            // is created with the parameterless RSum constructor.
            get { return GetSum(ref m_ExchangeRateDifferenceSum, m_ExchangeRateDifferenceAmount, m_ExchangeRateDifferenceCurrencyID, null); }
            set { m_ExchangeRateDifferenceSum = value; NotifyPropertyChanged(() => ExchangeRateDifferenceSum); }
        }

        private static decimal? CurrencyIdOf(RSum sum, decimal? storedID)
        {
            // A sum without a currency does not hide the stored ID. For example, if a sum with no
            // currency is assigned after currency 5 was loaded, 5 is still saved.
            if (sum != null && sum.Currency != null)
            {
                return sum.Currency.ID;
            }
            return storedID;
        }

        private static RSum GetSum(ref RSum sum, decimal? amount, decimal? currencyID, IBaseAccount account)
        {
            // The sum is built only once; later reads return the same instance, so edits to its
            // Amount persist until a setter replaces or clears it.
            if (sum == null)
            {
                ICurrency currency = null;
                // The stored currency ID wins over the account's currency: with a stored currency
                // ID of 3 and an account in another currency, the sum is built in currency 3.
                if (currencyID.HasValue)
                {
                    currency = RBusinessObjectFactory.Current.GetObject(currencyID.Value, typeof(ICurrency)) as ICurrency;
                }
                else if (account != null)
                {
                    currency = account.Currency;
                }
                // The amount is copied in after construction and may be null.
                sum = currency != null ? new RSum(currency) : new RSum();
                sum.Amount = amount;
            }
            return sum;
        }

        #endregion

        #region Типовой учетный документ

        [RSavedProperty("TypicalDocumentID", "p_nTypicalDocumentID")]
        private decimal? TypicalDocumentID
        {
            // A cached document's ID wins, so assigning a document is enough for the save. The
            // setter drops the cache so that the next read fetches the document for the new ID.
            get { return m_TypicalAccountingTransactionDocument != null ? m_TypicalAccountingTransactionDocument.ID : m_TypicalDocumentID; }
            set { m_TypicalDocumentID = value; m_TypicalAccountingTransactionDocument = null; }
        }

        /// <summary>
        /// Тип учетного документа
        /// </summary>
        public RTypicalAccountingTransactionDocument TypicalAccountingTransactionDocument
        {
            get
            {
                // As with the accounts, a null or zero ID counts as no document. A failed cast
                // leaves the cache empty, so the lookup repeats on the next read.
                if (m_TypicalAccountingTransactionDocument == null && m_TypicalDocumentID.HasValue && m_TypicalDocumentID.Value != 0)
                {
                    m_TypicalAccountingTransactionDocument = RBusinessObjectFactory.Current.GetObject(m_TypicalDocumentID.Value, typeof(RTypicalAccountingTransactionDocument)) as RTypicalAccountingTransactionDocument;
                }
                return m_TypicalAccountingTransactionDocument;
            }
            set
            {
                m_TypicalAccountingTransactionDocument = value;
                // Keeps the saved ID in step with the assigned document; assigning null clears
                // both.
                m_TypicalDocumentID = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => TypicalAccountingTransactionDocument);
            }
        }

        #endregion

        #region Реквизиты

        /// <summary>
        /// Номер учетного документа
        /// </summary>
        [RSavedProperty("Num", "p_sNum")]
        public string Number
        {
            // The detail properties below only store and notify: none of them loads or validates,
            // and the setters notify even when the value does not change.
            get { return m_Number; }
            set { m_Number = value; NotifyPropertyChanged(() => Number); }
        }

        /// <summary>
        /// Назначение
        /// </summary>
        [RSavedProperty("Assignment", "p_sAssignment")]
        public string Assignment
        {
            get { return m_Assignment; }
            set { m_Assignment = value; NotifyPropertyChanged(() => Assignment); }
        }

        /// <summary>
        /// Экономическое содержание
        /// </summary>
        [RSavedProperty("EconomicContent", "p_sEconomicContent")]
        public string EconomicContent
        {
            get { return m_EconomicContent; }
            set { m_EconomicContent = value; NotifyPropertyChanged(() => EconomicContent); }
        }

        /// <summary>
        /// Назначение для сводного документа
        /// </summary>
        [RSavedProperty("SvodAssignment", "p_sSvodAssignment")]
        public string SvodAssignment
        {
            get { return m_SvodAssignment; }
            set { m_SvodAssignment = value; NotifyPropertyChanged(() => SvodAssignment); }
        }

        /// <summary>
        /// Дата операции
        /// </summary>
        [RSavedProperty("OperDate", "p_dOperDate")]
        public DateTime OperDate
        {
            // Dates are sent as assigned; nothing here ties OperDate to ValueDate or
            // DateOfAssigment.
            get { return m_OperDate; }
            set { m_OperDate = value; NotifyPropertyChanged(() => OperDate); }
        }

        /// <summary>
        /// Дата валютирования
        /// </summary>
        [RSavedProperty("ValueDate", "p_dValueDate")]
        public DateTime ValueDate
        {
            get { return m_ValueDate; }
            set { m_ValueDate = value; NotifyPropertyChanged(() => ValueDate); }
        }

        /// <summary>
        /// Дата назначения
        /// </summary>
        [RSavedProperty("DateOfAssigment", "p_dDateOfAssigment")]
        public DateTime? DateOfAssigment
        {
            // Nullable, unlike the other two dates, so it can be sent empty.
            get { return m_DateOfAssigment; }
            set { m_DateOfAssigment = value; NotifyPropertyChanged(() => DateOfAssigment); }
        }

        /// <summary>
        /// Курс конвертации
        /// </summary>
        [RSavedProperty("RateOfConvertion", "p_nRateOfConvertion")]
        public decimal? RateOfConvertion
        {
            // Stored as given; nothing here checks it against the debit and credit sums.
            get { return m_RateOfConvertion; }
            set { m_RateOfConvertion = value; NotifyPropertyChanged(() => RateOfConvertion); }
        }

        [RSavedProperty("SettlementBankCode", "p_sSettlementBankCode")]
        public string SettlementBankCode
        {
            get { return m_SettlementBankCode; }
            set { m_SettlementBankCode = value; NotifyPropertyChanged(() => SettlementBankCode); }
        }

        /// <summary>
        /// Операционный документ, по которому сформирована проводка
        /// </summary>
        [RSavedProperty("SettlementElementID", "p_nSettlementElementID")]
        public decimal? SettlementElementID
        {
            get { return m_SettlementElementID; }
            set { m_SettlementElementID = value; NotifyPropertyChanged(() => SettlementElementID); }
        }

        [RSavedProperty("PaymentID", "p_nPaymentID")]
        public decimal? PaymentID
        {
            get { return m_PaymentID; }
            set { m_PaymentID = value; NotifyPropertyChanged(() => PaymentID); }
        }

        [RSavedProperty("Status", "p_nStatus")]
        public decimal Status
        {
            // The numeric codes default to 0 until they are set or loaded.
            get { return m_Status; }
            set { m_Status = value; NotifyPropertyChanged(() => Status); }
        }

        [RSavedProperty("SequenceNumber", "p_nSequenceNumber")]
        public decimal SequenceNumber
        {
            get { return m_SequenceNumber; }
            set { m_SequenceNumber = value; NotifyPropertyChanged(() => SequenceNumber); }
        }

        [RSavedProperty("UchDocPriznak", "p_nUchDocPriznak")]
        public decimal UchDocPriznak
        {
            get { return m_UchDocPriznak; }
            set { m_UchDocPriznak = value; NotifyPropertyChanged(() => UchDocPriznak); }
        }

        /// <summary>
        /// Тип договора владельца счета
        /// </summary>
        [RSavedProperty("AgreementTypeCode", "p_nAgreementTypeCode")]
        public decimal AgreementTypeCode
        {
            get { return m_AgreementTypeCode; }
            set { m_AgreementTypeCode = value; NotifyPropertyChanged(() => AgreementTypeCode); }
        }

        /// <summary>
        /// Код формы печатного документа
        /// </summary>
        [RSavedProperty("DocumentFormCode", "p_sDocumentFormCode")]
        public string DocumentFormCode
        {
            get { return m_DocumentFormCode; }
            set { m_DocumentFormCode = value; NotifyPropertyChanged(() => DocumentFormCode); }
        }

        [RSavedProperty("IsExportedToABS", "p_nIsExportedToABS")]
        public bool IsExportedToABS
        {
            get { return m_IsExportedToABS; }
            set { m_IsExportedToABS = value; NotifyPropertyChanged(() => IsExportedToABS); }
        }

        [RSavedProperty("IsGroupByConsolidatedAccount", "p_nIsGroupByConsolidatedAccount")]
        public bool IsGroupByConsolidatedAccount
        {
            get { return m_IsGroupByConsolidatedAccount; }
            set { m_IsGroupByConsolidatedAccount = value; NotifyPropertyChanged(() => IsGroupByConsolidatedAccount); }
        }

        /// <summary>
        /// Saved independently of Flags; nothing in the class ties these flag properties to the
        /// characters of that string.
        /// </summary>
        [RSavedProperty("IsRequiredPrint", "p_nIsRequiredPrint")]
        public bool IsRequiredPrint
        {
            get { return m_IsRequiredPrint; }
            set { m_IsRequiredPrint = value; NotifyPropertyChanged(() => IsRequiredPrint); }
        }

        /// <summary>
        /// Флаги документа: строка из '0'/'1', по символу на флаг (выгрузка в БС, консолидация, печать)
        /// </summary>
        [RSavedProperty("Flags", "p_sFlags")]
        public string Flags { get; set; }

        [RSavedProperty("IsMemorial", "p_nIsMemorial")]
        public bool IsMemorial
        {
            get { return m_IsMemorial; }
            set { m_IsMemorial = value; NotifyPropertyChanged(() => IsMemorial); }
        }

        /// <summary>
        /// Режим сохранения: корректирующая, сторнирующая проводка или удаление
        /// </summary>
        [RSavedProperty("", "p_nSaveMode")]
        public RAccountingTransactionSaveMode SaveMode
        {
            // Like the class-level New entry, it has only a save parameter, with an empty load
            // name.
            get { return m_SaveMode; }
            set { m_SaveMode = value; NotifyPropertyChanged(() => SaveMode); }
        }

        #endregion
    }
}
