namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Consolidated account: an account to which other accounts are consolidated.
    /// </summary>
    public interface IConsolidatedAccount : IAccount
    {
    }
}
