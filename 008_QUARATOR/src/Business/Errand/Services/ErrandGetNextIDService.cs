using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Errand.Services
{
    /// <summary>
    /// Fetches the ID for a new typical errand (bank promo action) before it is saved.
    /// </summary>
    [RServiceName("IQ_BASE.T50_GetNextID", AutoAddErrorParam = false)]
    internal class ErrandGetNextIDService : RExecServiceAdapter
    {
        [RServiceProperty("p_nRDID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal NextID { get; private set; }
    }
}
