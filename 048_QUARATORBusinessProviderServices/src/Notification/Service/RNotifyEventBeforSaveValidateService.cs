/*
 * Wraps one notification event form as the RNOTIFY.NotifyEvent_BS_Validate service and hands its
 * fields out as named parameters. Each parameter property reads straight from the form given to
 * the constructor, so the values match the form at the moment they are read. The form itself is
 * marked as not being a service parameter.
 */
using QUARATOR.Controls.UCommands;
using QUARATOR.Business.Model;
using QUARATOR.Common;
using QUARATOR.BankTopology;
using QUARATOR.Money;
using QUARATOR.Persistence;
using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.Business.ProviderServices.Notification.Service
{
    [RServiceName("RNOTIFY.NotifyEvent_BS_Validate", AutoAddErrorParam=true)]
    internal class RNotifyEventBeforSaveValidateService : RExecServiceAdapter
    {

        ITypicalNotificationForm objNotifyEvent;
        [RNonServicePropertyAttribute()]
        ITypicalNotificationForm NotifyEvent
        {
            get { return objNotifyEvent; }
            set { objNotifyEvent = value; }
        }
        [RServicePropertyAttribute("p_nOBID")]
        decimal InternalID
        {
            get { return NotifyEvent.ID; }
        }
        [RServicePropertyAttribute("p_nOBTP")]
        decimal TypeID
        {
            get { return NotifyEvent.TypeID; }
        }
        [RServicePropertyAttribute("p_sExternalSystemName")]
        string ExternalSystemName
        {
            get
            {
                // Standard events have no external system, so they give string.Empty. Only an
                // RExternalNotificationEvent supplies a name, and the as-cast cannot return null
                // once the is test has passed.
                if (NotifyEvent is RExternalNotificationEvent)
                {
                    return (NotifyEvent as RExternalNotificationEvent).ExternalSystemName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        [RServicePropertyAttribute("p_nRETT")]
        decimal? ID
        {
            get { return NotifyEvent.NotifyEventID; }
        }
        [RServicePropertyAttribute("p_sCOMM")]
        string Name
        {
            get { return NotifyEvent.NotifyName; }
        }
        [RServicePropertyAttribute("p_sSystemName")]
        string ShortName
        {
            get { return NotifyEvent.ConstantName; }
        }
        [RServicePropertyAttribute("p_nANID")]
        decimal? NotifyEventObjectTypeID
        {
            get { return NotifyEvent.NotifyEventObjectTypeID; }
        }

        /// <summary>
        /// The form must not be null, because every parameter getter dereferences it without a
        /// check.
        /// </summary>
        public RNotifyEventBeforSaveValidateService(ITypicalNotificationForm p_objNotifyEvent) : base()
        {
            NotifyEvent = p_objNotifyEvent;
        }
    }
}
