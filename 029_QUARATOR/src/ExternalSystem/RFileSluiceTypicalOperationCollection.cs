/*
 * Reads the typical operations linked to one sluice through FILE_SLUICE.GetY06_CRS, sending the
 * sluice ID as p_nSTFL, or null when no sluice is set.
 */
using QUARATOR.Common;

namespace QUARATOR.ExternalSystem
{
    [RReadCollection("FILE_SLUICE.GetY06_CRS")]
    public class RFileSluiceTypicalOperationCollection : RBaseObjectCollection<RFileSluiceTypicalOperation>
    {
        public RFileSluiceTypicalOperationCollection(RFileSluiceSetting sluice)
        {
            Sluice = sluice;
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
