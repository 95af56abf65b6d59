namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A notarial testament document linked to an agreement.
    /// </summary>
    public interface INotarialTestamentDocument : IDocument
    {
    }
}
