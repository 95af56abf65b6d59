/*
 * Loads a department's accounts through one read procedure, keyed by n67acnc, taking the owner's
 * ID and type as p_nMBID and p_nMBST.
 */
using System.Collections.Generic;
using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Accounts of a department
    /// </summary>
    [RReadCollection("Division.DepartmentAccounts_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Get, ColID = "n67acnc")]
    public class RDepartmentAccountsCollection : RObjectCollection<IAccount>
    {
        public RDepartmentAccountsCollection() { }

        /// <summary>
        /// This constructor and the parameterless one leave Owner null.
        /// </summary>
        public RDepartmentAccountsCollection(IEnumerable<IAccount> coll)
            : base(coll) { }

        public RDepartmentAccountsCollection(RDepartment owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// The department that owns the accounts
        /// </summary>
        [RNonServiceProperty]
        public RDepartment Owner { get; set; }

        /// <summary>
        /// Both service properties read Owner directly, so a null Owner throws when they are read.
        /// </summary>
        [RServiceProperty("p_nMBID")]
        decimal MBID
        {
            get { return Owner.ID; }
        }

        [RServiceProperty("p_nMBST")]
        decimal MBST
        {
            get { return Owner.TypeID; }
        }
    }
}
