/*
 * Mutable context handed to the dual-currency currency adapters. The source point comes from the
 * constructor, while the destination point, send currency and destination population aggregate
 * start null until callers set them.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.External_System;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public class RDualCurrencyRemittanceInputDataContext : Business.External_System.Service.IDualCurrencyRemittanceInputDataContext
    {
        public RDualCurrencyRemittanceInputDataContext(RPointOfService sourcePoint)
        {
            SourcePoint = sourcePoint;
        }

        public RPointOfService DestinationPoint { get; set; }

        public ICurrency SendCurrency { get; set; }

        public RPointOfService SourcePoint { get; set; }

        public RPopulationAggregateStructure DestinationPopulationAggregate { get; set; }
    }
}
