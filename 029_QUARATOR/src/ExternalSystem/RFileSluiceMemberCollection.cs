/*
 * Reads the members of one sluice through FILE_SLUICE.GetY01_CRS. Sluice itself is not sent to the
 * service; its ID goes out as p_nSTFL, or null when no sluice is set.
 */
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    [RReadCollection("FILE_SLUICE.GetY01_CRS")]
    public class RFileSluiceMemberCollection : RBaseObjectCollection<RFileSluiceMember>
    {
        public RFileSluiceMemberCollection(RFileSluiceSetting sluice)
        {
            Sluice = sluice;
        }

        public RFileSluiceMemberCollection(IEnumerable<RFileSluiceMember> coll) : base(coll)
        {
        }


        [RNonServiceProperty]
        public RFileSluiceSetting Sluice { get; set; }

        [RServiceProperty("p_nSTFL")]
        decimal? STFL
        {
            get
            {
                return Sluice == null ? null : (decimal?)Sluice.ID;
            }
        }
    }
}
