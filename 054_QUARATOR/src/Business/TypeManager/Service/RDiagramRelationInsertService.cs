/*
 * Holds the parameters for the stored procedure that inserts a diagram relation. It extends the
 * relation delete service, so the inherited input-output NodeID carries the relation ID and
 * returns the ID the procedure assigns. Each property maps through RServiceProperty to one input
 * parameter. RDiagramRelation.VirtSave fills all of them from its saved fields, and
 * RDiagramRelationUpdateService reuses the same set under the update procedure name.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RServiceName("TYPE_MANAGER.DiagramRelation_Insert", AutoAddErrorParam = true)]
    internal class RDiagramRelationInsertService : RDiagramRelationDeleteService
    {
        private string m_sDescription;
        private string m_sNodeData;
        private decimal m_OwnerID;
        private decimal m_OwnerTypeID;
        private int m_nFlags;
        private int m_SourceNode;
        private int m_SinkNode;

        /// <summary>
        /// Source and sink are the ApplicationNodeID values of the end nodes as kept by
        /// RDiagramRelation; 0 means that end is unset.
        /// </summary>
        [RServiceProperty("p_nP05STND", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public int SourceNode
        {
            get
            {
                return m_SourceNode;
            }

            set
            {
                m_SourceNode = value;
            }
        }

        [RServiceProperty("p_nP05FNND", OutDbType = DbParameterType.NUMBER,
            Direction = ParameterDirection.Input)]
        public int SinkNode
        {
            get
            {
                return m_SinkNode;
            }

            set
            {
                m_SinkNode = value;
            }
        }

        [RServiceProperty("p_sP05DESC", OutDbType = DbParameterType.VARCHAR2,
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
        /// Serialized string of the relation's extra property values, as produced by
        /// RDiagramRelation.NodeData.
        /// </summary>
        [RServiceProperty("p_sP05INFO", OutDbType = DbParameterType.VARCHAR2,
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

        [RServiceProperty("p_nP05MBID", OutDbType = DbParameterType.NUMBER,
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

        /// <summary>
        /// Declared decimal while RDiagramRelation reads the type ID as long; assigning a long to a
        /// decimal converts implicitly and without loss.
        /// </summary>
        [RServiceProperty("p_nP05MBST", OutDbType = DbParameterType.NUMBER,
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

        [RServiceProperty("p_nP05FLAG", OutDbType = DbParameterType.NUMBER,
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

    }
}
