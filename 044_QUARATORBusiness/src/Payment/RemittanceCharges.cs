namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Together = 3 means the payer and the recipient both pay.
    /// </summary>
    public enum RemittanceCharges
    {
        /// <summary>
        /// Уплачивается плательщиком.
        /// </summary>
        [DisplayString("Плательщик")]
        Payer = 1,

        /// <summary>
        /// Уплачивается получателем.
        /// </summary>
        [DisplayString("Получатель")]
        Recipient = 2,

        /// <summary>
        /// Плательщиком и получателем.
        /// </summary>
        [DisplayString("Оба")]
        Together = 3
    }
}
