namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Получатель коммунального платежа: бюджетная организация или юридическое лицо.
    /// </summary>
    public enum CommunalRecipientTypes
    {
        Budget,
        Juridical
    }
}
