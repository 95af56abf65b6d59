/*
 * Exposes read-only inputs for a dual-currency remittance: the source and destination points, the
 * send currency and the destination population aggregate.
 */
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.External_System;
namespace QUARATOR.Business.External_System.Service
{
    public interface IDualCurrencyRemittanceInputDataContext
    {
        RPointOfService DestinationPoint { get; }

        ICurrency SendCurrency { get; }

        RPointOfService SourcePoint { get; }

        RPopulationAggregateStructure DestinationPopulationAggregate { get; }
    }
}
