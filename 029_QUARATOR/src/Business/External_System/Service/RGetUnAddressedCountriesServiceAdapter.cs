using QUARATOR.Common;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Base adapter for reading the countries an external provider system pays unaddressed
    /// remittances to; the rows fill an RProviderAnaliticalIndicationValueCollection.
    /// </summary>
    public abstract class RGetUnAddressedCountriesServiceAdapter : RCollectionServiceAdapter
    {
        /// <param name="providerSystemName">The external system queried.</param>
        protected RGetUnAddressedCountriesServiceAdapter(string providerSystemName)
        {
            this.ProviderSystemName = providerSystemName;
        }

        [RNonServiceProperty]
        public string ProviderSystemName { get; private set; }
    }
}
