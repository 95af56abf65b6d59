/*
 * Same shape as the member loader, but names OBJECT_LINK.TypicalRestrict_Get and reads one typical
 * restriction by the ID passed to the constructor.
 */
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Internal
{
    [RReadCollection("OBJECT_LINK.TypicalRestrict_Get", Method = RReadMethod.Individual)]
    internal class RLoadTypicalRestrictionService : RCollectionServiceAdapter
    {
        public RLoadTypicalRestrictionService(decimal typicalRestrictID)
        {
            TypicalRestrictID = typicalRestrictID;
        }

        [RServiceProperty("p_nRestrictID")]
        public decimal TypicalRestrictID { get; set; }
    }
}
