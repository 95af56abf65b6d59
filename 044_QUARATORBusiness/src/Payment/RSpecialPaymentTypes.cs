namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// None = 0 is the default, so a value that was never set means the payment has no special
    /// type.
    /// </summary>
    public enum RSpecialPaymentTypes
    {
        /// <summary>
        /// Без признака.
        /// </summary>
        None = 0,

        /// <summary>
        /// Бюджетный.
        /// </summary>
        BudgetPayment = 1,

        /// <summary>
        /// Идентификация плательщика.
        /// </summary>
        IdentPayment = 2,

        /// <summary>
        /// Зачисление на карту/счет физического лица в банке.
        /// </summary>
        ExternalPayment = 3,

        /// <summary>
        /// Перевод с указанием ГИС ГМП.
        /// </summary>
        GKXPayment = 4,

        /// <summary>
        /// The identified payment under the name the communal payment screen uses.
        /// </summary>
        IdentSpecialPayment = IdentPayment
    }
}
