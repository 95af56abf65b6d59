using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the settlements of a country that the provider pays unaddressed remittances out in; the
    /// levels above the one read are sent as names.
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedCountryPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamUnAddressedCountryPointsService : RGetUnAddressedCountryPointsServiceAdapter
    {
        public RGetUnistreamUnAddressedCountryPointsService(string providerSystemName)
            : base(providerSystemName)
        {
        }

        [RServiceProperty("p_CNTR")]
        private decimal CNTR
        {
            // The country is required, as in the other unaddressed queries.
            get { return this.Country.RefValue.Value; }
        }

        [RServiceProperty("p_RGNM")]
        private string RGNM
        {
            get { return NameOf(this.Region); }
        }

        [RServiceProperty("p_AREA")]
        private string AREA
        {
            get { return NameOf(this.Area); }
        }

        [RServiceProperty("p_SITY")]
        private string CITY
        {
            get { return NameOf(this.City); }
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
