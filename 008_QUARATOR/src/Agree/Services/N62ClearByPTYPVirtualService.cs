/*
 * Sends one agreement ID and one payment type string, tagged AGID and PTYP, to
 * VIRTUAL_TABLES.CLEAR_VIRTUAL_N62_BY_PTYP. The constructor fixes both values, and neither has a
 * public setter.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N62_BY_PTYP", AutoAddErrorParam = false)]
    internal class N62ClearByPTYPVirtualService : RExecServiceAdapter
    {
        public N62ClearByPTYPVirtualService(decimal AgreeId,string PaymentType)
        {
            AGID = AgreeId;
            PTYP = PaymentType;
        }
        
        [RServiceProperty("AGID")]
        private decimal AGID { get; set; }

        [RServiceProperty("PTYP")]
        private string PTYP { get; set; }
    }
}
