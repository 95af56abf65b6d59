/*
 * Typed collection of RBaseProviderService objects. GetBaseProviderServiceCollectionByCNR builds
 * an empty collection, installs the CNR lookup service as its adapter and calls Load, which fills
 * it from that service.
 */
using System.Collections.Generic;
using QUARATOR.Business.ProviderServices.Service;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.ProviderServices
{
    [RReadCollection("PROVIDER_PAYMENT.DUMMY", Method = RReadMethod.View, ColID = "j20obid", AutoAddErrorParam = false)]
    public class RBaseProviderServiceCollection : RObjectCollection<RBaseProviderService>
    {
        public RBaseProviderServiceCollection()
            : base()
        {
        }

        public RBaseProviderServiceCollection(IEnumerable<RBaseProviderService> coll)
            : base(coll)
        {
        }

        public static RBaseProviderServiceCollection GetBaseProviderServiceCollectionByCNR(string p_sCNR)
        {
            RBaseProviderServiceCollection objSColToReturn = null;
            using(IRSaveProvider objProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var objService = new RGetBaseProviderServiceListByCNRService(p_sCNR);
                objSColToReturn = new RBaseProviderServiceCollection();
                // The adapter must be set before Load, because it supplies the read procedure and
                // the p_sEXID value used for the read.
                objSColToReturn.Adapter = objService;
                objSColToReturn.Load();

            }
            return objSColToReturn;
        }

    }
}
