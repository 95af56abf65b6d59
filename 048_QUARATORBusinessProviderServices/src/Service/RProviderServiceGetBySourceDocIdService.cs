/*
 * Finds the provider service created from a given source document. It sends the source document ID
 * as p_nSDOC and the provider service type as p_nOBTP to
 * PROVIDER_PAYMENT.Payment_GetBySourceDocID, then reads the found ID from the p_nOBID output.
 * RBaseProviderService.GetProviderServiceBySourceDocID executes it and then reads ProviderService.
 */
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.ProviderServices.Service
{
    [RServiceName("PROVIDER_PAYMENT.Payment_GetBySourceDocID", AutoAddErrorParam = false)]
    internal class RProviderServiceGetBySourceDocIdService : RExecServiceAdapter
    {
        private decimal nSourceDocID;
        private decimal nProviderServiceTypeID;
        public RProviderServiceGetBySourceDocIdService(decimal p_nSourceDocID, decimal p_nProviderServiceTypeID)
        {
            SourceDocID = p_nSourceDocID;
            ProviderServiceTypeID = p_nProviderServiceTypeID;
        }
        [RServiceProperty("p_nSDOC")]
        private decimal SourceDocID
        {
            get { return nSourceDocID; }
            set { nSourceDocID = value; }
        }

        [RServiceProperty("p_nOBTP")]
        private decimal ProviderServiceTypeID
        {
            get { return nProviderServiceTypeID; }
            set { nProviderServiceTypeID = value; }
        }
        /// <summary>
        /// Stays null until the call writes the output parameter.
        /// </summary>
        private decimal? nProviderServiceID;
        [RServiceProperty("p_nOBID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal? ProviderServiceID
        {
            get { return nProviderServiceID; }
            set { nProviderServiceID = value; }
        }

        [RNonServiceProperty]
        public RBaseProviderService ProviderService
        {
            get
            {
                // A null ID gives null. Otherwise each read fetches the object from the factory
                // again, and the as-cast yields null for any other type.
                if(!ProviderServiceID.HasValue)
                    return null;
                return RBusinessObjectFactory.Current.GetObject(ProviderServiceID.Value, typeof(RBaseProviderService)) as RBaseProviderService;
            }
        }
    }
}
