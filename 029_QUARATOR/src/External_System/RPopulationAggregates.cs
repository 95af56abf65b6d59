/*
 * Maps external-system directory data (analytic indications, their values and address levels) onto
 * persistent objects whose load, save and delete run through the database procedures named in
 * their attributes. RProviderAnaliticalIndicationValue rows are the shared store. An external
 * identity-document type is saved as one value row per corresponding client document type, all
 * sharing the type's ID as Value, and is rebuilt on load by grouping those rows by Value.
 * RExternalIdentDocTypeReference owns a lazily loaded RExternalClientIdentDocTypeCollection.
 * Saving the reference saves that collection, which first deletes every value row of the reference
 * and then writes its items anew. Query collections expose private properties marked
 * RServicePropertyAttribute with procedure parameter names, so the public properties they read
 * (Country, ProviderAnaliticalIndication) must be set before such a load.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using System.Collections.ObjectModel;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.External_System.Service;

namespace QUARATOR.External_System
{
    /// <summary>
    /// Named address-level item. Name is its only state; RPopulationAggregateCollection.Find
    /// compares it, and that collection sends it as the region, area or city filter.
    /// </summary>
    public class RPopulationAggregate : RBaseObject
    {
        private string sName;

        public RPopulationAggregate()
        {
            Initialization();
        }

        private void Initialization()
        {

        }

        [RSavedPropertyAttribute("Name")]
        public string Name
        {
            get { return sName; }
            set
            {
                sName = value;
            }
        }
    }

    /// <summary>
    /// Holds one address chain: a country taken from provider indication values plus four
    /// RPopulationAggregate levels. The level getters create an empty aggregate on first read, so
    /// Region, Area, City and Point never return null, even after null was assigned through a
    /// setter.
    /// </summary>
    public class RPopulationAggregateStructure : RBaseObject
    {
        private RProviderAnaliticalIndicationValue country;
        private RPopulationAggregate region;
        private RPopulationAggregate area;
        private RPopulationAggregate city;
        private RPopulationAggregate point;
        private bool isUnAddressed;

        public RPopulationAggregateStructure()
        {
        }

        public RProviderAnaliticalIndicationValue Country
        {
            get { return country; }
            set
            {
                country = value;
                NotifyPropertyChanged("Country");
            }
        }

        public RPopulationAggregate Region
        {
            get
            {
                if (region == null)
                {
                    region = new RPopulationAggregate();
                }
                return region;
            }
            set
            {
                region = value;
                NotifyPropertyChanged("Region");
            }
        }

        public RPopulationAggregate Area
        {
            get
            {
                if (area == null)
                {
                    area = new RPopulationAggregate();
                }
                return area;
            }
            set
            {
                area = value;
                NotifyPropertyChanged("Area");
            }
        }

        public RPopulationAggregate City
        {
            get
            {
                if (city == null)
                {
                    city = new RPopulationAggregate();
                }
                return city;
            }
            set
            {
                city = value;
                NotifyPropertyChanged("City");
            }
        }

        public RPopulationAggregate Point
        {
            get
            {
                if (point == null)
                {
                    point = new RPopulationAggregate();
                }
                return point;
            }
            set
            {
                point = value;
                NotifyPropertyChanged("Point");
            }
        }

        public bool IsUnAddressed
        {
            get { return isUnAddressed; }
            set
            {
                isUnAddressed = value;
                NotifyPropertyChanged("IsUnAddressed");
            }
        }

        /// <summary>
        /// Country and IsUnAddressed are assigned directly. Each level receives only the source's
        /// Name into this structure's own aggregate, so later changes to the source's level objects
        /// do not reach this copy. Reading the source's levels creates empty aggregates on the
        /// source where it had none. A null argument throws NullReferenceException.
        /// </summary>
        public void CloneFrom(RPopulationAggregateStructure from)
        {
            IsUnAddressed = from.IsUnAddressed;
            Country = from.Country;
            Region.Name = from.Region.Name;
            Area.Name = from.Area.Name;
            City.Name = from.City.Name;
            Point.Name = from.Point.Name;
        }
    }

    /// <summary>
    /// Analytic indication, loaded, saved and deleted through the procedures in the attributes. ID
    /// goes in as input on load and as InputOutput on save, and New is passed as p_nNew when
    /// saving.
    /// </summary>
    [RSavedClassPropertyAttribute("j15name", "p_sNAME", "Name")]
    [RSavedClassPropertyAttribute("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedProcedure("PROVIDER_SERVICES.Directory_SaveAnalyticIndicat", AutoAddErrorParam = false)]
    [RLoadProcedure("PROVIDER_SERVICES.Directory_GetAnalyticIndicat", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("", "p_nNew", "New")]
    [RDeleteProcedureAttribute("WEBSYNC.DELETE_J15", AutoAddErrorParam = false)]
    public class RProviderAnaliticalIndication : RObject, QUARATOR.Business.ExternalSystem.IProviderAnaliticalIndication
    {
        private string sDescription;
        private string sReference;
        private string sSystemName;

        public RProviderAnaliticalIndication(decimal id)
            : base(id)
        {
            Initialization();
        }

        public RProviderAnaliticalIndication()
        {
            Initialization();
        }

        private void Initialization()
        {

        }

        [RSavedProperty("j15comm", "p_sCOMM")]
        public string Description
        {
            // CheckLoad runs before each read of Description, Reference and SystemName, so reads
            // pass through the base class's load check. The setters only store the value and raise
            // change notification.
            get
            {
                CheckLoad();
                return sDescription;
            }
            set
            {
                sDescription = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        [RSavedProperty("j15reft", "p_sREFT")]
        public string Reference
        {
            get
            {
                CheckLoad();
                return sReference;
            }
            set
            {
                sReference = value;
                NotifyPropertyChanged(() => Reference);
            }
        }

        [RSavedProperty("j15sysn", "p_sSYSN")]
        public string SystemName
        {
            get
            {
                CheckLoad();
                return sSystemName;
            }
            set
            {
                sSystemName = value;
                NotifyPropertyChanged(() => SystemName);
            }
        }
    }

    /// <summary>
    /// One value row of an indication. RExternalClientIdentDocType stores each document-type
    /// mapping as such a row: Value holds the external type ID as text, RefValue holds the ID of a
    /// corresponding client document type, and Name holds the type name.
    /// </summary>
    [RLoadProcedureAttribute("PROVIDER_SERVICES.Directory_GetExtIndicatorValue", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("", "p_nNew", "New")]
    [RSavedProcedureAttribute("PROVIDER_SERVICES.Directory_SavExtIndicatorValue", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassPropertyAttribute("j16vals", "p_sVALS", "Name")]
    public class RProviderAnaliticalIndicationValue : RObject
    {
        private RProviderAnaliticalIndication objProviderAnaliticalIndication;
        private string sValue;
        private decimal? nRefValue;

        public RProviderAnaliticalIndicationValue(decimal id)
            : base(id)
        {
            Initialization();
        }

        public RProviderAnaliticalIndicationValue()
        {
            Initialization();
        }

        private void Initialization()
        {

        }

        /// <summary>
        /// Saved under j16mbid/p_nMBID using the referenced indication's ID, as the attribute's
        /// third argument names.
        /// </summary>
        [RSavedProperty("j16mbid", "p_nMBID", "ID")]
        public RProviderAnaliticalIndication ProviderAnaliticalIndication
        {
            get
            {
                CheckLoad();
                return objProviderAnaliticalIndication;
            }
            set
            {
                objProviderAnaliticalIndication = value;
                NotifyPropertyChanged("ProviderAnaliticalIndication");
            }
        }

        [RSavedProperty("j16valn", "p_sVALN")]
        public string Value
        {
            get
            {
                CheckLoad();
                return sValue;
            }
            set
            {
                sValue = value;
                NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Optional. Null means the row maps to no client document type; FindByID and the
        /// document-type loader skip such rows.
        /// </summary>
        [RSavedProperty("j16refn", "p_nREFN")]
        public decimal? RefValue
        {
            get
            {
                CheckLoad();
                return nRefValue;
            }
            set
            {
                nRefValue = value;
            }
        }
    }

    /// <summary>
    /// Value rows of one indication, read through Directory_GetIndicatorValues with J16OBID as the
    /// row identifier column. Either set ProviderAnaliticalIndication before loading, or use a
    /// factory that sets Adapter to a query service.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetIndicatorValues", AutoAddErrorParam = false, Method = RReadMethod.PackageList, ColID = "J16OBID")]
    public class RProviderAnaliticalIndicationValueCollection : RObjectCollection<RProviderAnaliticalIndicationValue>
    {
        private RProviderAnaliticalIndication objProviderAnaliticalIndication;

        /// <summary>
        /// Only builds the collection and sets its Adapter to a service made from the four
        /// arguments. Nothing here runs the query.
        /// </summary>
        public static RProviderAnaliticalIndicationValueCollection GetProviderCurreniesListByDestinationCountry(string p_sProviderSystemName, RAnyService p_objService, RPointOfService p_objPointOfService, RCountry p_objCountry)
        {
            RProviderAnaliticalIndicationValueCollection objResult = null;

            RGetProviderCurreniesListByDestinationCountryService objQueryReferenceService = new RGetProviderCurreniesListByDestinationCountryService(p_sProviderSystemName, p_objService, p_objPointOfService, p_objCountry);
            objResult = new RProviderAnaliticalIndicationValueCollection();
            objResult.Adapter = objQueryReferenceService;

            return objResult;
        }

        /// <summary>
        /// Same pattern as the method above, with a source and a recipient point of service as the
        /// service's inputs.
        /// </summary>
        public static RProviderAnaliticalIndicationValueCollection GetProviderCurrenciesListByDestinationPointOfLegalPayment(RAnyService p_objService, RPointOfService p_objSourcePointOfService, RPointOfService p_objRecipientPointOfService)
        {
            RProviderAnaliticalIndicationValueCollection objResult = null;

            RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService objQueryReferenceService = new RGetProviderCurrenciesListByDestinationPointOfLegalPaymentService(p_objService, p_objSourcePointOfService, p_objRecipientPointOfService);
            objResult = new RProviderAnaliticalIndicationValueCollection();
            objResult.Adapter = objQueryReferenceService;

            return objResult;
        }
        #region Сервиса

        [RNonServicePropertyAttribute]
        public RProviderAnaliticalIndication ProviderAnaliticalIndication
        {
            get { return objProviderAnaliticalIndication; }
            set { objProviderAnaliticalIndication = value; }
        }

        /// <summary>
        /// Passed as p_nMBID. It throws NullReferenceException when ProviderAnaliticalIndication is
        /// unset, so that property must be assigned before a load that uses this parameter.
        /// </summary>
        [RServicePropertyAttribute("p_nMBID")]
        private decimal MBID
        {
            get { return ProviderAnaliticalIndication.ID; }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Case-insensitive match made by upper-casing both sides. Rows with a null or empty Value
        /// are skipped, and the first match wins on duplicates. Example: "abc" finds a row whose
        /// Value is "ABC". A null code throws as soon as a row with a non-empty Value is compared.
        /// </summary>
        public RProviderAnaliticalIndicationValue Find(string p_sProviderAnaliticalIndicationCode)
        {
            return this.FirstOrDefault(p => (!String.IsNullOrEmpty(p.Value)) && (p.Value.ToUpper() == p_sProviderAnaliticalIndicationCode.ToUpper()));
        }

        /// <summary>
        /// Compares RefValue, not the object ID. Rows without RefValue never match, and the first
        /// matching row is returned.
        /// </summary>
        public RProviderAnaliticalIndicationValue FindByID(decimal iD)
        {
            return this.FirstOrDefault(p => (p.RefValue != null) && (p.RefValue.Value == iD));
        }

        #endregion
    }

    /// <summary>
    /// List of indications filtered by SystemName, which is sent as p_sSYSN.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetAnalytIndList", AutoAddErrorParam = false, Method = RReadMethod.PackageList, ColID = "p_nOBID")]
    public class RProviderAnaliticalIndicationCollection : RObjectCollection<RProviderAnaliticalIndication>
    {
        private string sSystemName;

        #region Сервиса
        [RServicePropertyAttribute("p_sSYSN")]
        public string SystemName
        {
            get { return sSystemName; }
            set { sSystemName = value; }
        }
        #endregion

        #region Методы

        /// <summary>
        /// Exact, case-sensitive Name comparison. Returns null when nothing matches.
        /// </summary>
        public RProviderAnaliticalIndication Find(string p_sName)
        {
            RProviderAnaliticalIndication objResult = this.FirstOrDefault(p => p.Name == p_sName);
            
            return objResult;
        }
        #endregion
    }

    /// <summary>
    /// Вид адресообразующего объекта
    /// </summary>
    [QUARATOR.Common.RReadCollection("PROVIDER_SERVICES.Topology_GetCountryPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.PackageList)]
    public class RPopulationAggregateCollection : RBaseObjectCollection<RPopulationAggregate>
    {
        #region Поля

        /// <summary>
        /// Fields behind the query filters. Country is required, while a null Region, Area or City
        /// is sent as an empty string.
        /// </summary>
        private RProviderAnaliticalIndicationValue objCountry;
        private string sSystemName;
        private RPopulationAggregate region;
        private RPopulationAggregate area;
        private RPopulationAggregate city;
        private ResultAddressTypes resultType;

        #endregion

        #region Свойства

        /// <summary>
        /// Страна
        /// </summary>
        [RNonServicePropertyAttribute]
        public RProviderAnaliticalIndicationValue Country
        {
            get { return objCountry; }
            set { objCountry = value; }
        }
        /// <summary>
        /// Код страны
        /// </summary>
        [RServicePropertyAttribute("p_CNTR")]
        private decimal CNTR
        {
            // Throws if Country is null or its RefValue has no value, so Country must carry a
            // RefValue before loading.
            get { return objCountry.RefValue.Value; }
        }

        /// <summary>
        /// Системное имя
        /// </summary>
        [RServicePropertyAttribute("p_SYSN")]
        public string SystemName
        {
            get { return sSystemName; }
            set { sSystemName = value; }
        }

        /// <summary>
        /// Регион
        /// </summary>
        [RNonServicePropertyAttribute]
        public RPopulationAggregate Region
        {
            get { return region; }
            set { region = value; }
        }

        /// <summary>
        /// Регион
        /// </summary>
        [RServicePropertyAttribute("p_RGNM")]
        private string RGNM
        {
            // A null Region sends String.Empty, but a Region whose Name is null sends null. AREA
            // and CITY below follow the same rule.
            get
            {
                string sResult = String.Empty;
                if (Region != null)
                {
                    sResult = Region.Name;
                }
                return sResult;
            }
        }

        /// <summary>
        /// Район
        /// </summary>
        [RNonServicePropertyAttribute]
        public RPopulationAggregate Area
        {
            get { return area; }
            set { area = value; }
        }

        /// <summary>
        /// Район
        /// </summary>
        [RServicePropertyAttribute("p_AREA")]
        private string AREA
        {
            get
            {
                string sResult = String.Empty;
                if (Area != null)
                {
                    sResult = Area.Name;
                }
                return sResult;
            }
        }

        /// <summary>
        /// Населённый пункт
        /// </summary>
        [RNonServicePropertyAttribute]
        public RPopulationAggregate City
        {
            get { return city; }
            set { city = value; }
        }

        /// <summary>
        /// Населённый пункт
        /// </summary>
        [RServicePropertyAttribute("p_SITY")]
        private string CITY
        {
            get
            {
                string sResult = String.Empty;
                if (City != null)
                {
                    sResult = City.Name;
                }
                return sResult;
            }
        }

        /// <summary>
        /// Тип возвращаемых адресообразующих объектов
        /// </summary>
        [RNonServicePropertyAttribute]
        public ResultAddressTypes ResultType
        {
            get { return resultType; }
            set { resultType = value; }
        }

        /// <summary>
        /// Тип возвращаемых адресообразующих объектов
        /// </summary>
        [RServicePropertyAttribute("p_RET_LEVEL")]
        private decimal RetResultType
        {
            // The enum's number becomes p_RET_LEVEL; for example, City is sent as 3 and Point as
            // 4. If ResultType is never set it stays 0, which no member names.
            get { return (decimal)ResultType; }
        }

        #endregion

        #region Методы

        public RPopulationAggregate Find(string p_sPopulationAggregateName)
        {
            // Case-insensitive through ToUpper. Unlike the value collection's Find, a null or
            // empty search name returns null instead of throwing.
            RPopulationAggregate objResult = this.FirstOrDefault(p => (!String.IsNullOrEmpty(p.Name)) && (!String.IsNullOrEmpty(p_sPopulationAggregateName)) && (p.Name.ToUpper() == p_sPopulationAggregateName.ToUpper()));

            return objResult;
        }
        #endregion

        /// <summary>
        /// Уровень возвращаемых адресообразующих объектов
        /// </summary>
        public enum ResultAddressTypes
        {
            /// <summary>
            /// Values 1 to 4 run from region down to point and are sent unchanged as the return
            /// level.
            /// </summary>
            Region = 1,
            Area = 2,
            City = 3,
            Point = 4,
        }
    }

    /// <summary>
    /// Collection of identity-document references, plus static helpers that derive a reference's
    /// SystemName from a stoplist. That SystemName links a stoplist to its reference:
    /// Find(IStoplist) and CreateNewReference(IStoplist) both go through GetSystemNameByStoplist.
    /// </summary>
    [QUARATOR.Common.RReadCollection("PROVIDER_SERVICES.ExtDocReferenceList_Get", AutoAddErrorParam = false, Method = RReadMethod.PackageList, ColID = "p_nOBID")]
    public class RExternalIdentDocTypeReferenceList : RObjectCollection<RExternalIdentDocTypeReference>, QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReferenceCollection
	{
        /// <summary>
        /// Name given to every reference built by CreateNewReference.
        /// </summary>
        public const string m_IndicatorName = "DCTP";

        private static RExternalIdentDocTypeReferenceList m_ExternalIdentDocReferenceList;


        /// <summary>
        /// Typed stoplists are keyed by type, others by ID. Example: StoplistType "X" gives
        /// "EXTDOC_STD_STOPLIST_X", while a blank or whitespace type with ID 42 gives
        /// "EXTDOC_STOPLIST_42". A null stoplist throws.
        /// </summary>
        public static string GetSystemNameByStoplist(QUARATOR.FinancialMonitoring.IStoplist stoplist)
        {
            string result = String.Empty;
            if (String.IsNullOrWhiteSpace(stoplist.StoplistType))
            {
                result = String.Format("EXTDOC_STOPLIST_{0}", stoplist.ID);
            }
            else
            {
                result = String.Format("EXTDOC_STD_STOPLIST_{0}", stoplist.StoplistType);
            }
            return result;
        }

        /// <summary>
        /// Each read creates a new list and loads it from the database. Callers that need one list
        /// several times should keep the returned instance rather than read the property again.
        /// </summary>
        public static RExternalIdentDocTypeReferenceList ExternalIdentDocTypeReferenceList
        {
            get
            {
                m_ExternalIdentDocReferenceList = new RExternalIdentDocTypeReferenceList();
                m_ExternalIdentDocReferenceList.Load();
                return m_ExternalIdentDocReferenceList;
            }
        }

        /// <summary>
        /// Builds an unsaved reference with New = true. Nothing is written until the caller saves
        /// it.
        /// </summary>
        public static RExternalIdentDocTypeReference CreateNewReference(string systemName, string description)
        {
            RExternalIdentDocTypeReference result = new RExternalIdentDocTypeReference()
            {
                New = true,
                Name = m_IndicatorName,
                SystemName = systemName,
                Description = description,
                Reference = "T27"
            };

            return result;
        }

        public static RExternalIdentDocTypeReference CreateNewReference(QUARATOR.FinancialMonitoring.IStoplist stoplist)
        {
            // The description text is built from the stoplist's Name, and the system name comes
            // from GetSystemNameByStoplist.
            return CreateNewReference(GetSystemNameByStoplist(stoplist), String.Format("Удостоверения личности для стоп-листа \"{0}\"", stoplist.Name));
        }

        public RExternalIdentDocTypeReference Find(string p_sSystemName)
        {
            RExternalIdentDocTypeReference objResult = this.FirstOrDefault(p => p.SystemName == p_sSystemName);

            return objResult;
        }

        /// <summary>
        /// Recomputes the stoplist's system name for every element compared. Matching is exact and
        /// case-sensitive, and null is returned when no reference matches.
        /// </summary>
        public RExternalIdentDocTypeReference Find(QUARATOR.FinancialMonitoring.IStoplist p_StopList)
        {
            RExternalIdentDocTypeReference objResult = this.FirstOrDefault(p => p.SystemName == GetSystemNameByStoplist(p_StopList));

            return objResult;
        }

        #region IExternalIdentDocTypeReferenceCollection Members

        /// <summary>
        /// The explicit interface members delegate to the public overloads.
        /// </summary>
        QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReference QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReferenceCollection.Find(QUARATOR.FinancialMonitoring.IStoplist p_StopList)
        {
            return Find(p_StopList);
        }

        QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReference QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReferenceCollection.Find(string p_sSystemName)
        {
            return Find(p_sSystemName);
        }

        #endregion
    }

    /// <summary>
    /// Представляет бъект НСИ внешней системе
    /// </summary>
    public class RExternalIdentDocTypeReference : RProviderAnaliticalIndication, QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReference
    {
        /// <summary>
        /// Document types of this reference, kept as value rows of the reference itself.
        /// </summary>
        private RExternalClientIdentDocTypeCollection m_ExternalClientIdentDocTypeCollection;

        public RExternalClientIdentDocTypeCollection ExternalClientIdentDocTypeCollection
        {
            // The first access creates the collection and loads it from the database. Later
            // accesses return the same instance, so unsaved edits stay in memory.
            get
            {
                if (m_ExternalClientIdentDocTypeCollection == null)
                {
                    m_ExternalClientIdentDocTypeCollection = new RExternalClientIdentDocTypeCollection(this);
                    m_ExternalClientIdentDocTypeCollection.Load();
                }

                return m_ExternalClientIdentDocTypeCollection;
            }
        }

        /// <summary>
        /// The reference row is saved before its document types. Reading
        /// ExternalClientIdentDocTypeCollection here loads it if it was never touched. The
        /// collection's Save then deletes every value row of this reference and writes the items
        /// again, so even an untouched reference has its types read and rewritten.
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            this.ExternalClientIdentDocTypeCollection.Save(pConnection);
        }

        /// <summary>
        /// Value rows are deleted before the reference itself, so no row is left pointing at a
        /// removed reference.
        /// </summary>
        protected override void VirtDelete(QUARATOR.Common.IRSaveProvider provider)
        {
            DeleteProviderAnaliticalIndicationValuesService executeService = new DeleteProviderAnaliticalIndicationValuesService(this);
            executeService.Execute(provider);
            base.VirtDelete(provider);
        }

        #region IExternalIdentDocTypeReference Members

        QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypeCollection QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReference.ExternalClientIdentDocTypeCollection
        {
            get { return ExternalClientIdentDocTypeCollection; }
        }

        #endregion
    }

    /// <summary>
    /// Observable list of client document types mapped to one external type. Its change
    /// notification lets bound views follow additions and removals.
    /// </summary>
    public class RCorrespondingIdentDocTypes : ObservableCollection<QUARATOR.Business.Client.INaturalIdentDocType>, QUARATOR.Business.ExternalSystem.ICorrespondingIdentDocTypes
    {
    }

    /// <summary>
    /// Представляет объект для типа документа внешней системы
    /// </summary>
    public class RExternalClientIdentDocType : RBaseObject, QUARATOR.Business.ExternalSystem.IExternalClientIdentDocType
    {
        /// <summary>
        /// External identity-document type built from, and saved as, value rows of its reference.
        /// It has no row of its own.
        /// </summary>
        private int m_nID;
        private string m_sName;
        private RCorrespondingIdentDocTypes m_CorrespondingClientIdentDocTypes;
        
        /// <summary>
        /// Создает новый объект с указанием объекта со словарем внешней системы, к которой этот объект принадлежит
        /// </summary>
        /// <param name="providerAnaliticalIndication"></param>
        public RExternalClientIdentDocType(RProviderAnaliticalIndication providerAnaliticalIndication)
        {
            ProviderAnaliticalIndication = providerAnaliticalIndication;
        }

        /// <summary>
        /// Создает объект со списком значений аналитических признаков
        /// </summary>
        public RExternalClientIdentDocType(IGrouping<string,RProviderAnaliticalIndicationValue> analiticalIndicationValueCollection)
        {
            // The group key is the rows' shared Value, parsed as the ID; a non-numeric or null key
            // throws. Name and the owning indication come from the first row. Each row with
            // RefValue adds the client document type found for it, so a type saved without
            // mappings loads with an empty list. Example: rows (Value "5", RefValue 10) and (Value
            // "5", RefValue 11) give ID 5 with two corresponding types.
            if (analiticalIndicationValueCollection.Any())
            {
                this.ID = int.Parse(analiticalIndicationValueCollection.Key);
                this.Name = analiticalIndicationValueCollection.First().Name;
                this.ProviderAnaliticalIndication = analiticalIndicationValueCollection.First().ProviderAnaliticalIndication;
                foreach (var item in analiticalIndicationValueCollection)
                {
                    if (item.RefValue.HasValue)
                    {
                        this.CorrespondingClientIdentDocTypes.Add(ClientIdentDocTypeManager.Find(item.RefValue.Value));
                    }
                }
            }
        }

        /// <summary>
        /// Resolved from the service locator on every access.
        /// </summary>
        private static QUARATOR.Business.Client.IClientIdentDocTypeManager ClientIdentDocTypeManager
        {
            get { return QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.Business.Client.IClientIdentDocTypeManager>() ; }
        }

        /// <summary>
        /// Объект со словарем, к которому принадлежит данный объект
        /// </summary>
        private RProviderAnaliticalIndication ProviderAnaliticalIndication { get; set; }

        /// <summary>
        /// Идентификатор документа
        /// </summary>
        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        public int ID
        {
            get { return m_nID; }
            set
            {
                m_nID = value;
                this.RaisePropertyChanged(() => this.ID);
            }
        }

        /// <summary>
        /// Наименоваие док-та
        /// </summary>
        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        public string Name
        {
            get { return m_sName; }
            set
            {
                m_sName = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        /// <summary>
        /// Коллекция типов удостоверений личности, с которыми ассоциируется данный тип удостоверения внешней системы
        /// </summary>
        public RCorrespondingIdentDocTypes CorrespondingClientIdentDocTypes
        {
            get
            {
                if (m_CorrespondingClientIdentDocTypes == null)
                {
                    m_CorrespondingClientIdentDocTypes = new RCorrespondingIdentDocTypes();
                }

                return m_CorrespondingClientIdentDocTypes;
            }
        }

        QUARATOR.Business.ExternalSystem.ICorrespondingIdentDocTypes QUARATOR.Business.ExternalSystem.IExternalClientIdentDocType.CorrespondingClientIdentDocTypes
        {
            get { return CorrespondingClientIdentDocTypes; }
        }

        /// <summary>
        /// Two instances with the same ID and Name count as equal. Otherwise base equality decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            var objT = obj as RExternalClientIdentDocType;
            if ((objT != null) && (objT.ID == this.ID) && (objT.Name == this.Name))
            {
                return true;
            }
            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Writes one new value row per corresponding client type, each with Value set to the ID as
        /// text and RefValue set to that type's ID. With no corresponding types it writes one row
        /// without RefValue, so the type itself still persists. Rows are always inserted as new,
        /// which depends on the collection's Save having deleted the old rows first. Example: ID 5
        /// mapped to types 10 and 11 yields two rows, both with Value "5".
        /// </summary>
        protected override void VirtSave(QUARATOR.Common.IRSaveProvider provider)
        {
            if (CorrespondingClientIdentDocTypes.Any())
            {
                foreach (var correspondingClientIdentDocType in CorrespondingClientIdentDocTypes)
                {
                    new RProviderAnaliticalIndicationValue()
                    {
                        New = true,
                        ProviderAnaliticalIndication = ProviderAnaliticalIndication,
                        Name = this.Name,
                        Value = this.ID.ToString(),
                        RefValue = correspondingClientIdentDocType.ID
                    }.Save(provider);
                }
            }
            else
            {
                new RProviderAnaliticalIndicationValue()
                {
                    New = true,
                    ProviderAnaliticalIndication = ProviderAnaliticalIndication,
                    Name = this.Name,
                    Value = this.ID.ToString(),
                }.Save(provider);
            }
        }

        /// <summary>
        /// Adds a "TEXT" error when Name is null, empty or whitespace. Other properties get only
        /// the base checks.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            QUARATOR.Core.IErrorCollection result = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Name":
                    if (propValue == null || string.IsNullOrWhiteSpace(propValue.ToString()))
                    {
                        result.Add(new RError("TEXT", "Не задано наименование документа"));
                    }
                    break;
                default:
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Представляет коллекцию типов документов удостоверения личности внешней системы
    /// </summary>
    public class RExternalClientIdentDocTypeCollection : RBaseObjectCollection<QUARATOR.Business.ExternalSystem.IExternalClientIdentDocType>, QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypeCollection
    {
        /// <summary>
        /// The internal parameterless constructor leaves ExternalIdentDocTypeReference null, which
        /// Load and Save need set.
        /// </summary>
        internal RExternalClientIdentDocTypeCollection()
        {
        }

        public RExternalClientIdentDocTypeCollection(RExternalIdentDocTypeReference externalIdentDocTypeReference)
        {
            ExternalIdentDocTypeReference = externalIdentDocTypeReference;
        }

        /// <summary>
        /// Внешнаяя система, к которой принадлжит коллекция
        /// </summary>
        public RExternalIdentDocTypeReference ExternalIdentDocTypeReference { get; set; }

        QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReference QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypeCollection.ExternalIdentDocTypeReference
        {
            get { return ExternalIdentDocTypeReference; }
        }

        /// <summary>
        /// Reads all value rows of the owning reference, groups them by Value and turns each group
        /// into one RExternalClientIdentDocType. ExternalIdentDocTypeReference supplies the p_nMBID
        /// parameter, so it must be set. Items are appended to the current contents.
        /// </summary>
        public override void Load()
        {
            RProviderAnaliticalIndicationValueCollection collection = new RProviderAnaliticalIndicationValueCollection();
            collection.ProviderAnaliticalIndication = ExternalIdentDocTypeReference;
            collection.Load();

            var clientAnaliticalIndicationValueCollection = from element in collection
                                                            group element by element.Value;

            foreach (IGrouping<string, RProviderAnaliticalIndicationValue> analiticalIndicationValueCollection in clientAnaliticalIndicationValueCollection)
            {
                RExternalClientIdentDocType identDoc = new RExternalClientIdentDocType(analiticalIndicationValueCollection);
                this.Add(identDoc);
            }
        }

        /// <summary>
        /// Добавляет новый тип в коллекцию
        /// </summary>
        public void AddNewIdentDocType()
        {
            // The new instance starts with ID 0 and a null Name, and Name must be filled in to
            // pass validation.
            RExternalClientIdentDocType newType = new RExternalClientIdentDocType(this.ExternalIdentDocTypeReference);
            newType.New = true;
            this.Add(newType);
        }

        /// <summary>
        /// Deletes every value row of the reference, then saves the items. Each item inserts fresh
        /// rows, so without the delete the old rows would remain beside the new ones, and a type
        /// removed from the collection would reappear on the next load.
        /// </summary>
        public override void Save(QUARATOR.Common.IRSaveProvider provider)
        {
            DeleteProviderAnaliticalIndicationValuesService deleteProviderAnaliticalIndicationValuesService = new DeleteProviderAnaliticalIndicationValuesService(this.ExternalIdentDocTypeReference);
            deleteProviderAnaliticalIndicationValuesService.Execute(provider);
            base.Save(provider);
        }
    }

    /// <summary>
    /// Представляет диспетчер для внешней системы
    /// </summary>
    public class RExternalClientIdentDocTypesManager : QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypesManager
    {
        /// <summary>
        /// Список внешних справочников
        /// </summary>
        public RExternalIdentDocTypeReferenceList ExternalIdentDocTypeReferenceList
        {
            // Each read returns a freshly loaded list through the static property.
            get { return RExternalIdentDocTypeReferenceList.ExternalIdentDocTypeReferenceList; }
        }

        QUARATOR.Business.ExternalSystem.IExternalIdentDocTypeReferenceCollection QUARATOR.Business.ExternalSystem.IExternalClientIdentDocTypesManager.ExternalIdentDocTypeReferenceList
        {
            get { return ExternalIdentDocTypeReferenceList; }
        }
    }
}
