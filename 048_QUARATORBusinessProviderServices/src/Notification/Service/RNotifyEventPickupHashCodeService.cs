/*
 * Wraps a notification event form as the RNOTIFY.NotifyEvent_GetHash service. The form's object
 * type ID and name go out as the inputs p_nANID and p_sCOMM, and a string comes back in the output
 * p_sHASH. The inputs read the form on demand, so the form must not be null.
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
    [RServiceName("RNOTIFY.NotifyEvent_GetHash", AutoAddErrorParam = true)]
    internal class RNotifyEventPickupHashCodeService : RExecServiceAdapter
    {
        ITypicalNotificationForm objNotifyEvent;
        [RNonServicePropertyAttribute()]
        ITypicalNotificationForm NotifyEvent
        {
            get { return objNotifyEvent; }
            set { objNotifyEvent = value; }
        }
        [RServicePropertyAttribute("p_nANID")]
        decimal? NotifyEventObjectTypeID
        {
            get { return NotifyEvent.NotifyEventObjectTypeID; }
        }
        [RServicePropertyAttribute("p_sCOMM")]
        string Name
        {
            get { return NotifyEvent.NotifyName; }
        }
        string sHASH;
        /// <summary>
        /// The output is declared as a Varchar2 of size 254. HASH stays null, the string default,
        /// until a value is assigned through the private setter.
        /// </summary>
        [RServicePropertyAttribute("p_sHASH", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Varchar2, Size = 254)]
        public string HASH
        {
            get
            {
                return sHASH;
            }
            private set
            {
                sHASH = value;
            }
        }
        public RNotifyEventPickupHashCodeService(ITypicalNotificationForm p_objNotifyEvent)
            : base()
        {
            NotifyEvent = p_objNotifyEvent;
        }
    }
}
