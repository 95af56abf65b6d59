using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the countries that the provider pays unaddressed remittances out in.
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedCountriesCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamUnAddressedCountriesService : RGetUnAddressedCountriesServiceAdapter
    {
        public RGetUnistreamUnAddressedCountriesService(string providerSystemName)
            : base(providerSystemName)
        {
        }

        [RServiceProperty("p_SYSN")]
        private string SYSN
        {
            get { return this.ProviderSystemName; }
        }
    }
}
