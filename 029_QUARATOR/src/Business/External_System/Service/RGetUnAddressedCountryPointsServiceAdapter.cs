using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.Business.BankTopology.Service;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Base adapter for reading the address levels (region, area, city, point) of a country of
    /// unaddressed remittances; the rows fill an RPopulationAggregateCollection.
    /// </summary>
    public abstract class RGetUnAddressedCountryPointsServiceAdapter : RGetUnAddressedServiceAdapter
    {
        protected RGetUnAddressedCountryPointsServiceAdapter(string providerSystemName)
            : base(providerSystemName)
        {
        }

        /// <summary>
        /// The level of the address objects to return.
        /// </summary>
        [RNonServiceProperty]
        public RPopulationAggregateCollection.ResultAddressTypes ResultType { get; set; }

        /// <summary>
        /// Assigns the whole filter at once; a level left null is not filtered on.
        /// </summary>
        public void SetParameters(RProviderAnaliticalIndicationValue country,
                                  RPopulationAggregate region,
                                  RPopulationAggregate area,
                                  RPopulationAggregate city,
                                  RPopulationAggregateCollection.ResultAddressTypes resultType)
        {
            this.Country = country;
            this.Region = region;
            this.Area = area;
            this.City = city;
            this.ResultType = resultType;
        }

        [RServiceProperty("p_CNTR")]
        protected decimal CNTR
        {
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_RET_LEVEL")]
        protected decimal RetResultType
        {
            get { return (decimal)this.ResultType; }
        }

        [RServiceProperty("p_SYSN")]
        protected string SYSN
        {
            get { return this.ProviderSystemName; }
        }
    }
}
