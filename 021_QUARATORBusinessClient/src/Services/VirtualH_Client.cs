/*
 * Two database service wrappers with no input parameters: one calls the procedure that clears the
 * client virtual table, the other calls a procedure whose return value is read as an integer into
 * Result.
 */
using System.Data;

using QUARATOR.Common;
using QUARATOR.Common.Services;
using QUARATOR.Data.ServiceDesk;

namespace QUARATOR.Business.Client.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_H_CLIENT", AutoAddErrorParam = false)]
    internal class ClearVirtualH_ClientService : RExecServiceAdapter
    {
    }

    [RServiceName("OBJECT_HISTORY.GetHTID", AutoAddErrorParam = false)]
    internal class GetH_ClientHTIDService : RExecServiceAdapter
    {
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int)]
        public decimal Result { get; set; }
    }
}
