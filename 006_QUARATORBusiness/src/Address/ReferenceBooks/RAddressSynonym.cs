/*
 * Holds one synonym of an address reference book element: an alternative description of a location
 * by country, region, area, city and settlement, plus the external system it came from. Load, save
 * and delete are described by the class attributes, which name stored procedures and map each
 * property to a column and parameter. Scalar values are read after CheckLoad; the linked element
 * and the country are resolved lazily through the factory from stored IDs and cached until the ID
 * changes, and each string getter turns null into string.Empty.
 */
namespace QUARATOR.Business.Address.ReferenceBooks
{
    #region Using

    using QUARATOR.Common;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;

    #endregion
    
    /// <summary>
    /// Описывает синоним(описатель местоположения) к справочнику адресов.
    /// </summary>
    [RLoadProcedure("ADRESS.Synonym_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("ADRESS.Synonym_Delete")]
    [RSavedProcedure("ADRESS.Synonym_Save", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    public class RAddressSynonym : RObject
    {
        #region Fields

        /// <summary>
        /// ReferenceBookElementID
        /// </summary>
        private decimal nReferenceBookElementID;

        /// <summary>
        /// ReferenceBookElement
        /// </summary>
        private RAddressReferenceBookElement objReferenceBookElement;
        
        /// <summary>
        /// ExternalSystemName
        /// </summary>
        private string sExternalSystemName;
        
        /// <summary>
        /// Nullable, unlike nReferenceBookElementID, which uses 0 for no element.
        /// </summary>
        private decimal? nCountryID;

        private RCountry objCountry;

        private string sRegion;

        private string sArea;

        private string sCity;

        private string sPopulationAggregate;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        public RAddressSynonym()
            : base()
        {
            // Initialization is virtual, so an override in a derived class runs here before that
            // class's constructor body.
            this.Initialization();
        }

        /// <summary>
        /// инициализация полей класса в момент его создания
        /// </summary>
        protected virtual void Initialization()
        {
            this.Initialize();
        }

        #endregion

        #region Properties

        /// <summary>
        /// ReferenceBookElementID
        /// </summary>
        [RSavedProperty("j11refn", "p_nREFN")]
        private decimal ReferenceBookElementID
        {
            get
            {
                this.CheckLoad();
                return this.nReferenceBookElementID;
            }
            set
            {
                this.nReferenceBookElementID = value;
                // Clearing the cached element makes ReferenceBookElement fetch it again from the
                // new ID.
                this.objReferenceBookElement = null;
                NotifyPropertyChanged("ReferenceBookElementID");
            }
        }

        /// <summary>
        /// ReferenceBookElement
        /// </summary>
        public RAddressReferenceBookElement ReferenceBookElement
        {
            get
            {
                // An element is fetched only for a positive ID, so 0 and negative values read as
                // no element; the as cast yields null if the factory returns another type.
                if ((this.objReferenceBookElement == null)
                    && (this.ReferenceBookElementID > 0))
                {
                    this.objReferenceBookElement = RBusinessObjectFactory.Current.GetObject(this.ReferenceBookElementID, typeof(RAddressReferenceBookElement)) as RAddressReferenceBookElement;
                }
                return this.objReferenceBookElement;
            }
            set
            {
                this.objReferenceBookElement = value;
                // The element's ID is copied at the moment of assignment, and a null element
                // stores 0.
                if (this.objReferenceBookElement != null)
                {
                    this.nReferenceBookElementID = this.objReferenceBookElement.ID;
                }
                else
                {
                    this.nReferenceBookElementID = 0;
                }
                NotifyPropertyChanged("ReferenceBookElement");
            }
        }

        /// <summary>
        /// ExternalSystemName
        /// </summary>
        [RSavedProperty("j11sysn", "p_sSYSN")]
        private string ExternalSystemName
        {
            get
            {
                this.CheckLoad();
                if (this.sExternalSystemName == null)
                {
                    this.sExternalSystemName = string.Empty;
                }
                return this.sExternalSystemName;
            }
            set
            {
                this.sExternalSystemName = value;
                // The notification names ExternalSystem, the public property derived from this
                // string, so bindings to it refresh.
                NotifyPropertyChanged("ExternalSystem");
            }
        }

        /// <summary>
        /// ExternalSystem
        /// </summary>
        public RStandardCollectionItem ExternalSystem
        {
            get
            {
                // The ExternalSystemName getter runs CheckLoad and turns null into empty, so the
                // field read on the next line is loaded and non-null.
                if (!string.IsNullOrEmpty(this.ExternalSystemName))
                {
                    return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemNames).FindByID(this.sExternalSystemName);
                }
                return null;
            }
            set
            {
                // Stores the item's StringID; null is stored as string.Empty, which the getter
                // reads as no system.
                if (value != null)
                {
                    this.sExternalSystemName = value.StringID;
                }
                else
                {
                    this.sExternalSystemName = string.Empty;
                }
                NotifyPropertyChanged("ExternalSystem");
            }
        }

        /// <summary>
        /// Страна(ID)
        /// </summary>
        [RSavedProperty("j11cntr", "p_nCNTR")]
        private decimal? CountryID
        {
            get
            {
                CheckLoad();
                return nCountryID;
            }
            set
            {
                this.nCountryID = value;
                // Clearing objCountry makes Country resolve the object again from the new ID.
                this.objCountry = null;
                NotifyPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Страна
        /// </summary>
        public RCountry Country
        {
            get
            {
                if (objCountry == null)
                {
                    if (CountryID != null)
                    {
                        this.objCountry = RBusinessObjectFactory.Current.GetObject((decimal)CountryID, typeof(RCountry)) as RCountry;
                    }
                }
                return this.objCountry;
            }
            set
            {
                // Unlike the reference book element's Country setter, this one has no equality
                // check and no cascade: it always stores the value, sets or nulls the ID, and
                // raises the notification.
                this.objCountry = value;
                if (this.objCountry != null)
                {
                    this.nCountryID = this.objCountry.ID;
                }
                else
                {
                    this.nCountryID = null;
                }
                NotifyPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Регион
        /// </summary>
        [RSavedProperty("j11rgnm", "p_sRGNM")]
        public string Region
        {
            get
            {
                // Region, Area, City and PopulationAggregate share one pattern: CheckLoad first,
                // then null is replaced by string.Empty and kept, so these getters never return
                // null, while the setters store the value as given, null included.
                CheckLoad();
                if (sRegion == null)
                {
                    sRegion = string.Empty;
                }
                return sRegion;
            }
            set
            {
                sRegion = value;
                NotifyPropertyChanged("Region");
            }
        }

        /// <summary>
        /// Район (область)
        /// </summary>
        [RSavedProperty("j11area", "p_sAREA")]
        public string Area
        {
            get
            {
                CheckLoad();
                if (sArea == null)
                {
                    sArea = string.Empty;
                }
                return sArea;
            }
            set
            {
                sArea = value;
                NotifyPropertyChanged("Area");
            }
        }

        /// <summary>
        /// Город
        /// </summary>
        [RSavedProperty("j11city", "p_sCITY")]
        public string City
        {
            get
            {
                CheckLoad();
                if (sCity == null)
                {
                    sCity = string.Empty;
                }
                return sCity;
            }
            set
            {
                sCity = value;
                NotifyPropertyChanged("City");
            }
        }

        /// <summary>
        /// Населенный пункт
        /// </summary>
        [RSavedProperty("j11pnnm", "p_sPNNM")]
        public string PopulationAggregate
        {
            get
            {
                CheckLoad();
                if (sPopulationAggregate == null)
                {
                    sPopulationAggregate = string.Empty;
                }
                return sPopulationAggregate;
            }
            set
            {
                sPopulationAggregate = value;
                NotifyPropertyChanged("PopulationAggregate");
            }
        }
        
        #endregion
    }
}
