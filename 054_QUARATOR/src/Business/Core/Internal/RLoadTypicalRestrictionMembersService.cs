/*
 * Describes the read of the member rows of one typical restriction: the class attribute names
 * OBJECT_LINK.TypicalRestrictMembers_Get, and the constructor's ID is bound to p_nRestrictID.
 */
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RReadCollection("OBJECT_LINK.TypicalRestrictMembers_Get", Method = RReadMethod.Individual)]
    internal class RLoadTypicalRestrictionMembersService : RCollectionServiceAdapter
    {
        public RLoadTypicalRestrictionMembersService(decimal typicalRestrictID)
        {
            TypicalRestrictID = typicalRestrictID;
        }

        [RServiceProperty("p_nRestrictID")]
        public decimal TypicalRestrictID { get; set; }
    }
}
