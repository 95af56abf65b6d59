/*
 * Models a postal address as a business object that can be loaded and saved. It holds a country,
 * six RAddressField parts (region, area, city, population aggregate, plan and street) and text
 * parts such as house, building, apartment, postcode and the CLADR, OKATO, OKTMO and FIAS codes.
 * Most getters call CheckLoad first. The country and the six parts are created lazily through
 * StdGet, and their PropertyChanged events are relayed upward so the ToString text refreshes. The
 * assigned RAddressType drives the rest: it sets ADRT, pushes fill modes onto the parts, and
 * decides which parts ToString shows and which ValidateAddress requires. Saving validates first
 * and copies the owner's ID and TypeID into MBID and MBST, while ClearAddress and RestoreAddress
 * keep one snapshot so a cleared address can be put back.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Address.FIAS;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// The attribute arguments follow one pattern: a column-style name starting n40, a parameter
    /// name starting p_, and, where given, a sub-property such as ID, Name or Type. The p_nOBID
    /// entry is declared InputOutput on save and Input on load, and p_bNew carries the New flag on
    /// save only.
    /// </summary>
    [RSavedClassProperty("n40npad", "p_sNPAD", "Name")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RSavedProcedure("ADRESS.saveAddress", ThisOnly = true, CallLoad = false)]
    [RDeleteProcedure("ADRESS.deleteAddress", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.ora_Integer, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.ora_Integer, SavedDirection = ParameterDirection.InputOutput, DeleteName = "")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.ora_Integer, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("ADRESS.GetAddress", AutoAddErrorParam = false)]
    public class RAddress : RObject, IAddress
    {
        /// <summary>
        /// Backing fields for the lazily created child objects. A null value means the next getter
        /// call asks StdGet for the instance and subscribes to its PropertyChanged event.
        /// </summary>
        private RCountry objCountry;
        private RAddressField objPopulationAggregate;
        private RAddressField objRegion;
        private RAddressField objCity;
        /// <summary>
        /// Numeric address-type code kept alongside objAddressType. The AddressType setter keeps it
        /// in step with Type, or sets it to zero when the type is null.
        /// </summary>
        private decimal nADRT;
        private RAddressType objAddressType;
        /// <summary>
        /// Together with nMBST, the only owner data stored on the address: MBID takes the owner's
        /// ID and MBST its TypeID, written by the Owner setter and again in VirtSave.
        /// </summary>
        private decimal nMBID;
        private long nMBST;
        private string sHouse;
        private string sKLVR;
        private string sStructure;
        private string sCLADR;
        private string sOKATO;
        private string sOKTMO;
        private string sApartment;
        private string sCodeInExternalDirectory;
        private string sPostCode;
        private string sBuilding;
        private RAddressField objArea;
        private RAddressField objPlan;
        private RAddressField objStreet;
        private string sExternalDirectory;
        private string sCodeInExternalDirectoryInterpretation;
        private string sFIAS;
        /// <summary>
        /// Nullable so that ClearAddress and ClearFIAS can reset the FIAS type to no value instead
        /// of to zero.
        /// </summary>
        private decimal? nFICT;
        private string sFIVR;
        /// <summary>
        /// Per-instance identity created at construction. Equals and GetHashCode use only this, so
        /// two RAddress objects with the same database ID are still unequal, and a copy filled by
        /// CopyFromAddress keeps its own value.
        /// </summary>
        private Guid guid = System.Guid.NewGuid();

        private RObject objOwner;
        /// <summary>
        /// Single snapshot filled by ClearAddress(true) and consumed by RestoreAddress; it is null
        /// when there is nothing to restore.
        /// </summary>
        private RAddress objSavedAddress;

        /// <summary>
        /// All three constructors end in Initialization, so Name starts as an empty string
        /// whichever base constructor runs.
        /// </summary>
        public RAddress()
        {
            Initialization();
        }

        public RAddress(decimal p_nID)
            : base(p_nID)
        {
            Initialization();
        }

        public RAddress(bool isNew)
            : base(isNew)
        {
            Initialization();
        }

        /// <summary>
        /// Virtual and called from the constructors, so an override in a subclass runs before that
        /// subclass's own constructor body has executed.
        /// </summary>
        protected virtual void Initialization()
        {
            Name = String.Empty;
        }

       
        [RValidateProperty]
        [RSavedProperty("n40cntr", "p_nCNTR", "ID")]
        public RCountry Country
        {
            get
            {
                // While the field is null, including after the setter stored null, the next read
                // fetches the country through StdGet. It then turns off its IsEditMode and relays
                // its PropertyChanged events.
                CheckLoad();
                if (objCountry == null)
                {
                    objCountry = StdGet(objCountry, "Country") as RCountry;
                    objCountry.IsEditMode = false;
                    objCountry.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objCountry_PropertyChanged);
                }
                return objCountry;
            }
            set
            {
                objCountry = value;
                // IsRussia is raised along with Country and ToString because both derived values
                // read Country.
                NotifyPropertyChanged(() => Country);
                NotifyPropertyChanged(() => ToString);
                NotifyPropertyChanged(() => IsRussia);
            }
        }

        /// <summary>
        /// Relays any change inside the country object as a change of Country and of the ToString
        /// text, so a display bound to the address refreshes when the country's names change.
        /// </summary>
        void objCountry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(() => Country);
            NotifyPropertyChanged(() => ToString);
        }

        public bool IsRussia
        {
            get
            {
                // True only when a country is set and its ID equals 643m. Reading Country here can
                // trigger CheckLoad and the lazy StdGet fetch.
                return (Country != null && Country.ID == 643m);
            }
        }

        /// <summary>
        /// Same lazy pattern as the other parts: the first read fetches the instance and
        /// subscribes. There is no setter, so CopyFromAddress and ClearAddress change the part in
        /// place through Clone and ClearInfo.
        /// </summary>
        [RSavedProperty("n40pntp", "p_sPNTP", "Type")]
        [RSavedProperty("n40pnnm", "p_sPNNM", "Name")]
        public RAddressField PopulationAggregate
        {
            get
            {
                CheckLoad();
                if (objPopulationAggregate == null)
                {
                    objPopulationAggregate = StdGet(objPopulationAggregate, "PopulationAggregate") as RAddressField;
                    
                    objPopulationAggregate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objPopulationAggregate_PropertyChanged);
                }
                return objPopulationAggregate;
            }
        }

        /// <summary>
        /// Turns a change inside the part into change notifications for the part and for ToString;
        /// the handlers for the other five parts below do the same.
        /// </summary>
        void objPopulationAggregate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("PopulationAggregate");
            NotifyPropertyChanged("ToString");
        }

        [RSavedProperty("n40rgnm", "p_sRGNM", "Name")]
        [RSavedProperty("n40trnm", "p_sTRNM", "Type")]
        public RAddressField Region
        {
            get
            {
                CheckLoad();
                if (objRegion == null)
                {
                    objRegion = StdGet(objRegion, "Region") as RAddressField;
                    
                    objRegion.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objRegion_PropertyChanged);
                }
                return objRegion;
            }
        }

        void objRegion_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(() => Region);
            NotifyPropertyChanged(() => ToString);
        }

        [RSavedProperty("n40sity", "p_sSITY", "Name")]
        [RSavedProperty("n40tsit", "p_sTSIT", "Type")]
        public RAddressField City
        {
            get
            {
                CheckLoad();
                if (objCity == null)
                {
                    objCity = StdGet(objCity, "City") as RAddressField;
                    
                    objCity.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objCity_PropertyChanged);
                }
                return objCity;
            }
        }

        void objCity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(() => City);
            NotifyPropertyChanged(() => ToString);
        }

        /// <summary>
        /// Within this class it is written only by the AddressType setter. VirtLoad resolves
        /// AddressType from the raw n40adrt column, not from this property.
        /// </summary>
        [RSavedProperty("n40adrt", "p_nADRT", DeleteName="ADRT")]
        protected virtual decimal ADRT
        {
            get
            {
                CheckLoad();
                return nADRT;
            }
            set { nADRT = value; }
        }

        public RAddressType AddressType
        {
            get
            {
                CheckLoad();
                return objAddressType;
            }
            // Order matters: ADRT is updated before checAddresskFields, which reads AddressType
            // back and copies its fill modes onto the parts. With a null type, ADRT becomes 0 and
            // the parts keep whatever fill modes they had.
            set
            {
                objAddressType = value;
                if (objAddressType == null)
                {
                    ADRT = 0;
                }
                else 
                {
                    ADRT = objAddressType.Type;
                    NotifyPropertyChanged("AddressType");
                }
                
                checAddresskFields();                
            }
        }

        /// <summary>
        /// When no owner object was assigned, Owner rebuilds a plain RObject from this value and
        /// MBST.
        /// </summary>
        [RSavedProperty("n40mbid", "p_nMBID", DeleteName="MBID")]
        protected virtual decimal MBID
        {
            get
            {
                CheckLoad();
                return nMBID;
            }
            set { nMBID = value; }
        }

        [RSavedProperty("n40mbst", "p_nMBST", DeleteName = "MBST")]
        protected virtual long MBST
        {
            get
            {
                CheckLoad();
                return nMBST;
            }
            set { nMBST = value; }
        }

        [RValidateProperty]
        [RSavedProperty("n40hous", "p_sHOUS")]
        public string House
        {
            get
            {
                CheckLoad();
                // A null backing value becomes string.Empty on first read. This lets ToString and
                // the validators compare against string.Empty without null checks; the other
                // string properties follow the same rule.
                if (sHouse == null)
                {
                    sHouse = string.Empty;
                }
                return sHouse;
            }
            set
            {
                sHouse = value;
                NotifyPropertyChanged("House");
                NotifyPropertyChanged("ToString");
            }
        }

        /// <summary>
        /// Copied by neither CopyFromAddress nor ClearAddress; only ClearKLADR resets it.
        /// </summary>
        [RSavedProperty("n40klvr", "p_sKLVR")]
        public string KLVR
        {
            get
            {
                CheckLoad();
                if (sKLVR == null)
                {
                    sKLVR = string.Empty;
                }
                return sKLVR;
            }
            set
            {
                sKLVR = value;
                NotifyPropertyChanged("KLVR");
            }
        }

        [RSavedProperty("n40comp", "p_sCOMP")]
        public string Structure
        {
            get
            {
                CheckLoad();
                if (sStructure == null)
                {
                    sStructure = string.Empty;
                }
                return sStructure;
            }
            set
            {
                sStructure = value;
                NotifyPropertyChanged("Structure");
                NotifyPropertyChanged("ToString");
            }
        }

        [RSavedProperty("n40klad", "p_sKLAD")]
        [RValidateProperty]
        public string CLADR
        {
            get
            {
                CheckLoad();
                if (sCLADR == null)
                {
                    sCLADR = string.Empty;
                }
                return sCLADR;
            }
            set
            {
                sCLADR = value;
                NotifyPropertyChanged("CLADR");
            }
        }

        [RValidateProperty]
        [RSavedProperty("n40code", "p_sCODE")]
        public string OKATO
        {
            get
            {
                CheckLoad();
                if (sOKATO == null)
                {
                    sOKATO = string.Empty;
                }
                return sOKATO;
            }
            set
            {
                sOKATO = value;
                NotifyPropertyChanged("OKATO");
            }
        }

        [RSavedProperty("n40oktm", "p_sOKTM")]
        [RValidateProperty]
        public string OKTMO
        {
            get
            {
                CheckLoad();
                if (sOKTMO == null)
                {
                    sOKTMO = string.Empty;
                }
                return sOKTMO;
            }
            set
            {
                sOKTMO = value;
                NotifyPropertyChanged("OKTMO");
            }
        }

        [RSavedProperty("n40aprt", "p_sAPRT")]
        [RValidateProperty]
        public string Apartment
        {
            get
            {
                CheckLoad();
                if (sApartment == null)
                {
                    sApartment = string.Empty;
                }
                return sApartment;
            }
            set
            {
                sApartment = value;
                NotifyPropertyChanged("Apartment");
                NotifyPropertyChanged("ToString");
            }
        }

        [RSavedProperty("n40edid", "p_sEDID")]
        public string CodeInExternalDirectory
        {
            get
            {
                CheckLoad();
                if (sCodeInExternalDirectory == null)
                {
                    sCodeInExternalDirectory = string.Empty;
                }
                return sCodeInExternalDirectory;
            }
            set
            {
                sCodeInExternalDirectory = value;
                NotifyPropertyChanged("CodeInExternalDirectory");
            }
        }

        [RValidateProperty]
        [RSavedProperty("n40indx", "p_sINDX")]
        public string PostCode
        {
            get
            {
                CheckLoad();
                if (sPostCode == null)
                {
                    sPostCode = string.Empty;
                }
                return sPostCode;
            }
            set
            {
                sPostCode = value;
                NotifyPropertyChanged("PostCode");
                NotifyPropertyChanged("ToString");
            }
        }

        [RSavedProperty("n40bldn", "p_sBLDN")]
        [RValidateProperty]
        public string Building
        {
            get
            {
                CheckLoad();
                if (sBuilding == null)
                {
                    sBuilding = string.Empty;
                }
                return sBuilding;
            }
            set
            {
                sBuilding = value;
                NotifyPropertyChanged("Building");
                NotifyPropertyChanged("ToString");
            }
        }

        [RSavedProperty("n40area", "p_sAREA", "Name")]
        [RSavedProperty("n40tare", "p_sTARE", "Type")]
        public RAddressField Area
        {
            get
            {
                CheckLoad();
                if (objArea == null)
                {
                    objArea = StdGet(objArea, "Area") as RAddressField;
                    
                    objArea.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objArea_PropertyChanged);
                }
                return objArea;
            }
        }

        void objArea_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Area");
            NotifyPropertyChanged("ToString");
        }

        [RSavedProperty("n40plan", "p_sPLAN", "Name")]
        [RSavedProperty("n40plnt", "p_sPLNT", "Type")]
        public RAddressField Plan
        {
            get
            {
                CheckLoad();
                if (objPlan == null)
                {
                    objPlan = StdGet(objPlan, "Plan") as RAddressField;
                    
                    objPlan.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objPlan_PropertyChanged);
                }
                return objPlan;
            }
        }

        void objPlan_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(() => Plan);
            NotifyPropertyChanged(() => ToString);
        }

        [RSavedProperty("n40sttp", "p_sSTTP", "Type")]
        [RSavedProperty("n40stnm", "p_sSTNM", "Name")]
        public RAddressField Street
        {
            get
            {
                CheckLoad();
                if (objStreet == null)
                {
                    objStreet = StdGet(objStreet, "Street") as RAddressField;
                    
                    objStreet.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objStreet_PropertyChanged);
                }
                return objStreet;
            }
        }

        void objStreet_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("Street");
            NotifyPropertyChanged("ToString");
        }

        /// <summary>
        /// Its attribute gives an empty parameter name, unlike the saved fields above.
        /// CopyFromAddress and ClearAddress leave this value and
        /// CodeInExternalDirectoryInterpretation untouched.
        /// </summary>
        [RSavedProperty("n40edst_", "")]
        public string ExternalDirectory
        {
            get
            {
                CheckLoad();
                if (sExternalDirectory == null)
                {
                    sExternalDirectory = string.Empty;
                }
                return sExternalDirectory;
            }
            set
            {
                sExternalDirectory = value;
                NotifyPropertyChanged(() => ExternalDirectory);
            }
        }
        
        [RSavedProperty("n40edid_", "")]
        public string CodeInExternalDirectoryInterpretation
        {
            get
            {
                CheckLoad();
                if (sCodeInExternalDirectoryInterpretation == null)
                {
                    sCodeInExternalDirectoryInterpretation = string.Empty;
                }
                return sCodeInExternalDirectoryInterpretation;
            }
            set
            {
                sCodeInExternalDirectoryInterpretation = value;
                NotifyPropertyChanged(() => CodeInExternalDirectoryInterpretation);
            }
        }

        [RValidateProperty]
        [RSavedProperty("n40fias", "p_sFIAS")]
        public string FIAS
        {
            get
            {
                CheckLoad();
                if (sFIAS == null)
                {
                    sFIAS = string.Empty;
                }
                return sFIAS;
            }
            set
            {
                sFIAS = value;
                NotifyPropertyChanged("FIAS");
            }
        }

        /// <summary>
        /// Null means no FIAS type. ClearAddress and ClearFIAS set it back to null, and
        /// CopyFromAddress copies the nullable value as is.
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("n40fict", "p_nFICT")]
        public decimal? FIASType
        {
            get
            {
                CheckLoad();
                return nFICT;
            }
            set
            {
                nFICT = value;
                NotifyPropertyChanged("FIASType");
            }
        }

        [RSavedProperty("n40fivr", "p_sFIVR")]
        public string FIASVersion
        {
            get
            {
                CheckLoad();
                if (sFIVR == null)
                {
                    sFIVR = string.Empty;
                }
                return sFIVR;
            }
            set
            {
                sFIVR = value;
                NotifyPropertyChanged("FIASVersion");
            }
        }

        public RObject Owner
        {
            get
            {
                CheckLoad();
                // With no owner object assigned, a bare RObject is built from the stored MBID and
                // MBST with an empty name and cached, so this getter does not return null.
                if (objOwner == null)
                {
                    objOwner = new RObject(MBID, MBST, string.Empty);
                }
                return objOwner;
            }

            // Writes the owner's ID and TypeID straight through to MBID and MBST, so the stored
            // values follow the latest owner even before VirtSave copies them again.
            set
            {
                objOwner = value;
                MBID = objOwner.ID;
                MBST = objOwner.TypeID;
            }
        }

        /// <summary>
        /// A read-only property, not an override of object.ToString, that builds the display text.
        /// The country text is used only when both Country and AddressType are set: EngName when
        /// the type's LanguageCountry is Eng, Name otherwise.
        /// </summary>
        public string ToString
        {
            get
            {
                string res = string.Empty;
                string countryName = string.Empty;
                if (Country != null && AddressType != null)
                {

                    if (AddressType.LanguageCountry == LanguageCountryName.Eng)
                    {
                        countryName = Country.EngName;
                    }
                    else
                    {
                        countryName = Country.Name;
                    }
                }
                // When every part from region to apartment is empty, the text is the country
                // followed by Name. The country is dropped if Name already contains it, ignoring
                // case. For example, country "X" with Name "Depot" gives "X, Depot", and with Name
                // "x depot" gives just "x depot".
                if (Region.IsEmpty && Area.IsEmpty && City.IsEmpty && PopulationAggregate.IsEmpty
                    && Plan.IsEmpty && Street.IsEmpty && House == string.Empty && Apartment == string.Empty)
                {
                    if (!string.IsNullOrEmpty(countryName))
                    {
                        if (string.IsNullOrEmpty(Name) || Name.IndexOf(countryName, StringComparison.OrdinalIgnoreCase) == -1)
                            res += countryName;
                    }
                    if (res == string.Empty)
                    {
                        res = Name;
                    }
                    else 
                    {
                        res = res + ", " + Name;
                    }
                }
                else
                {
                    // Otherwise parts are appended in a fixed order: country, postcode, region,
                    // area, city, population aggregate, plan, street, house, building, structure,
                    // apartment. Each is skipped when empty or when the type's fill mode for it is
                    // NotShow (Structure is tested against FillModeBuilding), and every non-empty
                    // part shows when there is no type. Parts are joined with ", " and Name is
                    // added in parentheses; e.g. no type, PostCode "101000", a city part and House
                    // "5" give "101000, <city text>, д. 5".
                    if (!string.IsNullOrEmpty(countryName))
                        res += countryName;
                    if (PostCode != string.Empty && (AddressType == null || AddressType.FillModePostCode != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + PostCode;
                    }
                    if (!Region.IsEmpty && (AddressType == null || AddressType.FillModeRegion != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + Region;
                    }
                    if (!Area.IsEmpty && (AddressType == null || AddressType.FillModeArea != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + Area;
                    }
                    if (!City.IsEmpty && (AddressType == null || AddressType.FillModeCity != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + City;
                    }
                    if (!PopulationAggregate.IsEmpty && (AddressType == null || AddressType.FillModePopulationAggregate != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + PopulationAggregate;
                    }
                    if (!Plan.IsEmpty && (AddressType == null || AddressType.FillModePlan != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + Plan;
                    }
                    if (!Street.IsEmpty && (AddressType == null || AddressType.FillModeStreet != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + Street;
                    }
                    if (House != string.Empty && (AddressType == null || AddressType.FillModeHouse != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + "д. " + House;
                    }
                    if (Building != string.Empty && (AddressType == null || AddressType.FillModeBuilding != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + "корп. " + Building;
                    }
                    if (Structure != string.Empty && (AddressType == null || AddressType.FillModeBuilding != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + "стр. " + Structure;
                    }
                    if (Apartment != string.Empty && (AddressType == null || AddressType.FillModeApartment != AddressFieldFillingMode.NotShow))
                    {
                        res = (res != string.Empty ? res + ", " : string.Empty) + "кв. " + Apartment;
                    }
                    if (Name != string.Empty)
                    {
                        res = res + " (" + Name + ")";
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// The explicit IAddress members return the same lazy getters, so interface callers receive
        /// the same cached instances, with the same subscriptions, as class callers.
        /// </summary>
        QUARATOR.Business.Core.IObject IAddress.Owner
        {
            get { return Owner; }
        }

        IAddressField IAddress.Area
        {
            get { return Area; }
        }

        IAddressField IAddress.Street
        {
            get { return Street; }
        }

        IAddressField IAddress.PopulationAggregate
        {
            get { return PopulationAggregate; }
        }

        IAddressField IAddress.Region
        {
            get { return Region; }
        }

        IAddressField IAddress.City
        {
            get { return City; }
        }

        IAddressType IAddress.AddressType
        {
            get { return AddressType; }
        }

        ICountry IAddress.Country
        {
            get { return Country; }
        }

        /// <summary>
        /// Two RAddress instances are equal only when they share the guid, and nothing here copies
        /// the guid between instances. For any other object, including null, the base Equals
        /// decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            RAddress addr = obj as RAddress;
            if (addr != null)
            {
                if (this.guid == addr.guid)
                    return true;
                else return false;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            // Hashes the same guid that Equals compares, so equal addresses hash alike and
            // hash-based collections keep each instance separate.
            return guid.GetHashCode();
        }

        /// <summary>
        /// Copies six fill modes from the address type onto the parts. Reading each part goes
        /// through its lazy getter, so this call also creates and subscribes any part not yet
        /// fetched; with a null type nothing changes.
        /// </summary>
        private void checAddresskFields()
        {
            if (AddressType != null)
            {
                Region.FillMode = AddressType.FillModeRegion;
                Area.FillMode = AddressType.FillModeArea;
                City.FillMode = AddressType.FillModeCity;
                PopulationAggregate.FillMode = AddressType.FillModePopulationAggregate;
                Plan.FillMode = AddressType.FillModePlan;
                Street.FillMode = AddressType.FillModeStreet;
            }
        }

        /// <summary>
        /// Prepares a new, unsaved address. The owner is set first so MBID and MBST are filled,
        /// then the type, which sets ADRT and the parts' fill modes, and finally New is set to
        /// true.
        /// </summary>
        public void Create(QUARATOR.Common.RObject p_objOwner, RAddressType p_objAddressType)
        {
            Owner = p_objOwner;
            AddressType = p_objAddressType;
            New = true;
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // After the base load, the type is found from the record itself: the collection is
            // chosen by the owner-type column n40mbst and searched by n40adrt together with the
            // same owner type. Assigning through the setter updates ADRT and the fill modes.
            // Convert.ToDecimal needs both columns to hold non-null values.
            AddressType = RAddressCollectionPull.GetAddressTypeCollection(Convert.ToDecimal(rec["n40mbst"])).FindByID(Convert.ToDecimal(rec["n40adrt"]), Convert.ToDecimal(rec["n40mbst"]));
            checAddresskFields();
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // Validation gates the save: any RError stops it with an RGeneralException carrying
            // the whole collection, while a collection holding only warnings lets the save go on.
            RErrorCollection e = ValidateAddress();
            if (e.Count > 0 && !e.ContainsOnlyWarnings)
            {
                throw new RGeneralException(e);
            }

            // Owner comes from its getter, which builds one from MBID and MBST when none was
            // assigned. An address never given an owner therefore fails here when MBST is still 0.
            // ID and TypeID are copied before base.VirtSave runs.
            if (Owner != null && Owner.TypeID != 0)
            {
                MBID = Owner.ID;
                MBST = Owner.TypeID;
            }
            else
            {
                throw new RGeneralException("Не указан владелец адреса");
            }
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Copies content, not identity. Country is assigned the source's country, the six source
        /// parts are passed to Clone on this address's own part objects so its subscriptions stay
        /// attached, and the text and code fields go through their setters and raise notifications.
        /// Name, AddressType, Owner, KLVR and the external-directory values are not copied, and a
        /// null source does nothing.
        /// </summary>
        public void CopyFromAddress(RAddress address)
        {
            if (address != null)
            {
                Country = address.Country;
                Region.Clone(address.Region);
                Area.Clone(address.Area);
                City.Clone(address.City);
                PopulationAggregate.Clone(address.PopulationAggregate);
                Plan.Clone(address.Plan);
                Street.Clone(address.Street);

                this.PostCode = address.PostCode;
                this.OKATO = address.OKATO;
                this.CLADR = address.CLADR;
                this.House = address.House;
                this.Building = address.Building;
                this.Structure = address.Structure;
                this.Apartment = address.Apartment;
                this.OKTMO = address.OKTMO;
                this.FIAS = address.FIAS;
                this.FIASType = address.FIASType;
                this.FIASVersion = address.FIASVersion;
            }
        }

        /// <summary>
        /// With changeResidency, the current content is first copied into a new RAddress(true) and
        /// Country becomes null. Otherwise Country is reset to RCountry.ResidentCountry and no
        /// snapshot is taken, so an earlier one stays. Calling it twice with true before
        /// RestoreAddress replaces the snapshot with the already-cleared values.
        /// </summary>
        public void ClearAddress(bool changeResidency = false)
        {
            if (changeResidency)
            {
                objSavedAddress = new RAddress(true);
                objSavedAddress.CopyFromAddress(this); 
                Country = null;
            }
            else
            {
                Country = RCountry.ResidentCountry;
            }

            // Both paths then empty the six parts through ClearInfo and blank the same text and
            // code fields that CopyFromAddress copies.
            Region.ClearInfo();
            Area.ClearInfo();
            City.ClearInfo();
            PopulationAggregate.ClearInfo();
            Plan.ClearInfo();
            Street.ClearInfo();

            this.PostCode = string.Empty;
            this.OKATO = string.Empty;
            this.CLADR = string.Empty;
            this.House = string.Empty;
            this.Building = string.Empty;
            this.Structure = string.Empty;
            this.Apartment = string.Empty;
            this.OKTMO = string.Empty;
            this.FIAS = string.Empty;
            this.FIASType = null;
            this.FIASVersion = string.Empty;
        }

        /// <summary>
        /// Copies the snapshot back through CopyFromAddress and drops it, so a second call does
        /// nothing; without a prior ClearAddress(true) this is a no-op.
        /// </summary>
        public void RestoreAddress()
        {
            if (objSavedAddress != null)
            {
                this.CopyFromAddress(objSavedAddress);
                objSavedAddress = null;
            }
        }

        #region Методы поиска адреса
        #region Metode GetObjectFullAddress
        /// <summary>
        /// Convenience overload that passes no special address type.
        /// </summary>
        public static string GetObjectFullAddressByTemplate(decimal templateID, RObject owner)
        {
            return GetObjectFullAddressByTemplate(templateID, owner, null);
        }

        /// <summary>
        /// Runs RGetObjectFullAddressService synchronously with the template, owner and optional
        /// address type ID, and returns its ResultAddress after Execute.
        /// </summary>
        public static string GetObjectFullAddressByTemplate(decimal templateID, RObject owner, decimal? specialAddressTypeID)
        {
            Services.RGetObjectFullAddressService serv = new Services.RGetObjectFullAddressService(templateID, owner, specialAddressTypeID);
            serv.Execute();
            return serv.ResultAddress;
        }

        #endregion Metode GetObjectFullAddress
        #endregion Методы поиска адреса

        /// <summary>
        /// IsMatch finds the pattern anywhere in the string, so the result is true whenever the
        /// input contains six consecutive digits. For example, "123456" gives true and "12345"
        /// gives false. Regex.IsMatch throws on a null string, and ValidateAddress only calls this
        /// with a non-empty postcode.
        /// </summary>
        public static bool IsValidRussianPostCode(string postCode)
        {
            bool err = false;
            System.Text.RegularExpressions.Regex exp = new System.Text.RegularExpressions.Regex(@"\d{6,6}");
            err = exp.IsMatch(postCode);
            return err;
        }

        /// <summary>
        /// Builds a fresh collection on each call. With no address type nothing is checked and the
        /// collection is empty; VirtSave treats RError entries as blocking and RWarning entries as
        /// not blocking.
        /// </summary>
        public virtual RErrorCollection ValidateAddress()
        {
            RErrorCollection res = new RErrorCollection();
            if( AddressType == null )
            {
                return res;
            }
            //Проверка кода КЛАДР:
            if (string.IsNullOrEmpty(sCLADR) && AddressType.UseKLADRDictonary && Country == RCountry.ResidentCountry && !RAddressFIAS.CanUseFIAS)
            {
                // The CLADR check applies only to resident-country addresses whose type uses the
                // CLADR dictionary while FIAS is unavailable. The FIAS check below applies only
                // while FIAS is available, so at most one of the two codes is demanded. NotEmpty
                // yields an error, ShouldBe a warning, and any other mode nothing.
                if (AddressType.FillModeKLADRCode == AddressFieldFillingMode.NotEmpty)
                {
                    res.Add(new RError("TEXT", AddressType.Name + ": Не задан код КЛАДР"));
                }
                else if (AddressType.FillModeKLADRCode == AddressFieldFillingMode.ShouldBe)
                {
                    res.Add(new RWarning("TEXT", AddressType.Name + ": Не задан код КЛАДР"));
                }
            }
            //Проверка кода ФИАС:
            if (string.IsNullOrEmpty(FIAS) && AddressType.UseFIASDictonary && Country == RCountry.ResidentCountry && RAddressFIAS.CanUseFIAS)
            {
                if (AddressType.FillModeFIASCode == AddressFieldFillingMode.NotEmpty)
                {
                    res.Add(new RError("TEXT", AddressType.Name + ": Не задан код ФИАС"));
                }
                else if (AddressType.FillModeFIASCode == AddressFieldFillingMode.ShouldBe)
                {
                    res.Add(new RWarning("TEXT", AddressType.Name + ": Не задан код ФИАС"));
                }
            }
            
            //Проверка страны
            if (Country == null && AddressType.FillModeCountry == AddressFieldFillingMode.NotEmpty)
            {
                // A missing country is only ever an error, raised under NotEmpty; there is no
                // warning level for it.
                res.Add(new RError("TEXT", AddressType.Name + ": Не задана страна"));
            }
            //Проверка индекса
            if (string.IsNullOrEmpty(PostCode) )
            {
                // An empty postcode can fail only the NotEmpty rule. A non-empty one is
                // format-checked only for the resident country, so postcodes for other countries
                // pass in any form.
                if (AddressType.FillModePostCode == AddressFieldFillingMode.NotEmpty )
                {
                    res.Add(new RError("TEXT", AddressType.Name + ": Не задан почтовый индекс"));
                }
            }
            else if (Country == RCountry.ResidentCountry && !IsValidRussianPostCode(PostCode))
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Задан неверный почтовый индекс для страны резидента"));
            }

            //Проверка региона
            if (string.IsNullOrEmpty(Region.Name) && AddressType.FillModeRegion == AddressFieldFillingMode.NotEmpty )
            {
                // The part checks look only at each part's Name, so a part whose Name is empty
                // counts as missing whatever else it holds.
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан регион"));
            }
            //Проверка района
            if (string.IsNullOrEmpty(Area.Name) && AddressType.FillModeArea == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан район"));
            }
            //Проверка города
            if (string.IsNullOrEmpty(City.Name) && AddressType.FillModeCity == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан город"));
            }
            //Проверка населенного пункта
            if (string.IsNullOrEmpty(PopulationAggregate.Name) && AddressType.FillModePopulationAggregate == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан населенный пункт"));
            }
            //Проверка планировочной структуры
            if (string.IsNullOrEmpty(Plan.Name) && AddressType.FillModePlan == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задана планировочная структура"));
            }
            //Проверка улицы
            if (string.IsNullOrEmpty(Street.Name) && AddressType.FillModeStreet == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задана улица"));
            }
            //Проверка номера дома
            if (string.IsNullOrEmpty(House) && AddressType.FillModeHouse == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан номер дома"));
            }
            //Проверка корпуса
            if (string.IsNullOrEmpty(Building) && AddressType.FillModeBuilding == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан корпус дома"));
            }
            //Проверка квартиры
            if (string.IsNullOrEmpty(Apartment) && AddressType.FillModeApartment == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан номер квартиры"));
            }
            //Проверка ОКАТО
            if (string.IsNullOrEmpty(OKATO) && Country == RCountry.ResidentCountry && AddressType.FillModeOKATOCode == AddressFieldFillingMode.NotEmpty )
            {
                // OKATO and OKTMO are required only for the resident country; for any other
                // country their NotEmpty mode is not checked here.
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан код ОКАТО"));
            }
            //Проверка ОКТМО
            if (string.IsNullOrEmpty(OKTMO) && Country == RCountry.ResidentCountry && AddressType.FillModeOKTMOCode == AddressFieldFillingMode.NotEmpty )
            {
                res.Add(new RError("TEXT", AddressType.Name + ": Не задан код ОКТМО"));
            }
            return res;
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Adds per-property checks to the base result, keyed by property name. The checks read
            // the current property values, not propValue, and any name not listed returns the base
            // result unchanged. Unlike ValidateAddress, OKATO and OKTMO are demanded here for any
            // country.
            IErrorCollection res = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "CLADR":
                    if (string.IsNullOrEmpty(CLADR) && AddressType.FillModeKLADRCode == AddressFieldFillingMode.NotEmpty && !RAddressFIAS.CanUseFIAS)
                    {
                        IError err = new RError("TEXT", "Не задан код КЛАДР");
                        res.Add(err);
                    }
                    break;
                case "Country":
                    // The && binds before ||, so an empty Name alone is an error, while an empty
                    // EngName is one only under NotEmpty. For example, Name "X", EngName "" and
                    // mode ShouldBe give no error.
                    if (string.IsNullOrEmpty(Country.Name) || (string.IsNullOrEmpty(Country.EngName) && AddressType.FillModeCountry == AddressFieldFillingMode.NotEmpty))
                    {
                        IError err = new RError("TEXT", "Не задана страна");
                        res.Add(err);
                    }
                    break;
                case "PostCode":
                    if (string.IsNullOrEmpty(PostCode) && AddressType.FillModePostCode == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан почтовый индекс");
                        res.Add(err);
                    }
                    break;
                case "House":
                    if (string.IsNullOrEmpty(House) && AddressType.FillModeHouse == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан номер дома");
                        res.Add(err);
                    }
                    break;
                case "Building":
                    if (string.IsNullOrEmpty(Building) && AddressType.FillModeBuilding == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан корпус дома");
                        res.Add(err);
                    }
                    break;
                case "Apartment":
                    if (string.IsNullOrEmpty(Apartment) && AddressType.FillModeApartment == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан номер квартиры");
                        res.Add(err);
                    }
                    break;
                case "OKATO":
                    if (string.IsNullOrEmpty(OKATO) && AddressType.FillModeOKATOCode == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан код ОКАТО");
                        res.Add(err);
                    }
                    break;
                case "OKTMO":
                    if (string.IsNullOrEmpty(OKTMO) && AddressType.FillModeOKTMOCode == AddressFieldFillingMode.NotEmpty)
                    {
                        IError err = new RError("TEXT", "Не задан код ОКТМО");
                        res.Add(err);
                    }
                    break;
                case "FIAS":
                    if (string.IsNullOrEmpty(FIAS) && AddressType.FillModeFIASCode == AddressFieldFillingMode.NotEmpty && RAddressFIAS.CanUseFIAS )
                    {
                        IError err = new RError("TEXT", "Не задан код ФИАС");
                        res.Add(err);
                    }
                    break;
            }

            return res;
        }

        public void ClearFIAS()
        {
            // Resets the FIAS code, type and version and also OKTMO and OKATO; CLADR and KLVR
            // stay.
            FIAS = string.Empty;
            FIASType = null;
            FIASVersion = string.Empty;
            OKTMO = string.Empty;
            OKATO = string.Empty;
        }

        public void ClearKLADR()
        {
            // Resets CLADR, KLVR and OKATO. OKATO is cleared by both this and ClearFIAS, while
            // OKTMO and the FIAS values stay.
            CLADR = string.Empty;
            KLVR = string.Empty;
            OKATO = string.Empty;
        }

    }
}
