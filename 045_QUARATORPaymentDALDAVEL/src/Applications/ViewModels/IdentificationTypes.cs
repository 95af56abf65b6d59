namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Код идентификации отправителя в сообщении SWIFT: паспорт, ИНН, регистрационный номер.
    /// </summary>
    public enum IdentificationTypes
    {
        CCPT,
        TXID,
        ARNU
    }
}
