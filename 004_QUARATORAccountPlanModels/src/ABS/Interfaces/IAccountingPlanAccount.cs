using QUARATOR.Collection;

namespace QUARATOR.ABS.Interfaces
{
    /// <summary>
    /// An account of the accounting plan (a balance account of the second order and its parents),
    /// as the other modules see it.
    /// </summary>
    public interface IAccountingPlanAccount
    {
        string Name { get; }
        string Description { get; }
        string NodeFlags { get; }
        decimal ParentAccountId { get; }
        bool IsActiveState { get; }
        bool IsPassiveState { get; }
        string AccountNodeMask { get; }
        string AccountNodeNumberPattern { get; }
        IStandardCollectionItem ElementLevel { get; }
        IAccountingPlanAccount ParentAccount { get; }
        IStandardCollectionItem TermsGroup { get; }
    }
}
