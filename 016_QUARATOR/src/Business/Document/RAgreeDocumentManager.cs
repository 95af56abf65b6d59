/*
 * Returns a newly built RNominalAccountDocumentCollection for the given agreement, loaded before
 * it is handed back.
 */
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Document
{
    public class RAgreeDocumentManager : IAgreeDocumentManager
    {
        public INominalAccountDocumentCollection GetAgreeNominalAccountDocuments(IBaseAgree agree)
        {
            var col = new RNominalAccountDocumentCollection(agree);
            col.Load();
            return col;
        }
    }
}
