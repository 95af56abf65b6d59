using System;
using QUARATOR.Common;
using QUARATOR.BankProduct;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Business;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Элементарная запись финансового потока - график погашения или часть такого графика и т.д.
    /// </summary>
    [RSavedProcedure("CREDIT.SAVE_STRM_REPAY", AutoAddErrorParam = true, ThisOnly = true)]
    [RDeleteProcedure("CREDIT.DELETE_ROW_FROM_GRAPH", AutoAddErrorParam = false, ThisOnly = true)]
    public class StreamRepayment : RBaseObject
    {
        #region Свойства элемента
        /// <summary>
        /// AgreementId, StartingDate, ExpirationDate and Type also carry a DeleteName. Those four
        /// values are what the delete procedure receives to find the row.
        /// </summary>
        private decimal _agreementId;
        /// <summary>
        /// Gets or sets the identifier of the loan agreement.
        /// </summary>
        /// <value>
        /// The agreement id.
        /// </value>
        [RSavedProperty("N46AGID", "P_AGID", DeleteName = "P_AGID")]
        [RValidateProperty]
        public decimal AgreementId
        {
            get { return _agreementId; }
            set
            {
                _agreementId = value;
                NotifyPropertyChanged(() => AgreementId);
            }
        }

        private decimal? _accountNumber;
        /// <summary>
        /// Gets or sets the number of accounting account in D360.ACCOUNT_TYPE_ID equal ('TAX','DEBT','COMM') or D360.N69_GLACMGCODE equal ('51','52','53').
        /// </summary>
        /// <value>
        /// The account number.
        /// </value>
        [RSavedProperty("N46ACNC", "P_ACNC")]
        public decimal? AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                _accountNumber = value;
                NotifyPropertyChanged(() => AccountNumber);
            }
        }

        private DateTime? _startingDate;
        /// <summary>
        /// Gets or sets the operational date of the occurrence debt.
        /// </summary>
        /// <value>
        /// The starting date.
        /// </value>
        [RSavedProperty("N46BEGD", "P_BEGD", DeleteName = "P_BEGD")]
        [RValidateProperty]
        public DateTime? StartingDate
        {
            get { return _startingDate; }
            set
            {
                _startingDate = value;
                NotifyPropertyChanged(() => StartingDate);
            }
        }

        private decimal? _sumDebt;
        /// <summary>
        /// Gets or sets the amount of debt.
        /// </summary>
        /// <value>
        /// The sum debt.
        /// </value>
        [RSavedProperty("N46OSUM", "P_OSUM")]
        public decimal? SumDebt
        {
            get { return _sumDebt; }
            set
            {
                _sumDebt = value;
                NotifyPropertyChanged(() => SumDebt);
            }
        }

        private DateTime? _permissionDate;
        /// <summary>
        /// Gets or sets the date of the permission to write off the debt.
        /// </summary>
        /// <value>
        /// The date of the permission.
        /// </value>
        [RSavedProperty("N46PERD", "P_PERD")]
        public DateTime? PermissionDate
        {
            get { return _permissionDate; }
            set
            {
                _permissionDate = value;
                NotifyPropertyChanged(() => PermissionDate);
            }
        }

        private DateTime? _expirationDate;
        /// <summary>
        /// Gets or sets the expiration date to repay debt.
        /// </summary>
        /// <value>
        /// The expiration date.
        /// </value>
        [RSavedProperty("N46EXPD", "P_EXPD", DeleteName = "P_EXPD")]
        [RValidateProperty]
        public DateTime? ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
                NotifyPropertyChanged(() => ExpirationDate);
            }
        }

        private DateTime? _lastRepaymentDate;
        /// <summary>
        /// Gets or sets the date of last repayment.
        /// </summary>
        /// <value>
        /// The last repayment date.
        /// </value>
        [RSavedProperty("N46LRPD", "P_LRPD")]
        public DateTime? LastRepaymentDate
        {
            get { return _lastRepaymentDate; }
            set
            {
                _lastRepaymentDate = value;
                NotifyPropertyChanged(() => LastRepaymentDate);
            }
        }

        private decimal? _unpaidSumDebt;
        /// <summary>
        /// Gets or sets the unpaid sum debt.
        /// </summary>
        /// <value>
        /// The unpaid sum debt.
        /// </value>
        [RSavedProperty("N46NROS", "P_NROS")]
        public decimal? UnpaidSumDebt
        {
            get { return _unpaidSumDebt; }
            set
            {
                _unpaidSumDebt = value;
                NotifyPropertyChanged(() => UnpaidSumDebt);
            }
        }

        private int? _statusCode;
        /// <summary>
        /// Gets or sets the statuscode of row debt.
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        [RSavedProperty("N46SCDE", "P_SCDE")]
        [RValidateProperty]
        public int? StatusCode
        {
            get { return _statusCode; }
            set
            {
                _statusCode = value;
                NotifyPropertyChanged(() => StatusCode);
                // NameStatus is derived from StatusCode and Type, so bound views must be told that
                // it changed too.
                NotifyPropertyChanged(() => NameStatus);
            }
        }

        /// <summary>
        /// Gets the name of the status.
        /// </summary>
        /// <value>
        /// The name status.
        /// </value>
        public string NameStatus { get { return GetNameStatus(Type, StatusCode); } }

        private DateTime? _fixationDate;
        /// <summary>
        /// Gets or sets the date of fixation of the debt.
        /// </summary>
        /// <value>
        /// The date of the fixation.
        /// </value>
        [RSavedProperty("N46FIXD", "P_FIXD")]
        public DateTime? FixationDate
        {
            get { return _fixationDate; }
            set
            {
                _fixationDate = value;
                NotifyPropertyChanged(() => FixationDate);
            }
        }

        private decimal? _fixedSumDebt;
        /// <summary>
        /// Gets or sets the fixed debt sum.
        /// </summary>
        /// <value>
        /// The fixed sum debt.
        /// </value>
        [RSavedProperty("N46FSUM", "P_FSUM")]
        public decimal? FixedSumDebt
        {
            get { return _fixedSumDebt; }
            set
            {
                _fixedSumDebt = value;
                NotifyPropertyChanged(() => FixedSumDebt);
            }
        }

        private decimal? _idOperationDocument;
        /// <summary>
        /// Gets or sets the identifier of operation document.
        /// </summary>
        /// <value>
        /// The identifier of operation document.
        /// </value>
        [RSavedProperty("N46SEID", "P_SEID")]
        public decimal? IdOperationDocument
        {
            get { return _idOperationDocument; }
            set
            {
                _idOperationDocument = value;
                NotifyPropertyChanged(() => IdOperationDocument);
            }
        }

        private decimal? _sourceId;
        /// <summary>
        /// Gets or sets the identifier of service source the debt.
        /// </summary>
        /// <value>
        /// The source identifier.
        /// </value>
        [RSavedProperty("N46SOID", "P_SOID")]
        public decimal? SourceId
        {
            get { return _sourceId; }
            set
            {
                _sourceId = value;
                NotifyPropertyChanged(() => SourceId);
            }
        }

        private decimal? _fileId;
        /// <summary>
        /// Gets or sets the identifier of repayment file.
        /// </summary>
        /// <value>
        /// The file identifier.
        /// </value>
        [RSavedProperty("N46FRID", "P_FRID")]
        public decimal? FileId
        {
            get { return _fileId; }
            set
            {
                _fileId = value;
                NotifyPropertyChanged(() => FileId);
            }
        }

        private decimal? _rate;
        /// <summary>
        /// Gets or sets the interest rate of loan agreement.
        /// </summary>
        /// <value>
        /// The rate.
        /// </value>
        [RSavedProperty("N46INRT", "P_INRT")]
        public decimal? Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                NotifyPropertyChanged(() => Rate);
            }
        }

        private int? _type;
        /// <summary>
        /// Gets or sets the type of debt.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [RSavedProperty("N46TYPE", "P_TYPE", DeleteName = "P_TYPE")]
        [RValidateProperty]
        public int? Type
        {
            get { return _type; }
            set
            {
                _type = value;
                NotifyPropertyChanged(() => Type);
                // Type is the other input of NameStatus, so the status name is raised again here.
                NotifyPropertyChanged(() => NameStatus);
            }
        }

        /// <summary>
        /// Whether the row belongs to the distribution of the main (principal) debt: a row of type 0, the type
        /// that the schedule's debt rows take; percent and commission rows take 1 and 2.
        /// </summary>
        public bool? IsMainDistr
        {
            get { return Type.HasValue ? Type.Value == 0 : (bool?)null; }
        }

        #endregion

        #region Constructors
        public StreamRepayment() : base() 
        {
        }

        /// <summary>
        /// Sets the four delete-key fields. StatusCode, AccountNumber and the sums stay null, so
        /// saving still fails validation until they are set.
        /// </summary>
        public StreamRepayment(decimal idAgree, int type, DateTime expd, DateTime begd)
            : this()
        {
            AgreementId = idAgree;
            Type = type;
            ExpirationDate = expd;
            StartingDate = begd;
        }
        #endregion
        #region Static members

        /// <summary>
        /// Gets the name of the status.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="scde">The scde.</param>
        /// <returns></returns>
        public static string GetNameStatus(int? type, int? scde)
        {
            // Returns an empty string when type or status is null or is a combination not listed
            // below. For example, type 1 with status 1 gives "", because statuses 1 and 2 exist
            // only for type 0.
            var result = string.Empty;
            switch (type)
            {
                #region debt
                // Type 0 is the only type with a full life cycle of statuses: -2, -1, 0, 1 and 2.
                case 0: // N46TYPE =0 - Резерв на возможные потери по ссудам
                    switch (scde)
                    {
                        case 2: // N46SCDE=2 - Задолженность просрочена
                            result = "Просрочена";
                            break;
                        case 1: // N46SCDE=1 - Задолженность погашена
                            result = "Погашена";
                            break;
                        case 0: // N46SCDE=0 - Задолженность не просрочена
                            result = "Не погашена";
                            break;
                        case -1: // N46SCDE=-1 - График погашения задолженности
                            result = "Пердварительная";
                            break;
                        case -2: //N46SCDE=-2 - Финансовый поток для расчета ЭПС
                            result = "Финансовый поток для расчёта ЭПС";
                            break;
                    }
                    break;
                #endregion
                #region percent
                // For interest and commission rows the status only says whether the amount is
                // fixed, not whether it is repaid.
                case 1: // N46TYPE = 1 - Резерв на возможные потери по начисленным (причитающимся) процентам
                    switch (scde)
                    {
                        case 0: // 0 Проценты фиксированы
                            result = "Проценты фиксированы";
                            break;
                        case -1: //-1 Проценты не фиксированы
                            result = "Проценты нефиксированы";
                            break;
                        case -2: //-2 Финансовый поток для расчета ЭПС
                            result = "Финансовый поток для расчёта ЭПС";
                            break;
                    }
                    break;
                #endregion
                #region commission
                case 2: // N46TYPE = 2 - Резерв на возможные потери по начисленной (причитающейся) комиссии за обслуживание ссудного счета
                    switch (scde)
                    {
                        case 0: // 0 Комиссия фиксирована
                            result = "Комиссия фиксирована";
                            break;
                        case -1: // -1 Комиссия не фиксирована
                            result = "Комиссия нефиксирована";
                            break;
                        case -2: // -2 Финансовый поток для расчета ЭПС.
                            result = "Финансовый поток для расчёта ЭПС";
                            break;
                    }
                    break;
                #endregion
            }
            return result;
        }

        #endregion
        #region RObject overriding
        /// <summary>
        /// Checks a single property as it changes. It covers the same five properties marked
        /// RValidateProperty. Errors are added to the base result, so base checks are kept.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var id = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "AgreementId":
                    // AgreementId is a non-nullable decimal, so 0 stands for "not set".
                    if (AgreementId == 0)
                        id.Add(new RError("Text", "Не задан идентификатор договора"));
                    break;

                case "Type":
                    if (!Type.HasValue)
                        id.Add(new RError("Text", "Не определен тип задолженности записи"));
                    break;

                case "StatusCode":
                    if (!StatusCode.HasValue)
                        id.Add(new RError("Text", "Отсутствует статус задолженности"));
                    break;

                case "ExpirationDate":
                    if (!ExpirationDate.HasValue)
                        id.Add(new RError("Text", "Не задана дата завершения погашения задолженности"));
                    break;
                case "StartingDate":
                    if (!StartingDate.HasValue)
                        id.Add(new RError("Text", "Не задана дата операционного дня возникновения задолженности"));
                    break;
            }
            return id;
        }

        /// <summary>
        /// Collects every missing field rather than stopping at the first one, so the user sees all
        /// the problems at once. These are stricter than the per-property checks: AccountNumber,
        /// PermissionDate and both sums are also required.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var id = base.VirtValidateBeforeSaving(provider);
            if (AgreementId == 0)
                id.Add(new RError("Text", "Не задан идентификатор договора"));
            if (!AccountNumber.HasValue)
                id.Add(new RError("Text", "Не задан код счета аналитического учета"));
            if (!Type.HasValue)
                id.Add(new RError("Text", "Не определен тип задолженности записи"));
            if (!StatusCode.HasValue)
                id.Add(new RError("Text", "Отсутствует статус задолженности"));
            if (!ExpirationDate.HasValue)
                id.Add(new RError("Text", "Не задана дата завершения погашения задолженности"));
            if (!StartingDate.HasValue)
                id.Add(new RError("Text", "Не задана дата операционного дня возникновения задолженности"));
            if (!PermissionDate.HasValue)
                id.Add(new RError("Text", "Не задана дата разрешения погашения задолженности (выноса на просрочку)"));
            // The message wording depends on Type. If Type is null, or outside 0 to 2, a missing
            // SumDebt adds no error here; a null Type is already reported above.
            if (!SumDebt.HasValue)
                switch (Type)
                {
                    case 0:
                        // A null ExpirationDate concatenates as an empty text, so the message then
                        // ends without a date.
                        id.Add(new RError("Text", "Отсутствует сумма задолженности, требуемая к погашению на дату " + ExpirationDate));
                        break;
                    case 1:
                        id.Add(new RError("Text", "Отсутствует сумма процентов по ссудной задолженности, требуемая к погашению на дату " + ExpirationDate));
                        break;
                    case 2:
                        id.Add(new RError("Text", "Отсутствует сумма комиссии за обслуживание счета ссудной задолженности, тебуемая к погашению на дату " + ExpirationDate));
                        break;
                }
            if (!UnpaidSumDebt.HasValue)
                id.Add(new RError("Text", "Отсутствует сумма непогашенной задолженности"));
            return id;
        }

        /// <summary>
        /// Определяет эквивалентны ли указанный объект <see cref="StreamRepayment"/> и текущий
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///   <see langword="true"/> если объект <see cref="System.Object"/> указанный и текущий объект <see cref="StreamRepayment"/> эквивалентны; в противном случае <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Any obj that is not a StreamRepayment makes the cast throw, and null makes the
            // member access throw. Both are caught, so the result is false.
            try
            {
                var streamRepay = (StreamRepayment)obj;
                // Ten fields are compared. FixationDate, FixedSumDebt, Rate, IdOperationDocument,
                // SourceId and FileId are ignored, so rows differing only there count as equal.
                // The schedule's check for fixed periods relies on this comparison.
                return AgreementId == streamRepay.AgreementId && 
                    AccountNumber == streamRepay.AccountNumber && 
                    ExpirationDate == streamRepay.ExpirationDate &&
                    Type == streamRepay.Type && 
                    StartingDate == streamRepay.StartingDate && 
                    StatusCode == streamRepay.StatusCode &&
                    SumDebt == streamRepay.SumDebt && 
                    UnpaidSumDebt == streamRepay.UnpaidSumDebt && 
                    LastRepaymentDate == streamRepay.LastRepaymentDate &&
                    PermissionDate == streamRepay.PermissionDate;
            }
            catch
            {
                return false;
            }
            
        }
        #endregion
    }

    /// <summary>
    /// Запись в истории финансового потока
    /// </summary>
    public class HistStreamRepayment : StreamRepayment
    {
        /// <summary>
        /// History rows are read through HistStreamsRepaymentCollection by this identifier.
        /// </summary>
        private decimal _historyId;
        /// <summary>
        /// Gets or sets the identifier of historical row of the agreement.
        /// </summary>
        /// <value>
        /// The history id.
        /// </value>
        [RSavedProperty("N46HTID", "P_HTID")]
        public decimal HistoryId
        {
            get { return _historyId; }
            set
            {
                _historyId = value;
                NotifyPropertyChanged(() => HistoryId);
            }
        }

        #region Constructors
        public HistStreamRepayment() : base() { }

        /// <summary>
        /// Takes the same arguments as the base constructor plus the history identifier.
        /// </summary>
        public HistStreamRepayment(decimal htid, decimal idAgree, int type, DateTime expd, DateTime begd)
            : base(idAgree, type, expd, begd)
        {
            HistoryId = htid;
        }
        #endregion
    }
}
