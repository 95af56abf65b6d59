/*
 * Maps one card-transaction detailed position and its link rows to database columns through
 * attributes, and gives the two link types collections read by a state reference. The position
 * object is keyed by DetailedPositionsId, which the class attribute binds to the input parameter
 * of its load procedure. Every mapped getter calls CheckLoad before returning its field, and every
 * setter stores the value and then raises a change notification. Sum and currency properties are
 * filled lazily through StdGet on first read, and some currency columns are shared between a sum
 * and a currency property. The two collections take STRF as the service parameter that selects
 * which link rows are read.
 */
using System;
using System.Data;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Card.Service;


namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Детализированная позиция, сформированная в результате трансакции по кредитной карте
    /// </summary>
    [RLoadProcedure("TRANZ.GETS47_CRS", ThisOnly = true)]
    [RSavedClassProperty("p_nDPID", "", "DetailedPositionsId", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input)]
    public class RCardTransactionFormedDetailedPosition : RBaseObject, ICardTransactionFormedDetailedPosition
    {
        /// <summary>
        /// Creates a detached position: the object is flagged as new and no key is set.
        /// </summary>
        public RCardTransactionFormedDetailedPosition()
            : base()
        {
            // Set after base() has run, so a parameterless instance is flagged new whatever the
            // base constructor leaves in that flag.
            base.New = true;
        }

        /// <summary>
        /// Passes the new-or-existing choice straight to the base class without touching any
        /// property.
        /// </summary>
        public RCardTransactionFormedDetailedPosition(bool bNew)
            : base(bNew)
        {
        }

        /// <summary>
        /// Builds an existing, not-new position for a known key; the key is what
        /// RSavedClassProperty feeds into p_nDPID when TRANZ.GETS47_CRS runs.
        /// </summary>
        public RCardTransactionFormedDetailedPosition(decimal nDPID)
            : base (false)
        {
            // Assigning through the property rather than the field also raises the change
            // notification for the key.
            DetailedPositionsId = nDPID;
        }

        #region ICardTransactionFormedDetailedPosition Members
        private decimal _detailedPositionsId;
        /// <summary>
        /// Has no RSavedProperty of its own; its only mapping is the class-level
        /// RSavedClassProperty, which uses it as a load input.
        /// </summary>
        public decimal DetailedPositionsId
        {
            get
            {
                // Each getter in these classes calls CheckLoad before reading its backing field,
                // while setters never call it, so assigning a value does not go through CheckLoad.
                CheckLoad();
                return _detailedPositionsId;
            }
            set
            {
                _detailedPositionsId = value;
                // The notification is raised after the field is stored, so handlers reading the
                // property see the new value.
                RaisePropertyChanged(() => DetailedPositionsId);
            }
        }

        private Nullable<int> _detailPositionType;
        [RSavedProperty("S47DPTP", "")]
        public Nullable<int> DetailPositionType
        {
            get
            {
                CheckLoad();
                return _detailPositionType;
            }
            set
            {
                _detailPositionType = value;
                RaisePropertyChanged(() => DetailPositionType);
            }
        }

        private Nullable<int> _stateCode;
        [RSavedProperty("S47SCDE", "")]
        public Nullable<int> StateCode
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

        private string _settlementGroupId;
        /// <summary>
        /// The getter below never returns null; this value is also the lookup key for STGIName.
        /// </summary>
        [RSavedProperty("S47STGI", "")]
        public string SettlementGroupId
        {
            get
            {
                CheckLoad();
                // Null or empty becomes String.Empty and is written back to the field; for
                // example, after SettlementGroupId = null a read returns "" and no change
                // notification is raised for that rewrite.
                if (string.IsNullOrEmpty(_settlementGroupId))
                {
                    _settlementGroupId = string.Empty;
                }
                return _settlementGroupId;
            }
            set
            {
                _settlementGroupId = value;
                RaisePropertyChanged(() => SettlementGroupId);
            }
        }

        private Nullable<decimal> _conversionRate;
        [RSavedProperty("S47CVRP", "")]
        public Nullable<decimal> ConversionRate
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

        private Nullable<DateTime> _conversionDate;
        [RSavedProperty("S47P016", "")]
        public Nullable<DateTime> ConversionDate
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

        private Nullable<decimal> _conversionResidentRate;
        [RSavedProperty("S47CVRR", "")]
        public Nullable<decimal> ConversionResidentRate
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

        private Nullable<DateTime> _valueDate;
        [RSavedProperty("S47VALD", "")]
        public Nullable<DateTime> ValueDate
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

        private ISum _tranzactionAmount;
        /// <summary>
        /// Two columns feed one sum: S47P049 into Currency.ID and S47TRAM into AmountInMinimalUnit;
        /// S47P049 is also the column behind the P049 currency property.
        /// </summary>
        [RSavedProperty("S47P049", "", "Currency.ID")]
        [RSavedProperty("S47TRAM", "", "AmountInMinimalUnit")]
        public ISum TranzactionAmount
        {
            get
            {
                CheckLoad(); 
                // StdGet is only asked for a value while the field is null; once set, whether
                // loaded or assigned, that object is returned on every later read.
                if(_tranzactionAmount == null)
                {
                    // The result is cast to RSum, so StdGet returning any other ISum type throws
                    // InvalidCastException; a null result passes the cast and is retried on the
                    // next read.
                    _tranzactionAmount = (RSum)StdGet(_tranzactionAmount, "TranzactionAmount");
                }
                return _tranzactionAmount;
            }
            set
            {
                _tranzactionAmount = value;
                RaisePropertyChanged(() => TranzactionAmount);
            }
        }

        private ISum _detailPaymtntAmount;
        /// <summary>
        /// S47CCPM supplies the currency ID here and also for ReimbursmentFeeAmount,
        /// ConversionFeeAmount and the CCPM property, so all four share one currency column.
        /// </summary>
        [RSavedProperty("S47DTAP", "", "AmountInMinimalUnit")]
        [RSavedProperty("S47CCPM", "", "Currency.ID")]
        public ISum DetailPaymtntAmount
        {
            get
            {
                CheckLoad();
                if (_detailPaymtntAmount == null)
                {
                    _detailPaymtntAmount = (RSum)StdGet(_detailPaymtntAmount, "DetailPaymtntAmount");
                }
                return _detailPaymtntAmount;
            }
            set
            {
                _detailPaymtntAmount = value;
                RaisePropertyChanged(() => DetailPaymtntAmount);
            }
        }

        private ISum _processingFeeAmount;
        /// <summary>
        /// S47RCUR is shared with the RCUR currency property, so this fee and RCUR read their
        /// currency ID from the same column.
        /// </summary>
        [RSavedProperty("S47PRFA", "", "AmountInMinimalUnit")]
        [RSavedProperty("S47RCUR", "", "Currency.ID")]
        public ISum ProcessingFeeAmount
        {
            get
            {
                CheckLoad(); 
                if(_processingFeeAmount == null)
                {
                    _processingFeeAmount = (RSum)StdGet(_processingFeeAmount, "ProcessingFeeAmount");
                }
                return _processingFeeAmount;
            }
            set
            {
                _processingFeeAmount = value;
                RaisePropertyChanged(() => ProcessingFeeAmount);
            }
        }

        private ISum _reimbursmentFeeAmount;
        /// <summary>
        /// Same S47CCPM currency column as DetailPaymtntAmount; attribute order differs but the
        /// mapping pairs are the same kind.
        /// </summary>
        [RSavedProperty("S47CCPM", "", "Currency.ID")]
        [RSavedProperty("S47REFA", "", "AmountInMinimalUnit")]
        public ISum ReimbursmentFeeAmount
        {
            get
            {
                CheckLoad();
                if(_reimbursmentFeeAmount == null)
                {
                    _reimbursmentFeeAmount = (RSum)StdGet(_reimbursmentFeeAmount, "ReimbursmentFeeAmount");
                }
                return _reimbursmentFeeAmount;
            }
            set
            {
                _reimbursmentFeeAmount = value;
                RaisePropertyChanged(() => ReimbursmentFeeAmount);
            }
        }

        private ISum _conversionFeeAmount;
        /// <summary>
        /// Amount from S47COFA, currency again from the shared S47CCPM column.
        /// </summary>
        [RSavedProperty("S47COFA", "", "AmountInMinimalUnit")]
        [RSavedProperty("S47CCPM", "", "Currency.ID")]
        public ISum ConversionFeeAmount
        {
            get
            {
                CheckLoad(); 
                if(_conversionFeeAmount == null)
                {
                    _conversionFeeAmount = (RSum)StdGet(_conversionFeeAmount, "ConversionFeeAmount");
                }
                return _conversionFeeAmount;
            }
            set
            {
                _conversionFeeAmount = value;
                RaisePropertyChanged(() => ConversionFeeAmount);
            }
        }

        private Nullable<decimal> _p094;
        [RSavedProperty("S47P094", "")]
        public Nullable<decimal> P094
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

        private Nullable<decimal> _p093;
        [RSavedProperty("S47P093", "")]
        public Nullable<decimal> P093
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

        private string _eSH9;
        /// <summary>
        /// Read with the same null-to-empty normalisation as SettlementGroupId.
        /// </summary>
        [RSavedProperty("S47ESH9", "")]
        public string ESH9
        {
            get
            {
                CheckLoad();
                // Rewrites null or empty to String.Empty in the field, so callers can compare
                // without a null check.
                if (string.IsNullOrEmpty(_eSH9))
                {
                    _eSH9 = string.Empty;
                }
                return _eSH9;
            }
            set
            {
                _eSH9 = value;
                RaisePropertyChanged(() => ESH9);
            }
        }

        private Nullable<DateTime> _reconciliationDate;
        [RSavedProperty("S47P028", "")]
        public Nullable<DateTime> ReconciliationDate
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

        private Nullable<int> _reconciliationIndicator;
        [RSavedProperty("S47P029", "")]
        public Nullable<int> ReconciliationIndicator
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
        private Nullable<int> _batchTxnsNumber;
        /// <summary>
        /// Mapped like the other nullable integers: null stays null, no default is substituted.
        /// </summary>
        [RSavedProperty("S47BTRN", "")]
        public Nullable<int> BatchTxnsNumber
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
        /// Cache for the description looked up by STGIName; it has no setter and no saved-property
        /// mapping, so it is never written to the database through this class.
        /// </summary>
        private string _sTGIName;
        public string STGIName
        {
            get
            {
                // A lookup runs only when the cache is null or empty and SettlementGroupId is
                // non-empty; reading SettlementGroupId here goes through its getter, so CheckLoad
                // runs there. With SettlementGroupId "" nothing is called and null is returned,
                // unlike the other string getters.
                if (string.IsNullOrEmpty(_sTGIName) && !string.IsNullOrEmpty(SettlementGroupId))
                {
                    // The adapter gets the fixed arguments 101 and "STGI" plus the current group
                    // id; Execute must run before AnaliticalSignValueDesc is read.
                    RGetAnaliticalSignDescAdapter service = new RGetAnaliticalSignDescAdapter(101, "STGI", SettlementGroupId);
                    service.Execute();
                    // If the service yields null or empty, the cache stays empty and every later
                    // read calls the service again.
                    _sTGIName = service.AnaliticalSignValueDesc;
                }
                return _sTGIName;
            }
        }

        private Nullable<decimal> _memberId;
        [RSavedProperty("S47MBID", "")]
        public Nullable<decimal> MemberId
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

        private Nullable<DateTime> _p012;
        [RSavedProperty("S47P012", "")]
        public Nullable<DateTime> P012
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
        private Nullable<int> _p011;
        [RSavedProperty("S47P011", "")]
        public Nullable<int> P011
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


        private ICurrency _p049;
        /// <summary>
        /// Mapped to the same S47P049 column that TranzactionAmount uses for its currency ID.
        /// </summary>
        [RSavedProperty("S47P049", "", "ID")]
        public ICurrency P049
        {
            get
            {
                CheckLoad();
                // StdGet is called only while the field equals RCurrency.Empty; a field holding
                // null does not match that test and is returned as null.
                if (_p049 == RCurrency.Empty)
                {
                    _p049 = (RCurrency)StdGet(_p049, "P049"); 
                }
                return _p049; 
            }
            set
            {
                _p049 = value; 
                // The currency setters call NotifyPropertyChanged, while every other setter in
                // this document calls RaisePropertyChanged.
                NotifyPropertyChanged(() => P049); 
            }
        }

        private ICurrency _cCPM;
        [RSavedProperty("S47CCPM", "", "ID")]
        public ICurrency CCPM
        {
            get
            {
                CheckLoad();
                // Same lazy rule as P049: only an RCurrency.Empty value is replaced through
                // StdGet.
                if (_cCPM == RCurrency.Empty) 
                {
                    _cCPM = (RCurrency)StdGet(_cCPM, "CCPM");
                }
                return _cCPM;
            }
            set
            {
                _cCPM = value;
                NotifyPropertyChanged(() => CCPM);
            }
        }

        private ICurrency _rCUR;
        [RSavedProperty("S47RCUR", "", "ID")]
        public ICurrency RCUR
        {
            get
            {
                CheckLoad();
                // Same lazy rule again, for the currency in S47RCUR.
                if (_rCUR == RCurrency.Empty)
                {
                    _rCUR = (RCurrency)StdGet(_rCUR, "RCUR");
                }
                return _rCUR;
            }
            set
            {
                _rCUR = value;
                NotifyPropertyChanged(() => RCUR);
            }
        }

        #endregion
    }

    /// <summary>
    /// One S19 row tying a state reference to a detailed position id and a transaction id; the
    /// position id is nullable here, unlike the key of the position class.
    /// </summary>
    public class RCardTransactionDetailedPositionLink : RBaseObject,
        ICardTransactionDetailedPositionLink
    {
        public RCardTransactionDetailedPositionLink()
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor and then assigns through the properties, so each
        /// of the three assignments raises its own change notification.
        /// </summary>
        public RCardTransactionDetailedPositionLink(decimal p_STRF, decimal p_DPID, string p_TRID)
            : this()
        {
            StateRefference = p_STRF;
            DetailedPositionsId = p_DPID;
            TransactionId = p_TRID;
        }

        #region ICardTransactionDetailedPositionLink Members

        private decimal _stateRefference;
        [RSavedProperty("S19STRF")]
        public decimal StateRefference
        {
            get
            {
                CheckLoad();
                return _stateRefference;
            }
            set
            {
                _stateRefference = value;
                RaisePropertyChanged(() => StateRefference);
            }
        }

        private Nullable<decimal> _detailedPositionsId;
        [RSavedProperty("S19DPID")]
        public Nullable<decimal> DetailedPositionsId
        {
            get
            {
                CheckLoad();
                return _detailedPositionsId;
            }
            set
            {
                _detailedPositionsId = value;
                RaisePropertyChanged(() => DetailedPositionsId);
            }
        }

        private string _transactionId;
        [RSavedProperty("S19TRID")]
        public string TransactionId
        {
            get
            {
                CheckLoad();
                // Normalised like the other strings: a null or empty id reads back as String.Empty
                // and the field is rewritten.
                if (string.IsNullOrEmpty(_transactionId))
                {
                    _transactionId = string.Empty;
                }
                return _transactionId;
            }
            set
            {
                _transactionId = value;
                RaisePropertyChanged(() => TransactionId);
            }
        }

        #endregion
    }

    /// <summary>
    /// Reads link rows through TRANZ.GETS19_CRS, with STRF passed as the input parameter p_nSTRF.
    /// </summary>
    [RReadCollection("TRANZ.GETS19_CRS", ThisOnly = true)]
    public class RDetailedPositionLinksCollection : RBaseObjectCollection<RCardTransactionDetailedPositionLink>
    {
        public RDetailedPositionLinksCollection()
        {
        }

        /// <summary>
        /// Sets the state reference that selects which rows are read; the parameterless constructor
        /// leaves STRF at 0.
        /// </summary>
        public RDetailedPositionLinksCollection(decimal p_STRF)
        {
            STRF = p_STRF;
        }

        /// <summary>
        /// Wraps links that already exist; STRF is not set and stays 0.
        /// </summary>
        public RDetailedPositionLinksCollection(IEnumerable<RCardTransactionDetailedPositionLink> coll)
            : base(coll)
        {
        }


        private decimal _strf;
        /// <summary>
        /// Plain holder for the service parameter: no CheckLoad and no change notification, unlike
        /// the entity properties.
        /// </summary>
        [RServiceProperty("p_nSTRF", Direction = ParameterDirection.Input)]
        public decimal STRF
        {
            get
            {
                return _strf;
            }
            set
            {
                _strf = value;
            }
        }
    }

    /// <summary>
    /// One S18 row pairing a state reference with a detailed position id, with no transaction id
    /// column.
    /// </summary>
    public class RCardTransactionFormedDetailedPositionLink : RBaseObject,
        ICardTransactionFormedDetailedPositionLink
    {
        public RCardTransactionFormedDetailedPositionLink()
        {
        }

        /// <summary>
        /// The value named TrId is stored in StateRefference, and DPId becomes the nullable
        /// position id.
        /// </summary>
        public RCardTransactionFormedDetailedPositionLink(decimal TrId, decimal DPId)
            : this()
        {
            StateRefference = TrId;
            DetailedPositionsId = DPId;
        }

        #region ICardTransactionFormedDetailedPositionLink Members

        private decimal _stateRefference;
        [RSavedProperty("S18STRF")]
        public decimal StateRefference
        {
            get
            {
                CheckLoad();
                return _stateRefference;
            }
            set
            {
                _stateRefference = value;
                RaisePropertyChanged(() => StateRefference);
            }
        }

        private Nullable<decimal> _detailedPositionsId;
        [RSavedProperty("S18DPID")]
        public Nullable<decimal> DetailedPositionsId
        {
            get
            {
                CheckLoad();
                return _detailedPositionsId;
            }
            set
            {
                _detailedPositionsId = value;
                RaisePropertyChanged(() => DetailedPositionsId);
            }
        }

        #endregion
    }


    /// <summary>
    /// Reads S18 rows through TRANZ.GETS18_CRS, selected by STRF.
    /// </summary>
    [RReadCollection("TRANZ.GETS18_CRS", ThisOnly = true)]
    public class RFormedDetailedPositionLinksCollection : RBaseObjectCollection<RCardTransactionFormedDetailedPositionLink>
    {
        public RFormedDetailedPositionLinksCollection()
        {
        }
        /// <summary>
        /// Sets the state reference used as the p_nSTRF parameter when rows are read.
        /// </summary>
        public RFormedDetailedPositionLinksCollection(decimal p_STRF)
        {
            STRF = p_STRF;
        }
        /// <summary>
        /// Wraps an existing sequence of links; STRF stays 0.
        /// </summary>
        public RFormedDetailedPositionLinksCollection(IEnumerable<RCardTransactionFormedDetailedPositionLink> coll)
            : base(coll)
        {
        }


        private decimal _strf;
        /// <summary>
        /// Unlike the S19 collection, this attribute gives no explicit Direction for p_nSTRF.
        /// </summary>
        [RServiceProperty("p_nSTRF")]
        public decimal STRF
        {
            get
            {
                return _strf;
            }
            set
            {
                _strf = value;
            }
        }
    }
}
