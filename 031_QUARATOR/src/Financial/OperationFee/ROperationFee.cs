/*
 * Represents an operation tariff loaded by "RFEE.Fee_C39_GetCRS" with its ID passed as p_nMFGR. It
 * holds the operation document id, fee type id, actuality date, department flag, last editor id
 * and owner id. Getters call CheckLoad first. TypicalOperationDocument, FeeTypes, FeeType and
 * UsedDeparment are built lazily from the stored ids and then cached. Setters of object-valued
 * properties raise change notification and, where there is a matching id field, write that id
 * back. XML export and import go through ROperationFeeXML: GetXML returns server-built XML text,
 * and SaveFromXML sends a node and returns the p_nMFGR value the service reports.
 */
namespace QUARATOR.Financial.OperationFee
{
    using System;
    using System.Linq;
    using QUARATOR.Business;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Financial;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Financial.OperationFee.Services;
    
    /// <summary>
    /// Тариф операции
    /// </summary>
    [QUARATOR.Common.RLoadProcedureAttribute("RFEE.Fee_C39_GetCRS", AutoAddErrorParam=false)]
    [QUARATOR.Common.RSavedProcedureAttribute("RFEE.Empty", CallLoad=false, ThisOnly=true)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("NAME", "", "Name")]
    [QUARATOR.Common.RDeleteProcedureAttribute("RFEE.Empty", AutoAddErrorParam=true)]
    [QUARATOR.Common.RSavedClassPropertyAttribute("p_nMFGR", "p_nMFGR", "ID", LoadOraType=QUARATOR.Common.DbParameterType.Int64, LoadDirection=System.Data.ParameterDirection.Input, SavedOraType=QUARATOR.Common.DbParameterType.Int64, SavedDirection=System.Data.ParameterDirection.InputOutput)]
    public class ROperationFee : QUARATOR.Common.ROverloadedOnServerObject
    {
        
        private System.Nullable<decimal> nIDTP;
        
        private System.Nullable<decimal> nFETC;
        
        /// <summary>
        /// Cache for TypicalOperationDocument, filled from IDTP on first read or by the setter.
        /// </summary>
        private QUARATOR.Business.Financial.ITypicalOperationDocument typicalOperationDocument;
        
        /// <summary>
        /// Cached fee type list. The TypicalOperationDocument setter sets it to null, so the next
        /// read rebuilds it for the new IDTP.
        /// </summary>
        private QUARATOR.Collection.RUserCollection feeTypes;
        
        /// <summary>
        /// Cached FeeType selection, filled from FETC on first read. It is not cleared when
        /// feeTypes is rebuilt.
        /// </summary>
        private QUARATOR.Collection.IStandardCollectionItem feeType;
        
        private System.Nullable<System.DateTime> actualDate;
        
        private System.Nullable<decimal> nOTYP;
        
        private System.Nullable<decimal> nLEUR;
        
        private QUARATOR.Business.BankTopology.RUser lastEditUser;
        
        private System.Nullable<System.DateTime> lastEditDate;
        
        private QUARATOR.Business.BankTopology.RDepartmentCollection usedDeparment;
        
        private System.Nullable<decimal> nOWID;
        
        /// <summary>
        /// Конструктор объекта 
        /// </summary>
        public ROperationFee()
        {
        }
        
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        public ROperationFee(decimal iD) : 
                base(iD)
        {
        }
        
        /// <summary>
        /// Конструктор объекта
        /// </summary>
        public ROperationFee(bool isNew) : 
                base(isNew)
        {
        }
        
        /// <summary>
        /// ID операционного документа
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39IDTP", "p_nIDTP")]
        private System.Nullable<decimal> IDTP
        {
            get
            {
                this.CheckLoad();
                return this.nIDTP;
            }
            set
            {
                this.nIDTP = value;
            }
        }
        
        /// <summary>
        /// ID Настроек тарифа операции - FETC
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39FETC", "p_nFETC")]
        private System.Nullable<decimal> FETC
        {
            get
            {
                this.CheckLoad();
                return this.nFETC;
            }
            set
            {
                this.nFETC = value;
            }
        }
        
        /// <summary>
        /// Операционный документ
        /// </summary>
        public QUARATOR.Business.Financial.ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                this.CheckLoad();
                if ((this.typicalOperationDocument == null))
                {
                    if (this.IDTP.HasValue)
                    {
                        // The factory is asked for an ITypicalOperationDocument by id. The "as"
                        // cast yields null for any other result, which leaves the cache null so
                        // the lookup repeats on the next read.
                        this.typicalOperationDocument = (QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(this.IDTP.Value, typeof(QUARATOR.Business.Financial.ITypicalOperationDocument)) as QUARATOR.Business.Financial.ITypicalOperationDocument);
                    }
                }
                return this.typicalOperationDocument;
            }
            set
            {
                this.typicalOperationDocument = value;
                this.RaisePropertyChanged(() => this.TypicalOperationDocument);
                this.IDTP = ((this.typicalOperationDocument == null) ? ((System.Nullable<decimal>)(null)) : this.typicalOperationDocument.ID);
                // Clearing the cached list makes FeeTypes rebuild with the IDTP written just
                // above. The following notification tells listeners to read FeeTypes again.
                this.feeTypes = null;
                this.RaisePropertyChanged(() => this.FeeTypes);
            }
        }
        
        /// <summary>
        /// Виды тарифов
        /// </summary>
        public QUARATOR.Collection.RUserCollection FeeTypes
        {
            get
            {
                this.CheckLoad();
                if ((this.feeTypes == null))
                {
                    // The base list is the RFEE_FeeType user collection. Operation-specific items
                    // are appended only when an operation document id is set.
                    this.feeTypes = (QUARATOR.Collection.RUserCollectionPull.GetUserCollection(QUARATOR.Collection.RUserCollectionTypes.RFEE_FeeType) as QUARATOR.Collection.RUserCollection);
                    if (this.IDTP.HasValue)
                    {
                        QUARATOR.Collection.RStandardCollection coll = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.RFEE_OPERATION_LIST);
                        // Items are matched by comparing StringID with the string form of IDTP.
                        // For example, IDTP 1234 matches items whose StringID is "1234". ToList
                        // materialises the matches before AddRange adds them.
                        var addColl = coll.Where((a) => (a.StringID == this.IDTP.ToString())).ToList();
                        this.feeTypes.AddRange(addColl);
                    }
                }
                return this.feeTypes;
            }
        }
        
        /// <summary>
        /// Вид тарифа
        /// </summary>
        public QUARATOR.Collection.IStandardCollectionItem FeeType
        {
            get
            {
                this.CheckLoad();
                if ((this.feeType == null))
                {
                    if (this.FETC.HasValue)
                    {
                        // FETC is truncated to int for FindByID. The search runs over FeeTypes, so
                        // the result also depends on the current IDTP.
                        this.feeType = this.FeeTypes.FindByID(((int)(this.FETC.Value)));
                    }
                }
                return this.feeType;
            }
            set
            {
                this.feeType = value;
                this.RaisePropertyChanged(() => this.FeeType);
                // The selected item's int ID is stored as decimal, and assigning null clears FETC.
                this.FETC = ((this.feeType == null) ? ((System.Nullable<decimal>)(null)) : ((decimal)(this.feeType.ID)));
            }
        }
        
        /// <summary>
        /// Дата актуальности Тарифа
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39ACTD", "p_dACTD")]
        public System.Nullable<System.DateTime> ActualDate
        {
            get
            {
                this.CheckLoad();
                return this.actualDate;
            }
            set
            {
                this.actualDate = value;
                this.RaisePropertyChanged(() => this.ActualDate);
            }
        }
        
        /// <summary>
        /// Графа C39OTYP - признак подразделения для пользовательских тарифов - КБ
        /// или подразделения наступления
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39OTYP", "p_nOTYP")]
        private System.Nullable<decimal> OTYP
        {
            get
            {
                this.CheckLoad();
                return this.nOTYP;
            }
            set
            {
                this.nOTYP = value;
            }
        }
        
        /// <summary>
        /// IsDefaultForOperationDocument
        /// </summary>
        public bool IsDefaultForOperationDocument
        {
            get
            {
                this.CheckLoad();
                // Only a code of exactly 200 counts as default. A null value or any other code,
                // such as 101, gives false.
                return (this.nOTYP == ((decimal)(200)));
            }
            set
            {
                // Setting true writes 200 and false writes 101. After any set, OTYP is non-null
                // and any other loaded code is replaced.
                this.nOTYP = ((decimal)(value ? 200 : 101));
                this.RaisePropertyChanged(() => this.IsDefaultForOperationDocument);
            }
        }
        
        /// <summary>
        /// ID пользователя, последним изменившего запись
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39LEUR", "p_nLEUR")]
        private System.Nullable<decimal> LEUR
        {
            get
            {
                this.CheckLoad();
                return this.nLEUR;
            }
            set
            {
                this.nLEUR = value;
            }
        }
        
        /// <summary>
        /// Пользователь, указавший последнее изменение
        /// </summary>
        public QUARATOR.Business.BankTopology.RUser LastEditUser
        {
            get
            {
                this.CheckLoad();
                // Nothing in this class fills lastEditUser from LEUR; only the setter assigns it,
                // and the setter also writes LEUR.
                return this.lastEditUser;
            }
            set
            {
                this.lastEditUser = value;
                this.RaisePropertyChanged(() => this.LastEditUser);
                this.LEUR = ((this.lastEditUser == null) ? ((System.Nullable<decimal>)(null)) : this.lastEditUser.ID);
            }
        }
        
        /// <summary>
        /// Дата последней редактирования данных Тарифа
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39LEDT", "p_dLEDT")]
        public System.Nullable<System.DateTime> LastEditDate
        {
            get
            {
                this.CheckLoad();
                return this.lastEditDate;
            }
            set
            {
                this.lastEditDate = value;
                this.RaisePropertyChanged(() => this.LastEditDate);
            }
        }
        
        /// <summary>
        /// OWID
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39OWID", "p_nOWID")]
        private System.Nullable<decimal> OWID
        {
            get
            {
                this.CheckLoad();
                return this.nOWID;
            }
            set
            {
                this.nOWID = value;
            }
        }
        
        /// <summary>
        /// Используемые подразделения для определения стоимости Тарифа в зависимости от 
        /// условий операции
        /// </summary>
        public QUARATOR.Business.BankTopology.RDepartmentCollection UsedDeparment
        {
            get
            {
                this.CheckLoad();
                if ((this.usedDeparment == null))
                {
                    this.usedDeparment = new QUARATOR.Business.BankTopology.RDepartmentCollection();
                    // Only a tariff with a positive ID queries its departments. Otherwise the
                    // empty collection is cached and returned on later reads of this instance.
                    if ((this.ID > ((decimal)(0))))
                    {
                        ROperationFeeUsedDeparments services = new ROperationFeeUsedDeparments(this);
                        services.Load();
                        foreach (ROperationFeeUsedDeparment item in services)
                        {
                            // An OWID of 0 maps to the shared placeholder department. Any other id
                            // is resolved through the factory, and a failed cast to IDepartment
                            // adds null.
                            if ((item.OWID == ((decimal)(0))))
                            {
                                this.usedDeparment.Add(QUARATOR.Financial.OperationFee.Services.ROperationFeeUsedDeparment.EmptyDepartment);
                            }
                            else
                            {
                                QUARATOR.Business.BankTopology.IDepartment dep = (QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(item.OWID, typeof(QUARATOR.Business.BankTopology.IDepartment)) as QUARATOR.Business.BankTopology.IDepartment);
                                this.usedDeparment.Add(dep);
                            }
                        }
                    }
                }
                return this.usedDeparment;
            }
        }
        
        protected override string GetXML()
        {
            ROperationFeeXML service = new ROperationFeeXML(this);
            // Builds the XML on the server from this tariff's ID, using a provider from the pool.
            return service.GetXMLClobContent();
        }
        
        protected override decimal SaveFromXML(QUARATOR.Common.IRSaveProvider pConnection, System.Xml.XmlNode loadedFromXMLDocument)
        {
            QUARATOR.Financial.OperationFee.Services.ROperationFeeXML service = new QUARATOR.Financial.OperationFee.Services.ROperationFeeXML(this);
            // An error reported by the service is thrown as RGeneralException. Otherwise the
            // returned value is the p_nMFGR output.
            return service.SaveFromXML(loadedFromXMLDocument, pConnection);
        }
    }
}
