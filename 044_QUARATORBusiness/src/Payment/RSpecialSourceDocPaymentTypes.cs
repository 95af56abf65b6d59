namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Тип документа-источника для платежа
    /// </summary>
    public enum RSpecialSourceDocPaymentTypes
    {
        /// <summary>
        /// Перевод
        /// </summary>
        [DisplayString("Перевод")]
        Remittance = 1,

        /// <summary>
        /// Коммунальный платеж
        /// </summary>
        [DisplayString("Коммунальный платеж")]
        Communal = 2,

        /// <summary>
        /// The remittance under the name the housing payment screen uses.
        /// </summary>
        BaseRemittance = Remittance
    }
}
