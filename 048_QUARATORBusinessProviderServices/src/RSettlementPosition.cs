/*
 * Holds one settlement position for a point of service: its dates, payment counts, money sums,
 * delivery mode, position type and the bank operation that created it. Every public getter calls
 * CheckLoad before returning its backing field, and every public setter stores the value and
 * raises NotifyPropertyChanged, so values are read on demand and changes reach observers. The
 * attributes on the class and its properties map the object to database columns and procedure
 * parameters. Several raw values (SOUD, TYPE, the two flags and the operation ID) sit in private
 * properties. Public wrappers expose them as typed values, resolved through standard collections
 * or RBankOperation.GetOperation.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.ProviderServices
{
              //Для удаления
     [RDeleteProcedure("PROVIDER_PAYMENT.DUMMY")]
       //Для загрузки
     [RLoadProcedure("PROVIDER_PAYMENT.DUMMY", AutoAddErrorParam = false)] 
       //Для создания/поправления
     [RSavedProcedure("PROVIDER_PAYMENT.DUMMY", CallLoad = false)]
     [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, 
             LoadDirection = System.Data.ParameterDirection.Input)]
     [RSavedClassProperty("j21stat", "p_nSTAT","ApplicationStateID")]
    public class RSettlementPosition : RBusinessObject
    {
        #region --Приватные переменные
        /// <summary>
        /// Backing fields for the properties below. The nullable fields start as null, and the
        /// decimal flags and type start at 0; that is what the getters return until a value is set
        /// or loaded.
        /// </summary>
        private DateTime? dtCreate = null;
        private RPointOfService objAgent = null;
        private RLegalAgree objMutualSettlementAgree = null;
        private DateTime? dtSettlement = null;
        private DateTime? dtMinDateOfPayment = null;
        private DateTime? dtMaxDateOfPayment = null;
        /// <summary>
        /// These flags hold a number rather than a bool. HasReturn and HasEdit report true only for
        /// the exact value 1, so a fresh object reports false for both.
        /// </summary>
        private decimal nHasReturn = 0;
        private decimal nHasEdit = 0;
        private DateTime? dtMinSettlementDate;
        private decimal? nSettlementNumber;
        private decimal? nCountOfIncomingPayment;
        private decimal? nCountOfOutgoingPayment;
        /// <summary>
        /// The RSum fields have no initializer, so each sum is null until it is assigned or loaded;
        /// callers must handle a null sum.
        /// </summary>
        private RSum objIncomingPaymentSum;
        private RSum objOutgoingPaymentSum;
        private RSum objIncomingClientFeeSum;
        private RSum objOutgoingClientFeeSum;
        private RSum objIncomingAgentRewardSum;
        private RSum objOutgoingAgentRewardSum;
        private RSum objIncomingAgentSum;
        private RSum objOutgoingAgentSum;
        private RSum objAgentSum;
        private decimal? nSOUD =null;
        private decimal? nDeliveryItemID = null;
        /// <summary>
        /// Defaults to 0, so SettlementPositionType looks up ID 0 in its collection even when no
        /// type was ever set.
        /// </summary>
        private decimal nSettlementPositionType = 0;
        private decimal? createByOperationID = null;
        /// <summary>
        /// Cache for CreateByOperation, filled on first read from createByOperationID. It is
        /// separate from the ID field and does not follow it automatically.
        /// </summary>
        private IBankOperation createByOperation = null;

        #endregion
        #region --Конструкторы
        /// <summary>
        /// Runs the base constructor and then ObservableObjectInitialize, so the object is set up
        /// for change notification before any property is touched.
        /// </summary>
        public RSettlementPosition():base()
        {
            ObservableObjectInitialize();
        }
        #endregion

        protected override void Initialize()
        {
            base.Initialize();
            // Assigned after base.Initialize has run, so this value is the one left in TypeID when
            // Initialize returns.
            this.TypeID = 638;//Идентификатор типа объекта в базе данных
        }

        #region --Свойства объекта
        /// <summary>
        /// Дата создания
        /// </summary>
        [RSavedProperty("j21dreg", "p_dtDREG")]
        public DateTime? CreateDateTime
        {
            get
            {
                // Every public getter calls CheckLoad before reading its field, so the value
                // returned is whatever CheckLoad leaves in the field at that moment.
                CheckLoad();
                return this.dtCreate;
            }
            set
            {
                this.dtCreate = value;
                NotifyPropertyChanged("CreateDateTime");
            }
        }
        /// <summary>
        /// Точка продажи (агент)
        /// </summary>
        [RSavedProperty("j21agnt", "p_nAGNT", "ID")]
        public RPointOfService Agent
        {
            get
            {
                CheckLoad();
                // Lazy reference: StdGet is consulted only while the field is null. After a
                // non-null result is stored, later reads return the cached object without calling
                // StdGet again.
                if (this.objAgent == null)
                {
                    this.objAgent = (RPointOfService)this.StdGet(objAgent, "Agent");
                }
                return this.objAgent;
            }
            set
            {
                // Assigning null clears the cached agent, so the next read goes back through
                // StdGet.
                this.objAgent = value;
                NotifyPropertyChanged("Agent");
            }
        }
        /// <summary>
        /// Объект взаимных расчётов
        /// </summary>
        [RSavedProperty("j21agre", "p_nAGRE", "ID")]
        public RLegalAgree MutualSettlementAgree
        {
            get
            {
                CheckLoad();
                // Same lazy pattern as Agent: StdGet is called with the current (null) field and
                // the property name, and its result is cast to RLegalAgree and cached.
                if (this.objMutualSettlementAgree == null)
                {
                    this.objMutualSettlementAgree = (RLegalAgree)this.StdGet(objMutualSettlementAgree, "MutualSettlementAgree");
                }
                return this.objMutualSettlementAgree;
            }
            set
            {
                this.objMutualSettlementAgree = value;
                NotifyPropertyChanged("MutualSettlementAgree");
            }
        }
        /// <summary>
        /// Дата взаимных расчётов
        /// </summary>
        [RSavedProperty("j21dset", "p_dtDSET")]
        public DateTime? DateOfSettlement
        {
            get
            {
                CheckLoad();
                return dtSettlement;
            }
            set
            {
                this.dtSettlement = value;
                NotifyPropertyChanged("DateOfSettlement");
            }
        }
        /// <summary>
        /// Минимальная дата контроля счёта
        /// </summary>
        [RSavedProperty("min_dfin")]
        public DateTime? MinDateOfPayment
        {
            get
            {
                CheckLoad();
                return dtMinDateOfPayment;
            }
            set
            {
                this.dtMinDateOfPayment = value;
                NotifyPropertyChanged("MinDateOfPayment");
            }
        }
        /// <summary>
        /// Максимальная дата контроля счёта
        /// </summary>
        [RSavedProperty("max_dfin")]
        public DateTime? MaxDateOfPayment
        {
            get
            {
                CheckLoad();
                return this.dtMaxDateOfPayment;
            }
            set
            {
                this.dtMaxDateOfPayment = value;
                NotifyPropertyChanged("MaxDateOfPayment");
            }
        }
        /// <summary>
        /// Признак информационного пакета, в котором был транзакцию сторнирована
        /// </summary>
        [RSavedProperty("has_return")]
        private decimal HasReturnFlag
        {
            // Raw backing for HasReturn under the has_return mapping. Unlike the public getters,
            // it reads and writes the field without CheckLoad and without change notification.
            get { return nHasReturn; }
            set {nHasReturn = value; }
        }
        public bool HasReturn
        {
            get 
            {
                CheckLoad(); 
                // Only the value 1 counts as true. For example, 0, 2 or -1 all give false.
                // HasReturn has no setter, so the flag changes only through HasReturnFlag.
                return nHasReturn==1; 
            }

        }
        /// <summary>
        /// Признак информационного пакета, в котором был исправлена (отредактирована)
        /// </summary>
        [RSavedProperty("has_edit")]
        private decimal HasEditFlag
        {
            // Raw backing for HasEdit. Like HasReturnFlag, it bypasses CheckLoad and raises no
            // notification.
            get { return nHasEdit; }
            set { nHasEdit = value; }
        }
        public bool HasEdit
        {
            get {
                CheckLoad(); 
                // True only when the stored decimal equals exactly 1.
                return nHasEdit==1; 
            }
        }
        /// <summary>
        /// Минимальная дата расчёта
        /// </summary>
        [RSavedProperty("min_dset")]
        public DateTime? MinDateOfSettlement
        {
            get
            {
                CheckLoad();
                return this.dtMinSettlementDate;
            }
            set
            {
                this.dtMinSettlementDate = value;
                NotifyPropertyChanged("MinDateOfSettlement");
            }
        }
        /// <summary>
        /// Номер взаимных расчётов для точки обслуживания
        /// </summary>
        [RSavedProperty("j21nset", "p_nNSET")]
        public decimal? SettlementNumber
        {
            get
            {
                CheckLoad();
                return this.nSettlementNumber;
            }
            set
            {
                this.nSettlementNumber = value;
                NotifyPropertyChanged("SettlementNumber");
            }
        }
        /// <summary>
        /// Количество входящих платежей
        /// </summary>
        [RSavedProperty("j21icnt", "p_nICNT")]
        public decimal? CountOfIncomingPayment
        {
            get
            {
                CheckLoad();
                return this.nCountOfIncomingPayment;
            }
            set
            {
                this.nCountOfIncomingPayment = value;
                NotifyPropertyChanged("CountOfIncomingPayment");
            }
        }
        /// <summary>
        /// Количество исходящих платежей
        /// </summary>
        [RSavedProperty("j21ocnt", "p_nOCNT")]
        public decimal? CountOfOutgoingPayment
        {
            get
            {
                CheckLoad();
                return this.nCountOfOutgoingPayment;
            }
            set
            {
                this.nCountOfOutgoingPayment = value;
                NotifyPropertyChanged("CountOfOutgoingPayment");
            }
        }
        /// <summary>
        /// Сумма входящих платежей
        /// </summary>
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        [RSavedProperty("j21isum", "p_nISUM", "AmountInMinimalUnit")]
        public RSum IncomingPaymentSum
        {
            // Each RSum property maps two parts of the sum: its amount in minimal units to its own
            // column, and its currency ID to the shared j21acur/p_nACUR pair. All sums on one
            // position therefore go through a single currency column.
            get
            {
                CheckLoad();
                return this.objIncomingPaymentSum;
            }
            set
            {
                this.objIncomingPaymentSum = value;
                NotifyPropertyChanged("IncomingPaymentSum");
            }
        }
        /// <summary>
        /// Сумма исходящих платежей
        /// </summary>
        [RSavedProperty("j21osum", "p_nOSUM", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        public RSum OutgoingPaymentSum
        {
            // The attribute order here is the reverse of IncomingPaymentSum's, but both properties
            // map the same currency pair and their own amount column.
            get
            {
                CheckLoad();
                return this.objOutgoingPaymentSum;
            }
            set
            {
                this.objOutgoingPaymentSum = value;
                NotifyPropertyChanged("OutgoingPaymentSum");
            }
        }
        /// <summary>
        /// Сумма входящего вознаграждения
        /// </summary>
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        [RSavedProperty("j21icfe", "p_nICFE", "AmountInMinimalUnit")]
        public RSum IncomingClientFeeSum
        {
            get
            {
                CheckLoad();
                return this.objIncomingClientFeeSum;
            }
            set
            {
                this.objIncomingClientFeeSum = value;
                NotifyPropertyChanged("IncomingClientFeeSum");
            }
        }
        /// <summary>
        /// Сумма исходящего вознаграждения
        /// </summary>
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        [RSavedProperty("j21ocfe", "p_nOCFE", "AmountInMinimalUnit")]
        public RSum OutgoingClientFeeSum
        {
            get
            {
                CheckLoad();
                return this.objOutgoingClientFeeSum;
            }
            set
            {
                this.objOutgoingClientFeeSum = value;
                NotifyPropertyChanged("OutgoingClientFeeSum");
            }
        }
        /// <summary>
        /// Сумма входящего вознаграждения агента
        /// </summary>
        [RSavedProperty("j21iafe", "p_nIAFE", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        public RSum IncomingAgentRewardSum
        {
            get
            {
                CheckLoad();
                return this.objIncomingAgentRewardSum;
            }
            set
            {
                this.objIncomingAgentRewardSum = value;
                NotifyPropertyChanged("IncomingAgentRewardSum");
            }
        }
        /// <summary>
        /// Сумма исходящего вознаграждения агента
        /// </summary>
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        [RSavedProperty("j21oafe", "p_nOAFE", "AmountInMinimalUnit")]
        public RSum OutgoingAgentRewardSum
        {
            get
            {
                CheckLoad();
                return this.objOutgoingAgentRewardSum;
            }
            set
            {
                this.objOutgoingAgentRewardSum = value;
                NotifyPropertyChanged("OutgoingAgentRewardSum");
            }
        }
        /// <summary>
        /// Сумма входящей комиссии агента
        /// </summary>
        [RSavedProperty("j21inet", "p_nINET", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        public RSum IncomingAgentSum
        {
            get
            {
                CheckLoad();
                return this.objIncomingAgentSum;
            }
            set
            {
                this.objIncomingAgentSum = value;
                NotifyPropertyChanged("IncomingAgentSum");
            }
        }
        /// <summary>
        /// Сумма исходящей комиссии агента
        /// </summary>
        [RSavedProperty("j21onet", "p_nONET", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        public RSum OutgoingAgentSum
        {
            get
            {
                CheckLoad();
                return this.objOutgoingAgentSum;
            }
            set
            {
                this.objOutgoingAgentSum = value;
                NotifyPropertyChanged("OutgoingAgentSum");
            }
        }

        /// <summary>
        /// Общая сумма комиссии агента
        /// </summary>
        [RSavedProperty("j21snet", "p_nSNET", "AmountInMinimalUnit")]
        [RSavedProperty("j21acur", "p_nACUR", "Currency.ID")]
        public RSum AgentSum
        {
            // Total agent sum, mapped like the other sums to its own amount column (j21snet) and
            // the shared currency pair. The getter returns the stored RSum as is; the class
            // computes no total from the incoming and outgoing sums.
            get
            {
                CheckLoad();
                return this.objAgentSum;
            }
            set
            {
                this.objAgentSum = value;
                NotifyPropertyChanged("AgentSum");
            }
        }
        /// <summary>
        /// Способ доставки
        /// </summary>
        [RSavedProperty("j21soid", "p_nSOID")]
        private decimal? SOUD
        {
            // Raw delivery mode ID, the value DeliveryMode resolves. It is private, so code
            // outside the class reaches it only through DeliveryMode.
            get{
                CheckLoad();
                return this.nSOUD;}
            set
            {
                // Raises notifications for both SOUD and DeliveryMode, because a new ID changes
                // what the DeliveryMode getter resolves.
                this.nSOUD=value;
                   NotifyPropertyChanged("SOUD");
                NotifyPropertyChanged("DeliveryMode");

            }
        }
        public RStandardCollectionItem DeliveryMode
        {
            get
            {
                CheckLoad();
                // A null ID returns null without a lookup. Otherwise the decimal is converted to
                // int and looked up in the DeliveryMode standard collection. For example, SOUD = 3
                // calls FindByID(3), and whatever FindByID returns for an unknown ID is passed
                // through.
                if (SOUD != null)
                    return RStandardCollectionPull.GetStandardCollection
                        (RStandardCollectionTypes.DeliveryMode).FindByID(Convert.ToInt32(SOUD.Value));
                else
                    return null;
            }
            set
            {
                // Setting a non-null item stores its ID. Setting null stores 0, not null, so a
                // later read calls FindByID(0) instead of returning null.
                if (value != null)
                    SOUD = value.ID;
                else SOUD = 0;
                // The SOUD setter has already raised both notifications, so listeners receive each
                // of these two names twice for one assignment to DeliveryMode.
                NotifyPropertyChanged("SOUD");
                NotifyPropertyChanged("DeliveryMode");
            }
        }
  
        /// <summary>
        /// Идентификатор элемента доставки
        /// </summary>
        [RSavedProperty("j21fsid", "p_nFSID")]
        public decimal? DeliveryItemID
        {
            // Plain stored ID with no lookup. Unlike DeliveryMode, it stays null when unset.
            get
            {
                CheckLoad();
                return this.nDeliveryItemID;
            }
            set
            {
                this.nDeliveryItemID = value;
                NotifyPropertyChanged("DeliveryItemID");
            }
        }
        /// <summary>
        /// Тип объекта ВР
        /// </summary>
        [RSavedProperty("j21type", "p_nTYPE")]
        private decimal TYPE
        {
            get
            {
                // Raw position type number behind SettlementPositionType. It is never null and
                // starts at 0.
                CheckLoad();
                return this.nSettlementPositionType;
            }
            set
            {
                this.nSettlementPositionType = value;
                NotifyPropertyChanged("TYPE");
            }
        }
        /// <summary>
        /// Тип объекта ВР
        /// </summary>
        public RStandardCollectionItem SettlementPositionType
        {
            get
            {
                CheckLoad();
                // Convert.ToInt32 on a decimal rounds to the nearest integer, with halves going to
                // the even one. For example, TYPE = 2.5 looks up ID 2 and 3.5 looks up ID 4; whole
                // values are passed unchanged.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MutualSettlementType)
                    .FindByID(Convert.ToInt32(TYPE));
            }
            set
            {
              
                // There is no null check here, so assigning null throws NullReferenceException at
                // value.ID. DeliveryMode, by contrast, maps null to 0.
                TYPE = value.ID;
                // The TYPE setter has already raised "TYPE", so that name is raised twice per
                // assignment, followed by "SettlementPositionType".
                NotifyPropertyChanged("TYPE");
                NotifyPropertyChanged("SettlementPositionType");
            }
        }
        /// <summary>
        /// Идентификатор операции разнесения
        /// </summary>
        [RSavedProperty("opid")]
        private decimal? СreateByOperationID
        {
            // The name's first letter is the Cyrillic С, not the Latin C, and CreateByOperation
            // uses the same character. A Latin spelling would be a different identifier. This
            // getter skips CheckLoad.
            get { return createByOperationID; }
            set
            {
                createByOperationID = value;
                // Notifies observers of CreateByOperation, because the ID drives that property. It
                // does not clear the cached createByOperation, so a different ID is fetched only
                // while the cache is null.
                NotifyPropertyChanged<IBankOperation>(() => CreateByOperation);
            }
        }
        /// <summary>
        /// Операция разнесения
        /// </summary>
        public IBankOperation CreateByOperation
        {
            get
            {
                CheckLoad();
                // The operation is fetched only when nothing is cached and an ID exists. If both
                // are null, null is returned. The explicit cast to long drops any fraction (for
                // example, 12.9 becomes 12) and throws OverflowException for values outside the
                // long range.
                if (createByOperation == null && СreateByOperationID != null)
                    createByOperation = QUARATOR.BankOperation.RBankOperation.GetOperation((long)СreateByOperationID.Value);
                return createByOperation;
            }
            set
            {
                // Assigning an operation replaces the cache but leaves createByOperationID
                // unchanged, so the object and the stored ID can refer to different operations.
                // Assigning null makes the next read fetch again by the stored ID.
                createByOperation = value;
                NotifyPropertyChanged<IBankOperation>(() => CreateByOperation);
            }
        }
        #endregion
    }
}
