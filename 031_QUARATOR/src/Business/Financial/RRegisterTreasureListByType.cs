/*
 * Reads register entries through TREASUREREG.RegisterTreasureListByType, filtered by department,
 * department status, treasure type and treasure state, and returns RRegisterTreasure items keyed
 * by t21ndid.
 */
using QUARATOR.Common;
namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Список ценностей с фильтрацией по типу ценности
    /// </summary>
    [RReadCollection("TREASUREREG.RegisterTreasureListByType", AutoAddErrorParam = false, ColID = "t21ndid")]
    public class RRegisterTreasureListByType : RObjectCollection<RRegisterTreasure>
    {
        /// <summary>
        /// This is the only constructor, so every query supplies all four filters; they map by
        /// position to p_nMBID, p_nMBST, p_nTRID and p_nTRST.
        /// </summary>
        public RRegisterTreasureListByType(decimal pMemberId, decimal memberStatusCode, decimal treasureTypeId, decimal treasureStatusId)
        {
            MemberId = pMemberId;
            MemberStatusCode = memberStatusCode;
            Treasure = treasureTypeId;
            TreasureStatus = treasureStatusId;
        }

        [RServiceProperty("p_nMBID")]
        private decimal MemberId { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MemberStatusCode { get; set; }

        [RServiceProperty("p_nTRID")]
        private decimal Treasure { get; set; }

        [RServiceProperty("p_nTRST")]
        private decimal TreasureStatus { get; set; }
    }
}
