/*
 * Reads, through PROVIDER_SERVICES.Directory_GetCurListByDestCntr, the currency list for one
 * provider, service, source point and destination country. The provider name, service and point
 * are fixed at construction, while DestCountry stays settable. As a result, the country can be set
 * or changed after the object is built. Each parameter getter converts its object to an ID only at
 * the moment it is read, so the country present at that moment is the one sent.
 */
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.External_System;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Reads the provider's currencies for a remittance to the given destination country, sent
    /// from the given point of service.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Directory_GetCurListByDestCntr")]
    public class RGetProviderCurreniesListByDestinationCountryService : RCollectionServiceAdapter
    {
        private readonly string sProviderSystemName;
        private readonly RAnyService objService;
        private readonly RPointOfService objPointOfService;

        public RGetProviderCurreniesListByDestinationCountryService(string p_sProviderSystemName, RAnyService p_objService, RPointOfService p_objPointOfService, RCountry p_objCountry)
        {
            sProviderSystemName = p_sProviderSystemName;
            objService = p_objService;
            objPointOfService = p_objPointOfService;
            DestCountry = p_objCountry;
        }

        /// <summary>
        /// Leaves the country unset; the caller sets DestCountry before reading.
        /// </summary>
        public RGetProviderCurreniesListByDestinationCountryService(string p_sProviderSystemName, RAnyService p_objService, RPointOfService p_objPointOfService)
            : this(p_sProviderSystemName, p_objService, p_objPointOfService, null)
        {
        }

        /// <summary>
        /// Not passed itself; only its ID reaches the procedure, through CountryID.
        /// </summary>
        [RNonServiceProperty()]
        public RCountry DestCountry { get; set; }

        [RServiceProperty("p_sSYSN")]
        public string ProviderSystemName
        {
            get { return sProviderSystemName; }
        }

        [RServiceProperty("p_nServiceID")]
        public decimal? ServiceID
        {
            // A null service yields a null parameter rather than an exception;
            // SourcePointOfServiceID and CountryID follow the same rule for a null point or
            // country.
            get { return objService != null ? objService.ID : (decimal?)null; }
        }

        [RServiceProperty("p_nSourcePointID")]
        public decimal? SourcePointOfServiceID
        {
            get { return objPointOfService != null ? objPointOfService.ID : (decimal?)null; }
        }

        [RServiceProperty("p_nDestinationCountry")]
        public decimal? CountryID
        {
            get { return DestCountry != null ? DestCountry.ID : (decimal?)null; }
        }
    }
}
