using System;

namespace QUARATOR.Business.ProviderServices.Notification
{
    /// <summary>
    /// Subscribe flags use bits 1 to 4, and each Unsubscr flag is the same bit shifted left by 7.
    /// For example, Email 2 becomes 256 and Post 16 becomes 2048. One value can carry both kinds of
    /// flag for a channel; bit 0 is not used.
    /// </summary>
    [Flags]
    public enum NotificationChannelsMask
    {
        /// <summary>
        /// Сообщения не будут отправлены
        /// </summary>
        None = 0,
        /// <summary>
        /// 0000 0010
        /// </summary>
        Email = 2,

        /// <summary>
        /// 0000 0100
        /// </summary>
        SMS = 4,

        /// <summary>
        /// 0000 1000
        /// </summary>
        Phone = 8,

        /// <summary>
        /// 0001 0000
        /// </summary>
        Post = 16,

        #region NotificationChannelsMask.Обратные флаги

        /// <summary>
        /// 0001 0000 0000
        /// </summary>
        UnsubscrEmail = Email << 7,

        /// <summary>
        /// 0010 0000 0000
        /// </summary>
        UnsubscrSMS = SMS << 7,

        /// <summary>
        /// 0100 0000 0000
        /// </summary>
        UnsubscrPhone = Phone << 7,

        /// <summary>
        /// 1000 0000 0000
        /// </summary>
        UnsubscrPost = Post << 7,

        #endregion NotificationChannelsMask.Обратные флаги
    }
}
