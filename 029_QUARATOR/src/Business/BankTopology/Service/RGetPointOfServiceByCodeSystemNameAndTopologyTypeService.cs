/*
 * Looks up a single point of service by its code, a system name and a topology type, then turns
 * the ID found into a business object. All three inputs are fixed by the constructor, because
 * their setters are private. The code, the topology type as a decimal and SystemName.StringID are
 * sent as inputs, and the point ID comes back through the output parameter p_nOBID. PointOfService
 * then resolves that ID through RBusinessObjectFactory.
 */
using System;
using System.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Collection;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology.Service
{
    [RServiceName("PROVIDER_SERVICES.Topology_GetPointByCode", AutoAddErrorParam = false)]
    internal class RGetPointOfServiceByCodeSystemNameAndTopologyTypeService : RExecServiceAdapter
    {
        private RStandardCollectionItem objSystemName;
        private decimal nTopologyType;
        private string sCode;
        private decimal? nPointId;

        public RGetPointOfServiceByCodeSystemNameAndTopologyTypeService(string p_sCODE, RStandardCollectionItem p_objSystemName, EnumTopologyType p_objTopologyTypes)
        {
            this.SystemName = p_objSystemName;
            this.PointCode = p_sCODE;
            // The enum is converted to its underlying number, so a member whose value is 2 is sent
            // as 2.
            this.TopologyType = (decimal)p_objTopologyTypes;
        }

        [RNonServiceProperty]
        public RStandardCollectionItem SystemName
        {
            get { return this.objSystemName; }
            private set { this.objSystemName = value; }
        }

        [RServiceProperty("p_nTopologyType")]
        public decimal TopologyType
        {
            get { return this.nTopologyType; }
            private set { this.nTopologyType = value; }
        }

        [RServiceProperty("p_sCODE")]
        public string PointCode
        {
            get { return this.sCode; }
            private set { this.sCode = value; }
        }

        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            // SystemName is read without a null check, so it must be non-null by the time this is
            // read.
            get { return this.SystemName.StringID; }
        }

        [RServiceProperty("p_nOBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        private decimal? PointId
        {
            get { return this.nPointId; }
            set { this.nPointId = value; }
        }

        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get
            {
                // PointId stays null until the output parameter p_nOBID writes a value, and until
                // then no object is fetched.
                if (!this.PointId.HasValue) return null;

                // Each read calls the factory again. The as-cast yields null if the object
                // returned is not an RPointOfService.
                return RBusinessObjectFactory.Current.GetObject(this.PointId.Value, typeof(RPointOfService)) as RPointOfService;
            }
        }
    }
}
