/*
 * Declares the SESSION_UTIL.RESET_CASH service call, which has no parameters of its own.
 */
namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("SESSION_UTIL.RESET_CASH", AutoAddErrorParam = false)]
	internal class RResetCacheService : RExecServiceAdapter
	{
    }
}
