/*
 * Numbers the ways a notification may be sent, from not at all to everyone.
 */
namespace QUARATOR.Business.ProviderServices.Notification
{
    public enum NotificationSendingModes
    {
        NotSend = 0,
        SendForAllSubscribed = 1,
        SendForAllExceptUnsubscribed = 2,
        SendForAll = 3
    }
}
