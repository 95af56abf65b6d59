/*
 * Holds a non-original card transaction that adjusts an original one. CopyFromOriginal fills its
 * fields, sums and two companion objects from the original. The properties let a screen set the
 * reason code, amount and message text, and VirtCheckValue checks each of them by property name.
 * VirtSave writes the transaction first and then the extension and the clearing-cycle record.
 * Reason code and message are kept in NotOriginalExtension and the amount in TransactionSum, and
 * the message is also mirrored into the clearing-cycle record.
 */
using System;
using QUARATOR.Business.Address;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Card
{
    /// <summary>
    ///     Класс "Отмена авторизации"
    /// </summary>
    public class RAdjustmentCardTransaction : RBaseCardNonOriginalTransaction, IAdjusmentCardTransaction
    {
        #region Variables

        /// <summary>
        /// Backing field for SelectedItemText, the last reason text chosen or typed, kept even when
        /// it matches no code.
        /// </summary>
        private string _descriptionRC;

        /// <summary>
        /// Amount of the original operation. When it has a value, Amount validation compares
        /// against it; null skips that comparison.
        /// </summary>
        private decimal? _origAmount;
        #endregion

        #region Constructor

        public RAdjustmentCardTransaction(decimal id) : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Passes false to the base, so this is the same as calling
        /// RAdjustmentCardTransaction(false).
        /// </summary>
        public RAdjustmentCardTransaction()
            : base(false)
        {
            Initialization();
        }

        public RAdjustmentCardTransaction(bool bNew) : base(bNew)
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

        /// <summary>
        /// Lookup list SelectedItemText uses to turn a description into a code. It must be set
        /// before SelectedItemText receives non-empty text.
        /// </summary>
        public RReasonCodeCollection ReasonCodes { get; set; }

        /// <summary>
        /// True only when the typed text is a number not found in ReasonCodes. VirtCheckValue turns
        /// it into a warning, not an error.
        /// </summary>
        [RValidateProperty]
        public bool IsReasonCodeNotInList { get; set; }

        [RValidateProperty]
        public string SelectedItemText
        {
            get => _descriptionRC;
            set
            {
                _descriptionRC = value;
                // Null or empty text only stores the text; ReasonCode and IsReasonCodeNotInList
                // keep their previous values.
                if (!string.IsNullOrEmpty(_descriptionRC))
                {
                    var code = new RReasonCode();
                    // A description match wins over parsing: a listed description sets its code
                    // and clears the not-in-list flag.
                    code = ReasonCodes.GetItemByReasonDesc(_descriptionRC);
                    if (code != null)
                    {
                        ReasonCode = code.ReasonCode;
                        IsReasonCodeNotInList = false;
                    }
                    else
                    {
                        decimal res;
                        // Text not in the list but parsed as a number, e.g. "12", becomes
                        // ReasonCode 12 with the flag set. The int cast drops any fraction.
                        if (CommonExt.TryParseToDecimal(_descriptionRC, out res))
                        {
                            ReasonCode = (int)res;
                            IsReasonCodeNotInList = true;
                        }
                        else
                        {
                            // Text that is neither listed nor numeric clears the code, so
                            // ReasonCode validation then reports it as missing.
                            ReasonCode = null;
                            IsReasonCodeNotInList = false;
                        }
                    }
                }
                // Raised on every set, including null or empty text.
                RaisePropertyChanged(() => SelectedItemText);
            }
        }

        public decimal? OrigAmount
        {
            get => _origAmount;
            set
            {
                _origAmount = value;
                RaisePropertyChanged(() => OrigAmount);
            }
        }

        #region IRCBAdjustmentCardTransaction Members

        /// <summary>
        ///     Код причины отмены
        /// </summary>
        [RValidateProperty]
        public int? ReasonCode
        {
            // Read and written through NotOriginalExtension rather than a field of this class.
            get => NotOriginalExtension.ReasonCode;
            set
            {
                NotOriginalExtension.ReasonCode = value;
                RaisePropertyChanged(() => ReasonCode);
            }
        }

        /// <summary>
        ///     Сумма отмены
        /// </summary>
        [RValidateProperty]
        public decimal? Amount
        {
            // The TransactionSum amount, so CopyFromOriginal's copy of the original sum gives it
            // its first value.
            get => TransactionSum.Amount;
            set
            {
                TransactionSum.Amount = value;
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
                // save, so editing only the reason or message is not lost. A null companion counts
                // as unchanged.
                if (!base.NeedToSave)
                    return (NotOriginalExtensionObject != null && NotOriginalExtensionObject.Changed) ||
                           (ClearinngCycleRecordObject != null && ClearinngCycleRecordObject.Changed);
                return true;
            }
        }

        #endregion

        #region Методы

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // Only on a new object are both companions linked to this ID and the clearing record
            // given P012 as its date; later saves keep those links.
            if (New)
            {
                NotOriginalExtensionObject.StateRefference = ID;
                ClearinngCycleRecordObject.StateRefference = ID;
                ClearinngCycleRecordObject.TrDateTime = P012;
            }

            // Both companions are saved on every call, after the transaction itself.
            NotOriginalExtensionObject.Save(pConnection);
            ClearinngCycleRecordObject.Save(pConnection);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors from the base are kept, and each case adds to the same collection. Any other
            // property name returns the base result unchanged.
            var errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "ReasonCode":
                    // A negative code counts as missing; zero is accepted.
                    if (ReasonCode == null || ReasonCode < 0)
                    {
                        IError error = new RError("TEXT", "Не задан код причины отмены");
                        errors.Add(error);
                    }

                    break;

                case "SelectedItemText":
                    // SelectedItemText repeats the missing-code error and adds a warning when the
                    // code came from parsing rather than from the list.
                    if (ReasonCode == null || ReasonCode < 0)
                    {
                        IError error = new RError("TEXT", "Не задан код причины отмены");
                        errors.Add(error);
                    }

                    if (IsReasonCodeNotInList)
                    {
                        IError error = new RWarning("TEXT", "Указанный код причины отсутствует в списке доступных кодов");
                        errors.Add(error);
                    }

                    break;

                case "Amount":
                    // Zero or negative amounts are an error, as is null.
                    if (TransactionSum.Amount == null || TransactionSum.Amount <= 0)
                    {
                        IError error = new RError("TEXT", "Не задана сумма отмены");
                        errors.Add(error);
                    }

                    // With OrigAmount 100 and Amount 150 this adds a warning, not an error. A null
                    // Amount compares false and adds nothing.
                    if (_origAmount.HasValue)
                    {
                        if (TransactionSum.Amount > _origAmount)
                        {
                            IError error = new RWarning("TEXT", "Сумма отмены превышает сумму оригинальной операции");
                            errors.Add(error);
                        }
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
        ///     Копирование оригинальной карточной транзакции
        /// </summary>
        /// <param name="pRCardTransaction">Оригинальная карточная транзакция</param>
        /// <param name="pNotOriginalExtension">Не оригинальная карточная транзакция</param>
        /// <param name="nEMID">Код эмитента</param>
        public void CopyFromOriginal(RCardTransaction pRCardTransaction, ICardTransactionNotOriginal pNotOriginalExtension, decimal? nEMID)
        {
            // A null original leaves the object unchanged; a text field that is not set on the
            // original stays null here.
            if (pRCardTransaction != null)
            {
                //Заполняем информацию на основании оригинальной карточной транзакции
                P002 = pRCardTransaction.P002 == null ? null : string.Copy(pRCardTransaction.P002);
                // Each text field is copied only when present, so a null on the original stays
                // null here.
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
                // Countries are cloned, so later edits here do not reach the original. Both must
                // be non-null and implement ICloneable.
                ACON = (ICountry) ((ICloneable) pRCardTransaction.ACON).Clone();
                ICON = (ICountry) ((ICloneable) pRCardTransaction.ICON).Clone();

                // Sums are copied into the existing RSum instances rather than replaced. Each must
                // be an RSum, or the as-cast yields null.
                var trSum = TransactionSum as RSum;
                trSum.CopyFromSum(pRCardTransaction.TransactionSum);

                var subSum = SubmissionTransactionSum as RSum;
                subSum.CopyFromSum(pRCardTransaction.SubmissionTransactionSum);

                var tcSum = TCCA as RSum;
                tcSum.CopyFromSum(pRCardTransaction.TCCA);

                // nEMID must have a value; reading Value on null throws InvalidOperationException.
                OPRI = nEMID.Value;
                TPRF = pRCardTransaction.TPRF;
                // P024 is fixed to 290 here and is later passed to the clearing record as
                // FuncCode, while MTID is copied.
                P024 = 290;
                MTID = pRCardTransaction.MTID;
                // Error text, OPID and BTCH are reset and SCDE set to 1, so the copy starts
                // without the original's operation and batch references.
                ERRS = string.Empty;
                OPID = null;
                SCDE = 1;
                BTCH = null;


                // A new extension object replaces any earlier one. It gets the original's P011,
                // P012, MTID, P032 and both sums, plus the charge reason only when
                // pNotOriginalExtension is not null.
                NotOriginalExtensionObject = new RCardTransactionNotOriginal
                    (pRCardTransaction.P011, pRCardTransaction.P012,
                    pRCardTransaction.MTID, pRCardTransaction.P032,
                    pRCardTransaction.TransactionSum,
                    pRCardTransaction.SubmissionTransactionSum,
                     pNotOriginalExtension?.OriginalChargReason, true);

                // OSTRF always points at the original's ID. The other clearing-record fields are
                // filled only for a new object, so copying onto a saved one keeps them.
                ClearinngCycleRecordObject.OSTRF = pRCardTransaction.ID;
                if (New)
                {
                    ClearinngCycleRecordObject.AcqRefData = P031;
                    ClearinngCycleRecordObject.TypeRefference = TPRF;
                    ClearinngCycleRecordObject.StateCode = 1;
                    ClearinngCycleRecordObject.MTID = MTID;
                    ClearinngCycleRecordObject.FuncCode = P024;
                }
            }
        }

        #endregion
    }
}
