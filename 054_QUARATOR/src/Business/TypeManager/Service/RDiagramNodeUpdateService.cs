/*
 * Updates a diagram node using exactly the insert service's parameters under the update procedure
 * name.
 */
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramNode_Update", AutoAddErrorParam = true )]
    internal class RDiagramNodeUpdateService : RDiagramNodeInsertService
    {
    }
}
