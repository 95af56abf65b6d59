/*
 * Defines the persisted natural-person client object and the enum that reads the bank's name-order
 * setting. RBaseClient loads through PERSON.getPersonCRS and saves through PERSON.saveClient, and
 * its attributes map each property to a column and a procedure parameter. Each mapped getter calls
 * CheckLoad before it returns its backing field, and each setter raises change events for the
 * property and for values derived from it. Several boolean and int flags share one 15-character
 * string, CLFL, with one position per flag. Save and delete first register the object in the
 * provider's HistoryObjects list.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;



namespace QUARATOR.Business.Client
{
    /// <summary>
    /// порядок обработки имен клиентов в хранимой процедуре 
    /// </summary>
    public enum ClientNameConvertRule
    {
        /// <summary>
        /// Порядок слов в названии не важен. 
        /// </summary>
        NoConvert = 0,
        /// <summary>
        /// фамилия имя отчество
        /// </summary>
        FFNN = 1, 
        /// <summary>
        /// имя фамилия отчество 
        /// </summary>
        NFNN =2,
        /// <summary>
        /// имя отчество фамилия.
        /// </summary>
        NNFN =3,
        // The case rules of the client card's name fields, numbered as the other copy of this enum numbers them
        UpperCaseClientNameConvertRule = 1,
        /// <summary>
        /// Shares the value 2 with NFNN, just as UpperCaseClientNameConvertRule shares 1 with FFNN,
        /// so a value cast from 2 compares equal to both members.
        /// </summary>
        TitleCaseClientNameConvertRule = 2,
    }
    /// <summary>
    /// The save procedure is called with CallLoad=false and with session, PHID and OPID context
    /// values. p_nCLID is Input when loading and InputOutput when saving, so the save procedure can
    /// write the ID back into ID. p_bNew is sent only on save and carries New.
    /// </summary>
    [RSavedProcedure("PERSON.saveClient", CallLoad=false)]
    [RContextParameter(RContextParameter.SEID, "p_nSEID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID")]
    [RContextParameter(RContextParameter.OPID, "p_nOPID")]
    [RLoadProcedure("PERSON.getPersonCRS")]
    [RSavedClassProperty("p_nType", "p_nType", "TypeID", LoadDirection=System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Int64)]
    [RSavedClassProperty("p_nCLID", "ID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Int64, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Int64)]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Int64)]
   
    public class RBaseClient:RObject
    {
        /// <summary>
        /// Порядок слов в названии при сохранении.
        /// </summary>
        public static ClientNameConvertRule ClientNameConvertRule
        {
            // Reads the bank configuration on every access and casts it without a check, so a
            // number outside the defined members still yields an enum value.
            get
            {
                return (ClientNameConvertRule)REnvironment.Current.BankConfigReader.ConvertFamil;
            }
        }

        /// <summary>
        /// The citizenship ID and the cached country object are kept in step by the two properties
        /// below.
        /// </summary>
        private decimal? nCitizenshipID;
        private ICountry objCitizenship;
        /// <summary>
        /// Backing fields for the string properties; each getter replaces null with an empty string
        /// and stores it.
        /// </summary>
        string sCINN; string sNAMF; string sNAMI; string sNAMO; string sNMLF;
        string sNMLI; string sNMLO; string sWorkPlace; string sCode; string sTIEM;
        string sLBIR; string sESID; string sCLFL;
        /// <summary>
        /// Nullable dates stay null until they are loaded or set.
        /// </summary>
        DateTime? dtBITH; DateTime? dtCreate; DateTime? dtDeath; DateTime? dtModify;
        /// <summary>
        /// nTSEX holds the sex code; the SEX, isMan and isWoman properties read it.
        /// </summary>
        decimal nTAGO; decimal nSourceID; decimal nFRID; short nTSEX;
        /// <summary>
        /// Filled lazily through StdGet when first read.
        /// </summary>
        IUser objOperator; IDepartment objCreateDepartment;
        #region Constructor
        /// <summary>
        /// Each constructor ends with Initialization, so TypeID gets its default whichever base
        /// constructor ran.
        /// </summary>
        public RBaseClient()
        {
            Initialization();
        }
        /// <summary>
        /// Passes the new-object flag to the base constructor.
        /// </summary>
        public RBaseClient(bool bNew)
            :base(bNew)
        {
            Initialization();
        }

        /// <summary>
        /// Builds an object for an existing ID and type, for loading.
        /// </summary>
        public RBaseClient(decimal p_nID, Int64 p_nTypeID): base(p_nID, p_nTypeID)
        {
            Initialization();

        }
        /// <summary>
        /// A zero TypeID becomes 8. This virtual call runs inside the base constructor, before any
        /// derived constructor body, so an override cannot rely on state that body sets.
        /// </summary>
        protected virtual void Initialization()
        {
            if (this.TypeID == 0)
                this.TypeID = 8;
        }
        #endregion
        /// <summary>
        /// Marks the object as new and stamps the creating department from the current environment.
        /// Both assignments go through setters, so change events fire.
        /// </summary>
        public void Create()
        {
            this.New = true;
            this.CreatorDepartment = REnvironment.Current.Department;
        }
        /// <summary>
        /// Adds the object to the provider's history list before the base save. The Contains check
        /// keeps it from being added twice if it is saved again through the same provider.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if(!pConnection.HistoryObjects.Contains(this))
                pConnection.HistoryObjects.Add(this);
            base.VirtSave(pConnection);
        }
        /// <summary>
        /// Registers for history in the same way before the base delete runs.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            if (!provider.HistoryObjects.Contains(this))
                provider.HistoryObjects.Add(this);
            base.VirtDelete(provider);
        }
        #region Methods
        

        /// <summary>
        /// Builds the full-address service for this client, runs it and returns its ResultAddress;
        /// the text depends entirely on that service.
        /// </summary>
        public virtual string GetFullAddress()
        {
            Services.RGetPersonFullAddressService serv = new QUARATOR.Business.Client.Services.RGetPersonFullAddressService(this);
            serv.Execute();
            return serv.ResultAddress;
        }

        /// <summary>
        /// Each read goes through a getter that calls CheckLoad and turns null into an empty
        /// string, so Trim never sees null. Each write raises change events for the field and for
        /// FullName or LatinFullName.
        /// </summary>
        public void TrimFio()
        {
            NAMF = NAMF.Trim();
            NAMI = NAMI.Trim();
            NAMO = NAMO.Trim();
            NMLF = NMLF.Trim();
            NMLO = NMLO.Trim();
            NMLI = NMLI.Trim();
        }

        #endregion

        #region Nested Members

        /// <summary>
        /// The setter also raises SEX, isMan and isWoman, because all three are computed from TSEX.
        /// </summary>
        [RSavedProperty("n31tsex", "p_nTSEX")]
        public short TSEX
        {
            get
            {
                CheckLoad();

                return nTSEX;
            }
            set
            {
                nTSEX = value;

                RaisePropertyChanged(()=>TSEX);
                RaisePropertyChanged(()=>SEX);
                RaisePropertyChanged(()=>isMan);
                RaisePropertyChanged(()=>isWoman);

            }
        }

        /// <summary>
        /// Пол клиента. В бд хранится поле TSEX 1 - мужской, иначе - жен.
        /// </summary>
        public string SEX
        {
            // Only the value 1 gives the male label; 0, 2 or any other code gives the female one.
            get
            {
                if (TSEX != 1)
                    return "Женский";                
                else 
                    return "Мужской";
            }
        }
        /// <summary>
        /// True only for code 1.
        /// </summary>
        public bool isMan
        {
            get
            {
                if (TSEX != 1) //1 - Мужской пол
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// True only for code 0. With code 2, isMan and isWoman are both false while SEX still
        /// shows the female label.
        /// </summary>
        public bool isWoman
        {
            get
            {
                if (TSEX != 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Persisted ID of the citizenship country. Setting it clears the cached country, so the
        /// next Citizenship read fetches the country again.
        /// </summary>
        [RSavedProperty("n31cntr", "p_nCNTR")]
        protected decimal? CitizenshipID
        {
            get
            {
                CheckLoad();

                return nCitizenshipID;
            }
            set
            {
                nCitizenshipID = value;
                objCitizenship = null;

                RaisePropertyChanged(() => Citizenship);

            }
        }

        /// <summary>
        /// The getter fetches the country from the factory only when the cache is empty and an ID
        /// exists. If the factory does not return an RCountry, the as-cast leaves the cache null
        /// and the fetch is tried on each read.
        /// </summary>
        [RValidateProperty()]
        public ICountry Citizenship
        {
            get
            {
                if (objCitizenship == null)
             {
                    if (CitizenshipID != null)
                        objCitizenship = RBusinessObjectFactory.Current.GetObject(CitizenshipID.Value, typeof(Address.RCountry)) as Address.RCountry;

                }
                return objCitizenship;
            }
            // Writes the ID field directly instead of going through CitizenshipID, so the object
            // just assigned stays cached; a null value clears the ID.
            set
            {
                objCitizenship = value;

                if (objCitizenship != null)
                    nCitizenshipID = objCitizenship.ID;
                else
                    nCitizenshipID = null;
                RaisePropertyChanged(() => Citizenship);
            }
        }

        /// <summary>
        /// Birth date, mapped to p_dtBITH; null means not set.
        /// </summary>
        [RValidateProperty()]
        [RSavedProperty("n31bith", "p_dtBITH")]
        public DateTime? BITH
        {
            get
            {
                CheckLoad();
                return dtBITH;
            }
            set
            {
                dtBITH = value;

                RaisePropertyChanged(() => BITH);

            }
        }

        /// <summary>
        /// The getter never returns null, although the setter stores whatever it is given.
        /// </summary>
        [RSavedProperty("n31cinn", "p_sCINN")]
        public string INN
        {
            get
            {
                CheckLoad();
                if (this.sCINN == null)
                    this.sCINN = String.Empty;

                return this.sCINN;
            }
            set
            {
                this.sCINN = value;

                RaisePropertyChanged(() => INN);

            }
        }

        /// <summary>
        /// Surname part of FullName; the setter also raises FullName.
        /// </summary>
        [RSavedProperty("n31namf", "p_sNAMF")]
        [RValidateProperty()]
        public string NAMF
        {
            get
            {
                CheckLoad();
                if (sNAMF == null) sNAMF = String.Empty;
                return sNAMF;
            }
            set
            {
                 sNAMF = value;

                RaisePropertyChanged(() => NAMF);
                RaisePropertyChanged(() => FullName);

            }
        }
        /// <summary>
        /// Second part of FullName; the setter also raises FullName.
        /// </summary>
        [RSavedProperty("n31nami", "p_sNAMI")]
        [RValidateProperty()]
        public string NAMI
        {
            get
            {
                CheckLoad();
                if (sNAMI == null) sNAMI = String.Empty;
                return sNAMI;
            }
            set
            {
                sNAMI = value;
                RaisePropertyChanged(() => NAMI);
                RaisePropertyChanged(() => FullName);
            }
        }
        /// <summary>
        /// Third part of FullName; the setter also raises FullName.
        /// </summary>
        [RSavedProperty("n31namo", "p_sNAMO")]
        [RValidateProperty()]
        public string NAMO
        {
            get
            {
                CheckLoad();
                if (sNAMO == null) sNAMO = String.Empty;
                return sNAMO;
            }
            set
            {
                sNAMO = value;
                RaisePropertyChanged(() => NAMO);
                RaisePropertyChanged(() => FullName);
            }
        }
        /// <summary>
        /// The base object's name is the joined Cyrillic-field name.
        /// </summary>
        protected override string VirtGetName()
        {
            return this.FullName;
        }
        /// <summary>
        /// Joins only the non-empty parts with single spaces, so no space is doubled or leads. For
        /// example, "A", "" and "C" give "A C". Parts made only of spaces are not empty and are
        /// joined as they are.
        /// </summary>
        public string FullName
        {
            get
            {
                StringBuilder strBldr = new StringBuilder(100);

                if (!string.IsNullOrEmpty(NAMF))
                {
                    strBldr.Append(NAMF);
                }
                if (!string.IsNullOrEmpty(NAMI))
                {
                    if (strBldr.Length > 0) strBldr.Append(' ');
                    strBldr.Append(NAMI);
                }
                if (!string.IsNullOrEmpty(NAMO))
                {
                    if (strBldr.Length > 0) strBldr.Append(' ');
                    strBldr.Append(NAMO);
                }
                return strBldr.ToString();
            }
        }

        /// <summary>
        /// Latin surname field; the setter also raises LatinFullName.
        /// </summary>
        [RValidateProperty()]
        [RSavedProperty("n31nmlf", "p_sNMLF")]
        public string NMLF
        {
            get
            {
                CheckLoad();
                if (sNMLF == null) sNMLF = String.Empty;
                return sNMLF;
            }
            set
            {
                sNMLF = value;
                RaisePropertyChanged(() => NMLF);
                RaisePropertyChanged(() => LatinFullName);

            }
        }
        /// <summary>
        /// Latin second-part field; the setter also raises LatinFullName.
        /// </summary>
        [RSavedProperty("n31nmli", "p_sNMLI")]
        [RValidateProperty()]
        public string NMLI
        {
            get
            {
                CheckLoad();
                if (sNMLI == null) sNMLI = String.Empty;
                return sNMLI;
            }
            set
            {
                sNMLI = value;
                RaisePropertyChanged(() => NMLI);
                RaisePropertyChanged(() => LatinFullName);

            }
        }
        /// <summary>
        /// Latin third-part field; the setter also raises LatinFullName.
        /// </summary>
        [RValidateProperty()]
        [RSavedProperty("n31nmlo", "p_sNMLO")]
        public string NMLO
        {
            get
            {
                CheckLoad();
                if (sNMLO == null) sNMLO = String.Empty;
                return sNMLO;
            }
            set
            {
                sNMLO = value;
                RaisePropertyChanged(() => NMLO);
                RaisePropertyChanged(() => LatinFullName);

            }
        }
        /// <summary>
        /// Unlike FullName, this adds a space before NMLI and NMLO even when nothing comes before
        /// them. For example, NMLF "" and NMLI "B" give " B".
        /// </summary>
        public string LatinFullName
        {
            get
            {
                string strRes = String.Empty;       
                if(!String.IsNullOrEmpty(NMLF))
                    strRes += NMLF;
                if(!String.IsNullOrEmpty(NMLI))
                    strRes += " " + NMLI;        
                if(!String.IsNullOrEmpty(NMLO))
                    strRes += " " + NMLO;
                return strRes;
        
            }
        }

        /// <summary>
        /// Workplace text; a null value reads back as an empty string.
        /// </summary>
        [RValidateProperty()]
        [RSavedProperty("n31work", "p_sWORK")]
        public string WorkPlace
        {
            get
            {
                CheckLoad();
                if (this.sWorkPlace == null)
                    this.sWorkPlace = String.Empty;

                return this.sWorkPlace;
            }
            set
            {
                this.sWorkPlace = value;

                RaisePropertyChanged(() => WorkPlace);

            }
        }

        /// <summary>
        /// Client code; a null value reads back as an empty string.
        /// </summary>
        [RSavedProperty("n31clcd", "p_sCLCD")]
        public string Code
        {
            get
            {
                CheckLoad();
                if (this.sCode == null)
                    this.sCode = string.Empty;
                return this.sCode;
            }
            set
            {
                this.sCode = value;

                RaisePropertyChanged(() => Code);

            }
        }
        /// <summary>
        /// Mapped to p_nOPRI with the extra argument "ID". The getter fills an empty cache through
        /// StdGet with the name "Creator".
        /// </summary>
        [RSavedProperty("n31opri", "p_nOPRI", "ID")]
        public IUser Creator
        {
            get
            {
                CheckLoad();

                if (objOperator == null)
                    objOperator = (IUser)StdGet(objOperator, "Creator");

                return objOperator;
            }
            set
            {
                objOperator = value;

                RaisePropertyChanged(() => Creator);

            }
        }
        /// <summary>
        /// Raw access-tag ID that is stored in the database. Its setter raises AccessTag, which is
        /// computed from it.
        /// </summary>
        [RSavedProperty("n31tago", "p_nTAGO")]
        protected decimal AccessTagInner
        {
            get
            {
                CheckLoad();

                return this.nTAGO;
            }
            set
            {
                this.nTAGO = value;

                RaisePropertyChanged(() => AccessTag);

            }
        }

        /// <summary>
        /// Each read queries the NATURAL_CLIENT access-tag collection and returns the item whose ID
        /// matches AccessTagInner, or null if none matches.
        /// </summary>
        [RValidateProperty()]
        public Collection.IStandardCollectionItem AccessTag
        {
            get
            {

                return Collection.RUserCollectionPull.GetAccessTagCollection(Collection.RAccessTagType.NATURAL_CLIENT, true).Where(item => item.ID == AccessTagInner).FirstOrDefault();

            }
            // A null value is ignored, so the tag cannot be cleared through this property.
            set
            {
                if (value != null)
                { 
                    AccessTagInner = value.ID;
                    RaisePropertyChanged(() => AccessTag);
                }
            }
        }

        /// <summary>
        /// Position 0 of CLFL, compared without regard to case: 'A' means true. CLFL always reads
        /// as at least 15 characters, so the fixed indexes used by these flags stay in range.
        /// </summary>
        public bool Shareholder
        {
            get
            {
                if (this.CLFL.Substring(0, 1).ToUpper() == "A")
                    return true;
                else
                    return false;
            }
            // Rebuilds CLFL with 'A' or a space at position 0. The CLFL setter raises its event
            // only when the string changes.
            set
            {
                if (value == true)
                    { this.CLFL = "A" + this.CLFL.Substring(1); }
                else
                    { this.CLFL = " " + this.CLFL.Substring(1); }
            }
        }

        /// <summary>
        /// Position 1 of CLFL: 'I' means true, and clearing it writes a space.
        /// </summary>
        public bool Insider
        {
            get
            {
                if (this.CLFL.Substring(1, 1).ToUpper() == "I")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                { this.CLFL = this.CLFL.Substring(0, 1) + "I" + this.CLFL.Substring(2); }
                else
                { this.CLFL = this.CLFL.Substring(0, 1) + " " + this.CLFL.Substring(2); }
            }
        }

        /// <summary>
        /// Position 2 of CLFL gives three states: 'R' reads as 0, 'U' as 2, and any other character
        /// as 1.
        /// </summary>
        public int Resident
        {
            get
            {
                if (this.CLFL.Substring(2, 1).ToUpper() == "R")
                    return 0;
                else
                {
                    if (this.CLFL.Substring(2, 1).ToUpper() == "U")
                        return 2;
                    else
                        return 1;
                }
            }
            // 0 writes 'R', 1 writes a space, and any other number writes 'U'. For example,
            // setting 5 stores 'U', which then reads back as 2.
            set
            {
                if (value == 0)
                {
                    this.CLFL = this.CLFL.Substring(0, 2) + "R" + this.CLFL.Substring(3);
                }
                else
                {

                    if (value == 1)
                    {
                        this.CLFL = this.CLFL.Substring(0, 2) + " " + this.CLFL.Substring(3);
                    }
                    else
                    {
                        this.CLFL = this.CLFL.Substring(0, 2) + "U" + this.CLFL.Substring(3);
                    }
                }
                RaisePropertyChanged(() => Residency);
                RaisePropertyChanged(() => Resident);
            }
        }

        /// <summary>
        /// Finds the ResidencyTypes item whose ID equals Resident, so IDs 0, 1 and 2 map to the
        /// three residency states.
        /// </summary>
        public Collection.IStandardCollectionItem Residency
        {
            get
            {
               return QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.ResidencyTypes).FindByID(this.Resident);
            }
            // Null sets Resident to 2, which stores 'U' at position 2 of CLFL.
            set
            {
                if (value != null)
                    this.Resident = value.ID;
                else
                    this.Resident = 2;

                RaisePropertyChanged(() => Residency);
                RaisePropertyChanged(() => Resident);

            }
        }
        
        /// <summary>
        /// Position 3 of CLFL: 'S' means true, and clearing it writes a space.
        /// </summary>
        public bool Employee
        {
            get
            {
                if (this.CLFL.Substring(3, 1).ToUpper() == "S")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                    { this.CLFL = this.CLFL.Substring(0, 3) + "S" + this.CLFL.Substring(4); }
                else
                    { this.CLFL = this.CLFL.Substring(0, 3) + " " + this.CLFL.Substring(4); }
            }
        }

        /// <summary>
        /// Position 4 of CLFL: 'F' means true, and clearing it writes a space.
        /// </summary>
        public bool Affiliated
        {
            get
            {
                if (this.CLFL.Substring(4, 1).ToUpper() == "F")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                { this.CLFL = this.CLFL.Substring(0, 4) + "F" + this.CLFL.Substring(5); }
                else
                { this.CLFL = this.CLFL.Substring(0, 4) + " " + this.CLFL.Substring(5); }
            }
        }

        /// <summary>
        /// Position 5 of CLFL: 'N' means true, and clearing it writes a space.
        /// </summary>
        public bool TaxNonResident
        {
            get
            {
                if (this.CLFL.Substring(5, 1).ToUpper() == "N")
                    return true;
                else
                    return false;
            }
            set
            {
                if (value == true)
                { this.CLFL = this.CLFL.Substring(0, 5) + "N" + this.CLFL.Substring(6); }
                else
                { this.CLFL = this.CLFL.Substring(0, 5) + " " + this.CLFL.Substring(6); }
            }
        }

        

        /// <summary>
        /// Saved as p_nOWID with the extra argument "ID". Create sets it; otherwise an empty cache
        /// is filled through StdGet.
        /// </summary>
        [RSavedProperty("n31owid", "p_nOWID", "ID")]
        public IDepartment CreatorDepartment
        {
            get
            {
                CheckLoad();
                if (objCreateDepartment == null)
                    objCreateDepartment = (IDepartment)StdGet(objCreateDepartment, "CreatorDepartment");

                return objCreateDepartment;
            }
            set
            {
                objCreateDepartment = value;
                RaisePropertyChanged(() => CreatorDepartment);
            }
        }

        /// <summary>
        /// Form-of-address text; a null value reads back as an empty string.
        /// </summary>
        [RSavedProperty("n31tiem", "p_sTIEM")]
        public string Treatment
        {
            get
            {
                CheckLoad();
                if (this.sTIEM == null)
                    this.sTIEM = string.Empty;
                return this.sTIEM;
            }
            set
            {
                this.sTIEM = value;

                RaisePropertyChanged(() => Treatment);

            }
        }

        /// <summary>
        /// Registration date, sent as p_dtREG.
        /// </summary>
        [RSavedProperty("n31dtst", "p_dtREG")]
        public DateTime? CreateDate
        {
            get
            {
                CheckLoad();
                return dtCreate;
            }
            set
            {
                dtCreate = value;

                RaisePropertyChanged(() => CreateDate);
            }
        }

        /// <summary>
        /// Date of death, validated and persisted; null means not set.
        /// </summary>
        [RSavedProperty("n31deth", "p_dtDEATH")]
        [RValidateProperty()]
        public DateTime? DeathDate
        {
            get
            {
                CheckLoad();
                return dtDeath;
            }
            set
            {
                dtDeath = value;

                RaisePropertyChanged(() => DeathDate);

            }
        }

        /// <summary>
        /// Birthplace text; a null value reads back as an empty string.
        /// </summary>
        [RSavedProperty("n31lbir", "p_sLBIR")]
        [RValidateProperty()]
        public string BithPlace
        {
            get
            {
                CheckLoad();
                if(this.sLBIR == null)
                    this.sLBIR = string.Empty;
                return this.sLBIR;
            }
            set
            {
                this.sLBIR = value;

                RaisePropertyChanged(() => BithPlace);

            }
        }

        /// <summary>
        /// Change date, sent as p_dtMODIFY.
        /// </summary>
        [RSavedProperty("n31cdat", "p_dtMODIFY")]
        public DateTime? ModifyDate
        {
            get
            {
                CheckLoad();
                return dtModify;
            }
            set
            {
                dtModify = value;

                RaisePropertyChanged(() => ModifyDate);

            }
        }

        /// <summary>
        /// ESID text; a null value reads back as an empty string.
        /// </summary>
        [RSavedProperty("n31esid", "p_sESID")]
        [RValidateProperty()]
        public string ESID
        {
            get
            {
                CheckLoad();
                if(this.sESID == null)
                    this.sESID = string.Empty;
                return this.sESID;
            }
            set
            {
                this.sESID = value;

                RaisePropertyChanged(() => ESID);

            }
        }
        /// <summary>
        /// Source ID; defaults to 0 until loaded or set.
        /// </summary>
        [RSavedProperty("n31soid", "p_nSOID")]
        public decimal SourceID
        {
            get
            {
                CheckLoad();

                return this.nSourceID;
            }
            set
            {
                this.nSourceID = value;

                RaisePropertyChanged(() => SourceID);

            }
        }
        /// <summary>
        /// FRID value; defaults to 0 until loaded or set.
        /// </summary>
        [RSavedProperty("n31frid", "p_nFRID")]
        public decimal FRID
        {
            get
            {
                CheckLoad();

                return this.nFRID;
            }
            set
            {
                this.nFRID = value;

                RaisePropertyChanged(() => FRID);

            }
        }

        /// <summary>
        /// A null or empty value reads as 15 spaces, and that value is stored. This is the format
        /// the flag properties above index into.
        /// </summary>
        [RSavedProperty("n31clfl", "p_sCLFL")]
        public virtual string CLFL
        {
            get
            {
                CheckLoad();
                if (this.sCLFL == null || this.sCLFL == String.Empty)
                    this.sCLFL = "               ";
                return this.sCLFL;
            }
            // A new non-null value shorter than 15 is padded on the right, and a longer one is
            // kept whole. For example, "AI" becomes "AI" plus 13 spaces. The value is compared
            // with the stored string before padding, so setting "AI" again still stores it and
            // raises the event again.
            set
            {

                if (value != null && value != this.sCLFL)
                {
                    this.sCLFL = value;
                    if (this.sCLFL.Length < 15)
                        this.sCLFL = this.sCLFL.PadRight(15);
                    RaisePropertyChanged(() => CLFL);
                }
                else
                {
                    // Null resets the field to 15 spaces and raises the event.
                    if (value == null)
                    {
                        this.sCLFL = "               ";
                        RaisePropertyChanged(() => CLFL);
                    }
                }
            }
        }

        
        

        /// <summary>
        /// Cached per instance from the TypeID seen on first access; a later change to TypeID does
        /// not reload it.
        /// </summary>
        Address.RContactInfoTypeCollection contactInfoTypes;
        public Address.RContactInfoTypeCollection ContactInfoTypes
        {
            get
            {
                if (contactInfoTypes == null)
                    contactInfoTypes = QUARATOR.Business.Address.RAddressCollectionPull.GetContactInfoTypeCollection(TypeID);

                return contactInfoTypes;
            }
        }

        static string maskForEnterINN;

        /// <summary>
        /// Filled once for all instances. The field is set to empty first, so if the INN mask
        /// collection is empty the empty result is kept and the collection is not queried again.
        /// Otherwise the first item's Name is used.
        /// </summary>
        public static string MaskForEnterINN
        {
            get
            {
                
                if (maskForEnterINN == null)
                {
                    maskForEnterINN = string.Empty;
                   var mask = QUARATOR.Collection.RUserCollectionPull.GetUserCollection(QUARATOR.Collection.RUserCollectionTypes.INNMaskForClient);
                   if (mask.Count > 0)
                       maskForEnterINN = mask[0].Name;
                }
                return maskForEnterINN;
            }
        }

        

		/// <summary>
		/// Новое получение ID клиента. 
		/// </summary>
        public static decimal GetNextID()
        {
            // Runs the ID service and returns its Result; no instance state is involved.
            Services.GetClientIDService serv = new Services.GetClientIDService();
            serv.Execute();
            return serv.Result;
        }


        #endregion
    }
}
