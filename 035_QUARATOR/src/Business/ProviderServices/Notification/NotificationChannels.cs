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
        Post
    }
}
