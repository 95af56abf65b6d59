using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.External_System.Service
{
    /// <summary>
    /// Deletes every stored value of a provider's analytical indication (a directory of the
    /// external system), before the directory is written again or deleted.
    /// </summary>
    [RServiceName("PROVIDER_SERVICES.Directory_DelIndicatorValues", AutoAddErrorParam = false)]
    public class DeleteProviderAnaliticalIndicationValuesService : RExecServiceAdapter
    {
        private readonly RProviderAnaliticalIndication objIndication;

        public DeleteProviderAnaliticalIndicationValuesService(RProviderAnaliticalIndication p_objIndication)
        {
            objIndication = p_objIndication;
        }

        [RServiceProperty("p_nMBID")]
        public decimal IndicationID
        {
            get { return objIndication.ID; }
        }
    }
}
