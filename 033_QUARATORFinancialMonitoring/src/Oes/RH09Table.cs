/*
 * Maps one row of operation details, tied to a parent IOesBase object, onto stored procedures that
 * load, save and delete it. The class attributes name those procedures, bind the object's ID to
 * p_nOEID and bind the SEID context value to p_nOPID. Each property attribute pairs a record
 * column with a save parameter. Every property getter calls CheckLoad before reading its backing
 * field, and several string getters turn null into an empty string or "0". The parent drives
 * identity and newness: assigning Oes copies its ID, IsNew also checks the parent's New flag, and
 * VirtSave applies the parent's ID again just before saving.
 */
namespace QUARATOR.FinancialMonitoring.Oes
{
    using System;
    using System.Data;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;
    using System.Data.SqlTypes;
    using QUARATOR.Unity.Core;
    using QUARATOR.Business.Money;

    /// <summary>
    /// Both load and save pass the object's ID as an Int64 input named p_nOEID. The New flag has an
    /// empty first name and p_nNew second, which is the position the property attributes use for
    /// the save parameter.
    /// </summary>
    [RContextParameter(RContextParameter.SEID, "p_nOPID")]
	[RSavedClassProperty("p_nOEID", "p_nOEID", "ID", 
        LoadOraType = DbParameterType.OraInt64, LoadDirection = ParameterDirection.Input, 
        SavedOraType = DbParameterType.OraInt64, SavedDirection = ParameterDirection.Input)]
    [RLoadProcedure("OES.OperationInfo_Get")]
    [RSavedProcedure("OES.OperationInfo_Save", AutoAddErrorParam = false)]
		// свойство отвечающее за то, что данный объект является новым, то есть его нет в БД
	[RSavedClassProperty("", "p_nNew", "New")]
    [RDeleteProcedure("OES.OperationInfo_Delete", AutoAddErrorParam = false)]
    public class RH09Table : RObject, IH09Table
    {
        #region Fields

        /// <summary>
        /// Parent object whose ID this row shares. Only the Oes setter writes it, so the ID is
        /// copied every time the parent changes.
        /// </summary>
        private IOesBase m_Oes;

        private int m_nTSID;
        private String m_sSEID;
        /// <summary>
        /// The value fields are nullable, so a column with no value stays null rather than becoming
        /// zero or a default date.
        /// </summary>
        private DateTime? m_dtOPDT;
        private decimal? m_nSUMM;
        private int? m_nCURR;
        private decimal? m_nSUME;
        private decimal? m_nSUMC;
        private int? m_nCUCN;
        private string m_sMETL;
        private decimal? m_nNPDC;
        private DateTime? m_dtDPDC;
        private int? m_nSTAT;
        private DateTime? m_dtRESD;
        private DateTime? m_dtDATS;
        private int? m_nDECI;
        private int? m_nTERR;
        private string m_sBPAY;
        private string m_sBREC;
        private string m_sPART;
        private string m_sPRSD;
        private string m_sDSCR;
        private string m_sPRIM;
        private string m_sOPIN;
        private decimal? m_nOPTP;
        private int m_nADFG;
        private string m_sIDCD;
        private string m_sVIDM;
        private string m_sFACC;
        private int? m_nFORM;
        private decimal? m_nSM41;
        private decimal? m_nSM42;
        private string m_sFKOL;

        /// <summary>
        /// As a field initializer, this is resolved from the service locator each time an instance
        /// is constructed.
        /// </summary>
        protected ICurrencyManager m_CurrencyManager = ServiceLocator.Instance.Resolve<ICurrencyManager>();
        #endregion
        #region Constructors/Destructors

        /// <summary>
        /// Leaves Oes null, so a caller must set Oes before saving, because VirtSave reads Oes.ID.
        /// </summary>
        public RH09Table()
            : base()
        {
        }

        public RH09Table(bool bNew)
            : base(bNew)
        {
        }


        /// <summary>
        /// Takes newness from the parent's New flag, then assigns Oes so the setter copies the
        /// parent's ID into this object.
        /// </summary>
        public RH09Table(ROesBase oes)
            : base(oes.New)
        {
            Oes = oes;
        }

        #endregion

        #region Runtime properties

        public IOesBase Oes
        {
            get
            {
                return m_Oes;
            }
            set
            {
                // Assigning null clears the parent but leaves the ID set earlier in place.
                m_Oes = value;
                if (value != null)
                    SetID(value.ID);
            }
        }

        /// <summary>
        /// Bound as an Int64 input for both load and save, like the class-level ID parameter.
        /// </summary>
        [RSavedProperty("p_nTSID", "p_nTSID", 
            LoadOraType = DbParameterType.OraInt64, LoadDirection = ParameterDirection.Input, 
            SavedOraType = DbParameterType.OraInt64, SavedDirection = ParameterDirection.Input)]
        protected int TSID
        {
            get
            {
                CheckLoad();
                return 1;
            }
            set
            {
                m_nTSID = value;
            }
        }


        /// <summary>
        /// Loaded as InputOutput but saved as Input. After the base load, VirtLoad overwrites it
        /// from the H09SEID column.
        /// </summary>
        [RSavedProperty("p_sSEID", "p_sSEID", 
            LoadOraType = DbParameterType.OraVarchar2, LoadDirection = ParameterDirection.InputOutput,
            SavedOraType = DbParameterType.OraVarchar2, SavedDirection = ParameterDirection.Input)]
        protected String SEID
        {
            get
            {
                CheckLoad();
                // A value that was never set, or is null, reads as an empty string, and that empty
                // string is stored back into the field.
                if (m_sSEID == null) m_sSEID = string.Empty; return m_sSEID;
            }
            set
            {
                m_sSEID = value;
            }
        }

        /// <summary>
        /// The first name matches the H09-prefixed record column and the second the p_-prefixed
        /// save parameter. The same pairing holds for every property below.
        /// </summary>
        [RSavedProperty("H09OPDT", "p_dtOPDT")]
        protected DateTime? OPDT
        {
            get
            {
                CheckLoad();
                return m_dtOPDT;
            }
            set
            {

                m_dtOPDT = value;
            }
        }

        [RSavedProperty("H09SUMM", "p_nSUMM")]
        protected decimal? SUMM
        {
            get
            {
                CheckLoad();
                return m_nSUMM;
            }
            set
            {
                m_nSUMM = value;
            }
        }

        [RSavedProperty("H09CURR", "p_nCURR")]
        protected int? CURR
        {
            get
            {
                CheckLoad();
                return m_nCURR;
            }
            set
            {
                m_nCURR = value;
            }
        }

        [RSavedProperty("H09SUME", "p_nSUME")]
        protected decimal? SUME
        {
            get
            {
                CheckLoad();
                return m_nSUME;
            }
            set
            {
                m_nSUME = value;
            }
        }

        [RSavedProperty("H09SUMC", "p_nSUMC")]
        protected decimal? SUMC
        {
            get
            {
                CheckLoad();
                return m_nSUMC;
            }
            set
            {
                m_nSUMC = value;
            }
        }

        [RSavedProperty("H09CUCN", "p_nCUCN")]
        protected int? CUCN
        {
            get
            {
                CheckLoad();
                return m_nCUCN;
            }
            set
            {
                m_nCUCN = value;
            }
        }

        [RSavedProperty("H09METL", "p_sMETL")]
        public string METL
        {
            get
            {
                CheckLoad();
                if (m_sMETL == null) m_sMETL = string.Empty; return m_sMETL;
            }
            set
            {
                m_sMETL = value;
            }
        }

        [RSavedProperty("H09NPDC", "p_nNPDC")]
        public decimal? NPDC
        {
            get
            {
                CheckLoad();
                return m_nNPDC;
            }
            set
            {
                m_nNPDC = value;
            }
        }

        [RSavedProperty("H09DPDC", "p_dtDPDC")]
        public DateTime? DPDC
        {
            get
            {
                CheckLoad();
                return m_dtDPDC;
            }
            set
            {
                m_dtDPDC = value;
            }
        }

        [RSavedProperty("H09STAT", "p_nSTAT")]
        protected int? STAT
        {
            get
            {
                CheckLoad();
                return m_nSTAT;
            }
            set
            {
                m_nSTAT = value;
            }
        }

        [RSavedProperty("H09RESD", "p_dtRESD")]
        public DateTime? RESD
        {
            get
            {
                CheckLoad();
                return m_dtRESD;
            }
            set
            {
                m_dtRESD = value;
            }
        }

        [RSavedProperty("H09DATS", "p_dtDATS")]
        protected DateTime? DATS
        {
            get
            {
                CheckLoad();
                return m_dtDATS;
            }
            set
            {
                m_dtDATS = value;
            }
        }

        [RSavedProperty("H09DECI", "p_nDECI")]
        protected int? DECI
        {
            get
            {
                CheckLoad();
                return m_nDECI;
            }
            set
            {
                m_nDECI = value;
            }
        }

        [RSavedProperty("H09TERR", "p_nTERR")]
        protected int? TERR
        {
            get
            {
                CheckLoad();
                return m_nTERR;
            }
            set
            {
                m_nTERR = value;
            }
        }

        /// <summary>
        /// Null, empty or whitespace input is stored as "0", and a field never assigned also reads
        /// as "0". For example, setting "  " and then reading gives "0". BREC, PART and PRSD follow
        /// the same rule.
        /// </summary>
        [RSavedProperty("H09BPAY", "p_sBPAY")]
        protected string BPAY
        {
            get
            {
                CheckLoad();
                if (m_sBPAY == null) m_sBPAY = "0"; return m_sBPAY;
            }
            set
            {
                m_sBPAY = string.IsNullOrWhiteSpace(value) ? "0" : value;
            }
        }

        [RSavedProperty("H09BREC", "p_sBREC")]
        protected string BREC
        {
            get
            {
                CheckLoad();
                if (m_sBREC == null) m_sBREC = "0"; return m_sBREC;
            }
            set
            {
                m_sBREC = string.IsNullOrWhiteSpace(value) ? "0" : value;
            }
        }

        [RSavedProperty("H09PART", "p_sPART")]
        protected string PART
        {
            get
            {
                CheckLoad();
                if (m_sPART == null) m_sPART = "0"; return m_sPART;
            }
            set
            {
                m_sPART = string.IsNullOrWhiteSpace(value) ? "0" : value;
            }
        }

        [RSavedProperty("H09PRSD", "p_sPRSD")]
        protected string PRSD
        {
            get
            {
                CheckLoad();
                if (m_sPRSD == null) m_sPRSD = "0"; return m_sPRSD;
            }
            set
            {
                m_sPRSD = string.IsNullOrWhiteSpace(value) ? "0" : value;
            }
        }

        /// <summary>
        /// Null reads as an empty string here, unlike BPAY, BREC, PART and PRSD above, which
        /// default to "0".
        /// </summary>
        [RSavedProperty("H09DSCR", "p_sDSCR")]
        protected string DSCR
        {
            get
            {
                CheckLoad();
                if (m_sDSCR == null) m_sDSCR = string.Empty; return m_sDSCR;
            }
            set
            {
                m_sDSCR = value;
            }
        }

        [RSavedProperty("H09PRIM", "p_sPRIM")]
        protected string PRIM
        {
            get
            {
                CheckLoad();
                if (m_sPRIM == null) m_sPRIM = string.Empty; return m_sPRIM;
            }
            set
            {
                m_sPRIM = value;
            }
        }


        [RSavedProperty("H09OPIN", "p_sOPIN")]
        protected string OPIN
        {
            get
            {
                CheckLoad();
                if (m_sOPIN == null) m_sOPIN = string.Empty; return m_sOPIN;
            }
            set
            {
                m_sOPIN = value;
            }
        }

        [RSavedProperty("H09OPTP", "p_nOPTP")]
        protected decimal? OPTP
        {
            get
            {
                CheckLoad();
                return m_nOPTP;
            }
            set
            {
                m_nOPTP = value;
            }
        }

        /// <summary>
        /// Not nullable, so an unset value is 0 rather than null.
        /// </summary>
        [RSavedProperty("H09ADFG", "p_nADFG")]
        protected int ADFG
        {
            get
            {
                CheckLoad();
                return m_nADFG;
            }
            set
            {
                m_nADFG = value;
            }
        }


        [RSavedProperty("H09IDCD", "p_sIDCD")]
        protected string IDCD
        {
            get
            {
                CheckLoad();
                if (m_sIDCD == null) m_sIDCD = string.Empty; return m_sIDCD;
            }
            set
            {
                m_sIDCD = value;
            }
        }

        /// <summary>
        /// Unlike most string properties here, this getter returns null unchanged instead of
        /// replacing it.
        /// </summary>
        [RSavedProperty("H09VIDM", "p_sVIDM")]
        protected string VIDM
        {
            get
            {
                CheckLoad();
                return m_sVIDM;
            }
            set
            {
                m_sVIDM = value;
            }
        }

        [RSavedProperty("H09FACC", "p_sFACC")]
        protected string FACC
        {
            get
            {
                CheckLoad();
                if (m_sFACC == null) m_sFACC = string.Empty; return m_sFACC;
            }
            set
            {
                m_sFACC = value;
            }
        }

        [RSavedProperty("H09FORM", "p_nFORM")]
        protected int? FORM
        {
            get
            {
                CheckLoad();
                return m_nFORM;
            }
            set
            {
                m_nFORM = value;
            }
        }


        [RSavedProperty("H09SM41", "p_nSM41")]
        protected decimal? SM41
        {
            get
            {
                CheckLoad();
                return m_nSM41;
            }
            set
            {
                m_nSM41 = value;
            }
        }

        [RSavedProperty("H09SM42", "p_nSM42")]
        protected decimal? SM42
        {
            get
            {
                CheckLoad();
                return m_nSM42;
            }
            set
            {
                m_nSM42 = value;
            }
        }

        [RSavedProperty("H09FKOL", "p_sFKOL")]
        protected string FKOL
        {
            get
            {
                CheckLoad();
                if (m_sFKOL == null) m_sFKOL = string.Empty; return m_sFKOL;
            }
            set
            {
                m_sFKOL = value;
            }
        }

        #endregion

        #region Run-time events


        /// <summary>
        /// New if the base says so; otherwise the parent's New flag decides. For example, a loaded
        /// row whose Oes has New true is still treated as new, and a null Oes leaves the base
        /// answer unchanged.
        /// </summary>
        protected override bool IsNew()
        {
            bool bNew = base.IsNew();

            if (!bNew)
                if (Oes != null)
                    bNew = ((IBaseObject)Oes).New;

            return bNew;
        }

        /// <summary>
        /// Runs the base load first so the attribute-mapped fields are filled, then replaces SEID.
        /// Convert.ToInt64 rounds a fractional value to the nearest integer, so 12345.0 gives
        /// "12345". A DBNull value makes it throw InvalidCastException.
        /// </summary>
        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);

            // В строки у ОИС это число
            SEID = System.Convert.ToInt64(rec["H09SEID"]).ToString();
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // Applies the parent's ID again right before the base save, so p_nOEID carries the
            // parent's ID even if SetID was called with another value. Oes must be set here; a
            // null parent throws NullReferenceException.
            base.SetID(Oes.ID);
            base.VirtSave(provider);
        }

        #endregion
    }
}
