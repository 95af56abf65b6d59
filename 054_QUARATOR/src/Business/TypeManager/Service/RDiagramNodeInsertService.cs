/*
 * Holds the parameters for the stored procedure that inserts a diagram node. It extends the delete
 * service, so the inherited input-output NodeID both identifies the node and returns its ID. Each
 * property maps through RServiceProperty to one procedure parameter. All of them are plain inputs
 * except OrdinalNumber, which, like NodeID, is input-output. RDiagramNodeUpdateService reuses this
 * whole set under another procedure name.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramNode_Insert", AutoAddErrorParam = true)]
    internal class RDiagramNodeInsertService : RDiagramNodeDeleteService
    {
        private int m_OrdinalNumber;
        private string m_sDescription;
        private string m_sNodeData;
        private decimal m_OwnerID;
        private decimal m_OwnerTypeID;
        private int m_nFlags;
        private int m_nRole;

        /// <summary>
        /// Input-output: after execution it holds what the procedure returned, which may differ
        /// from the value set.
        /// </summary>
        [RServiceProperty("p_nP06NODE", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.InputOutput)]
        public int OrdinalNumber
        {
            get
            {
                return m_OrdinalNumber;
            }

            set
            {
                m_OrdinalNumber = value;
            }
        }

        [RServiceProperty("p_sP06DESC", OutDbType = DbParameterType.VARCHAR2,
            Direction = ParameterDirection.Input)]
        public string Description
        {
            get
            {
                return m_sDescription;
            }

            set
            {
                m_sDescription = value;
            }
        }

        /// <summary>
        /// Serialized node property string, sent as VARCHAR2.
        /// </summary>
        [RServiceProperty("p_sP06INFO", OutDbType = DbParameterType.VARCHAR2,
            Direction = ParameterDirection.Input)]
        public string NodeData
        {
            get
            {
                return m_sNodeData;
            }

            set
            {
                m_sNodeData = value;
            }
        }

        /// <summary>
        /// Owner ID and owner type together name the object the node belongs to, the same pair that
        /// RDiagramNodesLoadService filters on.
        /// </summary>
        [RServiceProperty("p_nP06MBID", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public decimal OwnerID
        {
            get
            {
                return m_OwnerID;
            }

            set
            {
                m_OwnerID = value;
            }
        }

        [RServiceProperty("p_nP06MBST", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public decimal OwnerTypeID
        {
            get
            {
                return m_OwnerTypeID;
            }

            set
            {
                m_OwnerTypeID = value;
            }
        }

        [RServiceProperty("p_nP06FLAG", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public int Flags
        {
            get
            {
                return m_nFlags;
            }

            set
            {
                m_nFlags = value;
            }
        }

        [RServiceProperty("p_nP06ROLE", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public int Role
        {
            get
            {
                return m_nRole;
            }

            set
            {
                m_nRole = value;
            }
        }

    }
}
