using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Base adapter for the settlements (regions, areas, cities or points) of a destination country
    /// that an external provider system pays unaddressed remittances out in; read into a
    /// population aggregate collection.
    /// </summary>
    public abstract class RGetUnAddressedCountryPointsServiceAdapter : RGetUnAddressedServiceAdapter
    {
        /// <param name="providerSystemName">The external system queried.</param>
        protected RGetUnAddressedCountryPointsServiceAdapter(string providerSystemName)
            : base(providerSystemName)
        {
        }

        /// <summary>
        /// The level of the settlements read.
        /// </summary>
        [RNonServiceProperty]
        public RPopulationAggregateCollection.ResultAddressTypes ResultType { get; set; }

        /// <summary>
        /// Assigns the whole filter at once; the levels left null are not filtered by.
        /// </summary>
        public void SetParameters(RProviderAnaliticalIndicationValue country, RPopulationAggregate region, RPopulationAggregate area,
            RPopulationAggregate city, RPopulationAggregateCollection.ResultAddressTypes resultType)
        {
            this.Country = country;
            this.Region = region;
            this.Area = area;
            this.City = city;
            this.ResultType = resultType;
        }

        /// <summary>
        /// The name of a level, empty when it is not given.
        /// </summary>
        protected static string NameOf(RPopulationAggregate level)
        {
            return level == null ? string.Empty : level.Name;
        }
    }
}
