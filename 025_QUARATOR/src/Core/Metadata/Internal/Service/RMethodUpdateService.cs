/*
 * Sends exactly the insert service's parameters, but under the update service name.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.Method_Update", AutoAddErrorParam = false)]
	internal class RMethodUpdateService : RMethodInsertService
	{
		public RMethodUpdateService()
		{
		}
	}
}
