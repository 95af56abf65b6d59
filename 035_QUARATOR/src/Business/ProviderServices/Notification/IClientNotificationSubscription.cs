/*
 * Read-only notification subscription of a natural-person client to a typical form, with the
 * subscriber's contact object, a channel mask, an encryption flag and an unsubscribed channel.
 */
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Address;

namespace QUARATOR.Business.ProviderServices.Notification
{
    public interface IClientNotificationSubscription : IObject
    {
        NotificationChannelsMask Channels { get; }

        INatural Client { get; }

        ITypicalNotificationForm Form { get; }

        IObjectWithContactInfo Subscriber { get; }
        
        bool IsEncryptionNeeded { get; }

        NotificationChannels UnsubscribedChannel { get; }
        IStructureBaseObject ISpecialAttributes { get; }
    }
}
