using System;
using System.Data;
using QUARATOR.Business.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Common;
namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Таблица детализирующих позиций (раздел 43)  
    /// </summary>
    [RLoadProcedure("TRANZ.GETS43_CRS", ThisOnly = true)]
    [RSavedClassProperty("p_nDPID", "", "DetailedPositionsId",
    LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    public class RCardTransactionDetailedPosition : RBaseObject, ICardTransactionDetailedPosition
    {
        private decimal _detailedPositionsId;
        private int? _detailPositionType;
        private int? _stateCode;
        private string _settlementGroupId;
        private decimal? _conversionRate;
        private DateTime? _conversionDate;
        private decimal? _conversionResidentRate;
        private DateTime? _valueDate;
        /// <summary>
        /// The column S43P049 feeds both this sum's currency and the P049 property, so changing
        /// that mapping changes both.
        /// </summary>
        private ISum _tranzactionAmount;
        private ISum _detailPaymtntAmount;
        private ISum _processingFeeAmount;
        private ISum _reimbursmentFeeAmount;
        private ISum _conversionFeeAmount;
        private decimal? _p094;
        private decimal? _p093;
        private string _eSH9;
        private DateTime? _reconciliationDate;
        private int? _reconciliationIndicator;
        private int? _batchTxnsNumber;
        private decimal? _memberId;
        private DateTime? _p012;
        private int? _p011;
        private ICurrency _p049;
        private ICurrency _cCPM;
        private ICurrency _rCUR;

        /// <summary>
        /// Конструктор для вновь создаваемых объектов 
        /// </summary>
        public RCardTransactionDetailedPosition() : base()
        {
            // A parameterless instance is flagged as new, so it is meant for a later save rather
            // than a load by id.
            base.New = true;
        }

        /// <summary>
        /// Конструктор для создания объекта без загрузки данных.<br />
        /// </summary>
        /// <param name="bNew">Если true, то созданный объект будет считаться новым (для будущего сохранения через Save)</param>
        public RCardTransactionDetailedPosition(bool bNew) : base (bNew)
        {
        }
        
        /// <summary>
        /// Конструктор для создания объекта и загрузки данных в него из базы данных. 
        /// По типу доступа <b>None</b> будет сгенерирован конструктор с атрибутом <b>internal</b>, 
        /// что предотвратит создание объекта "на форме", но позволит загрузку объектов через линк
        /// </summary>
        /// <param name="nDPID">Детализирующий идентификатор</param>
        public RCardTransactionDetailedPosition(decimal nDPID) : base(false)
        {
            // The id is set after base(false) marks the object as existing. The class-level
            // attribute passes DetailedPositionsId as p_nDPID to TRANZ.GETS43_CRS, so this value
            // must be in place before any getter calls CheckLoad.
            DetailedPositionsId = nDPID;
        }

        /// <summary>
        /// Детализирующий идентификатор
        /// </summary>
        public decimal DetailedPositionsId
        {
            get
            {
                // CheckLoad comes before the field is read, so a freshly constructed object with
                // an id returns the loaded value, not the default 0.
                CheckLoad();
                return _detailedPositionsId;
            }
            set
            {
                // The setter does not call CheckLoad. Assigning the id does not itself trigger a
                // load; the first getter call afterwards does.
                _detailedPositionsId = value;
                RaisePropertyChanged(() => DetailedPositionsId);
            }
        }

        /// <summary>
        /// Один элемент определенного раздела 8-ого, 10-ого и 95-ого файля.<br />
        /// (ENUM__43)<br />
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43DPTP", "")]
        public int? DetailPositionType
        {
            get
            {
                // Every getter in this class calls CheckLoad before touching its field. A new
                // getter must do the same, or it will read the field before the record is loaded.
                CheckLoad();
                return _detailPositionType;
            }
            set
            {
                _detailPositionType = value;
                // Ordinary fields notify through RaisePropertyChanged, while the three currency
                // properties use NotifyPropertyChanged. Keep to the same call when adding a
                // property of the same kind.
                RaisePropertyChanged(() => DetailPositionType);
            }
        }

        /// <summary>
        /// Код состояния<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43SCDE", "")]
        public int? StateCode
        {
            get
            {
                CheckLoad();
                return _stateCode;
            }
            set
            {
                _stateCode = value;
                RaisePropertyChanged(() => StateCode);
            }
        }

        /// <summary>
        /// Идентификатор группы распределения (выплаты, по которой направляется счет оборотной выдачи дополнительных средств) <br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43STGI", "")]
        public string SettlementGroupId
        {
            get
            {
                CheckLoad();
                // A null value is replaced by string.Empty and stored back, so this getter never
                // returns null. A null set through the setter only shows up as empty on the next
                // read.
                if (string.IsNullOrEmpty(_settlementGroupId)) { _settlementGroupId = string.Empty; }
                return _settlementGroupId;
            }
            set
            {
                _settlementGroupId = value;
                RaisePropertyChanged(() => SettlementGroupId);
            }
        }

        /// <summary>
        /// Использованный обменный курс, выраженный кодом эмитента, записывается только курс<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43CVRP", "")]
        public decimal? ConversionRate
        {
            get
            {
                CheckLoad();
                return _conversionRate;
            }
            set
            {
                _conversionRate = value;
                RaisePropertyChanged(() => ConversionRate);
            }
        }

        /// <summary>
        /// Рассчетная дата выбранного курса обмена<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P016", "")]
        public DateTime? ConversionDate
        {
            get
            {
                CheckLoad();
                return _conversionDate;
            }
            set
            {
                _conversionDate = value;
                RaisePropertyChanged(() => ConversionDate);
            }
        }

        /// <summary>
        /// Использованный обменный курс, выраженный кодом эмитента, записывается только курс<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43CVRR", "")]
        public decimal? ConversionResidentRate
        {
            get
            {
                CheckLoad();
                return _conversionResidentRate;
            }
            set
            {
                _conversionResidentRate = value;
                RaisePropertyChanged(() => ConversionResidentRate);
            }
        }

        /// <summary>
        /// Дата валютирования<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43VALD", "")]
        public DateTime? ValueDate
        {
            get
            {
                CheckLoad();
                return _valueDate;
            }
            set
            {
                _valueDate = value;
                RaisePropertyChanged(() => ValueDate);
            }
        }

        /// <summary>
        /// Сумма платежной транзакции валюта<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P049", "", "Currency.ID")]
        [RSavedProperty("S43TRAM", "", "AmountInMinimalUnit")]
        public ISum TranzactionAmount
        {
            // The amount is mapped through AmountInMinimalUnit and the currency through
            // Currency.ID. Both halves of the sum come from separate columns of the same row.
            get
            {
                CheckLoad();
                // StdGet runs only while the field is null. Once any sum is cached or assigned,
                // later reads return that same instance without another lookup.
                if (_tranzactionAmount == null)
                    _tranzactionAmount = StdGet<RSum>(_tranzactionAmount);
                return _tranzactionAmount;
            }
            set
            {
                _tranzactionAmount = value;
                RaisePropertyChanged(() => TranzactionAmount);
            }
        }

        /// <summary>
        /// Сумма в валюте выплаты для элемента выдачи из раздела 8-ого или сумма в валюте сбора для элемента сбора из раздел 10-ого. <br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43DTAP", "", "AmountInMinimalUnit")]
        [RSavedProperty("S43CCPM", "", "Currency.ID")]
        public ISum DetailPaymtntAmount
        {
            get
            {
                CheckLoad();
                // Lazily filled by StdGet only while null; an assigned sum is kept as the caller's
                // instance.
                if (_detailPaymtntAmount == null)
                    _detailPaymtntAmount = StdGet<RSum>(_detailPaymtntAmount);
                return _detailPaymtntAmount;
            }
            set
            {
                _detailPaymtntAmount = value;
                RaisePropertyChanged(() => DetailPaymtntAmount);
            }
        }

        /// <summary>
        /// Общая сумма варианта 2 транзакции в валюте для процессингового сбора <br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43PRFA", "", "AmountInMinimalUnit")]
        [RSavedProperty("S43RCUR", "", "Currency.ID")]
        public ISum ProcessingFeeAmount
        {
            get
            {
                CheckLoad();
                // Lazily filled by StdGet only while null; an assigned sum is kept as the caller's
                // instance.
                if (_processingFeeAmount == null)
                    _processingFeeAmount = StdGet<RSum>(_processingFeeAmount);
                return _processingFeeAmount;
            }
            set
            {
                _processingFeeAmount = value;
                RaisePropertyChanged(() => ProcessingFeeAmount);
            }
        }

        /// <summary>
        /// Общая сумма варианта 3 транзакции в валюте проверки для возмещения платы расчетов<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43CCPM", "", "Currency.ID")]
        [RSavedProperty("S43REFA", "", "AmountInMinimalUnit")]
        public ISum ReimbursmentFeeAmount
        {
            get
            {
                CheckLoad();
                // Lazily filled by StdGet only while null; an assigned sum is kept as the caller's
                // instance.
                if (_reimbursmentFeeAmount == null)
                    _reimbursmentFeeAmount = StdGet<RSum>(_reimbursmentFeeAmount);
                return _reimbursmentFeeAmount;
            }
            set
            {
                _reimbursmentFeeAmount = value;
                RaisePropertyChanged(() => ReimbursmentFeeAmount);
            }
        }

        /// <summary>
        /// Общая сумма варианта 4 транзакции в валюте проверки комиссионной выплаты согласно конверсии на каждом уровне.<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43CCPM", "", "Currency.ID")]
        [RSavedProperty("S43COFA", "", "AmountInMinimalUnit")]
        public ISum ConversionFeeAmount
        {
            get
            {
                CheckLoad();
                // Lazily filled by StdGet only while null; an assigned sum is kept as the caller's
                // instance.
                if (_conversionFeeAmount == null)
                    _conversionFeeAmount = StdGet<RSum>(_conversionFeeAmount);
                return _conversionFeeAmount;
            }
            set
            {
                _conversionFeeAmount = value;
                RaisePropertyChanged(() => ConversionFeeAmount);
            }
        }

        /// <summary>
        /// Коммиссия/ комиссионная надбавка за сделку, выраженная кодом эмитента, только в случае выплаты.<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P094", "")]
        public decimal? P094
        {
            get
            {
                CheckLoad();
                return _p094;
            }
            set
            {
                _p094 = value;
                RaisePropertyChanged(() => P094);
            }
        }

        /// <summary>
        /// Комиссионная надбавка за сделку, выраженная кодом эмитента<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P093", "")]
        public decimal? P093
        {
            get
            {
                CheckLoad();
                return _p093;
            }
            set
            {
                _p093 = value;
                RaisePropertyChanged(() => P093);
            }
        }

        /// <summary>
        /// ESH9<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43ESH9", "")]
        public string ESH9
        {
            get
            {
                CheckLoad();
                // Same normalization as SettlementGroupId: null is stored back as string.Empty, so
                // ESH9 never reads as null.
                if (string.IsNullOrEmpty(_eSH9)) { _eSH9 = string.Empty; }
                return _eSH9;
            }
            set
            {
                _eSH9 = value;
                RaisePropertyChanged(() => ESH9);
            }
        }

        /// <summary>
        /// Дата проведения выверки<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P028", "")]
        public DateTime? ReconciliationDate
        {
            get
            {
                CheckLoad();
                return _reconciliationDate;
            }
            set
            {
                _reconciliationDate = value;
                RaisePropertyChanged(() => ReconciliationDate);
            }
        }

        /// <summary>
        /// Индикатор результата выверки. Если резюме было возвращено в обработке раздела 95-ого, установите код получателя отчета = 02 Если резюме было возвращено в обработке раздела 43-ого, установите код получателя отчета = 01                     1 (один) Положительный результат выверки 2 (два) Отрицательный результат выверки 3 Выверка в процессе. <br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P029", "")]
        public int? ReconciliationIndicator
        {
            get
            {
                CheckLoad();
                return _reconciliationIndicator;
            }
            set
            {
                _reconciliationIndicator = value;
                RaisePropertyChanged(() => ReconciliationIndicator);
            }
        }

        /// <summary>
        /// Номер транзакции, включенной в пакетную или в транзакцию комиссии<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43BTRN", "")]
        public int? BatchTxnsNumber
        {
            get
            {
                CheckLoad();
                return _batchTxnsNumber;
            }
            set
            {
                _batchTxnsNumber = value;
                RaisePropertyChanged(() => BatchTxnsNumber);
            }
        }

        /// <summary>
        /// Уникальный идентификатор участника (VisaID / MemberID / ICA).<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43MBID", "")]
        public decimal? MemberId
        {
            get
            {
                CheckLoad();
                return _memberId;
            }
            set
            {
                _memberId = value;
                RaisePropertyChanged(() => MemberId);
            }
        }

        /// <summary>
        /// Дата начала обработки.<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P012", "")]
        public DateTime? P012
        {
            get
            {
                CheckLoad();
                return _p012;
            }
            set
            {
                _p012 = value;
                RaisePropertyChanged(() => P012);
            }
        }

        /// <summary>
        /// Результат обработки.<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P011", "")]
        public int? P011
        {
            get
            {
                CheckLoad();
                return _p011;
            }
            set
            {
                _p011 = value;
                RaisePropertyChanged(() => P011);
            }
        }

        /// <summary>
        /// Код валюты транзакции: Buffuer S7: P049<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43P049", "", "ID")]
        public ICurrency P049
        {
            get
            {
                CheckLoad();
                // The reload is triggered by comparing the field to RCurrency.Empty, not by a null
                // check. A field that holds null is returned as is and never goes through StdGet.
                if (_p049 == RCurrency.Empty)
                    _p049 = StdGet<RCurrency>(_p049);
                return _p049;
            }
            set
            {
                _p049 = value;
                NotifyPropertyChanged(() => P049);
            }
        }

        /// <summary>
        /// Буфуер s5: Код валюты проведения платежной транзакции<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43CCPM", "", "ID")]
        public ICurrency CCPM
        {
            get
            {
                CheckLoad();
                // Same rule as P049: only the RCurrency.Empty value causes StdGet to run. Any
                // other value, null included, is returned unchanged.
                if (_cCPM == RCurrency.Empty)
                    _cCPM = StdGet<RCurrency>(_cCPM);
                return _cCPM;
            }
            set
            {
                _cCPM = value;
                NotifyPropertyChanged(() => CCPM);
            }
        }

        /// <summary>
        /// Буфуер s5: Код валюты учета для получателя отчета<br />  
        /// Внутреннее поле<br />        
        /// </summary>                
        [RSavedProperty("S43RCUR", "", "ID")]
        public ICurrency RCUR
        {
            get
            {
                CheckLoad();
                // Same rule as P049: only the RCurrency.Empty value causes StdGet to run. Any
                // other value, null included, is returned unchanged.
                if (_rCUR == RCurrency.Empty)
                    _rCUR = StdGet<RCurrency>(_rCUR);
                return _rCUR;
            }
            set
            {
                _rCUR = value;
                NotifyPropertyChanged(() => RCUR);
            }
        }

        /// <summary>
        /// The description is cached per object and is not cleared when SettlementGroupId changes.
        /// A new group id therefore keeps the old description once one has been read.
        /// </summary>
        private string _sTGIName;
        /// <summary>
        /// Пытает вернуть описание идентификатора группы распределения (выплата, по которой направляется счет оборотной выдачи дополнительных средств)
        /// </summary>
        public string STGIName
        {
            get
            {
                // The lookup runs only when no description is cached and the group id is
                // non-empty. If the adapter returns null or an empty string, nothing is cached, so
                // every later read runs the lookup again.
                if (string.IsNullOrEmpty(_sTGIName) && !string.IsNullOrEmpty(SettlementGroupId))
                {
                    // Reading SettlementGroupId here goes through its getter, so CheckLoad has
                    // already run before the id is passed on. The arguments 101 and "STGI" are
                    // passed through unchanged.
                    QUARATOR.Card.Service.RGetAnaliticalSignDescAdapter oExAdapter = new QUARATOR.Card.Service.RGetAnaliticalSignDescAdapter(101, "STGI", SettlementGroupId);
                    oExAdapter.Execute();
                    _sTGIName = oExAdapter.AnaliticalSignValueDesc;
                }

                // This returns null when SettlementGroupId is empty, because the field is never
                // assigned in that case. Callers get null here, not string.Empty as the other
                // string properties give.
                return _sTGIName;
            }
        }
    }
}
