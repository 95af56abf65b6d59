/*
 * Holds a chargeback card transaction built from an original one. CopyFromOriginal copies the
 * original's fields and sums, fixes MTID and TPRF, creates the extension and, for some batched
 * originals, takes destination and reconciliation data from the batch header. Two amounts are
 * kept: TrAmount in TransactionSum and Amount in SubmissionTransactionSum. While IsSumDepend is
 * set, changing TrAmount or СhargebackAmountFull recomputes Amount in proportion to
 * СhargebackTrAmountFull. VirtCheckValue checks values by property name, and VirtSave writes the
 * transaction and then both companions, setting CardIssRefNum on the first save.
 */
using System;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Card
{
    /// <summary>
    ///     Возвратный платеж
    ///     Предназначен для перечисления возвратного платежа с ТСП клиенту.
    ///     Вводится валютой расчетов
    /// </summary>
    public class RChargebackCardTransaction : RBaseCardNonOriginalTransaction, IChargebackCardTransaction
    {
        #region Variables

        /// <summary>
        /// Full chargeback amount, the numerator of the proportional Amount; it is not saved by
        /// this class.
        /// </summary>
        private decimal? _chargebackAmountFull;

        #endregion

        #region Constructor

        /// <summary>
        /// Passes a name to the base; like every constructor here it ends in Initialization.
        /// </summary>
        public RChargebackCardTransaction(decimal id, string name) : base(id, name)
        {
            Initialization();
        }

        public RChargebackCardTransaction(decimal id) : base(id)
        {
            Initialization();
        }

        public RChargebackCardTransaction()
            : base(false)
        {
            Initialization();
        }

        public RChargebackCardTransaction(bool bNew) : base(bNew)
        {
            Initialization();
        }

        /// <summary>
        /// Every constructor ends here, so each instance gets the card-transaction type ID
        /// whichever base constructor ran.
        /// </summary>
        protected void Initialization()
        {
            SetTypeID(RObjectStandardTypes.CardTransaction);
        }

        #endregion

        #region IChargebackCardTransaction Members

        /// <summary>
        ///     Код причины возврата
        /// </summary>
        [RValidateProperty]
        public int? ReasonCode
        {
            get => NotOriginalExtension.ReasonCode;
            set
            {
                NotOriginalExtension.ReasonCode = value;
                RaisePropertyChanged(() => ReasonCode);
            }
        }

        public decimal? СhargebackAmountFull
        {
            get => _chargebackAmountFull;
            set
            {
                _chargebackAmountFull = value;
                // The recalculation runs only while IsSumDepend is set and the full transaction
                // amount is positive, which also avoids dividing by zero or null.
                if (IsSumDepend)
                    if (СhargebackTrAmountFull > 0 && СhargebackTrAmountFull != null)
                    {
                        // Example: TransactionSum.Amount 50, full chargeback 80, full transaction
                        // 200 gives Amount 50 * 80 / 200 = 20. A null TransactionSum.Amount makes
                        // Amount null.
                        Amount = TransactionSum.Amount * _chargebackAmountFull / СhargebackTrAmountFull;
                    }
            }
        }

        /// <summary>
        /// Full amount of the operation, the divisor of the proportional Amount; zero or null turns
        /// the recalculation off.
        /// </summary>
        public decimal? СhargebackTrAmountFull { get; set; }

        private bool _isSumDepend;

        /// <summary>
        /// Whether the chargeback sum follows the operation's sum; the screen takes the full
        /// chargeback sum only while it is set, so a change is announced.
        /// </summary>
        public bool IsSumDepend
        {
            get => _isSumDepend;
            set
            {
                _isSumDepend = value;
                RaisePropertyChanged(() => IsSumDepend);
            }
        }

        /// <summary>
        ///     Сумма операции ВПЛ
        /// </summary>
        [RValidateProperty]
        public decimal? TrAmount
        {
            // The TransactionSum amount, separate from Amount, which lives in the submission sum.
            get => TransactionSum.Amount;
            set
            {
                TransactionSum.Amount = value;
                // Uses the same proportional formula as СhargebackAmountFull, so changing the
                // operation sum moves Amount with it before TrAmount's own change is raised.
                if (IsSumDepend)
                    if (СhargebackTrAmountFull > 0 && СhargebackTrAmountFull != null)
                    {
                        Amount = TransactionSum.Amount * _chargebackAmountFull / СhargebackTrAmountFull;
                    }

                RaisePropertyChanged(() => TrAmount);
            }
        }

        /// <summary>
        ///     Сумма операции
        /// </summary>
        [RValidateProperty]
        public decimal? Amount
        {
            // The submission sum amount; the proportional formula writes here through this setter,
            // raising its change.
            get => SubmissionTransactionSum.Amount;
            set
            {
                SubmissionTransactionSum.Amount = value; 
                RaisePropertyChanged(() => Amount);
            }
        }

        /// <summary>
        ///     Текст сообщения
        /// </summary>
        [RValidateProperty]
        public string ES21
        {
            get => NotOriginalExtension.MessTextBlock;
            set
            {
                NotOriginalExtension.MessTextBlock = value;
                // The same text is copied to the clearing-cycle record, so both saved companions
                // carry the message.
                ClearinngCycleRecordObject.TextMessage = NotOriginalExtensionObject.MessTextBlock;
                RaisePropertyChanged(() => ES21);
            }
        }

        #endregion

        #region IRBaseCardNotOriginalTransaction Members

        public override bool NeedToSave
        {
            get
            {
                // When the base has nothing to save, a change in either companion still forces a
                // save. A null companion counts as unchanged.
                if (!base.NeedToSave)
                    return (NotOriginalExtensionObject != null && NotOriginalExtensionObject.Changed) ||
                           (ClearinngCycleRecordObject != null && ClearinngCycleRecordObject.Changed);
                return true;
            }
        }

        public void SetCardIssRefNum()
        {
            // Skipped when P024 is 205 or 282 or when TPRF is 2; otherwise TPRF must have a value
            // or Value throws.
            if ((P024 != 205) && (P024 != 282))
                if (TPRF.Value != 2) //Не сетл, ибо он ходит без карты
                {
                    // Exact, case-sensitive match: "VISA" takes P011, anything else, including
                    // null, takes ID.
                    if (PSFL == "VISA")
                    {
                        NotOriginalExtensionObject.CardIssRefNum = P011;
                    }
                    else
                    {
                        NotOriginalExtensionObject.CardIssRefNum = ID;
                    }
                }
        }

        #endregion

        #region Методы

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // On a new object both companions are linked to ID and the clearing record gets P012
            // as its date.
            if (New)
            {
                NotOriginalExtensionObject.StateRefference = ID;
                ClearinngCycleRecordObject.StateRefference = ID;
                ClearinngCycleRecordObject.TrDateTime = P012;
                // The first save sets CardIssRefNum by the same PSFL rule as SetCardIssRefNum but
                // without its P024 and TPRF conditions, overwriting whatever it set.
                if (PSFL == "VISA")
                {
                    NotOriginalExtensionObject.CardIssRefNum = P011;
                }
                else
                {
                    NotOriginalExtensionObject.CardIssRefNum = ID;
                }
                // A '0' indicator is stored as null; any other value is kept.
                if (NotOriginalExtensionObject.DocIndicator == '0')
                    NotOriginalExtensionObject.DocIndicator = null;
            }

            // Both companions are saved on every call, after the transaction itself.
            NotOriginalExtensionObject.Save(pConnection);
            ClearinngCycleRecordObject.Save(pConnection);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors from the base are kept and each case adds to them; other property names
            // return the base result unchanged.
            var errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "ReasonCode":
                    // A negative code counts as missing; zero is accepted.
                    if (ReasonCode == null || ReasonCode < 0)
                    {
                        IError error = new RError("TEXT", "Не задан код причины возврата платежа");
                        errors.Add(error);
                    }

                    break;

                case "P026":
                    // Merchant category must always be set.
                    if (P026 == null)
                    {
                        IError error = new RError("TEXT", "Не задан код категории фирмы");
                        errors.Add(error);
                    }

                    break;

                case "P012":
                    // P012 is required only once the object is no longer new, so a fresh
                    // chargeback may have none.
                    if (P012 == null && !New)
                    {
                        IError error = new RError("TEXT", "Не задана дата операции");
                        errors.Add(error);
                    }

                    break;

                case "TrAmount":
                    if (TrAmount == null || TrAmount <= 0)
                    {
                        IError error = new RError("TEXT", "Не задана сумма операции");
                        errors.Add(error);
                    }

                    // Compared with the original amount held in the extension; unlike the
                    // adjustment, exceeding it is an error. A null original amount skips the
                    // check.
                    if (NotOriginalExtension.AmountsOriginalTr.Amount != null &&
                        TrAmount > NotOriginalExtension.AmountsOriginalTr.Amount)
                    {
                        IError error = new RError("TEXT", "Сумма возврата платежа превышает сумму оригинальной операции");
                        errors.Add(error);
                    }

                    break;

                case "Amount":
                    if (Amount == null || Amount <= 0)
                    {
                        IError error = new RError("TEXT", "Не задана сумма возврата платежа");
                        errors.Add(error);
                    }

                    // Only when both sums share a currency ID: TrAmount 50 with Amount 60 is an
                    // error. Sums in different currencies skip this check.
                    if (TransactionSum.Currency.ID == SubmissionTransactionSum.Currency.ID &&
                        TransactionSum.Amount < SubmissionTransactionSum.Amount)
                    {
                        IError error = new RError("TEXT", "Сумма возврата платежа превышает сумму операции");
                        errors.Add(error);
                    }

                    break;

                case "ES21":
                    // A null message text passes; only a text longer than 100 characters adds an
                    // error.
                    if (ES21 != null && ES21.Length > 100)
                    {
                        IError error = new RError("TEXT", "Длина текстового сообщения не может превышать 100 символов");
                        errors.Add(error);
                    }

                    break;
            }

            return errors;
        }

        /// <summary>
        ///     Метод для копирования не оригинальной карточной транзакции из оригинальной карточной транзакции
        /// </summary>
        /// <param name="pRCardTransaction">Оригинальная карточная транзакция</param>
        /// <param name="pNotOriginalExtension">Дополнение "Не оригинальная карточная транзакция"</param>
        /// <param name="nEMID">Код эмитента</param>
        public void CopyFromOriginal(RCardTransaction pRCardTransaction, ICardTransactionNotOriginal pNotOriginalExtension, decimal? nEMID)
        {
            // A null original leaves the object unchanged. A text field that is not set on the
            // original stays null here.
            if (pRCardTransaction != null)
            {
                //Заполняем информацию на основании оригинальной карточной транзакции
                P002 = pRCardTransaction.P002 == null ? null : string.Copy(pRCardTransaction.P002);
                // Copies more than the adjustment does: P038, ECSL, P063, P040 and P054 as well.
                // Null text fields stay null.
                P038 = pRCardTransaction.P038 == null ? null : string.Copy(pRCardTransaction.P038);
                ESH9 = pRCardTransaction.ESH9 == null ? null : string.Copy(pRCardTransaction.ESH9);
                PSFL = pRCardTransaction.PSFL == null ? null : string.Copy(pRCardTransaction.PSFL);
                P043 = pRCardTransaction.P043 == null ? null : string.Copy(pRCardTransaction.P043);
                P031 = pRCardTransaction.P031 == null ? null : string.Copy(pRCardTransaction.P031);
                P022 = pRCardTransaction.P022 == null ? null : string.Copy(pRCardTransaction.P022);
                P037 = pRCardTransaction.P037 == null ? null : string.Copy(pRCardTransaction.P037);
                SH06 = pRCardTransaction.SH06 == null ? null : string.Copy(pRCardTransaction.SH06);
                ADCI = pRCardTransaction.ADCI == null ? null : string.Copy(pRCardTransaction.ADCI);
                P123 = pRCardTransaction.P123 == null ? null : string.Copy(pRCardTransaction.P123);
                SRVI = pRCardTransaction.SRVI == null ? null : string.Copy(pRCardTransaction.SRVI);
                P041 = pRCardTransaction.P041 == null ? null : string.Copy(pRCardTransaction.P041);
                P042 = pRCardTransaction.P042 == null ? null : string.Copy(pRCardTransaction.P042);
                TRNT = pRCardTransaction.TRNT == null ? null : string.Copy(pRCardTransaction.TRNT);
                ECSL = pRCardTransaction.ECSL == null ? null : string.Copy(pRCardTransaction.ECSL);
                P063 = pRCardTransaction.P063 == null ? null : string.Copy(pRCardTransaction.P063);
                P026 = pRCardTransaction.P026;
                P003 = pRCardTransaction.P003;
                P032 = pRCardTransaction.P032;
                MBID = pRCardTransaction.MBID;
                P013 = pRCardTransaction.P013;
                P014 = pRCardTransaction.P014;
                P023 = pRCardTransaction.P023;
                P009 = pRCardTransaction.P009;
                ABIN = pRCardTransaction.ABIN;
                ILVC = pRCardTransaction.ILVC;
                GAID = pRCardTransaction.GAID;
                IIDC = pRCardTransaction.IIDC;
                P040 = pRCardTransaction.P040;
                // Countries are cloned, so later edits here do not reach the original. Both must
                // be non-null and implement ICloneable.
                ACON = (ICountry) ((ICloneable) pRCardTransaction.ACON).Clone();
                ICON = (ICountry) ((ICloneable) pRCardTransaction.ICON).Clone();

                // Sums are copied into the existing RSum instances; each, P054 included, must be
                // an RSum or the as-cast yields null.
                var trSum = TransactionSum as RSum;
                trSum.CopyFromSum(pRCardTransaction.TransactionSum);

                var subSum = SubmissionTransactionSum as RSum;
                subSum.CopyFromSum(pRCardTransaction.SubmissionTransactionSum);

                var tcSum = TCCA as RSum;
                tcSum.CopyFromSum(pRCardTransaction.TCCA);

                var p054 = P054 as RSum;
                p054.CopyFromSum(pRCardTransaction.P054);

                // MTID and TPRF are fixed rather than copied and flow into the clearing record
                // below. P024 is not set here, so FuncCode gets whatever value the object already
                // holds.
                MTID = 1442;
                // nEMID must have a value; reading Value on null throws InvalidOperationException.
                OPRI = nEMID.Value;
                TPRF = 1; //Эмиссионная карточная транзакция
                ERRS = string.Empty;
                OPID = null;
                SCDE = 1;
                BTCH = null;


                // A new extension replaces any earlier one and is built from the original's MTID,
                // not the fixed MTID set above. The charge reason comes from pNotOriginalExtension
                // only when it is not null.
                NotOriginalExtensionObject = new RCardTransactionNotOriginal
                    (pRCardTransaction.P011, pRCardTransaction.P012,
                    pRCardTransaction.MTID, pRCardTransaction.P032,
                    pRCardTransaction.TransactionSum,
                    pRCardTransaction.SubmissionTransactionSum,
                     pNotOriginalExtension?.OriginalChargReason, true);

                //POS данные изначально совпадают с оригиналом
                if (New)
                    NotOriginalExtensionObject.DocFlag = 0;
                // OSTRF always points at the original's ID; the other clearing-record fields are
                // filled only for a new object.
                ClearinngCycleRecordObject.OSTRF = pRCardTransaction.ID;
                if (New)
                {
                    ClearinngCycleRecordObject.AcqRefData = P031;
                    ClearinngCycleRecordObject.TypeRefference = TPRF;
                    ClearinngCycleRecordObject.StateCode = 1;
                    ClearinngCycleRecordObject.MTID = MTID;
                    ClearinngCycleRecordObject.FuncCode = P024;
                }
                // Only for originals with TPRF 3 or 6 that belong to a batch; the original's TPRF
                // must have a value.
                if ((pRCardTransaction.TPRF.Value == 3) || (pRCardTransaction.TPRF.Value == 6))
                    if (pRCardTransaction.BTCH != null)
                    {
                        // Loads the batch header identified by the original's BTCH.
                        RCardTransactionsBatchHeader _cardTransactionsBatchHeader = new RCardTransactionsBatchHeader((decimal)pRCardTransaction.BTCH);

                        if (_cardTransactionsBatchHeader != null)
                        {
                            // Header values win; a null P094 or P028 falls back to the original's
                            // P032 or PRCD.
                            NotOriginalExtensionObject.TransactDestinId = _cardTransactionsBatchHeader.P094 ?? pRCardTransaction.P032;
                            NotOriginalExtensionObject.OriginalDateReconci = _cardTransactionsBatchHeader.P028 ?? pRCardTransaction.PRCD;
                        }
                    }
            }
        }

        #endregion
    }
}
