using System.Collections.Generic;
using QUARATOR.Business.Document;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Third-party rights on an agreement, grouped by document kind; the lists have getters only,
    /// so callers change their contents rather than replace them.
    /// </summary>
    public interface IThirdPartyRightsDocumentAgree
    {
        /// <summary>
        /// Поручения сторонние
        /// </summary>
        IList<ITrust> TrustList { get; }

        /// <summary>
        /// Завещания сторонние
        /// </summary>
        IList<ITestament> TestamentList { get; }

        /// <summary>
        /// Нотариальные завещания
        /// </summary>
        IList<INotarialTestamentDocument> NotarialTestamentList { get; }
    }
}
