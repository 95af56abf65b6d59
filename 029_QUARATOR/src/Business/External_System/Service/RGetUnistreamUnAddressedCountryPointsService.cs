using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Address levels of a country of unaddressed remittances; the upper levels chosen so far are
    /// sent by name, an empty string standing for "no filter".
    /// </summary>
    [RReadCollection("UNISTREAM_ONLINE.GetUnAddressedCountryPointsCRS", AutoAddErrorParam = false, Method = RReadMethod.Bank)]
    public class RGetUnistreamUnAddressedCountryPointsService : RGetUnAddressedCountryPointsServiceAdapter
    {
        public RGetUnistreamUnAddressedCountryPointsService(string providerSystemName)
            : base(providerSystemName)
        {
        }

        [RServiceProperty("p_RGNM")]
        private string RGNM
        {
            get { return this.Region == null ? string.Empty : this.Region.Name; }
        }

        [RServiceProperty("p_AREA")]
        private string AREA
        {
            get { return this.Area == null ? string.Empty : this.Area.Name; }
        }

        [RServiceProperty("p_SITY")]
        private string CITY
        {
            get { return this.City == null ? string.Empty : this.City.Name; }
        }
    }
}
