using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Common;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Подписка подписчика на одну типовую форму уведомления. The mask holds, for each client
    /// channel the form is sent by, a subscribe bit (NotificationChannelsMask's bit of the channel:
    /// 1 shifted by its ordinal, Email 1 is 2) and an unsubscribe bit (the same bit shifted by
    /// seven, as NotificationChannelsMask.UnsubscrEmail is). A channel
    /// with neither bit follows the subscriber's global settings: it is turned off when the
    /// subscriber has turned it off everywhere, and is implicitly subscribed otherwise.
    /// </summary>
    public class TypicalNotificationFormViewModel : RBaseObject
    {
        private const int UnsubscribeShift = 7;

        private readonly IList<NotificationChannelViewModel> m_GloballyTurnedOffChannels;
        private readonly bool m_IsEnabled;
        private NotificationChannelsMask m_Mask;
        private bool m_IsEncrtyptionNeeded;
        private ObservableCollection<NotificationChannelViewModel> m_FormChannels;

        public TypicalNotificationFormViewModel(RNotificationEvent form, NotificationChannelsMask mask, bool isEncryptionNeeded,
            bool isEnabled, IList<NotificationChannelViewModel> globallyTurnedOffChannels, RStructureBaseObject specialAttributes)
        {
            Form = form;
            m_Mask = mask;
            m_IsEncrtyptionNeeded = isEncryptionNeeded;
            m_IsEnabled = isEnabled;
            m_GloballyTurnedOffChannels = globallyTurnedOffChannels ?? new List<NotificationChannelViewModel>();
            SpecialAttributes = specialAttributes;
        }

        /// <summary>
        /// Типовая форма уведомления
        /// </summary>
        public RNotificationEvent Form { get; private set; }

        public string FormName
        {
            get { return Form == null ? string.Empty : Form.Name; }
        }

        /// <summary>
        /// Специальные атрибуты подписки
        /// </summary>
        public RStructureBaseObject SpecialAttributes { get; private set; }

        /// <summary>
        /// Маска каналов подписки
        /// </summary>
        public NotificationChannelsMask NotificationChannelsMask
        {
            get { return m_Mask; }
            set
            {
                m_Mask = value;
                RaisePropertyChanged(() => NotificationChannelsMask);
                RefreshSubscriptionMode();
            }
        }

        /// <summary>
        /// Признак шифрования сообщений
        /// </summary>
        public bool IsEncrtyptionNeeded
        {
            get { return m_IsEncrtyptionNeeded; }
            set
            {
                m_IsEncrtyptionNeeded = value;
                RaisePropertyChanged(() => IsEncrtyptionNeeded);
            }
        }

        /// <summary>
        /// Client channels the form is sent by, each checked when the mask subscribes to it.
        /// Built once; ReloadChannelsList builds it again from the mask.
        /// </summary>
        public ObservableCollection<NotificationChannelViewModel> FormChannels
        {
            get
            {
                if (m_FormChannels == null)
                {
                    m_FormChannels = new ObservableCollection<NotificationChannelViewModel>(
                        from typicalNotification in GetFormTypicalNotifications()
                        select new NotificationChannelViewModel(typicalNotification.NotificationChannel, !m_IsEnabled, m_IsEnabled,
                            IsSubscribed(typicalNotification.NotificationChannel.NotificationChannel), false,
                            typicalNotification.NotificationChannel.Name, typicalNotification.ID));
                }
                return m_FormChannels;
            }
        }

        /// <summary>
        /// Каналы с явной подпиской
        /// </summary>
        public IEnumerable<RNotificationChannel> SubscribedChannelsCollection
        {
            get { return FormChannelList.Where(channel => IsSubscribed(channel.NotificationChannel)).ToList(); }
        }

        /// <summary>
        /// Каналы с явным отказом от подписки
        /// </summary>
        public IEnumerable<RNotificationChannel> UnsubscribedChannels
        {
            get { return FormChannelList.Where(channel => IsUnsubscribed(channel.NotificationChannel)).ToList(); }
        }

        /// <summary>
        /// Каналы без явных настроек, отключенные подписчиком для всех форм
        /// </summary>
        public IEnumerable<RNotificationChannel> TurnedOffChannelsCollection
        {
            get { return FormChannelList.Where(channel => !IsExplicit(channel.NotificationChannel) && IsTurnedOffGlobally(channel)).ToList(); }
        }

        /// <summary>
        /// Каналы без явных настроек, по которым уведомления идут по умолчанию
        /// </summary>
        public IEnumerable<RNotificationChannel> ImplicitlySubscribedChannelsCollection
        {
            get { return FormChannelList.Where(channel => !IsExplicit(channel.NotificationChannel) && !IsTurnedOffGlobally(channel)).ToList(); }
        }

        /// <summary>
        /// Sets the subscribe bits of the mask from the checked channels; a checked channel loses
        /// its unsubscribe bit, an unchecked one keeps whatever refusal it had.
        /// </summary>
        public void SynchronizeChannelsCollectionWithMask()
        {
            int mask = (int)m_Mask;
            foreach (NotificationChannelViewModel channelVM in FormChannels)
            {
                int channel = Bit(channelVM.NotificationChannel.NotificationChannel);
                if (channelVM.IsChannelUsed)
                {
                    mask = (mask | channel) & ~(channel << UnsubscribeShift);
                }
                else
                {
                    mask &= ~channel;
                }
            }
            NotificationChannelsMask = (NotificationChannelsMask)mask;
        }

        /// <summary>
        /// Builds the channel list again from the current mask.
        /// </summary>
        public void ReloadChannelsList()
        {
            m_FormChannels = null;
            RaisePropertyChanged(() => FormChannels);
            RefreshSubscriptionMode();
        }

        /// <summary>
        /// Tells the bindings that the subscription state of the channels may have changed, for
        /// example after the subscriber's global settings changed.
        /// </summary>
        public void RefreshSubscriptionMode()
        {
            RaisePropertyChanged(() => SubscribedChannelsCollection);
            RaisePropertyChanged(() => UnsubscribedChannels);
            RaisePropertyChanged(() => TurnedOffChannelsCollection);
            RaisePropertyChanged(() => ImplicitlySubscribedChannelsCollection);
        }

        private IEnumerable<RTypicalNotification> GetFormTypicalNotifications()
        {
            return from typicalNotification in RTypicalNotificationCollection.TypicalNotificationCollection
                   where typicalNotification.Form == Form && typicalNotification.NotificationChannel.IsForClientChanel
                   select typicalNotification;
        }

        private IEnumerable<RNotificationChannel> FormChannelList
        {
            get { return GetFormTypicalNotifications().Select(typicalNotification => typicalNotification.NotificationChannel).Distinct(); }
        }

        private static int Bit(NotificationChannels channel)
        {
            return 1 << (int)channel;
        }

        private bool IsSubscribed(NotificationChannels channel)
        {
            return ((int)m_Mask & Bit(channel)) != 0;
        }

        private bool IsUnsubscribed(NotificationChannels channel)
        {
            return ((int)m_Mask & (Bit(channel) << UnsubscribeShift)) != 0;
        }

        private bool IsExplicit(NotificationChannels channel)
        {
            return IsSubscribed(channel) || IsUnsubscribed(channel);
        }

        private bool IsTurnedOffGlobally(RNotificationChannel channel)
        {
            return m_GloballyTurnedOffChannels.Any(channelVM => channelVM.IsChannelUsed
                && channelVM.NotificationChannel.NotificationChannel == channel.NotificationChannel);
        }
    }
}
