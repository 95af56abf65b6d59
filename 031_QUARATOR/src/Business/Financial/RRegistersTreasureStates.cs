/*
 * Collection types over the treasure register. RRegistersTreasureStates reads state records for
 * one department and status, while RAllRegistersTreasureStates declares no filters.
 * RDepartmentsRegister and RSubDepartmentsRegister read short department entries by owner ID and
 * branch direction; the sub-department list can also filter by treasure IDs and a state. Each
 * filter is a private property that reaches its read procedure as the parameter named in its
 * RServiceProperty attribute. RShortDepartment is the item type, carrying only ID, type and name.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
    [RReadCollection("TREASUREREG.RegistersTreasureStates_GetCRS", AutoAddErrorParam = false)]//Получения списка остатков регистра
    public class RRegistersTreasureStates : RBaseObjectCollection<RRegistersTreasureState>
    {
        /// <summary>
        /// Copies department and status from an existing state object, and reading them there calls
        /// CheckLoad. The argument must not be null.
        /// </summary>
        public RRegistersTreasureStates(RRegistersTreasureState p_objRegistersTreasureState)
        {
            MemberId = p_objRegistersTreasureState.MemberId;
            MemberStatusCode = p_objRegistersTreasureState.MemberStatusCode;
        }

        /// <summary>
        /// Wraps items already in memory by passing them to the base constructor; both filters stay
        /// at 0.
        /// </summary>
        public RRegistersTreasureStates(IEnumerable<RRegistersTreasureState> coll):base(coll)
        {
            
        }

        public RRegistersTreasureStates(decimal memberId, decimal memberStatusCode)
        {
            MemberId = memberId;
            MemberStatusCode = memberStatusCode;
        }

        public RRegistersTreasureStates()
        {

        }


        /// <summary>
        /// Private filters, read only through their RServiceProperty names. Both are 0 when the
        /// parameterless or the collection constructor is used.
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MemberStatusCode { get; set; }

    }

    /// <summary>
    /// Declares no filter properties, so the procedure receives neither p_nMBID nor p_nMBST.
    /// </summary>
    [RReadCollection("TREASUREREG.AllRegTreasureStates_GetCRS", AutoAddErrorParam = false)]
    public class RAllRegistersTreasureStates : RBaseObjectCollection<RRegistersTreasureState>
    {
    }

    ///// <summary>
    ///// Список подразделений, работающих с данным регистром
    ///// </summary>
    [RReadCollection("TREASUREREG.DepartmentsRegisterList_GetCRS", AutoAddErrorParam = false)]
    public class RDepartmentsRegister : RBaseObjectCollection<RShortDepartment>
    {
        public RDepartmentsRegister()
        {
        }

        /// <summary>
        /// Either filter may be null; they are sent as p_nOWID and BranchDirect.
        /// </summary>
        public RDepartmentsRegister(decimal? pOWID, decimal? pBranchDirect)
        {
            OWID = pOWID;
            BranchDirect = pBranchDirect;
        }

        private decimal? nOWID;
        private decimal? nBranchDirect;

        [RServiceProperty("p_nOWID")]
        private decimal? OWID
        {
            get
            {
                return nOWID;
            }
            set
            {
                nOWID = value;
            }
        }

        [RServiceProperty("BranchDirect")]
        private decimal? BranchDirect
        {
            get
            {
                return nBranchDirect;
            }
            set
            {
                nBranchDirect = value;
            }
        }
    }

    ///// <summary>
    ///// Список подчиенных подразделений, работающих с ценностями
    ///// </summary>
    [RReadCollection("TREASUREREG.SubDepartRegisterList_GetCRS", AutoAddErrorParam = false)]
    public class RSubDepartmentsRegister : RBaseObjectCollection<RShortDepartment>
    {
        public RSubDepartmentsRegister()
        {
        }

        public RSubDepartmentsRegister(decimal? pOWID, decimal? pBranchDirect)
        {
            OWID = pOWID;
            BranchDirect = pBranchDirect;
        }

        public RSubDepartmentsRegister(decimal? pOWID, decimal? pBranchDirect, List<decimal> pTRIDLis, decimal? pTRST)
        {
            OWID = pOWID;
            BranchDirect = pBranchDirect;
            // Treasure IDs are de-duplicated and joined with commas, so 17, 20, 17 gives a string
            // naming 17 and 20 once each. A null list leaves p_TRIDList null, while an empty list
            // gives an empty string.
            if (pTRIDLis != null)
                TRIDList = string.Join(",", pTRIDLis.Distinct());
            TRST = pTRST;
        }

        private decimal? nOWID;
        private decimal? nBranchDirect;
        private decimal? nTRST;
        private string sTRIDList;

        [RServiceProperty("p_nOWID")]
        private decimal? OWID
        {
            get
            {
                return nOWID;
            }
            set
            {
                nOWID = value;
            }
        }

        [RServiceProperty("BranchDirect")]
        private decimal? BranchDirect
        {
            get
            {
                return nBranchDirect;
            }
            set
            {
                nBranchDirect = value;
            }
        }

        [RServiceProperty("p_nTRST")]
        private decimal? TRST
        {
            get
            {
                return nTRST;
            }
            set
            {
                nTRST = value;
            }
        }

        [RServiceProperty("p_TRIDList")]
        private string TRIDList
        {
            get
            {
                return sTRIDList;
            }
            set
            {
                sTRIDList = value;
            }
        }
    }

    /// <summary>
    /// Only ID, type and name are mapped: T28OWID feeds ID, T28OWST feeds TypeID and T28OWNM feeds
    /// Name.
    /// </summary>
    [RSavedClassProperty("T28OWST", "", "TypeID")]
    [RSavedClassProperty("T28OWNM", "", "Name")]
    public class RShortDepartment : RObject
    {
        public RShortDepartment()
        {
        }

        /// <summary>
        /// Builds an entry in memory by assigning ID and Name directly.
        /// </summary>
        public RShortDepartment(decimal pID, string pName)
        {
            ID = pID;
            this.Name = pName;
        }

        private decimal nID;

        [RSavedProperty("T28OWID")]
        public override decimal ID
        {
            get
            {
                CheckLoad();
                return nID;
            }
            set
            {
                nID = value;
            }
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // With ID 0 the base load is skipped; any other ID, negative ones included, goes on to
            // base.VirtLoad.
            if (ID == 0) return;
            base.VirtLoad(pConnection);
        }
    }
}
