/*
 * Describes a stored procedure call that reads the diagram relations of one owner as a collection,
 * filtered by owner ID and owner type ID, both sent as input numbers.
 */
using System.Xml.Serialization;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Service
{
    [RReadCollection("TYPE_MANAGER.DiagramRelations_Load", Method = RReadMethod.Procedure)]
    internal class RDiagramRelationsLoadService : RCollectionServiceAdapter
    {
        private decimal m_OwnerID;
        private decimal m_OwnerTypeID;

        /// <summary>
        /// Both filter values are set at construction; the public setters can still change them
        /// before the read runs.
        /// </summary>
        public RDiagramRelationsLoadService(decimal ownerID, decimal ownerTypeID)
        {
            this.OwnerID = ownerID;
            this.OwnerTypeID = ownerTypeID;
        }

        [RServiceProperty("p_nOwnerID", OutDbType = DbParameterType.NUMBER,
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

        [RServiceProperty("p_nOwnerTypeID", OutDbType = DbParameterType.NUMBER,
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
    }
}
