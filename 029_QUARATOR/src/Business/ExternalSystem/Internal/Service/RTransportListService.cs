/*
 * Reads the transport list from the EXTERNAL_SYSTEM.Transport_GetListCRS procedure.
 */
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
    [RReadCollection("EXTERNAL_SYSTEM.Transport_GetListCRS")]
    class RTransportListService : RCollectionServiceAdapter
    {
    }
}
