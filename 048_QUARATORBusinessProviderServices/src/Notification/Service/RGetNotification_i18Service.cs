/*
 * Two read-only collection adapters call the same RNOTIFY.TypicalNotify_GetCRS procedure, keyed on
 * the i18obid column. One passes a form ID and a channel value, and the other passes an object ID.
 * The private properties carry those values into the named procedure parameters.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.GeneratorAttributes;

namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RReadCollection("RNOTIFY.TypicalNotify_GetCRS", ColID = "i18obid", Method = RReadMethod.Procedure, AutoAddErrorParam=false)]
    class RGetTypicalNotifyService : RCollectionServiceAdapter
    {
        private decimal nfid;
        private decimal canl;

        /// <summary>
        /// The channel argument is stored in CANL and sent as p_nCANL.
        /// </summary>
        public RGetTypicalNotifyService(decimal nfid, decimal channel)
        {
            NFID = nfid;
            CANL = channel;
        }

        [RServiceProperty("p_nNFID")]
        private decimal NFID
        {
            get
            {
                return nfid;
            }
            set
            {
                nfid = value;
            }
        }

        [RServiceProperty("p_nCANL")]
        private decimal CANL
        {
            get
            {
                return canl;
            }
            set
            {
                canl = value;
            }
        }
    }

    [RReadCollection("RNOTIFY.TypicalNotify_GetCRS", ColID = "i18obid", Method = RReadMethod.Procedure, AutoAddErrorParam = false)]
    class RGetTypicalNotifyByIDService : RCollectionServiceAdapter
    {
        private decimal obid;

        /// <summary>
        /// Only p_nOBID is set, so this adapter passes no form or channel filter.
        /// </summary>
        public RGetTypicalNotifyByIDService(decimal obid)
        {
            OBID = obid;
        }

        [RServiceProperty("p_nOBID")]
        private decimal OBID
        {
            get
            {
                return obid;
            }
            set
            {
                obid = value;
            }
        }
   
    }
}
