/*
 * Collection read adapter for PROVIDER_PAYMENT.Payment_GetListCNR. It holds the CNR string and
 * passes it as p_sEXID, the parameter under which RBaseProviderService saves its Name.
 */
using QUARATOR.Business.ProviderServices;
using QUARATOR.Collection;
using QUARATOR.Common;


namespace QUARATOR.Business.ProviderServices.Service
{
    [RReadCollection("PROVIDER_PAYMENT.Payment_GetListCNR", Method = RReadMethod.View)]
    internal class RGetBaseProviderServiceListByCNRService : RCollectionServiceAdapter
    {
        private string sCNR;

        public RGetBaseProviderServiceListByCNRService(string p_sCNR)
        {
            sCNR = p_sCNR;
        }

        [RServiceProperty("p_sEXID")]
        public string CNR
        {
            get { return sCNR; }
        }
    }
}
