using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the countries the provider service pays addressed remittances to; the rows fill an
    /// RProviderAnaliticalIndicationValueCollection.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetCountryList")]
    public class RGetProviderCountriesService : RCollectionServiceAdapter
    {
        private readonly RAnyService objService;

        /// <param name="p_objService">The provider service.</param>
        /// <param name="p_bOnlyActual">Only the countries the service is actual for.</param>
        public RGetProviderCountriesService(RAnyService p_objService, bool p_bOnlyActual)
        {
            objService = p_objService;
            OnlyActual = p_bOnlyActual;
        }

        [RServiceProperty("p_sSYSN")]
        public string ProviderSystemName
        {
            get { return objService != null ? objService.ProviderSysName : null; }
        }

        [RServiceProperty("p_nServiceID")]
        public decimal? ServiceID
        {
            get { return objService != null ? objService.ID : (decimal?)null; }
        }

        [RServiceProperty("p_bOnlyActual")]
        public bool OnlyActual { get; private set; }
    }
}
