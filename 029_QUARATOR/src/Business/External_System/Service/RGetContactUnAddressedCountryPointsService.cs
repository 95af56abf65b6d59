using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Address levels of a country for a provider whose address is only partly structured: as the
    /// provider's region points query, it filters by the country and the level alone, the upper
    /// levels being sent empty.
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedCountryPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetContactUnAddressedCountryPointsService : RGetUnAddressedCountryPointsServiceAdapter
    {
        public RGetContactUnAddressedCountryPointsService(string providerSystemName)
            : base(providerSystemName)
        {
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
    }
}
