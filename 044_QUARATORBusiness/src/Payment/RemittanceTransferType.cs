namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Вид передачи. Для конькатенации не трогать
    /// </summary>
    public enum RemittanceTransferType
    {
        /// <summary>
        /// Не задан: the kind of a remittance that has none yet.
        /// </summary>
        [NoDisplay]
        None = 0,

        /// <summary>
        /// Не используется.
        /// </summary>
        [DisplayString("Не используется")]
        Unused = 1,

        /// <summary>
        /// SWIFT.
        /// </summary>
        [DisplayString("SWIFT")]
        SWIFT = 2,

        /// <summary>
        /// Электронно.
        /// </summary>
        [DisplayString("Электронно")]
        Electronic = 3,

        /// <summary>
        /// Почта.
        /// </summary>
        [DisplayString("Почта")]
        Mail = 4,

        /// <summary>
        /// Телеграф.
        /// </summary>
        [DisplayString("Телеграф")]
        Telegraph = 5,

        /// <summary>
        /// Contact
        /// </summary>
        [DisplayString("Система Contact")]
        Contact = 6,

        /// <summary>
        /// Срочно.
        /// </summary>
        [DisplayString("Срочно")]
        Quickly = 7,

        /// <summary>
        /// Visa
        /// </summary>
        [DisplayString("Система Visa Money Transfer")]
        Visa = 8,
        // The transfer through a transfer system that the legal person's currency conversion sets; a
        // placeholder for the database's key
        [NoDisplay]
        TransferSystem = -22902
    }
}
