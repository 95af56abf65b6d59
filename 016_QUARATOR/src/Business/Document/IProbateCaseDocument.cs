namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A probate case document.
    /// </summary>
    public interface IProbateCaseDocument : IDocument
    {
    }
}
