/*
 * Declares the RNOTIFY.NotifyEvent_GetAvailID service, which takes no inputs and has one decimal
 * output parameter, p_nRETT, held in ID.
 */
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Model;
using QUARATOR.Common;
using QUARATOR.Controls.UCommands;
using QUARATOR.ExternalSystem;
using QUARATOR.Persistence.ORM;

using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RServiceName("RNOTIFY.NotifyEvent_GetAvailID", AutoAddErrorParam = true)]
    internal class RNotifyEventPickupAvailableIdService : RExecServiceAdapter
    {
        decimal nID;
        /// <summary>
        /// ID reads 0, the decimal default, until something assigns nID through the private setter.
        /// </summary>
        [RServicePropertyAttribute("p_nRETT", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal ID
        {
            get
            {
                return nID;
            }
            private set
            {
                nID = value;
            }
        }
        public RNotifyEventPickupAvailableIdService()
            : base()
        {
        }
    }
}
