/*
 * Runs a procedure that maps a metadata type ID to a provider service ID, then turns that ID into
 * an RAnyService through the business object factory. The input goes out as p_MetaDataID and the
 * result comes back in the output parameter p_nServiceId.
 */
namespace QUARATOR.External_System.Service
{
    using System;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;

    [RServiceName("PROVIDER_SERVICES.Service_GetByAgentMeta", AutoAddErrorParam = false)]
    class RGetProviderServiceAgentByMetaService : RExecServiceAdapter
    {
        #region Fields
        private Int64 nOBTP;  
        private decimal? nServiceId;  
        #endregion

        #region Constructor
        public RGetProviderServiceAgentByMetaService(Int64 p_nTypeID)
        {
            this.nOBTP = p_nTypeID;
        }
        #endregion

        #region Properties
        [RServiceProperty("p_MetaDataID")]
        private Int64 OBTP
        {
            get
            {
                return this.nOBTP;
            }
        }

        /// <summary>
        /// Output-only parameter, written back after Execute; it stays null before that or when the
        /// procedure returns no ID.
        /// </summary>
        [RServiceProperty("p_nServiceId", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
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
        public RAnyService ProviderService
        {
            get
            {
                // A missing ID yields null; otherwise the factory is asked again on every read.
                if (ServiceId == null)
                    return null;
                
                // A factory result that is not an RAnyService also comes back as null through the
                // as cast.
                RBusinessObject anyService = RBusinessObjectFactory.Current.GetObject(ServiceId.Value, typeof(RAnyService)) as RAnyService;
                return anyService as RAnyService;
                
            }
        }
        #endregion
    }
}
