namespace QUARATOR.Business.Card
{
    /// <summary>
    /// Post-reject: a base card transaction that repeats a rejected one, plus the original-transaction data.
    /// </summary>
    public interface IPostRejectCardTransaction
        : IBaseCardTransaction
    {
        ICardTransactionNotOriginal NotOriginalExtension
        {
            get;
            set;
        }
    }
}
