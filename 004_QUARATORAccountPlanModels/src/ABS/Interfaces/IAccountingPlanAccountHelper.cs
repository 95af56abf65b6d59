namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// Finds accounting plan accounts for the modules that only know the interfaces; resolved
    /// through the service locator.
    /// </summary>
    public interface IAccountingPlanAccountHelper
    {
        /// <summary>
        /// The empty account that stands for "no account".
        /// </summary>
        IAccountingPlanAccount Empty { get; }

        /// <summary>
        /// The second-order account with the given number, or null.
        /// </summary>
        IAccountingPlanAccount GetIIAccountFromNumber(string AccountNumber);
    }
}
