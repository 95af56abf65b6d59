/*
 * Extends the unaddressed point-of-service query adapter with one more input, a preset agent, for
 * derived adapters that read addressed points. The agent is held next to the service, currency and
 * location filters kept by the base class. The eight-argument SetParameters fills all of them in
 * one call.
 */
using QUARATOR.External_System;
using QUARATOR.Common;
using QUARATOR.AddressBook;
using QUARATOR.ContactManager;
using QUARATOR.AddressManager;
using QUARATOR.Base;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.BankTopology.Service
{
    public abstract class RGetAddressedPointsOfServiceServiceAdapter : RGetUnAddressedPointsOfServiceServiceAdapter
    {
        private RPointOfService presetAgent;

        public RGetAddressedPointsOfServiceServiceAdapter(string providerSystemName)
            : base(providerSystemName) 
        {
        }

        [RNonServiceProperty]
        public RPointOfService PresetAgent
        {
            get { return this.presetAgent; }
            set { this.presetAgent = value; }
        }

        public void SetParameters(RAnyService service,
                                    RProviderAnaliticalIndicationValue currency,
                                    RProviderAnaliticalIndicationValue country,
                                    RPopulationAggregate region,
                                    RPopulationAggregate area,
                                    RPopulationAggregate city,
                                    RPopulationAggregate point,
                                    RPointOfService presetAgent)
        {
            this.SetParameters(service, currency, country, region, area, city, point);
            // This is assigned after the base call. The seven-argument overload never touches
            // presetAgent, so an agent from an earlier call stays in place if only that overload
            // is used.
            this.presetAgent = presetAgent;
        }
    }
}
