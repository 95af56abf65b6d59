/*
 * Declares an internal service, tagged with a service name attribute, whose only member is an
 * empty constructor, so its behavior comes from its adapter base class.
 */
using QUARATOR.Core.Global;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Core.Service;
using QUARATOR.Core.Service.Common;

namespace QUARATOR.Common.Internal.Service
{
[RServiceName("SERV.RESETT81", AutoAddErrorParam = false)]
internal class RResetConfigBankParamerterCacheService : RExecServiceAdapter
{
    public RResetConfigBankParamerterCacheService()
    {
    }
}
}
