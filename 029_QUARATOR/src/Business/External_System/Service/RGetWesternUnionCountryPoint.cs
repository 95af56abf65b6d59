namespace QUARATOR.Business.External_System.Service
{
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;

    /// <summary>
    /// The provider keeps one payout point for each destination country: the point is looked up by
    /// the country alone.
    /// </summary>
    [RServiceName("WU_ONLINE.Topology_GetCountryPoint", AutoAddErrorParam = false)]
    public class RGetWesternUnionCountryPoint : RExecServiceAdapter, ISingleCountryPointTopology
    {
        private decimal? countryID;
        private decimal? pointID;

        [RServiceProperty("p_nCNTR")]
        private decimal? CountryID
        {
            get { return countryID; }
        }

        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.ntfLongInt)]
        private decimal? PointID
        {
            get { return pointID; }
            set { pointID = value; }
        }

        /// <summary>
        /// The country's payout point, or null when the provider has none there.
        /// </summary>
        public RPointOfService GetDestinationCountryPoint(ICountry country)
        {
            countryID = country.ID;
            pointID = null;
            Execute();
            return pointID == null ? null : RBusinessObjectFactory.Current.GetObject(pointID.Value, typeof(RPointOfService)) as RPointOfService;
        }
    }
}
