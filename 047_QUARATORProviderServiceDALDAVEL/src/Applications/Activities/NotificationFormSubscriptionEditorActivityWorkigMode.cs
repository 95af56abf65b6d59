namespace QUARATOR.ProviderService.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Режим работы редактора подписки на уведомления.
    /// </summary>
    public enum NotificationFormSubscriptionEditorActivityWorkigMode
    {
        New,
        Edit,
        View
    }
}
