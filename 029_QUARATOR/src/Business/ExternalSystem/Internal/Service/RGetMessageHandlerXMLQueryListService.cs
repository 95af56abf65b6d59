/*
 * Reads the message handler XML query list from EXTERNAL_SYSTEM.QueryXML_GetListCRS.
 */
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
    [RReadCollection("EXTERNAL_SYSTEM.QueryXML_GetListCRS")]
    class RGetMessageHandlerXMLQueryListService : RCollectionServiceAdapter
    {
    }
}
