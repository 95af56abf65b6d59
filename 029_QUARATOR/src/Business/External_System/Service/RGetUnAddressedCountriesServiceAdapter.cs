using QUARATOR.Business.BankTopology.Service;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Base adapter for the list of the destination countries that an external provider system pays
    /// unaddressed remittances out in; read into a provider indication value collection.
    /// </summary>
    public abstract class RGetUnAddressedCountriesServiceAdapter : RGetUnAddressedServiceAdapter
    {
        /// <param name="providerSystemName">The external system queried.</param>
        protected RGetUnAddressedCountriesServiceAdapter(string providerSystemName)
            : base(providerSystemName)
        {
        }
    }
}
