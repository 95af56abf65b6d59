/*
 * Maps one authorization message record to and from the database through stored procedures.
 * tranz.GETS52 fills the object, and tranz.S52Save is named for both saving and deleting. The
 * class-level attributes send the object's ID and the numeric IsNew and IsDeleted flags to those
 * procedures. Each property's RSavedProperty attribute pairs an S52-prefixed name with the
 * property name. Every mapped getter calls CheckLoad before returning its backing field, every
 * setter stores the value and then raises NotifyPropertyChanged, string properties return an empty
 * string instead of null, and OperationSumm is the one value spread over two mapped names.
 */
using QUARATOR.Common;
using QUARATOR.Business.Card;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Util;
using QUARATOR.Business.Core.Attributes;
using QUARATOR.Business.Core.Extensions;
using QUARATOR.Business.Money;
using QUARATOR.Core;
using System;
using System.Data;

namespace QUARATOR.Card.Model.Transactions
{
/// <summary>
/// Save and delete both name tranz.S52Save, so the two operations reach the same procedure with the
/// same parameter set, and the IsNew and IsDeleted numbers are the values that differ between the
/// calls. MessageID is bound to the object's ID. It is only an input when loading, but input-output
/// when saving, so a value the save procedure writes back can come back into ID, for example after
/// a new record is inserted.
/// </summary>
[RLoadProcedure("tranz.GETS52", ThisOnly = true)]
[RSavedProcedure("tranz.S52Save", ThisOnly = true)]
    [RDeleteProcedure("tranz.S52Save", ThisOnly = true)]
	[RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.oraNumber, SavedDirection = ParameterDirection.Input)]
	[RSavedClassProperty("MessageID", "MessageID", "ID", LoadOraType = DbParameterType.oraNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.oraNumber, SavedDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "IsDeleted", "IsDeleted", SavedOraType = DbParameterType.oraNumber, SavedDirection = ParameterDirection.Input)]
    public class RAuthorizeMessage
        : RObject, IAuthorizeMessage
    {
		#region Constructors

        /// <summary>
        /// Builds a blank message and marks it new, so IsNew reads 1 and that is what a save passes
        /// to the procedure.
        /// </summary>
        public RAuthorizeMessage()
			: base()
		{
            // New is assigned after the base constructor has finished, so this value overrides
            // whatever the base set.
            this.New = true;
            // All four constructors tag the object with the AuthorisationMessage type ID. Any
            // added constructor has to do the same, or the object carries a different type ID.
            SetTypeID(RObjectStandardTypes.AuthorisationMessage);
        }

        /// <summary>
        /// Leaves the new flag entirely to the base constructor. Unlike the other three
        /// constructors, it does not assign New here.
        /// </summary>
        public RAuthorizeMessage(System.Boolean isNew)
			: base(isNew)
		{
            SetTypeID(RObjectStandardTypes.AuthorisationMessage);
        }

        /// <summary>
        /// Even though an ID is supplied, the object is still marked new, so IsNew reads 1. To get
        /// IsNew = 0 with an ID, use the two-argument constructor and pass false.
        /// </summary>
        public RAuthorizeMessage(System.Decimal id)
			: base(id)
        {
            this.New = true;
            SetTypeID(RObjectStandardTypes.AuthorisationMessage);
        }

        /// <summary>
        /// The only constructor that takes both an ID and the new flag. With bNew = false, IsNew
        /// reads 0 and the save call receives 0 for it.
        /// </summary>
        public RAuthorizeMessage(System.Decimal id, System.Boolean bNew)
            : base(id)
        {
            this.New = bNew;
            SetTypeID(RObjectStandardTypes.AuthorisationMessage);
        }

        #endregion

        #region Business Properties and Methods

        private Decimal? _MTID;
        /// <summary>
        /// Pairs the name S52MTID with this property's name. Every mapped property below follows
        /// the same two-argument pattern with its own S52 name.
        /// </summary>
        [RSavedProperty("S52MTID", "MTID")]
        public Decimal? MTID
		{
            get
            {
				// CheckLoad runs before the field is read, here and in every mapped getter, so
				// reading a property is never a bare field access. IsNew and IsDeleted are the
				// only properties that skip it.
				CheckLoad();

                // A field that was never set, and that CheckLoad did not fill, reads as null.
                // Apart from the strings, nothing here supplies a default.
                return _MTID;
            }
            set
			{
				_MTID = value;

                // The value is stored before the notification, so listeners already see the new
                // value. The notification is raised even when the new value equals the old one,
                // because nothing compares them.
                NotifyPropertyChanged(() => MTID);
            }
        }

        private Decimal? _STAN;
        [RSavedProperty("S52P011", "STAN")]
        public Decimal? STAN
        {
            get
            {
                CheckLoad();

                return _STAN;
            }
            set
            {
                _STAN = value;

                NotifyPropertyChanged(() => STAN);
            }
        }

        private DateTime? _TrDateTime;
        [RSavedProperty("S52P012", "TrDateTime")]
        public DateTime? TrDateTime
        {
            get
            {
                CheckLoad();

                return _TrDateTime;
            }
            set
            {
                _TrDateTime = value;

                NotifyPropertyChanged(() => TrDateTime);
            }
        }

        private Decimal? _AID;
        [RSavedProperty("S52P032", "AID")]
        public Decimal? AID
        {
            get
            {
                CheckLoad();

                return _AID;
            }
            set
            {
                _AID = value;

                NotifyPropertyChanged(() => AID);
            }
        }

        /// <summary>
        /// The only stored value in the class that is a non-nullable Decimal. An unset agent
        /// therefore reads as 0 rather than null, and 0 is what a save sends for it.
        /// </summary>
        private Decimal _AutorizingAgent;
        [RSavedProperty("S52P058", "AutorizingAgent")]
        public Decimal AutorizingAgent
        {
            get
            {
                CheckLoad();

                return _AutorizingAgent;
            }
            set
            {
                _AutorizingAgent = value;

                NotifyPropertyChanged(() => AutorizingAgent);
            }
        }

        private Decimal? _FuncCode;
        [RSavedProperty("S52P024", "FuncCode")]
        public Decimal? FuncCode
        {
            get
            {
                CheckLoad();

                return _FuncCode;
            }
            set
            {
                _FuncCode = value;

                NotifyPropertyChanged(() => FuncCode);
            }
        }

        private Decimal? _ProcCode;
        [RSavedProperty("S52P003", "ProcCode")]
        public Decimal? ProcCode
        {
            get
            {
                CheckLoad();

                return _ProcCode;
            }
            set
            {
                _ProcCode = value;

                NotifyPropertyChanged(() => ProcCode);
            }
        }

        private System.String _PAN;
        [RSavedProperty("S52P002", "PAN")]
        public System.String PAN
        {
            get
            {
                CheckLoad();

                // Null is turned into an empty string on read, so callers never get null from this
                // property. The field is written directly, so this raises no change notification.
                // Every other string property follows the same pattern.
                if(string.IsNullOrEmpty(_PAN))
                {
                    _PAN = System.String.Empty;
                }

                return _PAN;
            }
            set
            {
                _PAN = value;

                NotifyPropertyChanged(() => PAN);
            }
        }

        private ISum _OperationSumm;
        /// <summary>
        /// One ISum backs two mapped names. S52P049 is bound to the sum's Currency.ID member and
        /// S52P004 to its AmountInMinimalUnit member, so currency and amount travel as two separate
        /// values but live in one object here.
        /// </summary>
        [RSavedProperty("S52P049", "CurrencyCodeTr", "Currency.ID")]
        [RSavedProperty("S52P004", "AmountTr", "AmountInMinimalUnit")]
        public ISum OperationSumm
        {
            get
            {
                CheckLoad();

                // Only a null field triggers StdGet. Once a sum is held, later reads return it
                // without calling StdGet again. If StdGet returns null, the field stays null and
                // StdGet is tried again on the next read.
                if (_OperationSumm == null)
                {
                    // The result is cast to RSum rather than ISum. A null result passes through,
                    // but if StdGet hands back any other ISum implementation, the cast throws
                    // InvalidCastException.
                    _OperationSumm = (RSum)StdGet(_OperationSumm, "OperationSumm");
                }

                return _OperationSumm;
            }
            set
            {
                // Any ISum implementation is accepted here, while the getter's lazy path only ever
                // produces an RSum, so code that reads this property can't assume the concrete
                // type.
                _OperationSumm = value;

                // The name is passed as a string literal, unlike the expression form the other
                // setters use. Renaming the property means changing this literal by hand, or
                // listeners keep hearing the old name.
                NotifyPropertyChanged("OperationSumm");
            }
        }

        private Decimal? _CardholderNumber;
        [RSavedProperty("S52CHNB", "CardholderNumber")]
        public Decimal? CardholderNumber
        {
            get
            {
                CheckLoad();

                return _CardholderNumber;
            }
            set
            {
                _CardholderNumber = value;

                NotifyPropertyChanged(() => CardholderNumber);
            }
        }

        private Decimal? _CardLimitSeqNum;
        /// <summary>
        /// The mapped name is empty, as in the IsNew and IsDeleted class-level entries, so only the
        /// property name identifies this value.
        /// </summary>
        [RSavedProperty("", "CardLimitSeqNum")]
        public Decimal? CardLimitSeqNum
        {
            get
            {
                CheckLoad();

                return _CardLimitSeqNum;
            }
            set
            {
                _CardLimitSeqNum = value;

                NotifyPropertyChanged(() => CardLimitSeqNum);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания
        /// </summary>
        private Decimal? _OutstandCurrCode;
        [RSavedProperty("S52OTCC", "OutstandCurrCode")]
        public Decimal? OutstandCurrCode
        {
            get
            {
                CheckLoad();

                return _OutstandCurrCode;
            }
            set
            {
                _OutstandCurrCode = value;

                NotifyPropertyChanged(() => OutstandCurrCode);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания. Тоже требуется для процедуры
        /// </summary>
        private Decimal? _CurrOutstandAmount;
        /// <summary>
        /// An amount held as a bare Decimal? with no currency attached. OutstandCurrCode is a
        /// separate property, and nothing in this class keeps the two consistent when one of them
        /// is changed.
        /// </summary>
        [RSavedProperty("S52COTA", "CurrOutstandAmount")]
        public Decimal? CurrOutstandAmount
        {
            get
            {
                CheckLoad();

                return _CurrOutstandAmount;
            }
            set
            {
                _CurrOutstandAmount = value;

                NotifyPropertyChanged(() => CurrOutstandAmount);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания
        /// </summary>
        private Decimal? _ConvRate;
        [RSavedProperty("S52CNRT", "ConvRate")]
        public Decimal? ConvRate
        {
            get
            {
                CheckLoad();

                return _ConvRate;
            }
            set
            {
                _ConvRate = value;

                NotifyPropertyChanged(() => ConvRate);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания
        /// </summary>
        private DateTime? _ConvDate;
        [RSavedProperty("S52CNVD", "ConvDate")]
        public DateTime? ConvDate
        {
            get
            {
                CheckLoad();

                return _ConvDate;
            }
            set
            {
                _ConvDate = value;

                NotifyPropertyChanged(() => ConvDate);
            }
        }

        private System.String _ProcessingClass;
        [RSavedProperty("S52ESH9", "ProcessingClass")]
        public System.String ProcessingClass
        {
            get
            {
                CheckLoad();

                // As with PAN, a field holding null and one holding an empty string read the same,
                // so a caller can't use this getter to tell whether the value was ever supplied.
                if(string.IsNullOrEmpty(_ProcessingClass))
                {
                    _ProcessingClass = System.String.Empty;
                }

                return _ProcessingClass;
            }
            set
            {
                _ProcessingClass = value;

                NotifyPropertyChanged(() => ProcessingClass);
            }
        }

        private System.String _ApprovalCode;
        [RSavedProperty("S52P038", "ApprovalCode")]
        public System.String ApprovalCode
        {
            get
            {
                CheckLoad();

                if(string.IsNullOrEmpty(_ApprovalCode))
                {
                    // Like the other string properties, this fills an empty value directly in the
                    // field, so reading raises no change notification.
                    _ApprovalCode = System.String.Empty;
                }

                return _ApprovalCode;
            }
            set
            {
                _ApprovalCode = value;

                NotifyPropertyChanged(() => ApprovalCode);
            }
        }

        private System.String _DebitOrCreditFlag;
        [RSavedProperty("S52DCFL", "DebitOrCreditFlag")]
        public System.String DebitOrCreditFlag
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_DebitOrCreditFlag))
                {
                    _DebitOrCreditFlag = System.String.Empty;
                }

                return _DebitOrCreditFlag;
            }
            set
            {
                _DebitOrCreditFlag = value;

                NotifyPropertyChanged(() => DebitOrCreditFlag);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания
        /// </summary>
        private Decimal? _StateCode;
        [RSavedProperty("S52SCDE", "StateCode")]
        public Decimal? StateCode
        {
            get
            {
                CheckLoad();

                return _StateCode;
            }
            set
            {
                _StateCode = value;

                NotifyPropertyChanged(() => StateCode);
            }
        }

        private Decimal? _DateExpiration;
        /// <summary>
        /// Held as a Decimal? rather than a DateTime?, unlike TrDateTime, InputDate, ConvDate and
        /// LocalDateTime. Any turning of this number into a date is left to the caller.
        /// </summary>
        [RSavedProperty("S52P014", "DateExpiration")]
        public Decimal? DateExpiration
        {
            get
            {
                CheckLoad();

                return _DateExpiration;
            }
            set
            {
                _DateExpiration = value;

                NotifyPropertyChanged(() => DateExpiration);
            }
        }

        private System.String _POSDataCode;
        [RSavedProperty("S52P022", "POSDataCode")]
        public System.String POSDataCode
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_POSDataCode))
                {
                    _POSDataCode = System.String.Empty;
                }

                return _POSDataCode;
            }
            set
            {
                _POSDataCode = value;

                NotifyPropertyChanged(() => POSDataCode);
            }
        }

        private Int32? _CardAccBusinessCode;
        /// <summary>
        /// The only Int32? in the class. Every other stored number is Decimal-based, so copying a
        /// value between this property and the others needs an explicit cast.
        /// </summary>
        [RSavedProperty("S52P026", "CardAccBusinessCode")]
        public Int32? CardAccBusinessCode
        {
            get
            {
                CheckLoad();

                return _CardAccBusinessCode;
            }
            set
            {
                _CardAccBusinessCode = value;

                NotifyPropertyChanged(() => CardAccBusinessCode);
            }
        }

        private String _RetrievalRefNum;
        [RSavedProperty("S52P037", "RetrievalRefNum")]
        public String RetrievalRefNum
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_RetrievalRefNum))
                {
                    // An empty reference number is stored back into the field as string.Empty on
                    // read, without a notification. A later save sends an empty string rather than
                    // null for it, once the getter has been called.
                    _RetrievalRefNum = string.Empty;
                }

                return _RetrievalRefNum;
            }
            set
            {
                _RetrievalRefNum = value;

                NotifyPropertyChanged(() => RetrievalRefNum);
            }
        }

        private Decimal? _ActionCode;
        [RSavedProperty("S52P039", "ActionCode")]
        public Decimal? ActionCode
        {
            get
            {
                CheckLoad();

                return _ActionCode;
            }
            set
            {
                _ActionCode = value;

                NotifyPropertyChanged(() => ActionCode);
            }
        }

        private Decimal? _ServiceCodeStnd;
        [RSavedProperty("S52P040", "ServiceCodeStnd")]
        public Decimal? ServiceCodeStnd
        {
            get
            {
                CheckLoad();

                return _ServiceCodeStnd;
            }
            set
            {
                _ServiceCodeStnd = value;

                NotifyPropertyChanged(() => ServiceCodeStnd);
            }
        }

        private String _CardAccTermId;
        [RSavedProperty("S52P041", "CardAccTermId")]
        public String CardAccTermId
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_CardAccTermId))
                {
                    _CardAccTermId = string.Empty;
                }

                return _CardAccTermId;
            }
            set
            {
                _CardAccTermId = value;

                NotifyPropertyChanged(() => CardAccTermId);
            }
        }

        private String _CardAccIdCode;
        [RSavedProperty("S52P042", "CardAccIdCode")]
        public String CardAccIdCode
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_CardAccIdCode))
                {
                    _CardAccIdCode = string.Empty;
                }

                return _CardAccIdCode;
            }
            set
            {
                _CardAccIdCode = value;

                NotifyPropertyChanged(() => CardAccIdCode);
            }
        }

        private Decimal? _InterchangeCenterId;
        [RSavedProperty("S52ICID", "InterchangeCenterId")]
        public Decimal? InterchangeCenterId
        {
            get
            {
                CheckLoad();

                return _InterchangeCenterId;
            }
            set
            {
                _InterchangeCenterId = value;

                NotifyPropertyChanged(() => InterchangeCenterId);
            }
        }

        /// <summary>
        /// Биновый код. Ключ на абонента (biriciki)
        /// </summary>
        private Decimal? _IssuerIDCode;
        [RSavedProperty("S52IIDC", "IssuerIDCode")]
        public Decimal? IssuerIDCode
        {
            get
            {
                CheckLoad();

                return _IssuerIDCode;
            }
            set
            {
                _IssuerIDCode = value;

                NotifyPropertyChanged(() => IssuerIDCode);
            }
        }

        private String _FileType;
        [RSavedProperty("S52FLTP", "FileType")]
        public String FileType
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_FileType))
                {
                    _FileType = string.Empty;
                }

                return _FileType;
            }
            set
            {
                _FileType = value;

                NotifyPropertyChanged(() => FileType);
            }
        }

        private String _CardAccNameLocation;
        [RSavedProperty("S52P043", "CardAccNameLocation")]
        public String CardAccNameLocation
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_CardAccNameLocation))
                {
                    _CardAccNameLocation = string.Empty;
                }

                return _CardAccNameLocation;
            }
            set
            {
                _CardAccNameLocation = value;

                NotifyPropertyChanged(() => CardAccNameLocation);
            }
        }

        /// <summary>
        /// Для списания и реверсирования
        /// </summary>
        private Decimal? _CardCurrencyCode;
        [RSavedProperty("S52CCRC", "CardCurrencyCode")]
        public Decimal? CardCurrencyCode
        {
            get
            {
                CheckLoad();

                return _CardCurrencyCode;
            }
            set
            {
                _CardCurrencyCode = value;

                NotifyPropertyChanged(() => CardCurrencyCode);
            }
        }

        private Decimal? _CardSeqNumber;
        [RSavedProperty("S52P023", "CardSeqNumber")]
        public Decimal? CardSeqNumber
        {
            get
            {
                CheckLoad();

                return _CardSeqNumber;
            }
            set
            {
                _CardSeqNumber = value;

                NotifyPropertyChanged(() => CardSeqNumber);
            }
        }

        private Decimal? _MBIDIssuer;
        [RSavedProperty("S52MBIS", "MBIDIssuer")]
        public Decimal? MBIDIssuer
        {
            get
            {
                CheckLoad();

                return _MBIDIssuer;
            }
            set
            {
                _MBIDIssuer = value;

                NotifyPropertyChanged(() => MBIDIssuer);
            }
        }

        private Decimal? _MBIDAcquier;
        [RSavedProperty("S52MBAQ", "MBIDAcquier")]
        public Decimal? MBIDAcquier
        {
            get
            {
                CheckLoad();

                return _MBIDAcquier;
            }
            set
            {
                _MBIDAcquier = value;

                NotifyPropertyChanged(() => MBIDAcquier);
            }
        }

        private System.DateTime? _InputDate;
        [RSavedProperty("S52INDT", "InputDate")]
        public System.DateTime? InputDate
        {
            get
            {
                CheckLoad();

                return _InputDate;
            }
            set
            {
                _InputDate = value;

                NotifyPropertyChanged(() => InputDate);
            }
        }

        private Decimal? _CurrLimitAmount;
        /// <summary>
        /// Another bare Decimal? amount. Unlike OperationSumm, it carries no currency of its own,
        /// so the currency it is in has to be known from elsewhere.
        /// </summary>
        [RSavedProperty("S52CLAM", "CurrLimitAmount")]
        public Decimal? CurrLimitAmount
        {
            get
            {
                CheckLoad();

                return _CurrLimitAmount;
            }
            set
            {
                _CurrLimitAmount = value;

                NotifyPropertyChanged(() => CurrLimitAmount);
            }
        }

        /// <summary>
        /// Для реверсирования транзкациий и списания.
        /// </summary>
        private Decimal? _OutstandAuthor;
        /// <summary>
        /// Stored and loaded on its own under S52OTSA. Nothing in this class derives it from
        /// OperationSumm or the other amounts, so each amount has to be set explicitly.
        /// </summary>
        [RSavedProperty("S52OTSA", "OutstandAuthor")]
        public Decimal? OutstandAuthor
        {
            get
            {
                CheckLoad();

                return _OutstandAuthor;
            }
            set
            {
                _OutstandAuthor = value;

                NotifyPropertyChanged(() => OutstandAuthor);
            }
        }

        private DateTime? _LocalDateTime;
        [RSavedProperty("S52LCDT", "LocalDateTime")]
        public DateTime? LocalDateTime
        {
            get
            {
                CheckLoad();

                return _LocalDateTime;
            }
            set
            {
                _LocalDateTime = value;

                NotifyPropertyChanged(() => LocalDateTime);
            }
        }

        private Decimal? _FinServiceCenterId;
        [RSavedProperty("S52FSCI", "FinServiceCenterId")]
        public Decimal? FinServiceCenterId
        {
            get
            {
                CheckLoad();

                return _FinServiceCenterId;
            }
            set
            {
                _FinServiceCenterId = value;

                NotifyPropertyChanged(() => FinServiceCenterId);
            }
        }

        /// <summary>
        /// 50 - VISA, 51 -MasterCard
        /// </summary>
        private Decimal? _FID;
        [RSavedProperty("S52P033", "FID")]
        public Decimal? FID
        {
            get
            {
                CheckLoad();

                return _FID;
            }
            set
            {
                _FID = value;

                NotifyPropertyChanged(() => FID);
            }
        }

        private Decimal? _OperationID;
        [RSavedProperty("S52OPID", "OperationID")]
        public Decimal? OperationID
        {
            get
            {
                CheckLoad();

                return _OperationID;
            }
            set
            {
                _OperationID = value;

                NotifyPropertyChanged(() => OperationID);
            }
        }

        private Decimal? _FileSendID;
        [RSavedProperty("S52FSID", "FileSendID")]
        public Decimal? FileSendID
        {
            get
            {
                CheckLoad();

                return _FileSendID;
            }
            set
            {
                _FileSendID = value;

                NotifyPropertyChanged(() => FileSendID);
            }
        }

        private Decimal? _FileReceiveID;
        [RSavedProperty("S52FRID", "FileReceiveID")]
        public Decimal? FileReceiveID
        {
            get
            {
                CheckLoad();

                return _FileReceiveID;
            }
            set
            {
                _FileReceiveID = value;

                NotifyPropertyChanged(() => FileReceiveID);
            }
        }

        /// <summary>
        /// Комиссия за ТО
        /// </summary>
        private Decimal? _IssCardholderFeeAmount;
        /// <summary>
        /// A fee amount kept apart from OperationSumm. Nothing here adds it into or subtracts it
        /// from the operation amount, so totals have to be computed by the caller.
        /// </summary>
        [RSavedProperty("S52CRFE", "IssCardholderFeeAmount")]
        public Decimal? IssCardholderFeeAmount
        {
            get
            {
                CheckLoad();

                return _IssCardholderFeeAmount;
            }
            set
            {
                _IssCardholderFeeAmount = value;

                NotifyPropertyChanged(() => IssCardholderFeeAmount);
            }
        }

        private String _TransactionLifeCycleID;
        [RSavedProperty("S52P063", "TransactionLifeCycleID")]
        public String TransactionLifeCycleID
        {
            get
            {
                CheckLoad();

                // The empty-string substitution means a lifecycle value that was never set and one
                // set to "" are indistinguishable to anything reading this property.
                if (string.IsNullOrEmpty(_TransactionLifeCycleID))
                {
                    _TransactionLifeCycleID = string.Empty;
                }

                return _TransactionLifeCycleID;
            }
            set
            {
                _TransactionLifeCycleID = value;

                NotifyPropertyChanged(() => TransactionLifeCycleID);
            }
        }

        private String _AdditDataPrivate;
        [RSavedProperty("S52P123", "AdditDataPrivate")]
        public String AdditDataPrivate
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(_AdditDataPrivate))
                {
                    _AdditDataPrivate = string.Empty;
                }

                return _AdditDataPrivate;
            }
            set
            {
                _AdditDataPrivate = value;

                NotifyPropertyChanged(() => AdditDataPrivate);
            }
        }

        private Decimal? _GateOfAuthorizationId;
        [RSavedProperty("S52GAID", "GateOfAuthorizationId")]
        public Decimal? GateOfAuthorizationId
        {
            get
            {
                CheckLoad();

                return _GateOfAuthorizationId;
            }
            set
            {
                _GateOfAuthorizationId = value;

                NotifyPropertyChanged(() => GateOfAuthorizationId);
            }
        }

        private Decimal? _SendingMethodId;
        [RSavedProperty("S52SMID", "SendingMethodId")]
        public Decimal? SendingMethodId
        {
            get
            {
                CheckLoad();

                return _SendingMethodId;
            }
            set
            {
                _SendingMethodId = value;

                NotifyPropertyChanged(() => SendingMethodId);
            }
        }

        private Decimal? _ReceivingMethodId;
        [RSavedProperty("S52RMID", "ReceivingMethodId")]
        public Decimal? ReceivingMethodId
        {
            get
            {
                CheckLoad();

                return _ReceivingMethodId;
            }
            set
            {
                _ReceivingMethodId = value;
                
                NotifyPropertyChanged(() => ReceivingMethodId);
            }
        }

        /// <summary>
        /// Has no setter and no backing field, so it is recomputed from New on every read. This is
        /// the IsNew value the class-level attribute sends to the save procedure as a numeric
        /// input. It never calls CheckLoad, so reading it does not trigger that call.
        /// </summary>
        [RSavedProperty("", "IsNew")]
        public Decimal IsNew
        {
            get
            {
                // The m suffix keeps both branches Decimal, matching the oraNumber parameter type
                // declared for it. For example, an object built with the parameterless constructor
                // yields 1m.
                return this.New ? 1m : 0m;
            }
        }

        /// <summary>
        /// Read-only and derived from Deleted on every read, without CheckLoad. The class-level
        /// attribute passes this number to the procedures as a numeric input, alongside IsNew.
        /// </summary>
        [RSavedProperty("", "Deleted")]
        public Decimal IsDeleted
        {
            get
            {
                // Gives 1m when Deleted is true and 0m otherwise. These two values are the only
                // ones the procedures ever receive for this flag.
                return this.Deleted ? 1m : 0m;
            }
        }

        #endregion Business Properties and Methods
    }
}
