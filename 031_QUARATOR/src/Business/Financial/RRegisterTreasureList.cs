/*
 * Reads the register entries for one department and department status through
 * TREASUREREG.RRegisterTreasureList_GetCRS, filling RRegisterTreasure items keyed by the t21ndid
 * column.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Статический список ценностей для отчетности
    /// </summary>
    [RReadCollection("TREASUREREG.RRegisterTreasureList_GetCRS", AutoAddErrorParam = false, ColID = "t21ndid")]
    public class RRegisterTreasureList : RObjectCollection<RRegisterTreasure>
    {
        /// <summary>
        /// The two values are sent as p_nMBID and p_nMBST. The parameterless constructor leaves
        /// both at 0.
        /// </summary>
        public RRegisterTreasureList(decimal pMemberId, decimal MemberStatusCode)
        {
            MemberId = pMemberId;
            MemberStatusId = MemberStatusCode;
        }

        public RRegisterTreasureList()
        { }

        [RServiceProperty("p_nMBID")]
        private decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MemberStatusId { get; set; }
    }
}
