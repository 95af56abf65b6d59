/*
 * Holds the parameters for the stored procedure that deletes a diagram node. NodeID is passed as
 * an input-output number, so RDiagramNodeInsertService can inherit it and read back the new node's
 * ID.
 */
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramNode_Delete", AutoAddErrorParam = true)]
    internal class RDiagramNodeDeleteService : RExecServiceAdapter
    {
        private decimal m_NodeID;

        [RServiceProperty("p_nP06OBID", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.InputOutput)]
        public decimal NodeID
        {
            get
            {
                return m_NodeID;
            }

            set
            {
                m_NodeID = value;
            }
        }
    }
}
