    using System;

    using QUARATOR.Common;
    using QUARATOR.Business.Core;

    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Loads one card payment transaction through the TRANZ.GETN21_CRS procedure, passing STRF as
	/// the p_nSTRF key; the N21-prefixed saved properties map to the fields that procedure returns.
	/// </summary>
	[RLoadProcedure( "TRANZ.GETN21_CRS" )]
    [RSavedClassProperty( "p_nSTRF", "", "STRF" )]
    public class RCardTransactionCardPayments : RBaseObject, ICardTransactionCardPayments
	{
		#region === Конструкторы ============================================================
		/// <summary>
		/// Builds an object for an existing record: base(false) marks it as not new, and STRF is
		/// set so that the first CheckLoad knows which transaction to load.
		/// </summary>
		public RCardTransactionCardPayments(decimal id) : base(false) 
        {
            this.STRF = id;
        }

		/// <summary>
		/// Leaves STRF at zero, so STRF has to be assigned before any loading property is read.
		/// </summary>
		public RCardTransactionCardPayments() : base(false) {}

		public RCardTransactionCardPayments(Boolean bNew) : base(bNew) {}
		#endregion
		#region === Поля класса =============================================================
        /// <summary>
		/// ИД
		/// </summary>
        private Decimal nSTRF;

        /// <summary>
        /// PAN карты
        /// </summary>
        private String sP002;
        /// <summary>
        /// Дата и время транзакции
        /// </summary>
        private DateTime? dtP012;
        /// <summary>
        /// Код авторизации
        /// </summary>
        private String sP038;
        /// <summary>
        /// Идентификатор типа сообщения
        /// </summary>
        private Int32? nMTID;
        /// <summary>
        /// Порядковый номер транзакции
        /// </summary>
        private Decimal? nP032;
        /// <summary>
        /// Дата и время передачи местного времени
        /// </summary>
        private DateTime? dtAP12;
        /// <summary>
        /// Код страны эмитента
        /// </summary>
        private Int32? nA003;
        /// <summary>
        /// Код типа операции
        /// </summary>
        private Decimal? nP003;
        /// <summary>
        /// Код терминала
        /// </summary>
        private String sP041;
        /// <summary>
        /// Код торговой точки
        /// </summary>
        private String sP037;
        /// <summary>
        /// Дополнительная информация для транзакции
        /// </summary>
        private Decimal? nASTR;
        /// <summary>
        /// Сумма операции в валюте счета клиента
        /// </summary>
        private ISum _sumCOTA;
        /// <summary>
        /// Валюта списания средств с карточного счета (основной счет)
        /// </summary>
        private ICurrency _curOTCC;
        /// <summary>
        /// Сумма операции в валюте операции
        /// </summary>
        private ISum _sumCLAM;
        /// <summary>
        /// Валюта Транзькции
        /// </summary>
        private ICurrency _curCCRC;
        /// <summary>
        /// Признак попадания транзакции в дисптеризацию (0- не попадала ,1- попала, 2 - закрыта в следующей сессии )
        /// </summary>
        private Decimal nSCDE;
        /// <summary>
        /// Codeplat Transact ID
        /// </summary>
        private Decimal nSEID;
        /// <summary>
        /// Дата фактического действия
        /// </summary>
        private DateTime? dtACDT;
        /// <summary>
        /// Комиссия, взимаемая для получения доступа к информации с кредитной карты сторонних учреждений
        /// </summary>
        private ISum _sumP004;
        /// <summary>
        /// Валюта комис. уплаченной эмитенту.
        /// </summary>
        private ICurrency _curP049;
        /// <summary>
        /// Сумма транзакции в валюте, которая была запрошена с помощью карьточки
        /// </summary>
        private ISum _sumCDAM;
        /// <summary>
        /// Комиссия ATM-оператора, взимаемая с участника платежной системы, являющегося эмитентом, за проведение операции.
        /// </summary>
        private ISum _sumCTFA;
        /// <summary>
        /// Комиссия, фиксированная операционным правилом или контрактом, взимаемые с которой торговый представитель берет с клиента за оплату банковских услуг при обработке операции.
        /// </summary>
        private ISum _sumCCFA;
        /// <summary>
        /// Сумма, включая все комиссии приобретающей организации
        /// </summary>
        private ISum _sumCSUM;
        /// <summary>
        /// Сумма транзакции в валюте кардхолдера
        /// </summary>
        private ISum _sumOVDR;
        /// <summary>
        /// ИД банка агента
        /// </summary>
        private Decimal? nAGID;
        #endregion
		#region === Публичные методы ========================================================
        #endregion
		#region === Публичные свойства ======================================================
        /// <summary>
		/// ИД
		/// </summary>
		public Decimal STRF
		{
			// STRF is the load key, so reading it never calls CheckLoad; changing it does not
			// raise a property-changed notification.
			get { return this.nSTRF ; }
			set { this.nSTRF = value; }
		}
        /// <summary>
		/// "PAN карты1"
		/// </summary>
        [RSavedProperty("N21P002", "")]
		public String P002
		{
			get {
                // Every property except STRF calls CheckLoad first, so the first read of any of
                // them loads the whole record from the database.
                this.CheckLoad();
                return this.sP002;
                }
			set {
                this.sP002 = value;
                this.NotifyPropertyChanged(() => P002);
			}
		}
		/// <summary>
		/// "Дата и время транзакции"
		/// </summary>
        [RSavedProperty("N21P012", "")]
		public DateTime? P012
		{
			get {
                this.CheckLoad();
                return this.dtP012;
                }
			set {
                this.dtP012 = value;
                this.NotifyPropertyChanged(() => P012);
			}
		}
		/// <summary>
		/// "Код авторизации"
		/// </summary>
        [RSavedProperty("N21P038", "")]
		public String P038
		{
			get {
                this.CheckLoad();
                return this.sP038;
                }
			set {
                // Values longer than six characters are dropped without an error and the old code
                // stays, with no change notification; a null value clears the code.
                if (value == null || value.Length <= 6)
                {
				this.sP038 = value;
                this.NotifyPropertyChanged(() => P038);
                }
			}
		}
		/// <summary>
		/// "Идентификатор типа сообщения"
		/// </summary>
        [RSavedProperty("N21MTID", "")]
		public Int32? MTID
		{
			// MTID has no setter, so it can only be filled by the load and cannot be assigned from
			// code.
			get {
                this.CheckLoad();
                return this.nMTID;
                }
		}
		/// <summary>
		/// "Порядковый номер транзакции"
		/// </summary>
        [RSavedProperty("N21P032", "")]
		public Decimal? P032
		{
			get {
                this.CheckLoad();
                return this.nP032;
                }
			set {
                this.nP032 = value;
                this.NotifyPropertyChanged(() => P032);
			}
		}
		/// <summary>
		/// "Дата и время передачи местного времени"
		/// </summary>
        [RSavedProperty("N21AP12", "")]
		public DateTime? AP12
		{
			get {
                this.CheckLoad();
                return this.dtAP12;
                }
			set {
                this.dtAP12 = value;
                this.NotifyPropertyChanged(() => AP12);
			}
		}
		/// <summary>
		/// "Код страны эмитента"
		/// </summary>
        [RSavedProperty("N21A003", "")]
		public Int32? A003
		{
			// A003, like MTID, P003 and SEID, is read-only and comes only from the load.
			get {
                this.CheckLoad();
                return this.nA003;
                }
		}
		/// <summary>
		/// "Код типа операции"
		/// </summary>
        [RSavedProperty("N21P003", "")]
		public Decimal? P003
		{
			get {
                this.CheckLoad();
                return this.nP003;
                }
		}
		/// <summary>
		/// "Код терминала"
		/// </summary>
        [RSavedProperty("N21P041", "")]
		public String P041
		{
			get {
                this.CheckLoad();
                return this.sP041;
                }
			set {
                this.sP041 = value;
                this.NotifyPropertyChanged(() => P041);
			}
		}
		/// <summary>
		/// "Код торговой точки"
		/// </summary>
        [RSavedProperty("N21P037", "")]
		public String P037
		{
			get {
                this.CheckLoad();
                return this.sP037;
                }
			set {
                this.sP037 = value;
                this.NotifyPropertyChanged(() => P037);
			}
		}
		/// <summary>
		/// "Дополнительная информация для транзакции"
		/// </summary>
        [RSavedProperty("N21ASTR", "")]
		public Decimal? ASTR
		{
			get {
                this.CheckLoad();
                return this.nASTR;
                }
			set {
                this.nASTR = value;
                this.NotifyPropertyChanged(() => ASTR);
			}
		}
		/// <summary>
		/// "Сумма операции в валюте счета клиента"
		/// </summary>
        [RSavedProperty("N21COTA", "", "AmountInMinimalUnit")]
        [RSavedProperty("N21OTCC", "", "Currency.ID")]
		public ISum COTA
		{
			get {
                this.CheckLoad();
                // The sum is resolved once, on the first read after loading, and the cached
                // instance is returned after that; assigning null makes the next read fetch it
                // again.
                if (this._sumCOTA == null)
                {
				StdGet(ref _sumCOTA , "COTA");
                }
                return this._sumCOTA;
                }
			set {
                this._sumCOTA = value;
                this.NotifyPropertyChanged(() => COTA);
			}
		}
		/// <summary>
		/// "Валюта списания средств с карточного счета (основной счет)"
		/// </summary>
        [RSavedProperty("N21OTCC", "", "ID")]
		public ICurrency OTCC
		{
			get {
                this.CheckLoad();
                // Currency fields start out as RCurrency.Empty rather than null, and this
                // reference comparison is what triggers the StdGet lookup.
                if (this._curOTCC == RCurrency.Empty)
                {
				StdGet(ref _curOTCC , "OTCC");
                }
                return this._curOTCC;
                }
			set {
                this._curOTCC = value;
                this.NotifyPropertyChanged(() => OTCC);
			}
		}
		/// <summary>
		/// "Сумма операции в валюте операции"
		/// </summary>
        [RSavedProperty("N21CLAM", "", "AmountInMinimalUnit")]
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
		public ISum CLAM
		{
			get {
                this.CheckLoad();
                if (this._sumCLAM == null)
                {
				StdGet(ref _sumCLAM , "CLAM");
                }
                return this._sumCLAM;
                }
			set {
                this._sumCLAM = value;
                this.NotifyPropertyChanged(() => CLAM);
			}
		}
		/// <summary>
		/// "Валюта операции"
		/// </summary>
        [RSavedProperty("N21CCRC", "", "ID")]
		public ICurrency CCRC
		{
			get {
                this.CheckLoad();
                if (this._curCCRC == RCurrency.Empty)
                {
				StdGet(ref _curCCRC , "CCRC");
                }
                return this._curCCRC;
                }
			set {
                this._curCCRC = value;
                this.NotifyPropertyChanged(() => CCRC);
			}
		}
		/// <summary>
		/// "Признак попадания транзакции в дисптеризацию (0- не попадала ,1- попала, 2 - закрыта в следующей сессии )"
		/// </summary>
        [RSavedProperty("N21SCDE", "")]
		public Decimal SCDE
		{
			// The comment lists 0, 1 and 2 as the meanings of SCDE, but the setter accepts any
			// value.
			get {
                this.CheckLoad();
                return this.nSCDE;
                }
			set {
                this.nSCDE = value;
                this.NotifyPropertyChanged(() => SCDE);
			}
		}
		/// <summary>
		/// "Codeplat Transact ID"
		/// </summary>
        [RSavedProperty("N21SEID", "")]
		public Decimal SEID
		{
			get {
                this.CheckLoad();
                return this.nSEID;
                }
		}
		/// <summary>
		/// "Дата фактического действия"
		/// </summary>
        [RSavedProperty("N21ACDT", "")]
		public DateTime? ACDT
		{
			get {
                this.CheckLoad();
                return this.dtACDT;
                }
			set {
                this.dtACDT = value;
                this.NotifyPropertyChanged(() => ACDT);
			}
		}
		/// <summary>
		/// "Комиссия, взимаемая для получения доступа к информации с кредитной карты сторонних учреждений"
		/// </summary>
        [RSavedProperty("N21P049", "", "Currency.ID")]
        [RSavedProperty("N21P004", "", "AmountInMinimalUnit")]
		public ISum P004
		{
			get {
                this.CheckLoad();
                if (this._sumP004 == null)
                {
				StdGet(ref _sumP004 , "P004");
                }
                return this._sumP004;
                }
			set {
                this._sumP004 = value;
                this.NotifyPropertyChanged(() => P004);
			}
		}
		/// <summary>
		/// "Валюта комис. уплаченной эмитенту."
		/// </summary>
        [RSavedProperty("N21P049", "")]
		public ICurrency P049
		{
			get {
                this.CheckLoad();
                if (this._curP049 == RCurrency.Empty)
                {
				StdGet(ref _curP049 , "P049");
                }
                return this._curP049;
                }
			set {
                this._curP049 = value;
                this.NotifyPropertyChanged(() => P049);
			}
		}
		/// <summary>
		/// "Сумма транзакции в валюте, которая была запрошена с помощью карьточки"
		/// </summary>
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
        [RSavedProperty("N21CDAM", "", "AmountInMinimalUnit")]
		public ISum CDAM
		{
			get {
                this.CheckLoad();
                if (this._sumCDAM == null)
                {
				StdGet(ref _sumCDAM , "CDAM");
                }
                return this._sumCDAM;
                }
			set {
                this._sumCDAM = value;
                this.NotifyPropertyChanged(() => CDAM);
			}
		}
		/// <summary>
		/// "Комиссия ATM-оператора, взимаемая с участника платежной системы, являющегося эмитентом, за проведение операции."
		/// </summary>
        [RSavedProperty("N21CTFA", "", "AmountInMinimalUnit")]
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
		public ISum CTFA
		{
			get {
                this.CheckLoad();
                if (this._sumCTFA == null)
                {
				StdGet(ref _sumCTFA , "CTFA");
                }
                return this._sumCTFA;
                }
			set {
                this._sumCTFA = value;
                this.NotifyPropertyChanged(() => CTFA);
			}
		}
		/// <summary>
		/// "Комиссия, взимаемые за обработку операции"
		/// </summary>
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
        [RSavedProperty("N21CCFA", "", "AmountInMinimalUnit")]
		public ISum CCFA
		{
			get {
                this.CheckLoad();
                if (this._sumCCFA == null)
                {
				StdGet(ref _sumCCFA , "CCFA");
                }
                return this._sumCCFA;
                }
			set {
                this._sumCCFA = value;
                this.NotifyPropertyChanged(() => CCFA);
			}
		}
		/// <summary>
		/// "Сумма, включая все комиссии приобретающей организации"
		/// </summary>
        [RSavedProperty("N21CSUM", "", "AmountInMinimalUnit")]
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
		public ISum CSUM
		{
			get {
                this.CheckLoad();
                if (this._sumCSUM == null)
                {
				StdGet(ref _sumCSUM , "CSUM");
                }
                return this._sumCSUM;
                }
			set {
                this._sumCSUM = value;
                this.NotifyPropertyChanged(() => CSUM);
			}
		}
		/// <summary>
		/// "Сумма транзакции в валюте кардхолдера"
		/// </summary>
        [RSavedProperty("N21CCRC", "", "Currency.ID")]
        [RSavedProperty("N21OVDR", "", "AmountInMinimalUnit")]
		public ISum OVDR
		{
			get {
                this.CheckLoad();
                if (this._sumOVDR == null)
                {
				StdGet(ref _sumOVDR , "OVDR");
                }
                return this._sumOVDR;
                }
			set {
                this._sumOVDR = value;
                this.NotifyPropertyChanged(() => OVDR);
			}
		}
		/// <summary>
		/// "ИД банка агента"
		/// </summary>
        [RSavedProperty("N21AGID", "")]
		public Decimal? AGID
		{
			get {
                this.CheckLoad();
                return this.nAGID;
                }
			set {
                this.nAGID = value;
                this.NotifyPropertyChanged(() => AGID);
			}
		}
        #endregion
	}
}
