/*
 * Finds the single destination point of service kept for a country. GetDestinationCountryPoint
 * takes a provider from the pool and runs WESTERNUNION_ONLINE.Topology_GetCountryPoint with the
 * country's ID. The point ID returned in the output parameter is then turned into an
 * RPointOfService through the business-object factory.
 */
namespace QUARATOR.Business.External_System.Service
{
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;

    /// <summary>
    /// Western Union's topology has one destination point per country: the point is read by the
    /// country.
    /// </summary>
    public class RGetWesternUnionCountryPoint : ISingleCountryPointTopology
    {
        public RPointOfService GetDestinationCountryPoint(ICountry country)
        {
            // The using block disposes the provider once the point is built, and also when the
            // service throws.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var service = new RGetWesternUnionCountryPointService(country);
                service.Execute(provider);
                // No point ID gives null. An object that is not an RPointOfService also gives
                // null, through the as cast.
                return service.PointId == null ? null
                    : RBusinessObjectFactory.Current.GetObject(service.PointId.Value, typeof(RPointOfService)) as RPointOfService;
            }
        }
    }

    /// <summary>
    /// Returns the identifier of the destination point of the country.
    /// </summary>
    [RServiceName("WESTERNUNION_ONLINE.Topology_GetCountryPoint", AutoAddErrorParam = false)]
    class RGetWesternUnionCountryPointService : RExecServiceAdapter
    {
        public RGetWesternUnionCountryPointService(ICountry country)
        {
            Country = country;
        }

        [RNonServiceProperty]
        public ICountry Country { get; private set; }

        [RServiceProperty("p_nCountryID")]
        private decimal CountryID
        {
            // Reads Country.ID directly, so a null country fails when this parameter is read.
            get { return Country.ID; }
        }

        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.ntfLongInt)]
        public decimal? PointId { get; set; }
    }
}
