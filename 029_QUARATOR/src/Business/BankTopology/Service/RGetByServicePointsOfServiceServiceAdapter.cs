/*
 * Supplies the inputs for reading the points of service for one service. The RAnyService passed to
 * the constructor provides both values: its ID goes under p_nServiceID and its provider system
 * name under p_sSYSN, as named by the RServiceProperty attributes.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using RBusinessObjectFactory = QUARATOR.BusinessFactory.RBusinessObjectFactory;
using QUARATOR.External_System;
using QUARATOR.Business.External_System.Service;

namespace QUARATOR.Business.BankTopology.Service
{
    [RReadCollection("PROVIDER_SERVICES.Topology_GetPointsByServiceCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetByServicePointsOfServiceServiceAdapter : RCollectionServiceAdapter
    {
        private RAnyService service;

        public RGetByServicePointsOfServiceServiceAdapter(RAnyService service)
        {
            this.Service = service;
        }

        [RNonServiceProperty]
        public RAnyService Service
        {
            get { return this.service; }
            set { this.service = value; }
        }

        [RServiceProperty("p_nServiceID")]
        private decimal ServiceID
        {
            // A null Service is sent as ID 0 rather than causing an error.
            get { return this.Service == null ? 0 : this.Service.ID; }
        }

        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            get
            {
                // Unlike ServiceID, this has no null check, so Service must be non-null whenever
                // this parameter is read.
                return this.Service.ProviderSysName;
            }
        }
    }
}
