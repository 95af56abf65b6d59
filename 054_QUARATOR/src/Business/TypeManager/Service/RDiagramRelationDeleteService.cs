/*
 * Holds the parameters for the stored procedure that deletes a diagram relation. The property is
 * named NodeID but carries the relation's ID, and it is sent input-output so the inheriting insert
 * service can read back a new ID.
 */
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramRelation_Delete", AutoAddErrorParam = true)]
    internal class RDiagramRelationDeleteService : RExecServiceAdapter
    {
        private decimal m_RelationID;

        [RServiceProperty("p_nP05OBID", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.InputOutput)]
        public decimal NodeID
        {
            get
            {
                return m_RelationID;
            }

            set
            {
                m_RelationID = value;
            }
        }
    }
}
