using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.BankTopology.Service
{
    /// <summary>
    /// Base adapter for the topology queries of an external provider system: holds the system name
    /// and the destination (country, region, area, city and point) that the derived adapters bind
    /// to their procedure parameters.
    /// </summary>
    public abstract class RGetUnAddressedServiceAdapter : RCollectionServiceAdapter
    {
        /// <param name="providerSystemName">The external system queried.</param>
        protected RGetUnAddressedServiceAdapter(string providerSystemName)
        {
            this.ProviderSystemName = providerSystemName;
        }

        [RNonServiceProperty]
        public string ProviderSystemName { get; private set; }

        [RNonServiceProperty]
        public RProviderAnaliticalIndicationValue Country { get; set; }

        [RNonServiceProperty]
        public RPopulationAggregate Region { get; set; }

        [RNonServiceProperty]
        public RPopulationAggregate Area { get; set; }

        [RNonServiceProperty]
        public RPopulationAggregate City { get; set; }

        [RNonServiceProperty]
        public RPopulationAggregate Point { get; set; }
    }
}
