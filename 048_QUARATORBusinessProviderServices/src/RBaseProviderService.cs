/*
 * Business object for one provision of a provider service: the payment, client and agent fees,
 * settlement data, the source document and a possible cancellation. Class and property attributes
 * tie its values to j20 columns and p_ parameters of the PROVIDER_PAYMENT load, save and delete
 * procedures; ID is sent input-output on save. Almost every getter calls CheckLoad first, so
 * reading a value loads the object on demand. Reference properties are then filled by StdGet, the
 * business object factory or a standard collection, but only while their field is still null.
 * Setters store the value and raise NotifyPropertyChanged.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.ProviderServices.Service;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.External_System;

namespace QUARATOR.Business.ProviderServices
{
    /// <summary>
    /// Базовый класс предоставления услуги.
    /// </summary>
    [RSavedClassProperty("j20obtp", "p_nOBTP", "TypeID")]
    [RSavedClassProperty("j20exid", "p_sEXID", "Name", SavedOraType = DbParameterType.Text, SavedDirection = ParameterDirection.InputOutput, SavedSize = 128)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("j20stat", "", "ApplicationStateID")]
    [RDeleteProcedure("PROVIDER_PAYMENT.RemoveProviderService")]
    [RSavedProcedure("PROVIDER_PAYMENT.SAVE_PROVIDER_PAYMENT", CallLoad = false)]
    [RLoadProcedure("PROVIDER_PAYMENT.GetProviderServiceCRS", AutoAddErrorParam = false)]
    public class RBaseProviderService : RBusinessObject
    {
        private RAnyService objTypicalService;
        private RPointOfService objAgent;
        private RPointOfService objPointOfService;
        private ISum objPaymentSum;
        private ISum objClientFeeSum;
        private ISum objAgentFeeSum;
        private ISum objSettlementSum;
        /// <summary>
        /// Database ID of the source document. It is wrapped by the virtual SourceDocID, which a
        /// derived class replaces with its own source.
        /// </summary>
        private decimal nSourceDocID;
        private long nSourceDocTypeID;
        /// <summary>
        /// Persisted as an int through the private DBCR property, column j20dbcr.
        /// </summary>
        private PayDirection enumPayDirection;
        private DateTime dtReg;
        private DateTime? dtOperDateOfRegistration;
        /// <summary>
        /// Raw agreement ID loaded from j20agre. SettlementAgree resolves it into an RLegalAgree on
        /// first read.
        /// </summary>
        private decimal? nAgreeId;
        private RLegalAgree objSettlementAgree;
        private RCurrency objSupposedSettlementCurrency;
        private DateTime? dtSettlement;
        private decimal? nSettlementId;
        private decimal? nCourse;
        private decimal? nSEID;
        private decimal? nSettlementDocId;
        private RBaseProviderService objLinkedProviderService;
        /// <summary>
        /// Raw cancellation code from j20rcan. ReasonOfCancellation turns it into a standard
        /// collection item.
        /// </summary>
        private decimal? nReasonOfCancellationCode;
        private RStandardCollectionItem objReasonOfCancellation;
        private decimal? nFundamentalDocumentID;
        /// <summary>
        /// Set only through the private setter. ServiceName returns an empty string while this is
        /// null.
        /// </summary>
        private string sServiceName;

        /// <summary>
        /// Takes a save provider from the pool and runs the lookup service with the source document
        /// ID and provider service type. Returns the object the service resolves, or null when the
        /// service's p_nOBID output has no value. The using block disposes the provider even if
        /// Execute throws.
        /// </summary>
        public static RBaseProviderService GetProviderServiceBySourceDocID(decimal p_nSourceDocID, decimal p_nProviderServiceTypeID)
        {
            RBaseProviderService objPPToReturn = null;
            using (IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var objService = new RProviderServiceGetBySourceDocIdService(p_nSourceDocID, p_nProviderServiceTypeID);
                // Execute must run before ProviderService is read, because that property depends
                // on the p_nOBID output this call fills.
                objService.Execute(objProvider);
                objPPToReturn = objService.ProviderService;
            }
            return objPPToReturn;
        }

        #region Constructors
        public RBaseProviderService(decimal p_nID, string p_sName)
            : base(p_nID, p_sName)
        {
            this.Initialization();
        }

        public RBaseProviderService(decimal p_nID, long p_nType)
            : base(p_nID, p_nType, string.Empty)
        {
            this.Initialization();
        }

        public RBaseProviderService(decimal p_nID)
            : base(p_nID)
        {
            this.Initialization();
        }

        /// <summary>
        /// Equivalent to passing false for bNew.
        /// </summary>
        public RBaseProviderService()
            : base(false)
        {
            this.Initialization();
        }

        public RBaseProviderService(bool bNew)
            : base(bNew)
        {
            this.Initialization();
        }
        #endregion

        /// <summary>
        /// Called last by each constructor, so Name is an empty string once construction ends.
        /// </summary>
        private void Initialization()
        {
            this.Name = string.Empty;
        }

        /// <summary>
        /// Услуга сервиса
        /// </summary>
        [RSavedProperty("j20serv", "p_nSERV", "ID")]
        public RAnyService TypicalService
        {
            get
            {
                // CheckLoad runs first. StdGet is asked for the object only while the field is
                // null; once set, the cached reference is returned on later reads without another
                // lookup.
                this.CheckLoad();
                if (this.objTypicalService == null)
                    this.objTypicalService = (RAnyService)StdGet(this.objTypicalService, "TypicalService");
                return this.objTypicalService;
            }
            set
            {
                this.objTypicalService = value;
                NotifyPropertyChanged("TypicalService");
            }
        }

        /// <summary>
        /// Точка обслуживания ПС
        /// </summary>
        [RSavedProperty("j20agnt", "p_nAGNT", "ID")]
        public RPointOfService Agent
        {
            get
            {
                // Same lazy pattern as TypicalService, applied to the agent's point of service.
                this.CheckLoad();
                if (this.objAgent == null)
                    this.objAgent = (RPointOfService)StdGet(this.objAgent, "Agent");
                return this.objAgent;
            }
            set
            {
                this.objAgent = value;
                NotifyPropertyChanged("Agent");
            }
        }

        /// <summary>
        /// Пункт обслуживания клиента
        /// </summary>
        [RSavedProperty("j20apnt", "p_nAPNT", "ID")]
        public RPointOfService PointOfService
        {
            get
            {
                this.CheckLoad();
                if (this.objPointOfService == null)
                    this.objPointOfService = (RPointOfService)StdGet(this.objPointOfService, "PointOfService");
                return this.objPointOfService;
            }
            set
            {
                this.objPointOfService = value;
                NotifyPropertyChanged("PointOfService");
            }
        }

        /// <summary>
        /// Сумма операции
        /// </summary>
        [RSavedProperty("j20ssum", "p_nSSUM", "AmountInMinimalUnit")]
        [RSavedProperty("j20scur", "p_nSCUR", "Currency.ID")]
        public ISum PaymentSum
        {
            // No lazy lookup here: the getter returns whatever loading or a setter placed in the
            // field, which may be null. The sum is saved as an amount in minimal units plus a
            // currency ID.
            get
            {
                this.CheckLoad();
                return this.objPaymentSum;
            }
            set
            {
                this.objPaymentSum = value;
                NotifyPropertyChanged("PaymentSum");
            }
        }

        /// <summary>
        /// Комиссия клиента
        /// </summary>
        [RSavedProperty("j20scur", "", "Currency.ID")]
        [RSavedProperty("j20cfee", "", "AmountInMinimalUnit")]
        public ISum ClientFeeSum
        {
            // The fee amount goes to j20cfee, but the currency maps to the same j20scur column as
            // PaymentSum, so both sums share one stored currency. AgentFeeSum does the same.
            get
            {
                this.CheckLoad();
                return this.objClientFeeSum;
            }
            set
            {
                this.objClientFeeSum = value;
                NotifyPropertyChanged("ClientFeeSum");
            }
        }

        /// <summary>
        /// Комиссия агента
        /// </summary>
        [RSavedProperty("j20scur", "", "Currency.ID")]
        [RSavedProperty("j20afee", "", "AmountInMinimalUnit")]
        public ISum AgentFeeSum
        {
            get
            {
                this.CheckLoad();
                return this.objAgentFeeSum;
            }
            set
            {
                this.objAgentFeeSum = value;
                NotifyPropertyChanged("AgentFeeSum");
            }
        }

        /// <summary>
        /// Сумма к оплате по договору
        /// </summary>
        [RSavedProperty("j20psum", "", "AmountInMinimalUnit")]
        [RSavedProperty("j20acur", "", "Currency.ID")]
        public ISum SettlementSum
        {
            // The settlement sum uses its own currency column, j20acur, unlike the payment and fee
            // sums.
            get
            {
                this.CheckLoad();
                return this.objSettlementSum;
            }
            set
            {
                this.objSettlementSum = value;
                NotifyPropertyChanged("SettlementSum");
            }
        }

        /// <summary>
        /// ID документа-источника в БД (сообщение, запрос и т.д.)
        /// </summary>
        [RSavedProperty("j20sdoc", "p_nSDOC")]
        protected virtual decimal SourceDocID
        {
            // Virtual: RServiceMigomRemittance overrides it so that the value comes from its
            // remittance object instead of this field.
            get
            {
                this.CheckLoad();
                return this.nSourceDocID;
            }
            set
            {
                this.nSourceDocID = value;
                NotifyPropertyChanged("SourceDocID");
            }
        }

        /// <summary>
        /// Тип документа-источника в БД (сообщение, запрос и т.д.)
        /// </summary>
        [RSavedProperty("j20obtp", "")]
        protected virtual long SourceDocTypeID
        {
            get
            {
                this.CheckLoad();
                return this.nSourceDocTypeID;
            }
            set
            {
                this.nSourceDocTypeID = value;
                NotifyPropertyChanged(() => SourceDocTypeID);
            }
        }

        /// <summary>
        /// Private bridge for persistence: j20dbcr holds PayDirection as its underlying int.
        /// Casting back converts any stored int to PayDirection, even one that matches no named
        /// member.
        /// </summary>
        [RSavedProperty("j20dbcr", "")]
        private int DBCR
        {
            get
            {
                // Goes through the public property, so reading DBCR also triggers CheckLoad.
                return (int)PayDirection;
            }
            set
            {
                PayDirection = (PayDirection)value;
            }
        }

        /// <summary>
        /// Дебет\Кредит операции
        /// </summary>
        public PayDirection PayDirection
        {
            get
            {
                this.CheckLoad();
                return this.enumPayDirection;
            }
            set
            {
                this.enumPayDirection = value;
                NotifyPropertyChanged("PayDirection");
            }
        }

        /// <summary>
        /// Дата регистрации
        /// </summary>
        [RSavedProperty("j20dreg", "")]
        public DateTime DateOfRegistration
        {
            get
            {
                this.CheckLoad();
                return this.dtReg;
            }
            set
            {
                this.dtReg = value;
                NotifyPropertyChanged("DateOfRegistration");
            }
        }

        /// <summary>
        /// Банковская дата совершения операции
        /// </summary>
        [RSavedProperty("j20dfin", "")]
        public DateTime? OperDateOfRegistration
        {
            get
            {
                this.CheckLoad();
                return this.dtOperDateOfRegistration;
            }
            set
            {
                this.dtOperDateOfRegistration = value;
                NotifyPropertyChanged("OperDateOfRegistration");
            }
        }

        /// <summary>
        /// Договор взаиморасчетов
        /// </summary>
        [RSavedProperty("j20agre", "")]
        private decimal? AgreeId
        {
            // Private: persisted as j20agre and exposed to callers only through SettlementAgree.
            get
            {
                this.CheckLoad();
                return this.nAgreeId;
            }
            set
            {
                this.nAgreeId = value;
                NotifyPropertyChanged("AgreeId");
            }
        }

        public RLegalAgree SettlementAgree
        {
            get
            {
                // Resolves the agreement through the factory only when none is cached and an
                // agreement ID is present, reading nAgreeId after CheckLoad. Assigning through the
                // setter raises a SettlementAgree change notification on this first read. The
                // as-cast yields null if the factory returns another type, and then the lookup
                // repeats on the next read.
                this.CheckLoad();
                if (this.objSettlementAgree == null && this.nAgreeId.HasValue)
                    this.SettlementAgree = RBusinessObjectFactory.Current.GetObject(this.nAgreeId.Value, typeof(RLegalAgree)) as RLegalAgree;
                return this.objSettlementAgree;
            }
            set
            {
                this.objSettlementAgree = value;
                NotifyPropertyChanged("SettlementAgree");
            }
        }

        /// <summary>
        /// Предположительная валюта взаиморасчетов
        /// </summary>
        [RSavedProperty("j20pcur", "p_nPCUR", "ID")]
        public RCurrency SupposedSettlementCurrency
        {
            get
            {
                this.CheckLoad();
                return this.objSupposedSettlementCurrency;
            }
            set
            {
                this.objSupposedSettlementCurrency = value;
                NotifyPropertyChanged("SupposedSettlementCurrency");
            }
        }

        /// <summary>
        /// Дата взаиморасчетов
        /// </summary>
        [RSavedProperty("j20dset", "")]
        public DateTime? SettlementDate
        {
            get
            {
                this.CheckLoad();
                return this.dtSettlement;
            }
            set
            {
                this.dtSettlement = value;
                NotifyPropertyChanged("SettlementDate");
            }
        }

        /// <summary>
        /// Номер взаиморасчетов
        /// </summary>
        [RSavedProperty("j20nset", "")]
        public decimal? SettlementId
        {
            get
            {
                this.CheckLoad();
                return this.nSettlementId;
            }
            set
            {
                this.nSettlementId = value;
                NotifyPropertyChanged("SettlementId");
            }
        }

        /// <summary>
        /// Курс взаиморасчетов
        /// </summary>
        [RSavedProperty("j20curs", "")]
        public decimal? Course
        {
            get
            {
                this.CheckLoad();
                return this.nCourse;
            }
            set
            {
                this.nCourse = value;
                NotifyPropertyChanged("Course");
            }
        }

        /// <summary>
        /// ID платёжного поручения операции (если есть). 
        /// </summary>
        [RSavedProperty("j20ssid", "")]
        protected virtual decimal? OperDocId
        {
            get
            {
                this.CheckLoad();
                return this.nSEID;
            }
            set
            {
                this.nSEID = value;
                NotifyPropertyChanged("OperDocId");
            }
        }

        /// <summary>
        /// ID платёжного поручения по взаиморасчетам (если есть) 
        /// </summary>
        [RSavedProperty("j20psid", "")]
        protected virtual decimal? SettlementDocId
        {
            get
            {
                this.CheckLoad();
                return this.nSettlementDocId;
            }
            set
            {
                this.nSettlementDocId = value;
                NotifyPropertyChanged("SettlementDocId");
            }
        }

        /// <summary>
        /// Связанная услуга предоставления сервиса
        /// </summary>
        [RSavedProperty("j20link", "", "ID")]
        public RBaseProviderService LinkedProviderService
        {
            get
            {
                // Same lazy pattern as TypicalService. The linked record is itself an
                // RBaseProviderService.
                this.CheckLoad();
                if (this.objLinkedProviderService == null)
                    this.objLinkedProviderService = (RBaseProviderService)StdGet(this.objLinkedProviderService, "LinkedProviderService");
                return this.objLinkedProviderService;
            }
            set
            {
                this.objLinkedProviderService = value;
                NotifyPropertyChanged("LinkedProviderService");
            }
        }

        /// <summary>
        /// Private code column; ReasonOfCancellation exposes it to callers as a collection item.
        /// </summary>
        [RSavedProperty("j20rcan", "")]
        private decimal? ReasonOfCancellationCode
        {
            get
            {
                this.CheckLoad();
                return this.nReasonOfCancellationCode;
            }
            set
            {
                this.nReasonOfCancellationCode = value;
                NotifyPropertyChanged("ReasonOfCancellationCode");
            }
        }

        /// <summary>
        /// Признак отзыва операции
        /// </summary>
        public RStandardCollectionItem ReasonOfCancellation
        {
            get
            {
                // Looks the code up in the ReasonsOfCancellation standard collection only while no
                // item is cached. Convert.ToInt32 rounds a fractional code to the nearest even
                // integer (2.5 becomes 2). With no code, the getter returns whatever item a setter
                // stored, or null.
                this.CheckLoad();
                if (this.ReasonOfCancellationCode.HasValue && this.objReasonOfCancellation == null)
                    this.objReasonOfCancellation = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ReasonsOfCancellation).FindByID(Convert.ToInt32(ReasonOfCancellationCode));
                return this.objReasonOfCancellation;
            }
            set
            {
                this.objReasonOfCancellation = value;
                NotifyPropertyChanged("ReasonOfCancellation");
            }
        }

        /// <summary>
        /// Идентификатор основополагающего документа сообщения об отзыве перевода.
        /// </summary>
        [RSavedProperty("j20frid", "p_nSEID")]
        public decimal? FundamentalDocumentID
        {
            get
            {
                this.CheckLoad();
                return this.nFundamentalDocumentID;
            }
            set
            {
                this.nFundamentalDocumentID = value;
                NotifyPropertyChanged("FundamentalDocumentID");
            }
        }

        [RSavedProperty("ServiceName", "")]
        public string ServiceName
        {
            get
            {
                // Null is replaced by an empty string and cached, so callers never receive null.
                this.CheckLoad();
                if (this.sServiceName == null)
                    this.sServiceName = string.Empty;
                return this.sServiceName;
            }
            private set
            {
                this.sServiceName = value;
                NotifyPropertyChanged("ServiceName");
            }
        }
    }
}
