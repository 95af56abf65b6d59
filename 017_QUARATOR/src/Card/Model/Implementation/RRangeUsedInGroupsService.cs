/*
 * Asks RCARD_NET.CardRange_UsedInGroup whether a card range is in use, passing its ID as p_nIBRC
 * and reading the routine's return value.
 */
using QUARATOR.Common;
using System.Data;


namespace QUARATOR.Card.Model.Implementation
{
    [RServiceName("RCARD_NET.CardRange_UsedInGroup", AutoAddErrorParam = false)]
    internal class RRangeUsedInGroupsService : RExecServiceAdapter
    {
        public RRangeUsedInGroupsService(RCardRange cardRange) : base()
        {
            this.CardRange = cardRange;
        }

        [RNonServiceProperty]
        public RCardRange CardRange { get; set; }

        [RServiceProperty("p_nIBRC")]
        private decimal CardRangeID { get { return this.CardRange.ID; } }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal RetValue { get; set; }

        /// <summary>
        /// Only a return value of exactly 1 counts as used; 0 or any other number gives false.
        /// </summary>
        [RNonServiceProperty]
        public bool IsUsed { get { return RetValue == 1; } }
    }
}
