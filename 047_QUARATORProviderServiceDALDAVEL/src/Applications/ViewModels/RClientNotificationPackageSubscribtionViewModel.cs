namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.ProviderServices.Notification;
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// View model of a client's subscription to notification packages: the subscriber (the object of the
    /// operation's document) and the client that the step sets. The packages are listed, checked where
    /// the client is subscribed through the subscriber; OK subscribes to the packages checked and
    /// unsubscribes from the ones cleared.
    /// </summary>
    internal class RClientNotificationPackageSubscribtionViewModel : RBaseEditablePhaseViewModel
    {
        private IObjectWithContactInfo subscriber;
        private INatural client;
        private RClientPackageNotificationSubscriptionList subscriptions;
        private List<CheckedItem> availablePackages;

        public RClientNotificationPackageSubscribtionViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
        }

        /// <summary>
        /// The subscriber: an object with contact info
        /// </summary>
        public IObjectWithContactInfo Subscriber
        {
            get { return subscriber; }
            set
            {
                subscriber = value;
                RaisePropertyChanged(() => Subscriber);
            }
        }

        /// <summary>
        /// The client of the subscription
        /// </summary>
        public INatural Client
        {
            get { return client; }
            set
            {
                client = value;
                RaisePropertyChanged(() => Client);
            }
        }

        /// <summary>
        /// Подписки клиента на пакеты через подписчика
        /// </summary>
        private RClientPackageNotificationSubscriptionList Subscriptions
        {
            get
            {
                if (subscriptions == null)
                {
                    subscriptions = new RClientPackageNotificationSubscriptionList(Client.ID, Subscriber.ID, Subscriber.TypeID);
                    subscriptions.Load();
                }
                return subscriptions;
            }
        }

        /// <summary>
        /// Пакеты событий: the open ones (state other than 0) and those the client is subscribed to,
        /// as the package choice of the notification event offers them.
        /// </summary>
        public List<CheckedItem> AvailablePackages
        {
            get
            {
                if (availablePackages == null)
                {
                    RPackageNotificationEventCollection packages = new RPackageNotificationEventCollection();
                    packages.Load();
                    availablePackages = packages
                        .Select(package => new { Package = package, IsSubscribed = Subscriptions.IsSubscribed(package.ID) })
                        .Where(entry => entry.IsSubscribed || entry.Package.State.ApplicationStateID != 0)
                        .OrderBy(entry => entry.Package.Name)
                        .Select(entry => new CheckedItem(entry.Package.Name, IsCanEditObject, entry.IsSubscribed, entry.Package))
                        .ToList();
                }
                return availablePackages;
            }
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && IsCanEditObject;
        }

        /// <summary>
        /// A checked package without a subscription gets one; a cleared one loses its subscription.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            foreach (CheckedItem item in AvailablePackages)
            {
                RPackageNotificationEvent package = (RPackageNotificationEvent)item.Obj;
                RClientPackageNotificationSubscription subscription = Subscriptions.FindByPackageID(package.ID);
                if (item.Checked && subscription == null)
                {
                    new RClientPackageNotificationSubscription(Client, Subscriber, package).Save(provider);
                }
                else if (!item.Checked && subscription != null)
                {
                    subscription.Delete(provider);
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
