namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// The base of the accounting plan account interfaces that carry more than the account itself.
    /// </summary>
    public interface IRBaseAccountingPlanAccount
    {
    }
}
