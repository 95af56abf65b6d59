namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A document that freezes funds on accounts.
    /// </summary>
    public interface IFrozenAccountDocument : IDocument
    {
    }
}
