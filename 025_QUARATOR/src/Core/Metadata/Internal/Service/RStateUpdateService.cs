/*
 * Calls State_Update with every parameter of the insert service, unchanged.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.State_Update", AutoAddErrorParam = false)]
    class RStateUpdateService : RStateInsertService
	{
        public RStateUpdateService()
        {
        }
	}
}
