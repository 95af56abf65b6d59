namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Последнее действие с документом
    /// </summary>
    public enum RSpecialPaymentLastAction
    {
        /// <summary>
        /// Регистрация платежа
        /// </summary>
        [DisplayString("Регистрация")]
        Registration = 1,

        /// <summary>
        /// Редактирование платежа
        /// </summary>
        [DisplayString("Редактирование")]
        Edit = 2,

        /// <summary>
        /// Аннулирование платежа
        /// </summary>
        [DisplayString("Аннулирование")]
        Cancel = 3
    }
}
