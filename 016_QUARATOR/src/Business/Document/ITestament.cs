namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A testament document linked to an agreement.
    /// </summary>
    public interface ITestament : IDocument
    {
    }
}
