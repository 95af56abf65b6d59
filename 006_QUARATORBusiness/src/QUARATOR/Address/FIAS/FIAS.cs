/*
 * Models records of a FIAS address directory as RObject instances and lets an RAddress be filled
 * from them. RAddressFIAS is loaded by FIAS.GetByID_CRS from its ID and TypeID, and each address
 * level (region, area, city, population aggregate, plan, street) arrives as an RAddressFieldFIAS
 * holding name, type, ID and GUID. Records form a tree: RAddressFIASCollection reads the children
 * of a parent GUID at a given level, which backs the static AllRegions list and the per-record
 * child collections. GetAndSetForAddress resolves an RAddress to a record through the lookup
 * service and then copies the record into that address, or clears its FIAS data when nothing
 * matches.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Address.FIAS.Services;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.KLADR;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Address.FIAS
{
    /// <summary>
    /// Address level field that adds a directory ID and GUID to the name and type kept by
    /// RAddressField; both getters call CheckLoad before returning their value.
    /// </summary>
    public class RAddressFieldFIAS : RAddressField
    {
        private decimal iD;
        private string gUID;

        /// <summary>
        /// iD and gUID go through the public setters, so property-changed notifications are raised
        /// during construction too.
        /// </summary>
        public RAddressFieldFIAS(string name, string type, decimal iD, string gUID)
            : base(name, type)
        {
            ID = iD;
            GUID = gUID;
        }

        public RAddressFieldFIAS()
            : base()
        {
        }

        public decimal ID
        {
            get
            {
                CheckLoad();
                return iD;
            }
            set
            {
                iD = value;
                RaisePropertyChanged<decimal>(() => ID);
            }
        }

        public string GUID
        {
            get
            {
                CheckLoad();
                // A null or empty GUID is stored and returned as string.Empty, so this getter
                // never returns null.
                if (string.IsNullOrEmpty(gUID)) gUID = string.Empty;
                return gUID;
            }
            set
            {
                gUID = value;
                RaisePropertyChanged<string>(() => GUID);
            }
        }
    }

    /// <summary>
    /// Load mapping: FIAS.GetByID_CRS receives p_nOBID from ID and p_nOBTP from TypeID as decimal
    /// inputs, and the FULL_NAME column fills Name.
    /// </summary>
    [RSavedClassProperty("FULL_NAME", "", "Name")]
    [RSavedClassProperty("p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RLoadProcedure("FIAS.GetByID_CRS", AutoAddErrorParam=false)]
    [RSavedClassProperty("p_nOBTP", "", "TypeID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    public class RAddressFIAS : RObject, IAddressDictionaryRecord
    {
        /// <summary>
        /// Sets only ID and TypeID, the two values the load procedure takes as input.
        /// </summary>
        public RAddressFIAS(decimal iD, long typeID)
        {
            ID = iD;
            TypeID = typeID;
        }

        public RAddressFIAS()
            : base()
        {
        }

        #region Fields

        private RAddressFieldFIAS region;
        private RAddressFieldFIAS area;
        private RAddressFieldFIAS city;
        private RAddressFieldFIAS populationAggregate;
        private RAddressFieldFIAS plan;
        private RAddressFieldFIAS street;
        private string gUID;
        private string pGUI;
        private string cName;
        private string cType;
        private decimal level;
        private decimal? status;
        private string code;
        private string oKATO;
        private string oKTMO;
        private string postIndex;
        private string house;
        private string building;
        private string structure;
        private decimal? houseID;
        private long? realTypeID;
        private string fIASVersion;
        #endregion

        #region Properties

        /// <summary>
        /// Three result columns fill one RAddressFieldFIAS: REGION_SNAM into Type, REGION_NAME into
        /// Name and REGION_OBID into ID. The other level properties follow the same pattern with
        /// their own prefixes, and no column is mapped to the GUID of these fields here.
        /// </summary>
        [RSavedProperty("REGION_SNAM", "", "Type")]
        [RSavedProperty("REGION_NAME", "", "Name")]
        [RSavedProperty("REGION_OBID", "", "ID")]
        public RAddressFieldFIAS Region
        {
            get
            {
                CheckLoad();
                return region;
            }
            set
            {
                region = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => Region);
            }
        }

        [RSavedProperty("AREA_NAME", "", "Name")]
        [RSavedProperty("AREA_OBID", "", "ID")]
        [RSavedProperty("AREA_SNAM", "", "Type")]
        public RAddressFieldFIAS Area
        {
            get
            {
                CheckLoad();
                return area;
            }
            set
            {
                area = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => Area);
            }
        }

        [RSavedProperty("CITY_NAME", "", "Name")]
        [RSavedProperty("CITY_SNAM", "", "Type")]
        [RSavedProperty("CITY_OBID", "", "ID")]
        public RAddressFieldFIAS City
        {
            get
            {
                CheckLoad();
                return city;
            }
            set
            {
                city = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => City);
            }
        }

        [RSavedProperty("PNNM_SNAM", "", "Type")]
        [RSavedProperty("PNNM_NAME", "", "Name")]
        [RSavedProperty("PNNM_OBID", "", "ID")]
        public RAddressFieldFIAS PopulationAggregate
        {
            get
            {
                CheckLoad();
                return populationAggregate;
            }
            set
            {
                populationAggregate = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => PopulationAggregate);
            }
        }

        [RSavedProperty("PLAN_OBID", "", "ID")]
        [RSavedProperty("PLAN_NAME", "", "Name")]
        [RSavedProperty("PLAN_SNAM", "", "Type")]
        public RAddressFieldFIAS Plan
        {
            get
            {
                CheckLoad();
                return plan;
            }
            set
            {
                plan = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => Plan);
            }
        }

        [RSavedProperty("STNM_SNAM", "", "Type")]
        [RSavedProperty("STNM_NAME", "", "Name")]
        [RSavedProperty("STNM_OBID", "", "ID")]
        public RAddressFieldFIAS Street
        {
            get
            {
                CheckLoad();
                return street;
            }
            set
            {
                street = value;
                RaisePropertyChanged<RAddressFieldFIAS>(() => Street);
            }
        }

        /// <summary>
        /// Unlike most string properties of this class, GUID and PGUI are returned as loaded and
        /// may be null.
        /// </summary>
        [RSavedProperty("GUID")]
        public string GUID
        {
            get
            {
                CheckLoad();
                return gUID;
            }
            set
            {
                gUID = value;
                RaisePropertyChanged<string>(() => GUID);
            }
        }

        [RSavedProperty("PGUI")]
        public string PGUI
        {
            get
            {
                CheckLoad();
                return pGUI;
            }
            set
            {
                pGUI = value;
                RaisePropertyChanged<string>(() => PGUI);
            }
        }

        /// <summary>
        /// CName and CType come from the NAME and SNAM columns and are separate from the Name
        /// property that FULL_NAME fills; both turn null into string.Empty.
        /// </summary>
        [RSavedProperty("NAME")]
        public string CName
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(cName)) cName = string.Empty;
                return cName;
            }
            set
            {
                cName = value;
                RaisePropertyChanged<string>(() => CName);
            }
        }

        [RSavedProperty("SNAM")]
        public string CType
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(cType)) cType = string.Empty;
                return cType;
            }
            set
            {
                cType = value;
                RaisePropertyChanged<string>(() => CType);
            }
        }

        /// <summary>
        /// LEVL is held as a decimal behind this private property; Level exposes it as
        /// FIASLevelTypes.
        /// </summary>
        [RSavedProperty("LEVL")]
        private decimal objLevel
        {
            get
            {
                CheckLoad();
                return level;
            }
            set
            {
                level = value;
                RaisePropertyChanged<FIASLevelTypes>(() => Level);
            }
        }

        public FIASLevelTypes Level
        {
            get
            {
                CheckLoad();
                // Decimal goes to int and then to the enum; the int conversion truncates toward
                // zero, so 3.7 in LEVL reads as (FIASLevelTypes)3, and a number with no named
                // member still casts without error.
                return (FIASLevelTypes)(int)objLevel;
            }
            set
            {
                // Writes through objLevel, so one set raises the Level notification from both
                // setters.
                objLevel = (decimal)(int)value;
                RaisePropertyChanged<FIASLevelTypes>(() => Level);
            }
        }

        [RSavedProperty("STAT")]
        public decimal? Status
        {
            get
            {
                CheckLoad();
                return status;
            }
            set
            {
                status = value;
                RaisePropertyChanged<decimal?>(() => Status);
            }
        }

        [RSavedProperty("CODE")]
        public string Code
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(code)) code = string.Empty;
                return code;
            }
            set
            {
                code = value;
                RaisePropertyChanged<string>(() => Code);
            }
        }

        [RSavedProperty("OKATO")]
        public string OKATO
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(oKATO)) oKATO = string.Empty;
                return oKATO;
            }
            set
            {
                oKATO = value;
                RaisePropertyChanged<string>(() => OKATO);
            }
        }

        [RSavedProperty("OKTMO")]
        public string OKTMO
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(oKTMO)) oKTMO = string.Empty;
                return oKTMO;
            }
            set
            {
                oKTMO = value;
                RaisePropertyChanged<string>(() => OKTMO);
            }
        }

        [RSavedProperty("POST")]
        public string PostIndex
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(postIndex)) postIndex = string.Empty;
                return postIndex;
            }
            set
            {
                postIndex = value;
                RaisePropertyChanged<string>(() => PostIndex);
            }
        }

        [RSavedProperty("HOUSE_NUM")]
        public string House
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(house)) house = string.Empty;
                return house;
            }
            set
            {
                house = value;
                RaisePropertyChanged<string>(() => House);
            }
        }

        [RSavedProperty("HOUSE_BLDN")]
        public string Building
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(building)) building = string.Empty;
                return building;
            }
            set
            {
                building = value;
                RaisePropertyChanged<string>(() => Building);
            }
        }

        [RSavedProperty("HOUSE_STRN")]
        public string Structure
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(structure)) structure = string.Empty;
                return structure;
            }
            set
            {
                structure = value;
                RaisePropertyChanged<string>(() => Structure);
            }
        }

        [RSavedProperty("HOUSE_OBID")]
        public decimal? HouseID
        {
            get
            {
                CheckLoad();
                return houseID;
            }

            set
            {
                houseID = value;
                RaisePropertyChanged<decimal?>(() => HouseID);
            }
        }
        #endregion

        /// <summary>
        /// Static cache shared by all instances: the first read builds a collection for GUID "0" at
        /// RegionType and loads it, and later reads return the same object without reloading.
        /// </summary>
        private static RAddressFIASCollection allRegions;
        public static RAddressFIASCollection AllRegions
        {
            get
            {
                if (allRegions == null)
                {
                    allRegions = new RAddressFIASCollection("0", FIASLevelTypes.RegionType);
                    allRegions.Load();
                }

                return allRegions;
            }
        }

        /// <summary>
        /// Each child collection is built on first read and cached, but only when this record's
        /// Level is one of the levels listed in its getter; otherwise the getter returns null and
        /// repeats the check on every read. For a CityType record, ChildAreas and ChildCities stay
        /// null, while ChildPopulationAggregaties, ChildPlanies and ChildStreets load.
        /// </summary>
        private RAddressFIASCollection childAreas;
        public RAddressFIASCollection ChildAreas
        {
            get
            {
                if (childAreas == null && Level == FIASLevelTypes.RegionType)
                {
                    childAreas = GetChildAddresses(FIASLevelTypes.AreaType);
                }

                return childAreas;
            }
        }

        private RAddressFIASCollection childCities;
        public RAddressFIASCollection ChildCities
        {
            get
            {
                if (childCities == null)
                {
                    if (Level == FIASLevelTypes.RegionType || Level == FIASLevelTypes.AreaType)
                    {
                        childCities = GetChildAddresses(FIASLevelTypes.CityType);
                    }
                }

                return childCities;
            }
        }

        private RAddressFIASCollection childPopulationAggregaties;
        public RAddressFIASCollection ChildPopulationAggregaties
        {
            get
            {
                if (childPopulationAggregaties == null)
                {
                    if (Level == FIASLevelTypes.RegionType || Level == FIASLevelTypes.AreaType
                        || Level == FIASLevelTypes.CityType)
                    {
                        childPopulationAggregaties = GetChildAddresses(FIASLevelTypes.PopulationAggregateType);
                    }
                }

                return childPopulationAggregaties;
            }
        }

        private RAddressFIASCollection childPlanies;
        public RAddressFIASCollection ChildPlanies
        {
            get
            {
                if (childPlanies == null)
                {
                    if (Level == FIASLevelTypes.RegionType || Level == FIASLevelTypes.AreaType
                        || Level == FIASLevelTypes.CityType || Level == FIASLevelTypes.PopulationAggregateType)
                    {
                        childPlanies = GetChildAddresses(FIASLevelTypes.PlanType);
                    }
                }

                return childPlanies;
            }
        }

        private RAddressFIASCollection childStreets;
        public RAddressFIASCollection ChildStreets
        {
            get
            {
                if (childStreets == null)
                {
                    if (Level == FIASLevelTypes.RegionType || Level == FIASLevelTypes.AreaType
                        || Level == FIASLevelTypes.CityType || Level == FIASLevelTypes.PopulationAggregateType
                        || Level == FIASLevelTypes.PlanType)
                    {
                        childStreets = GetChildAddresses(FIASLevelTypes.StreetType);
                    }
                }

                return childStreets;
            }
        }

        [RSavedProperty("FIAS_VERSION")]
        public string FIASVersion
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(fIASVersion)) fIASVersion = string.Empty;
                return fIASVersion;
            }
            set
            {
                fIASVersion = value;
                RaisePropertyChanged<string>(() => FIASVersion);
            }
        }

        /// <summary>
        /// Calls FIAS.GetCurrentSCDE once per process and caches whether it returned a non-null
        /// value; after the first read the answer is never refreshed.
        /// </summary>
        public static bool CanUseFIAS
        {
            get
            {
                if (!canUseFIAS.HasValue)
                {
                    RGetFIAS_SCDEAdapter svc = new RGetFIAS_SCDEAdapter();
                    svc.Execute();
                    canUseFIAS = svc.Result != null;
                }

                return canUseFIAS.Value;
            }
        }
        private static bool? canUseFIAS;

        /// <summary>
        /// Filled from the OBTP column; a non-null value is forwarded to SetTypeID so TypeID
        /// follows the loaded type, while null leaves TypeID unchanged. Unlike the other getters,
        /// this one does not call CheckLoad.
        /// </summary>
        [RSavedProperty("OBTP")]
        private long? RealTypeID
        {
            get { return realTypeID; }
            set 
            { 
                realTypeID = value;
                if (realTypeID != null)
                    SetTypeID((long)realTypeID);
            }
        }

        /// <summary>
        /// Uses this record's GUID as the parent GUID of the query, so the children are those the
        /// read procedure returns for that GUID at the given level. Each call creates and loads a
        /// new collection; the caching is done by the callers.
        /// </summary>
        protected RAddressFIASCollection GetChildAddresses(FIASLevelTypes level)
        {
            RAddressFIASCollection childAddresses = new RAddressFIASCollection(GUID, level);
            childAddresses.Load();
            return childAddresses;
        }

        /// <summary>
        /// Copies this record into an existing address: each level field is passed to Clone on the
        /// address's own field object, so those objects must already exist, and the codes overwrite
        /// the address's values, including the empty strings the normalising getters produce.
        /// House, building and structure are copied only when TypeID is 1222; for any other type
        /// the address keeps its own values.
        /// </summary>
        public void SetForAddress(RAddress address)
        {
            address.Region.Clone(Region);
            address.Area.Clone(Area);
            address.City.Clone(City);
            address.PopulationAggregate.Clone(PopulationAggregate);
            address.Plan.Clone(Plan);
            address.Street.Clone(Street);
            // The property names differ between the two classes: PostIndex goes into PostCode and
            // GUID into FIAS.
            address.PostCode = PostIndex;
            address.OKATO = OKATO;
            address.OKTMO = OKTMO;
            address.FIAS = GUID;
            address.FIASType = (decimal)TypeID;
            address.FIASVersion = FIASVersion;
            if (TypeID == 1222)
            {
                address.House = House;
                address.Building = Building;
                address.Structure = Structure;
            }
        }

        /// <summary>
        /// Runs the lookup service on a provider taken from the save provider pool and released by
        /// the using block right after the call. The result is built from the service's output ID
        /// and TypeID and is null when no ID came back.
        /// </summary>
        public static RAddressFIAS GetByAddress(RAddress address)
        {
            RGetFIASByAddressParametersService svc = new RGetFIASByAddressParametersService(address);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                svc.Execute(provider);
            }
            return svc.FindResult;
        }

        /// <summary>
        /// When no record is found, nothing is copied and ClearFIAS is called on the address
        /// instead.
        /// </summary>
        public static void GetAndSetForAddress(RAddress address)
        {
            var addressFIAS = GetByAddress(address);
            if (addressFIAS != null)
            {
                addressFIAS.SetForAddress(address);
            }
            else address.ClearFIAS();
        }

        #region IAddressDictionaryRecord Members

        /// <summary>
        /// The explicit interface members expose the typed level fields as IAddressField; Code is
        /// the record ID as text, for example ID 42 gives "42".
        /// </summary>
        IAddressField IAddressDictionaryRecord.Region
        {
            get { return Region; }
        }

        IAddressField IAddressDictionaryRecord.Area
        {
            get { return Area; }
        }

        IAddressField IAddressDictionaryRecord.City
        {
            get { return City; }
        }

        IAddressField IAddressDictionaryRecord.PopulationAggregate
        {
            get { return PopulationAggregate; }
        }

        IAddressField IAddressDictionaryRecord.Plan
        {
            get { return Plan; }
        }

        IAddressField IAddressDictionaryRecord.Street
        {
            get { return Street; }
        }

        string IAddressDictionaryRecord.Code
        {
            get { return ID.ToString(); }
        }

        #endregion
    }

    /// <summary>
    /// Reads child records through FIAS.GetListByGUID_CRS with a data reader, taking each item's ID
    /// from OBID and its type from OBTP; the query parameters are p_sGUID and p_nLEVL.
    /// </summary>
    [RReadCollection("FIAS.GetListByGUID_CRS", Method=RReadMethod.DataReader, ColID="OBID", ColTypeID="OBTP", AutoAddErrorParam = false)]
    public class RAddressFIASCollection
        : RObjectCollection<RAddressFIAS>
    {
        /// <summary>
        /// The constructor sets both query parameters; Load then reads with them, as AllRegions and
        /// GetChildAddresses do.
        /// </summary>
        public RAddressFIASCollection(string gUID, FIASLevelTypes level)
        {
            GUID = gUID;
            Level = level;
        }

        [RServiceProperty("p_sGUID")]
        public string GUID { get; set; }

        [RServiceProperty("p_nLEVL")]
        private decimal LevelID { get; set; }

        /// <summary>
        /// Level is the enum view of LevelID and is not itself a parameter; setting it stores the
        /// enum's integer value as a decimal, so a member with value 3 sends 3.
        /// </summary>
        [RNonServiceProperty]
        public FIASLevelTypes Level
        {
            get
            {
                return (FIASLevelTypes)(int)LevelID;
            }
            set
            {
                LevelID = (decimal)(int)value;
            }
        }
    }
}
