/*
 * Runs a procedure that finds a typical provider service by service name and provider, sending the
 * name as p_sSERV and the provider item's StringID as p_sSYSN. The ID from the output parameter
 * p_nOBID is turned into an RAnyService through the business object factory when
 * TypicalProviderService is read.
 */
namespace QUARATOR.External_System.Service
{
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;

    [RServiceName("PROVIDER_SERVICES.Service_GetByServAndProvider", AutoAddErrorParam = false)]
    class RGetTypicalProviderServiceByServiceNameAndProviderService : RExecServiceAdapter
    {
        #region Fields
        private string sTypicalProviderServiceServiceName;  
        private RStandardCollectionItem objProviderName;  
        private decimal? nServiceId;  
        #endregion

        #region Constructor
        public RGetTypicalProviderServiceByServiceNameAndProviderService(string p_sTypicalProviderServiceServiceName, RStandardCollectionItem p_objProviderName)
        {
            this.sTypicalProviderServiceServiceName = p_sTypicalProviderServiceServiceName;
            this.objProviderName = p_objProviderName;
        }
        #endregion

        #region Properties
        [RServiceProperty("p_sSERV")]
        private string SERV
        {
            get
            {
                return this.sTypicalProviderServiceServiceName;
            }
        }

        /// <summary>
        /// Marked non-service so the item itself is not sent; only its StringID goes out through
        /// SYSN.
        /// </summary>
        [RNonServiceProperty]
        private RStandardCollectionItem ProviderName
        {
            get
            {
                return this.objProviderName;
            }
        }

        /// <summary>
        /// Свойство "Код поставщика услуг" 
        /// </summary>
        [RServiceProperty("p_sSYSN")]
        private string SYSN
        {
            // A provider item must be supplied: with a null item this getter throws a
            // NullReferenceException.
            get { return ProviderName.StringID; }
        }

        /// <summary>
        /// Output parameter filled after Execute; null means no matching service was returned.
        /// </summary>
        [RServiceProperty("p_nOBID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal? ServiceId
        {
            get
            {
                return this.nServiceId;
            }
            set
            {
                this.nServiceId = value;
            }
        }

        [RNonServiceProperty]
        public RAnyService TypicalProviderService
        {
            get
            {
                // As in the meta lookup, no ID gives null, and each read asks the factory again.
                if (ServiceId == null)
                    return null;
                RBusinessObject anyService = RBusinessObjectFactory.Current.GetObject(ServiceId.Value, typeof(RAnyService)) as RAnyService;
                return anyService as RAnyService;
            }
        }
        #endregion
    }
}
