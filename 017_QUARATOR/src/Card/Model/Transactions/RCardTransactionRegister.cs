/*
 * Holds a card transaction register whose stored fields sit behind properties. Each mapped getter
 * calls CheckLoad before it returns its field. Each setter raises a change notification and then a
 * generic "Changed" notification. The raw currency code and amount are private and reach callers
 * only through SumCurency and PacketSumm, which a PropertyChanged handler keeps in step. A
 * separate collection class lists the register's messages, filtered by the register's ID, and is
 * loaded only once the register has a positive ID. Every constructor sets type ID 1036.
 */
using System;

using QUARATOR.Business.Contractor;
using QUARATOR.Business.Queries;
using QUARATOR.Business.Queries.SqlSource;
using QUARATOR.Collection;
using QUARATOR.Common;
using System.ComponentModel;
using QUARATOR.Business.BankStructure;
using QUARATOR.Business.BankStructure.Addresses;
using QUARATOR.Business.CMNG.LegalStatus;
using QUARATOR.Business.CMNG.Contractors.GeneralProperties;
using QUARATOR.Business.MS.Contractors;
using QUARATOR.Business.Money;
using QUARATOR.Business.Core.CSTC.RegNumbers;
using QUARATOR.Business.Core.CP.Directories;
using QUARATOR.Business.Card;
using QUARATOR.Common.Query;
using System.Data;

namespace QUARATOR.Card.Model.Transactions
{
    /// <summary>
    /// The same routine is named for saving and deleting. IsNew and IsDeleted, exposed as 1 or 0,
    /// are declared as numeric inputs next to it. TrasactionID (spelled as it stands) maps ID as
    /// Input on load and InputOutput on save.
    /// </summary>
    [RLoadProcedure("rcard_net.LoadCardRegister", ThisOnly = true)]

    [RSavedProcedure("rcard_net.SaveCardRegister", ThisOnly = true)]

    [RDeleteProcedure("rcard_net.SaveCardRegister", ThisOnly = true)]

    [RSavedClassProperty("C14DNAM", "DocumentName", "Name", SavedSize = 2000)]

    [RSavedClassProperty("TrasactionID", "TrasactionID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]

    [RSavedClassProperty("", "IsNew", "IsNew", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]

    [RSavedClassProperty("", "Deleted", "IsDeleted", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]

    public class RCardTransactionRegister: RObject, ICardTransactionRegister
    {
        /// <summary>
        /// Builds a new record: New is true and no ID is set.
        /// </summary>
        public RCardTransactionRegister(): base()
        {
            New = true;
            SetTypeID(1036);
        }

        /// <summary>
        /// Builds an existing record: base(id) receives the ID and SetID(id) sets it again, and New
        /// is false.
        /// </summary>
        public RCardTransactionRegister(decimal id)
            : base(id)
        {
            SetID(id);
            New = false;
            SetTypeID(1036);
        }

        /// <summary>
        /// Chains to the ID constructor, which sets New to false, then overwrites New with isNew.
        /// SetTypeID runs a second time with the same value.
        /// </summary>
        public RCardTransactionRegister(decimal id, bool isNew)
            : this(id)
        {
            New = isNew;
            SetTypeID(1036);
        }
        
        #region Register

        private decimal? merchantBranchCode;
        [RSavedProperty("C14MRBR", "MerchantBranchCode")]
        public decimal? MerchantBranchCode
        {
            get
            {
                CheckLoad();
                return merchantBranchCode;
            }
            // Like every mapped setter here, it does not compare the old and new values. Assigning
            // the same value still raises both notifications.
            set
            {
                merchantBranchCode = value;
                // The lambda names the backing field, not the public property, and so does every
                // mapped setter in this class except ArchDate's.
                RaisePropertyChanged(() => merchantBranchCode);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? batchAmount;
        [RSavedProperty("C14BCHA", "BatchAmount")]
        public decimal? BatchAmount
        {
            get
            {
                CheckLoad();
                return batchAmount;
            }
            set
            {
                batchAmount = value;
                RaisePropertyChanged(() => batchAmount);
                NotifyPropertyChanged("Changed");
            }
        }

        private DateTime? dateCapture;
        [RSavedProperty("C14P017", "DateCapture")]
        public DateTime? DateCapture
        {
            get
            {
                CheckLoad();
                return dateCapture;
            }
            set
            {
                dateCapture = value;
                RaisePropertyChanged(() => dateCapture);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? currencyCodeTr;
        /// <summary>
        /// Private but still carries RSavedProperty, so it is stored while callers see it only
        /// through SumCurency.
        /// </summary>
        [RSavedProperty("C14P049", "CurrencyCodeTr")]
        private decimal? CurrencyCodeTr
        {
            get
            {
                CheckLoad();
                return currencyCodeTr;
            }
            set
            {
                currencyCodeTr = value;
                RaisePropertyChanged(() => currencyCodeTr);
                NotifyPropertyChanged("Changed");
            }
        }

        private ICurrency _sumCurc = null;
        public ICurrency SumCurency
        {
            get
            {
                // Looks up the currency only while nothing is cached and the code is above zero.
                // Example: code null gives null > 0 as false, so the result is null. Code 0 also
                // returns null. Code 5 fetches the currency with ID 5 and caches it. Once cached,
                // the object is returned without rechecking CurrencyCodeTr.
                if (_sumCurc == null)
                    if ((CurrencyCodeTr != null) & (CurrencyCodeTr > 0))
                        _sumCurc = REnvironment.Current.BusinessObjectFactory.GetObject<ICurrency>(CurrencyCodeTr.Value);
                return _sumCurc;
            }
            set
            {
                // Stores the currency and writes its ID into CurrencyCodeTr, or null if the value
                // is null. That write raises CurrencyCodeTr's own notifications and "Changed"
                // before SumCurency's notification.
                _sumCurc = value;
                if (_sumCurc != null)
                    CurrencyCodeTr = _sumCurc.ID;
                else
                    CurrencyCodeTr = null;

                RaisePropertyChanged(() => this.SumCurency);
            }
        }

        private decimal archDate;
        [RSavedProperty("C14_ARH", "ArchDate")]
        public decimal ArchDate
        {
            get
            {
                CheckLoad();
                return archDate;
            }
            set
            {
                archDate = value;
                // Unlike the nullable fields, this uses NotifyPropertyChanged with a property
                // lambda. Being a plain decimal, it reads as 0 until it is set or loaded.
                NotifyPropertyChanged(() => ArchDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal batchStatusCode;
        [RSavedProperty("C14BSTC", "BatchStatusCode")]
        public decimal BatchStatusCode
        {
            get
            {
                CheckLoad();
                return batchStatusCode;
            }
            set
            {
                batchStatusCode = value;
                NotifyPropertyChanged(() => batchStatusCode);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? batchTrCardChrgAmnt;
        [RSavedProperty("C14BTCC", "BatchTrCardChrgAmnt")]
        public decimal? BatchTrCardChrgAmnt
        {
            get
            {
                CheckLoad();
                return batchTrCardChrgAmnt;
            }
            set
            {
                batchTrCardChrgAmnt = value;
                RaisePropertyChanged(() => batchTrCardChrgAmnt);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? merchantBatchType;
        [RSavedProperty("C14MBTP", "MerchantBatchType")]
        public decimal? MerchantBatchType
        {
            get
            {
                CheckLoad();
                return merchantBatchType;
            }
            set
            {
                merchantBatchType = value;
                RaisePropertyChanged(() => merchantBatchType);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? operatorId;
        [RSavedProperty("C14OPRI", "OperatorId")]
        public decimal? OperatorId
        {
            get
            {
                CheckLoad();
                return operatorId;
            }
            set
            {
                operatorId = value;
                RaisePropertyChanged(() => operatorId);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// A fixed constant that is neither loaded nor saved, since it carries no mapping
        /// attribute.
        /// </summary>
        public Decimal MTID
        {
            get
            {
                return 1240;
            }
        }

        private DateTime? presentmentDate;
        [RSavedProperty("C14PRSD", "PresentmentDate")]
        public DateTime? PresentmentDate
        {
            get
            {
                CheckLoad();
                return presentmentDate;
            }
            set
            {
                presentmentDate = value;
                RaisePropertyChanged(() => presentmentDate);
                NotifyPropertyChanged("Changed");
            }
        }

        private decimal? registerAmount;
        /// <summary>
        /// Private backing for PacketSumm's amount. Setting it alone does not update an already
        /// built _packetSum.
        /// </summary>
        [RSavedProperty("C14RGSA", "RegisterAmount")]
        private decimal? RegisterAmount
        {
            get
            {
                CheckLoad();
                return registerAmount;
            }
            set
            {
                registerAmount = value;
                RaisePropertyChanged(() => registerAmount);
                NotifyPropertyChanged("Changed");
            }
        }

        private ISum _packetSum = null;
        public ISum PacketSumm
        {
            get
            {
                // Builds the sum only when a currency is available, and caches it. Example: a
                // currency is set and RegisterAmount is null, so RSum(currency, 0) is built. With
                // no currency, the getter returns null even if an amount is stored. Subscribing
                // the handler makes later edits on the sum flow back into RegisterAmount.
                if ((_packetSum == null) && (SumCurency != null))
                {
                    _packetSum = new RSum(SumCurency, RegisterAmount == null ? 0 : RegisterAmount.Value);
                    _packetSum.PropertyChanged += new PropertyChangedEventHandler(_packetSum_PropertyChanged);
                }
                return _packetSum;
            }
            set
            {
                // Detaches the handler from the old sum first, so that edits to the replaced
                // object stop writing into this record.
                if (_packetSum != null)
                    _packetSum.PropertyChanged -= _packetSum_PropertyChanged;
                _packetSum = value;
                SumCurency = value == null ? null : value.Currency;
                // Stores AmountInMinimalUnit, not Amount. A null value clears both the currency
                // and the amount.
                RegisterAmount = value == null ? (decimal?)null : value.AmountInMinimalUnit;
                if (_packetSum != null)
                    _packetSum.PropertyChanged += new PropertyChangedEventHandler(_packetSum_PropertyChanged);

                RaisePropertyChanged(() => PacketSumm);
            }
        }

        /// <summary>
        /// Copies sum edits back into the stored fields. Amount and AmountInMinimalUnit both store
        /// AmountInMinimalUnit. A Currency change refreshes SumCurency and the amount. Any other
        /// property name is ignored.
        /// </summary>
        void _packetSum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AmountInMinimalUnit":
                    RegisterAmount = PacketSumm == null ? (decimal?)null : PacketSumm.AmountInMinimalUnit;
                    break;
                case "Amount":
                    RegisterAmount = PacketSumm == null ? (decimal?)null : PacketSumm.AmountInMinimalUnit;
                    break;
                case "Currency":
                    SumCurency = PacketSumm == null ? null : PacketSumm.Currency;
                    RegisterAmount = PacketSumm == null ? (decimal?)null : PacketSumm.AmountInMinimalUnit;
                    break;
            }
        }

        private decimal? fileReceiveID;
        [RSavedProperty("C14FRID", "FileReceiveID")]
        public decimal? FileReceiveID
        {
            get
            {
                CheckLoad();
                return fileReceiveID;
            }
            set
            {
                fileReceiveID = value;
                RaisePropertyChanged(() => fileReceiveID);
                NotifyPropertyChanged("Changed");
            }
        }

        private int? batchTxnsNumber;
        [RSavedProperty("C14BTRN", "BatchTxnsNumber")]
        public int? BatchTxnsNumber
        {
            get
            {
                CheckLoad();
                return batchTxnsNumber;
            }
            // A protected setter, so code outside the class hierarchy can only read the count.
            protected set
            {
                batchTxnsNumber = value;
                RaisePropertyChanged(() => batchTxnsNumber);
                NotifyPropertyChanged("Changed");
            }
        }

        private int? registerTxnsNumber;
        [RSavedProperty("C14RTRN", "RegisterTxnsNumber")]
        public int? RegisterTxnsNumber
        {
            get
            {
                CheckLoad();
                return registerTxnsNumber;
            }
            protected set
            {
                registerTxnsNumber = value;
                RaisePropertyChanged(() => registerTxnsNumber);
                NotifyPropertyChanged("Changed");
            }
        }

        /// <summary>
        /// Gives the save routine 1 when New is true and 0 otherwise. IsDeleted below does the same
        /// from Deleted.
        /// </summary>
        [RSavedProperty("", "IsNew")]
        public decimal IsNew
        {
            get
            {
                return (New ? 1 : 0);
            }
        }

        [RSavedProperty("", "Deleted")]
        public decimal IsDeleted
        {
            get
            {
                return (Deleted ? 1 : 0);
            }
        }

        #endregion

        #region Collections

        private RCardTransactionRegisterMessagesCollection _s01Collection;
        public ICardTransactionRegisterMessagesCollection Messages
        {
            get
            {
                // Creates and loads the collection only when ID is above zero. A new record gets
                // null, and because the field stays null, a later access after an ID is assigned
                // will create and load it.
                if (_s01Collection == null)
                {
                    if (ID > 0)
                    {
                        _s01Collection = new RCardTransactionRegisterMessagesCollection(this);
                        ((ObservableCollectionWithViewFactory<ICardTransaction>)_s01Collection).Load();
                    }
                }
                return _s01Collection;
            }
        }


        #endregion
    }

    [RReadCollection("RCARD_NET.GetCardRegisterMessages", "S01STRF")]
    public class RCardTransactionRegisterMessagesCollection : RObjectCollection<ICardTransaction>, ICardTransactionRegisterMessagesCollection
    {
        /// <summary>
        /// Copies the register's ID once. A later change to the register's ID does not reach
        /// PacketID.
        /// </summary>
        public RCardTransactionRegisterMessagesCollection(RCardTransactionRegister register)
        {
            PacketID = register.ID;
        }

        [RServiceProperty("PacketID")]
        public decimal PacketID { get; set; }
    }
}
