/*
 * Reversal card transaction built on the not-original base class. Several of its properties are
 * views over other stores: ReasonCode and ES21 live in the extension record, Amount in
 * TransactionSum, and CardAccNameLocation in P043. CopyFromOriginal fills the reversal from an
 * original transaction. It derives the reversal MTID and function code, replaces the extension
 * record, and links the clearing-cycle record to the original. VirtSave then saves the
 * transaction, stamps both records with its ID when new, and saves them. VirtCheckValue adds the
 * reversal's own field checks on top of the base checks.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.ExpressionService;
using System.Linq.Expressions;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.ProductBase.AccountHolder;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Common.DBProvider.SQL;
using QUARATOR.Common.BankProcess.Data;
using QUARATOR.Business.Core;
using QUARATOR.HandBook;
using QUARATOR.Business.Others;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Карточная транзакция
    /// </summary>
    public class RReversalCardTransaction : RBaseCardNonOriginalTransaction, IReversalCardTransaction
    {
        /// <summary>
        /// Конструктор для идентификатора и имени объекта
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        public RReversalCardTransaction(decimal id, string name)
            : base(id, name)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для идентификатора
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        public RReversalCardTransaction(decimal id)
            : base(id)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор 
        /// </summary>
        public RReversalCardTransaction()
            : base(false)
        {
            Initialization();
        }

        /// <summary>
        /// Конструктор для новго объекта
        /// </summary>
        /// <param name="bNew">Новый.</param>
        public RReversalCardTransaction(bool bNew)
            : base(bNew)
        {
            Initialization();
        }

        protected void Initialization()
        {
            // Uses the same standard type ID as a plain card transaction.
            this.SetTypeID(RObjectStandardTypes.CardTransaction);
        }

        #region IReversalCardTransaction Members

        /// <summary>
        /// Код причины отмены
        /// </summary>
        [RValidateProperty]
        public int? ReasonCode
        {
            get
            {
                // Goes through NotOriginalExtension, so the first read may load the extension
                // record from the database.
                return NotOriginalExtension.ReasonCode;
            }
            set
            {
                NotOriginalExtension.ReasonCode = value;
                RaisePropertyChanged(() => ReasonCode);
            }
        }

        /// <summary>
        /// Held only in memory and not saved with any record; it serves as the upper bound in the
        /// Amount check.
        /// </summary>
        private decimal? _origAmount = null;
        public decimal? OrigAmount
        {
            get
            {
                return _origAmount;
            }
            set
            {
                _origAmount = value;
                RaisePropertyChanged(() => OrigAmount);
            }
        }

        [RValidateProperty]
        public decimal? Amount
        {
            get
            {
                // Reads TransactionSum directly, so the value is whatever CopyFromOriginal or a
                // caller last put into that sum.
                return TransactionSum.Amount;
            }
            set
            {
                TransactionSum.Amount = value;
                RaisePropertyChanged(() => Amount);
            }
        }

        [RValidateProperty]
        public string ES21
        {
            get
            {
                return NotOriginalExtension.MessTextBlock;
            }
            set
            {
                NotOriginalExtension.MessTextBlock = value;
                // The text is also copied into the clearing-cycle record's TextMessage so both
                // records carry it; writing MessTextBlock through NotOriginalExtension directly
                // skips this copy.
                ClearinngCycleRecordObject.TextMessage = NotOriginalExtensionObject.MessTextBlock;
                RaisePropertyChanged(() => ES21);
            }
        }

        [RValidateProperty]
        public string CardAccNameLocation
        {
            get 
            { 
                // Plain alias for P043, exposed so it can carry its own validation rule.
                return P043; 
            }
            set
            {
                P043 = value;
                this.RaisePropertyChanged(() => CardAccNameLocation);
            }
        }

        #endregion IReversalCardTransaction Members
        
        public override bool NeedToSave
        {
            get
            {
                // Reading the two record properties builds or loads them if they are not cached
                // yet, so evaluating NeedToSave can trigger database loads.
                return base.NeedToSave || (this.NotOriginalExtensionObject != null && this.NotOriginalExtensionObject.Changed) || (this.ClearinngCycleRecordObject != null && this.ClearinngCycleRecordObject.Changed);
            }
        }

        /// <summary>
        /// Метод сохранения объекта.
        /// </summary>
        /// <param name="pConnection">Провайдер подключение.</param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Base save runs first, and the block below then copies this.ID into both records when
            // the object is still marked new.
            base.VirtSave(pConnection);

            if (this.New)
            {
                this.NotOriginalExtensionObject.StateRefference = this.ID;
                this.ClearinngCycleRecordObject.StateRefference = this.ID;
                // The transaction date is stamped on the clearing-cycle record only on the first
                // save of a new reversal.
                this.ClearinngCycleRecordObject.TrDateTime = this.P012;
            }
            // Both records are saved on every call, inside the same provider as the transaction
            // itself.
            this.NotOriginalExtensionObject.Save(pConnection);
            this.ClearinngCycleRecordObject.Save(pConnection);
        }

        /// <summary>
        /// Проверка атрибутов
        /// </summary>
        /// <param name="propName">Имя свойства</param>
        /// <param name="propValue">Значение свойства</param>
        /// <returns>Список ошибок</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "ReasonCode":
                    // Zero is accepted as a reason code; only null or a negative value is
                    // rejected.
                    if (ReasonCode == null || ReasonCode < 0)
                    {
                        IError error = new RError("TEXT", "Не задан код причины отмены");
                        errors.Add(error);
                    }
                    break;
                case "Amount":
                    // Null or non-positive amounts fail. For example, an amount of 0 adds "Не
                    // задана сумма отмены".
                    if (this.TransactionSum.Amount == null || this.TransactionSum.Amount <= 0)
                    {
                        IError error = new RError("TEXT", "Не задана сумма отмены");
                        errors.Add(error);
                    }
                    // This check is skipped when OrigAmount is null. With OrigAmount 100, an
                    // amount of 150 fails and 100 passes. A null amount compares as false here, so
                    // it only gets the error above.
                    if (_origAmount != null && this.TransactionSum.Amount > _origAmount)
                    {
                        IError error = new RError("TEXT", "Сумма отмены превышает сумму оригинальной операции");
                        errors.Add(error);
                    }
                    break;
                case TransactionCardFields.P026:
                    if (this.P026 == null)
                    {
                        IError error = new RError("TEXT", "Не задан код категории фирмы");
                        errors.Add(error);
                    }
                    break;
                case TransactionCardFields.P012:
                    // The operation date is required only for an object that is not new.
                    if (this.P012 == null && this.New==false)
                    {
                        IError error = new RError("TEXT", "Не задана дата операции");
                        errors.Add(error);
                    }
                    break;
                case "ES21":
                    // Null text is allowed; 100 characters pass and 101 fail.
                    if (this.ES21 != null && this.ES21.Length > 100)
                    {
                        IError error = new RError("TEXT", "Длина текстового сообщения не может превышать 100 символов");
                        errors.Add(error);
                    }
                    break;
                case "CardAccNameLocation":
                    // Null is allowed; the limit is 99 characters, so 100 fails.
                    if (this.CardAccNameLocation != null && this.CardAccNameLocation.Length > 99)
                    {
                        IError error = new RError("TEXT", "Длина наименования места операции не может превышать 99 символов");
                        errors.Add(error);
                    }
                    break;
                default:
                    break;
            }
            return errors;
        }

        /// <summary>
        /// Реквизиты, которые переносятся из оригинальной операции 
        /// </summary>
        public void CopyFromOriginal(RCardTransaction pRCardTransaction, ICardTransactionNotOriginal pNotOriginalExtension, decimal? nEMID)
        {
            // With a null original, nothing is copied and only the final IIDC assignment runs.
            if (pRCardTransaction != null)
            {// переносим данные из оригинала
                // A text field that is not set on the original stays null here.
                this.P002 = pRCardTransaction.P002 == null ? null : string.Copy(pRCardTransaction.P002);//Номер карты
                this.ESH9 = pRCardTransaction.ESH9 == null ? null : string.Copy(pRCardTransaction.ESH9);
                this.PSFL = pRCardTransaction.PSFL == null ? null : string.Copy(pRCardTransaction.PSFL);
                this.P043 = pRCardTransaction.P043 == null ? null : string.Copy(pRCardTransaction.P043);
                this.P031 = pRCardTransaction.P031 == null ? null : string.Copy(pRCardTransaction.P031);
                this.P022 = pRCardTransaction.P022 == null ? null : string.Copy(pRCardTransaction.P022);
                this.P037 = pRCardTransaction.P037 == null ? null : string.Copy(pRCardTransaction.P037);
                this.SH06 = pRCardTransaction.SH06 == null ? null : string.Copy(pRCardTransaction.SH06);
                this.ADCI = pRCardTransaction.ADCI == null ? null : string.Copy(pRCardTransaction.ADCI);
                this.P123 = pRCardTransaction.P123 == null ? null : string.Copy(pRCardTransaction.P123);
                this.SRVI = pRCardTransaction.SRVI == null ? null : string.Copy(pRCardTransaction.SRVI);
                this.P041 = pRCardTransaction.P041 == null ? null : string.Copy(pRCardTransaction.P041);
                this.P042 = pRCardTransaction.P042 == null ? null : string.Copy(pRCardTransaction.P042);
                this.TRNT = pRCardTransaction.TRNT == null ? null : string.Copy(pRCardTransaction.TRNT);
                this.P026 = pRCardTransaction.P026;
                this.P003 = pRCardTransaction.P003;
                this.P032 = pRCardTransaction.P032;
                this.MBID = pRCardTransaction.MBID;
                this.P013 = pRCardTransaction.P013;
                this.P014 = pRCardTransaction.P014;
                this.P023 = pRCardTransaction.P023;
                this.P009 = pRCardTransaction.P009;
                this.ABIN = pRCardTransaction.ABIN;
                this.ILVC = pRCardTransaction.ILVC;
                this.GAID = pRCardTransaction.GAID;
                this.IIDC = pRCardTransaction.IIDC;
                // Requires ACON and ICON to be set on the original, since Clone is called on them
                // directly.
                this.ACON = (QUARATOR.Business.Address.ICountry)pRCardTransaction.ACON.Clone();
                this.ICON = (QUARATOR.Business.Address.ICountry)pRCardTransaction.ICON.Clone(); 
                  
                // Each sum must be an RSum, or the as-cast gives null and CopyFromSum throws. The
                // amounts are copied into the existing sum objects rather than sharing the
                // original's.
                RSum TransObject = this.TransactionSum as RSum;
                TransObject.CopyFromSum(pRCardTransaction.TransactionSum);
                  
                TransObject = this.SubmissionTransactionSum as RSum;
                TransObject.CopyFromSum(pRCardTransaction.SubmissionTransactionSum);
                  
                TransObject = this.TCCA as RSum;
                TransObject.CopyFromSum(pRCardTransaction.TCCA);

                // A 1442 original keeps MTID 1442, and its function code is mapped: 451 to 491,
                // 453 to 493, 454 to 494, and anything else to 490. Every other MTID becomes 1440.
                if (pRCardTransaction.MTID == 1442)
                {
                    this.MTID = 1442;

                    switch (pRCardTransaction.P024)
                    {
                        case 451:
                            this.P024 = 491;
                            break;
                        case 453:
                            this.P024 = 493;
                            break;
                        case 454:
                            this.P024 = 494;
                            break;
                        default://для остальных значений функционального кода реверса
                            this.P024 = 490;
                            break;
                    }
                }
                else { this.MTID = 1440; }

                // For an original with any other MTID, P024 is assigned from the original's code.
                // 205 or 282 gives 445, and every other code gives 400.
                if (pRCardTransaction.MTID != 1442 && (pRCardTransaction.P024 == 205 || pRCardTransaction.P024 == 282)) //для 205 и 282, реверс - 445
                { this.P024 = 445; }
                else if (pRCardTransaction.MTID != 1442)
                { this.P024 = 400; }//для всех остальных реверс - 400


                // Requires nEMID to have a value whenever an original is given; Value throws
                // InvalidOperationException on null.
                this.OPRI = nEMID.Value;
                this.TPRF = 1;
                this.ERRS = string.Empty;
                // The OPID and BTCH identifiers are cleared, so they are not carried over from the
                // original.
                this.OPID = default(decimal?);
                this.SCDE = 1;
                this.BTCH = default(decimal?);

                // Replaces any loaded extension with a new one holding the original's P011, P012,
                // MTID, P032 and both sums. The charge reason comes from pNotOriginalExtension, or
                // null if none is given.
                this.NotOriginalExtensionObject = new RCardTransactionNotOriginal(  
                                                                                    pRCardTransaction.P011, 
                                                                                    pRCardTransaction.P012,
                                                                                    pRCardTransaction.MTID,
                                                                                    pRCardTransaction.P032,
                                                                                    pRCardTransaction.TransactionSum,
                                                                                    pRCardTransaction.SubmissionTransactionSum,
                                                                                    pNotOriginalExtension == null ? (int?)null : pNotOriginalExtension.OriginalChargReason,
                                                                                    true); 
                  
                // Links the clearing-cycle record to the original transaction's ID, for new and
                // existing reversals alike.
                this.ClearinngCycleRecordObject.OSTRF = pRCardTransaction.ID;

                if (this.New)
                {
                    this.NotOriginalExtensionObject.DocFlag = 0;
                }

                // Must stay after the MTID and P024 mapping, because it copies those computed
                // values. For example, an original with MTID 1240 and P024 200 gives a record with
                // MTID 1440, FuncCode 400, type 1 and state 1.
                if (this.New == true)
                {
                    this.ClearinngCycleRecordObject.AcqRefData = this.P031;
                    this.ClearinngCycleRecordObject.TypeRefference = this.TPRF;
                    this.ClearinngCycleRecordObject.StateCode = 1;
                    this.ClearinngCycleRecordObject.MTID = this.MTID;
                    this.ClearinngCycleRecordObject.FuncCode = this.P024;
                }
            }
          
            // Runs even when no original is given, and overrides the IIDC value copied from the
            // original above.
            this.IIDC = D00Params.MBID;
        }
    }
}
