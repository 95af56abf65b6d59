using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the settlements of a country for the Contact provider, through the same query as the
    /// Unistream one; like the Contact region points, no level names are sent, so the whole country
    /// is read at the level asked for.
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedCountryPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetContactUnAddressedCountryPointsService : RGetUnAddressedCountryPointsServiceAdapter
    {
        public RGetContactUnAddressedCountryPointsService(string providerSystemName)
            : base(providerSystemName)
        {
        }

        [RServiceProperty("p_CNTR")]
        private decimal CNTR
        {
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_RGNM")]
        private string RGNM
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_AREA")]
        private string AREA
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_SITY")]
        private string CITY
        {
            get { return string.Empty; }
        }

        [RServiceProperty("p_RET_LEVEL")]
        private decimal RetResultType
        {
            get { return (decimal)this.ResultType; }
        }

        [RServiceProperty("p_SYSN")]
        private string SYSN
        {
            get { return this.ProviderSystemName; }
        }
    }
}
