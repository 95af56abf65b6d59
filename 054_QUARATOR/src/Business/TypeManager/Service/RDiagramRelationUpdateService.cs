/*
 * Updates a diagram relation with exactly the insert service's parameters, under the update
 * procedure name.
 */
using System.Xml.Serialization;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramRelation_Update", AutoAddErrorParam = true)]
    internal class RDiagramRelationUpdateService : RDiagramRelationInsertService
    {
    }
}
