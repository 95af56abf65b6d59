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
        PersonalizationPaymentPackage = unchecked((uint)-24113),
        /// <summary>
        /// Bringing non-personal cards up to date; its number is not given in the code
        /// </summary>
        First = unchecked((uint)-24200),
        /// <summary>
        /// Проверять корректность заведенных данных; its number is not given in the code
        /// </summary>
        Validate = unchecked((uint)-24201),
        /// <summary>
        /// Отсекать некорректные карты; its number is not given in the code
        /// </summary>
        CutInvalid = unchecked((uint)-24202),
        /// <summary>
        /// The mode a repeated run takes after the invalid cards are removed; its number is not given in the code
        /// </summary>
        Default = unchecked((uint)-24203)
    }
}
