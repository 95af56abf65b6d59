using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Plain ordinals, not flags: Email here is 1 while NotificationChannelsMask.Email is 2, so
    /// never cast one into the other.
    /// </summary>
    public enum NotificationChannels
    {
        NotSet,
        Email,
        SMS,
        Phone,
        Post,
        /// <summary>
        /// Сбор почты: an e-mail channel whose messages the client collects (ViewAndSBS by default).
        /// </summary>
        EmailReceiving
    }
}
