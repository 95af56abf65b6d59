namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;

    /// <summary>
    /// Available is 0, so a value that was never set reads as funds available.
    /// </summary>
    public enum RemittanceAvailabilityOfFunds
    {
        /// <summary>
        /// Cредства доступны
        /// </summary>
        Available = 0,

        /// <summary>
        /// Cредства отсутствуют
        /// </summary>
        NotAvailable = 1,

        /// <summary>
        /// Cуществует задержка перевода средств
        /// </summary>
        Delayed = 2,
    }
}
