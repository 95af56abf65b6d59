using QUARATOR.Common;
using QUARATOR.Business.ProviderServices.Notification;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для канала оповещения
    /// </summary>
    public class NotificationChannelViewModel: RBaseObject 
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_Channel">Канал</param>
        /// <param name="p_bIsReadOnly">Признак, что контакт только для чтения</param>
        /// <param name="p_bIsEnabled">Признак включен/выключен</param>
        /// <param name="p_bIsUsed">Признак, что канал используется</param>
        /// <param name="p_bIsUnSubscr">Признак, что рассылка должна быть отключена</param>
        /// <param name="p_sChannelText">Текстовое описание канала</param>
        /// <param name="p_nTypicalNotificationID">Типовое извещение</param>
        public NotificationChannelViewModel(RNotificationChannel p_Channel, bool p_bIsReadOnly, bool p_bIsEnabled,
            bool p_bIsUsed, bool p_bIsUnSubscr, string p_sChannelText, decimal p_nTypicalNotificationID)
        {
            // NotificationChannel and ChannelText raise no change notification, so bindings only
            // see their values from construction.
            NotificationChannel = p_Channel;
            IsEnabled = p_bIsEnabled;
            IsReadOnly = p_bIsReadOnly;
            IsChannelUsed = p_bIsUsed;
            ChannelText = p_sChannelText;
            IsUnSubscr = p_bIsUnSubscr;
            TypicalNotificationID = p_nTypicalNotificationID;
        }

        /// <summary>
        /// Признак возможности редактирования
        /// </summary>
        public bool IsContactEnabled
        {
            get
            {
                // Unsubscribing inverts editability: a used channel is editable only while
                // subscribed, an unused one only while being unsubscribed.
                if (IsUnSubscr)
                    return !IsChannelUsed;
                else
                    return IsChannelUsed;
            }
        }

        /// <summary>
        /// Канал 
        /// </summary>
        public RNotificationChannel NotificationChannel { get; set; }

        /// <summary>
        /// Включен/выключен
        /// </summary>
        private bool bIsEnabled;
        public bool IsEnabled
        {
            get
            {
                return bIsEnabled;
            }
            set
            {
                bIsEnabled = value;
                // Unlike IsUnSubscr and IsChannelUsed, this flag does not feed IsContactEnabled,
                // so only its own change is raised.
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        /// <summary>
        /// Отключить подписку на оповещение
        /// </summary>
        private bool bIsUnSubscr;
        public bool IsUnSubscr
        {
            get
            {
                return bIsUnSubscr;
            }
            set
            {
                bIsUnSubscr = value;
                RaisePropertyChanged(() => IsUnSubscr);
                // IsContactEnabled has no setter, so each input it reads must announce it here or
                // bound controls keep the old state.
                RaisePropertyChanged(() => IsContactEnabled);
            }
        }

        /// <summary>
        /// Только для чтения
        /// </summary>
        private bool bIsReadOnly;
        public bool IsReadOnly
        {
            get
            {
                return bIsReadOnly;
            }
            set
            {
                bIsReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        /// <summary>
        /// Используется или нет
        /// </summary>
        private bool m_IsChannelUsed;

        /// <summary>
        /// Признак того, что подписка на уведомления по данному каналу настроена
        /// </summary>
        public bool IsChannelUsed
        {
            get { return m_IsChannelUsed; }
            set
            {
                m_IsChannelUsed = value;
                RaisePropertyChanged(() => IsChannelUsed);
                // Same as for IsUnSubscr: IsContactEnabled depends on this flag.
                RaisePropertyChanged(() => IsContactEnabled);
            }
        }

        /// <summary>
        /// Типовое извещение
        /// </summary>
        private decimal nTypicalNotificationID;
        public decimal TypicalNotificationID
        {
            get
            {
                return nTypicalNotificationID;
            }
            set
            {
                nTypicalNotificationID = value;
                RaisePropertyChanged(() => TypicalNotificationID);
            }
        }

        /// <summary>
        /// Текстовое описание канала
        /// </summary>
        public string ChannelText { get; set; }
    }
}
