namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.Client;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// View model of a client's subscription to notification packages: the subscriber (the object of the
    /// operation's document) and the client that the step sets
    /// </summary>
    internal class RClientNotificationPackageSubscribtionViewModel : RBaseEditablePhaseViewModel
    {
        private IObjectWithContactInfo subscriber;
        private INatural client;

        public RClientNotificationPackageSubscribtionViewModel(IActivity activity)
            : base(activity)
        {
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
    }
}
