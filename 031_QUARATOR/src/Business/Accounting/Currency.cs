namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Currencies that the code names; the value is the currency's ID.
    /// </summary>
    public enum Currency
    {
        /// <summary>
        /// The Russian ruble (ID 810, as RPayRoll and DistributePaymentViewModel set it).
        /// </summary>
        Ruble = 810
    }
}
