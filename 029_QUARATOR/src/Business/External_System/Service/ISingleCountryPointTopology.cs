/*
 * Maps a country to a single destination point of service.
 */
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
namespace QUARATOR.Business.External_System.Service
{
    public interface ISingleCountryPointTopology
    {
        RPointOfService GetDestinationCountryPoint(ICountry country);
    }

}
