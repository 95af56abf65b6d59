/*
 * Declares an executable service, bound by its attribute to a procedure name, that takes no inputs
 * and exposes one decimal return-value slot, Result.
 */
using QUARATOR.Business.Client;
using QUARATOR.Client;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Legal.Services
{
    [RServiceName("OBJECT_HISTORY.GetHTID", AutoAddErrorParam = false)]
    class GetH_LegalHTIDService : RExecServiceAdapter
    {

        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal Result {get;set;}

    }
}
