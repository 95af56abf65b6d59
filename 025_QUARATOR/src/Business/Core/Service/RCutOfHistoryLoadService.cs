/*
 * Reads one history record's row set through a stored procedure, keyed by the record's ID.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Service
{
    [RReadCollection("OBJECT_HISTORY.Get_CRS", Method = RReadMethod.Procedure)]
    internal class RCutOfHistoryLoadService : RCollectionServiceAdapter
    {
        [RServiceProperty("p_nHTID")]
        public decimal HistoryID { get; set; }
    }
}
