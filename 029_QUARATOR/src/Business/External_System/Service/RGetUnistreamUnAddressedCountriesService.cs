using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Countries of unaddressed remittances of the provider system, read through the online
    /// package that serves the unaddressed region points.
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
