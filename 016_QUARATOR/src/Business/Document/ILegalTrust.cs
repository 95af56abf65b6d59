namespace QUARATOR.Business.Document
{
    /// <summary>
    /// A trust issued by a legal person for operations on its accounts.
    /// </summary>
    public interface ILegalTrust : ITrust
    {
    }
}
