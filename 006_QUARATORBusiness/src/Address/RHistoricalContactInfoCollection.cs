using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Address
{
    /// <summary>
    /// Contacts of an owner on a history point, read through the same cursor as
    /// RReadCutOfHistoryContactCollectionService. LoadVirtual asks the procedure for the blank
    /// rows of the types not filled yet, as AddEmptyRows does for RContactInfoCollection.
    /// </summary>
    [RReadCollection("H_CONTACT.ContactInfo_GetListCRS",
                      AutoAddErrorParam = false,
                      ThisOnly = true,
                      Method = RReadMethod.Oracle,
                      ColID = "n71obid")]
    public class RHistoricalContactInfoCollection : RObjectCollection<RHistoricalContactInfo>
    {
        private RObject objOwner;
        private decimal nCutOfHistory;
        private bool bLoadVirtual;

        public RHistoricalContactInfoCollection(IEnumerable<RHistoricalContactInfo> coll) : base(coll) { }

        public RHistoricalContactInfoCollection(RObject p_objOwner, decimal p_nCutOfHistory, bool LoadVirtual)
        {
            Owner = p_objOwner;
            CutOfHistory = p_nCutOfHistory;
            bLoadVirtual = LoadVirtual;
        }

        [RNonServiceProperty]
        public RObject Owner
        {
            get { return objOwner; }
            private set { objOwner = value; }
        }

        [RServiceProperty("p_nHTID")]
        public decimal CutOfHistory
        {
            get { return nCutOfHistory; }
            private set { nCutOfHistory = value; }
        }

        /// <summary>
        /// Sets the history id on the collection and on every item already in it.
        /// </summary>
        public void SetCutOfHistory(decimal htid)
        {
            CutOfHistory = htid;
            foreach (var item in this)
                item.CutOfHistory = CutOfHistory;
        }

        [RServiceProperty("p_bNeedEmptyRows")]
        private bool LoadVirtual
        {
            get { return bLoadVirtual; }
        }

        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
            get { return Owner.ID; }
        }

        [RServiceProperty("p_nMBST")]
        private decimal MBST
        {
            get { return (decimal)Owner.TypeID; }
        }

        public RHistoricalContactInfo FindByContactInfoType(IContactInfoType p_objContactInfoType)
        {
            return this.FirstOrDefault(p => p.ContactInfoType.ID == p_objContactInfoType.ID);
        }

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);
            // Blank rows come with ID 0; marking them New lets Save insert them.
            if (LoadVirtual)
            {
                foreach (RHistoricalContactInfo item in this)
                {
                    if (item.ID == 0)
                        item.New = true;
                }
            }
        }
    }
}
