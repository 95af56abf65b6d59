namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Состояния перевода.
    /// </summary>
    public enum RRemittanceStates
    {
        /// <summary>
        /// На проверке. Its database code is not given by the code; -1 matches no state key.
        /// </summary>
        Check = -1,
    }
}
