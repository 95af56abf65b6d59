namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A trust (power of attorney) document linked to an agreement.
    /// </summary>
    public interface ITrust : IDocument
    {
    }
}
