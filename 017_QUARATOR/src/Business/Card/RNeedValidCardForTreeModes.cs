namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Признак видимости дерева группа-карта во фронтах карты
    /// </summary>
    public enum RNeedValidCardForTreeModes : uint
    {
        /// <summary>
        /// Не проверять корректность заведенных данных
        /// </summary>
        NoValidate = 0,
        /// <summary>
        /// Проверять корректность заведенных данных без выдачи сообщения
        /// </summary>
        ValidateNoWarning = 1,
        /// <summary>
        /// Проверять корректность заведенных данных c выдачей сообщения
        /// </summary>
        ValidateWithWarning = 2,
        /// <summary>
        /// Personalization of a payment package; its number is not given in the code
        /// </summary>
        PersonalizationPaymentPackage = unchecked((uint)-24113)
    }
}
