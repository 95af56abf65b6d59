/*
 * Declares read-collection service adapters, each tied by its RReadCollection attribute to one
 * stored procedure. Each adapter passes its values through private properties tagged with
 * RServiceProperty parameter names. Values are fixed when an adapter is constructed: constructors
 * copy IDs and codes and turn lists into delimited strings. ID lists and state lists are joined
 * with commas after duplicates are removed, and material IDs are joined with carets. A null list
 * leaves its string property null. The adapters hold no other logic; reading the rows is left to
 * their base classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Sends the register ID and code as p_nMBID and p_nMBST; the optional ID list and state go as
    /// p_TRIDList and p_nTRST.
    /// </summary>
    [RReadCollection("TREASUREREG.RegTreasureStates_GetCRS", Method = RReadMethod.Typed,AutoAddErrorParam=false)]
    public class RRegisterTreasuresStates: RCollectionServiceAdapter
    {
        //RegTreasureStates_GetCRS
        [RServiceProperty("p_nMBID")]
        private Decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private Decimal MemberStatusCode { get; set; }

        /// <summary>
        /// Stays null unless the four-argument constructor supplies a state.
        /// </summary>
        private Decimal? nTRST = null;
        [RServiceProperty("p_nTRST")]
        private Decimal? TRST
        {
            get { return nTRST; }
            set { nTRST = value; }
        }

        private string sTRIDList = null;
        [RServiceProperty("p_TRIDList")]
        private string TRIDList
        {
            get { return sTRIDList; }
            set { sTRIDList = value; }
        }

        /// <summary>
        /// Leaves TRIDList and TRST null.
        /// </summary>
        public RRegisterTreasuresStates(decimal registerId, decimal registerType)
        {
            MemberId = registerId;
            MemberStatusCode = registerType;
        }

        public RRegisterTreasuresStates(decimal registerId, decimal registerType, List<decimal> pTRIDLis, Decimal? pTRST)
        {
            MemberId = registerId;
            MemberStatusCode = registerType;
            if (pTRIDLis != null)
            {
                // Distinct drops repeated IDs before the join, so 5, 3, 5 gives "5,3". An empty
                // list gives an empty string, whereas a null list leaves the property null.
                TRIDList = String.Join<Decimal>(",", pTRIDLis.Distinct());
            }
            
            // Assigned even when null, which keeps the default.
            TRST = pTRST;
        }

    }

    /// <summary>
    /// Variant of the previous adapter in which the register ID and code are nullable and both the
    /// ID list and the state list are string lists.
    /// </summary>
    [RReadCollection("TREASUREREG.RegTreasureStatesF_GetCRS", Method = RReadMethod.Typed, AutoAddErrorParam=false)]
    public class RRegisterTreasuresStatesF : RCollectionServiceAdapter
    {
        [RServiceProperty("p_nMBID")]
        private Decimal? MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private Decimal? MemberStatusCode { get; set; }

        private string sTRSTList = null;
        [RServiceProperty("p_TRSTList")]
        private string TRSTList
        {
            get { return sTRSTList; }
            set { sTRSTList = value; }
        }

        private string sTRIDList = null;
        [RServiceProperty("p_TRIDList")]
        private string TRIDList
        {
            get { return sTRIDList; }
            set { sTRIDList = value; }
        }

        public RRegisterTreasuresStatesF(Decimal? registerId, Decimal? registerType, List<String> pTRIDList, List<String> pTRSTList)

        {
            // Nulls pass through unchanged, so either value may be left unset.
            MemberId = registerId;
            MemberStatusCode = registerType;
            if (pTRIDList != null)
            {
                TRIDList = String.Join<string>(",", pTRIDList.Distinct());
            }
            if (pTRSTList != null)
            {
                // Joined the same way as TRIDList, with duplicates removed and commas between
                // items, so "A", "B", "A" gives "A,B".
                TRSTList = String.Join(",", pTRSTList.Distinct());
            }
        }

        /// <summary>
        /// Leaves MemberId and MemberStatusCode null and sets only the two lists.
        /// </summary>
        public RRegisterTreasuresStatesF(List<String> pTRIDList, List<String> pTRSTList)

        {
            if (pTRIDList != null)
            {
                TRIDList = String.Join<string>(",", pTRIDList.Distinct());
            }
            if (pTRSTList != null)
            {
                TRSTList = String.Join(",", pTRSTList.Distinct());
            }
        }

    }
    
    /// <summary>
    /// Коллекция рабочих мест для данного отделения
    /// </summary>
    [RReadCollection("TREASUREREG.GET_WORKSTATION_REGISTER", ThisOnly = true, ColID = "T20OFID")]
    public class RWorkstationRegisterCollection : RBaseCollectionServiceAdapter
    {
        /// <summary>
        /// Private, so callers must supply a department ID.
        /// </summary>
        private RWorkstationRegisterCollection(){}

        /// <summary>
        /// Starts at 0; every public constructor overwrites it.
        /// </summary>
        private Decimal m_department = 0;
        [RServiceProperty("p_nOWID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        private Decimal DepartmentID
        {
            get { return m_department; }
            set { m_department = value; }
        }

        private Decimal? nBranchDirect = null;
        [RServiceProperty("BranchDirect")]
        private Decimal? BranchDirect
        {
            get { return nBranchDirect; }
            set { nBranchDirect = value; }
        }

        private Decimal? nTRST = null;
        [RServiceProperty("p_nTRST")]
        private Decimal? TRST
        {
            get { return nTRST; }
            set { nTRST = value; }
        }

        private string sTRIDList = null;
        [RServiceProperty("p_TRIDList")]
        private string TRIDList
        {
            get { return sTRIDList; }
            set { sTRIDList = value; }
        }

        /// <summary>
        /// Assigns the field directly, with the same effect as going through DepartmentID;
        /// BranchDirect, TRIDList and TRST stay null.
        /// </summary>
        public RWorkstationRegisterCollection(Decimal p_DepartmentID)
        {
            m_department = p_DepartmentID;
        }
        public RWorkstationRegisterCollection(Decimal p_DepartmentID, Decimal? pBranchDirect)
        {
            DepartmentID = p_DepartmentID;
            BranchDirect = pBranchDirect;

        }
        
        /// <summary>
        /// Combines the department and branch values with the optional ID list and state filter
        /// that the register adapters also use.
        /// </summary>
        public RWorkstationRegisterCollection(Decimal p_DepartmentID, Decimal? pBranchDirect, List<Decimal> pTRIDLis, Decimal? pTRST)
        {
            DepartmentID = p_DepartmentID;
            BranchDirect =  pBranchDirect;
            
            if (pTRIDLis != null)
            {
                TRIDList = String.Join<Decimal>(",", pTRIDLis.Distinct());
            }
            TRST = pTRST;
        }
    }

    /// <summary>
    /// Filtered the same way as the workstation collection, except that the department value is
    /// nullable.
    /// </summary>
    [RReadCollection("TREASUREREG.GET_OFFICERS_REGISTER", ThisOnly=true, ColID="T25EMID")]
    public class RUsersCollectionAdater : RBaseCollectionServiceAdapter
    {
        private Decimal? nOWID = null;
        [RServiceProperty("p_nOWID")]
        private Decimal? OWID
        {
            get { return nOWID; }
            set { nOWID = value; }
        }

        private Decimal? nBranchDirect = null;
        [RServiceProperty("BranchDirect")]
        private Decimal? BranchDirect
        {
            get { return nBranchDirect; }
            set { nBranchDirect = value; }
        }

        private Decimal? nTRST = null;
        [RServiceProperty("p_nTRST")]
        private Decimal? TRST
        {
            get { return nTRST; }
            set { nTRST = value; }
        }

        private string sTRIDList = null;
        [RServiceProperty("p_TRIDList")]
        private string TRIDList
        {
            get { return sTRIDList; }
            set { sTRIDList = value; }
        }

        public RUsersCollectionAdater(decimal? pOWID, decimal? pBranchDirect)
        {
            OWID = pOWID;
            BranchDirect = pBranchDirect;
            // Explicitly null, matching the field initialisers.
            TRIDList = null;
            TRST = null;
        }

        public RUsersCollectionAdater(decimal? pOWID, decimal? pBranchDirect, List<Decimal> pTRIDLis, Decimal? pTRST)
        {
            OWID = pOWID;
            BranchDirect = pBranchDirect;
            if (pTRIDLis != null)
            {
                TRIDList = String.Join<Decimal>(",", pTRIDLis.Distinct());
            }
            TRST = pTRST;
        }

        /// <summary>
        /// Leaves every parameter null.
        /// </summary>
        public RUsersCollectionAdater() { }
    }
    
    /// <summary>
    /// Сервис загрузки необходимых значений по валюте, для работы со справочником типовых ценностей
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureList_GetByCURC", Method = RReadMethod.Typed)]
    public class RGetTypicalTreasureListByCurrencyService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Kept out of the parameter list by RNonServiceProperty; only its ID is sent, through
        /// ReferenceTypeID.
        /// </summary>
        private QUARATOR.Business.Money.ICurrency objCurrency;
        [RNonServiceProperty]
        public QUARATOR.Business.Money.ICurrency Currency { get { return objCurrency; } private set { objCurrency = value; } }

        /// <summary>
        /// Идентификатор валюты по которой нужно сформировать справочник типовых ценностей
        /// </summary>
        [RServiceProperty("p_nCURC")]
        public Decimal ReferenceTypeID
        {
            // Computed from Currency on each read, so a null currency passed to the constructor
            // makes this getter throw NullReferenceException.
            get { return Currency.ID; }
        }

        public RGetTypicalTreasureListByCurrencyService(QUARATOR.Business.Money.ICurrency p_objCurrency)
        {
            Currency = p_objCurrency;
        }
    }

    /// <summary>
    /// Сервис загрузки необходимых значений по материалам, для работы со справочником типовых ценностей
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureList_GetByMtrl", Method = RReadMethod.Typed)]
    public class RGetTypicalTreasureListByMaterialsService : RCollectionServiceAdapter
    {
        private string sMaterials = null;
        [RServiceProperty("p_sMaterials")]
        private string Materials 
        {
            // A null backing value becomes an empty string and is stored, so this property never
            // returns null.
            get { if (sMaterials == null) { sMaterials = string.Empty; } return sMaterials; }
            set { sMaterials = value; }
        }

        public RGetTypicalTreasureListByMaterialsService(QUARATOR.Collection.RStandardCollection p_objMaterials)
        {
            if (p_objMaterials != null)
            {
                // Appends each item's ID with a caret separator, so IDs 4, 7 and 9 give "4^7^9". A
                // null or empty collection leaves the empty string.
                foreach (QUARATOR.Collection.RStandardCollectionItem objMaterial in p_objMaterials)
                {
                    // Checks the string built so far, rather than a counter, to decide whether a
                    // separator is needed.
                    if (string.IsNullOrEmpty(Materials))
                    {
                        Materials = objMaterial.ID.ToString();
                    }
                    else 
                    {
                        Materials = Materials + "^" + objMaterial.ID.ToString();
                    }

                }
            }
        }
    }


    /// <summary>
    /// Сервис получения списка типовых ценностей в разрезе их категорий
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureList_GetByTRTP", Method = RReadMethod.Typed, ColID="T75TRID")]
    public class RGetTypicalTreasureListByTreasureCategoryIDService : RCollectionServiceAdapter
    {
        /// <summary>
        /// The only parameter: the category ID given to the constructor.
        /// </summary>
        [RServiceProperty("p_nTRTP")]
        private Decimal CategoryID
        {
            get;
            set;
        }

        public RGetTypicalTreasureListByTreasureCategoryIDService(Decimal categoryID)
        {
            CategoryID = categoryID;
        }
    }

    /// <summary>
    /// Sends the member ID and status code as p_nMBID and p_nMBST, with ColID T75TRID as in the
    /// category adapter.
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureList_GetByReg", Method = RReadMethod.Typed, ColID = "T75TRID")]
    public class RGetTypicalTreasureListByReg : RCollectionServiceAdapter
    {
        [RServiceProperty("p_nMBID")]
        private decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MemberStatusCode { get; set; }

        public RGetTypicalTreasureListByReg(decimal memberId, decimal memberStatusCode)
        {
            MemberId = memberId;
            MemberStatusCode = memberStatusCode;
        }

    }

    /// <summary>
    /// Uses the same parameters and ColID as RGetTypicalTreasureListByReg, read through a different
    /// procedure.
    /// </summary>
    [RReadCollection("TREASUREREG.TypicalTreasureCash_GetByReg", Method = RReadMethod.Typed, ColID = "T75TRID")]
    public class RGetTypicalTreasureCashListByReg : RCollectionServiceAdapter
    {
        [RServiceProperty("p_nMBID")]
        private decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MemberStatusCode { get; set; }

        public RGetTypicalTreasureCashListByReg(decimal memberId, decimal memberStatusCode)
        {
            MemberId = memberId;
            MemberStatusCode = memberStatusCode;
        }
    }
}
