using QUARATOR.Business.Document;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Коллекция доверенностей
    /// </summary>
    [RReadCollection("Dummy")]
    public class RLegalTrustCollection : RObjectCollection<IDocument>
    {
    }
}
