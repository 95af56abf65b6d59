/*
 * Wraps a database procedure that returns a new object ID: it sends a fixed type ID input and
 * reads the generated ID into Result.
 */
using QUARATOR.Common;
using QUARATOR.Data.ServiceDesk;
using QUARATOR.Common.Services;
using System.Data;
using QUARATOR.SystemObject;

namespace QUARATOR.Business.Client.Services
{
    [RServiceName("RCARD_NET.Service_GetObjectID", AutoAddErrorParam = false)]
    internal class GetClientIDService : RExecServiceAdapter
    {
        [RServiceProperty("p_nTypeID")]
        private decimal TypeID { get; set; }

        [RServiceProperty("p_nID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public decimal Result { get; private set; }

        #region Constructor

        public GetClientIDService()
        {
            // TypeID has only a private setter, so callers cannot send any value other than 8.
            TypeID = 8m;
        }

        #endregion
    }
}
