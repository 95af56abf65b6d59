/*
 * Fills a collection of RFinSumm items for one typical operation document when the collection is
 * built. Unless the document is new, LoadSumms reads every row from RTypicalSummasLoadService and
 * turns each row into an RFinSumm bound to that document.
 */
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;

namespace QUARATOR.Financial.OperationDocuments
{
    /// <summary>
    /// Суммы схемы разложения одного ТОД, читаются один раз при создании коллекции.
    /// </summary>
    public class RFinSummCollection : RBaseViewObjCollection<RFinSumm>
    {
        private readonly decimal _baseDocumentID;
        private readonly RTypicalOperationDocument _baseDocument;

        public RFinSummCollection(RTypicalOperationDocument baseDocument)
        {
            _baseDocument = baseDocument;
            _baseDocumentID = baseDocument.ID;
            // A new document has nothing stored yet.
            if (!baseDocument.New)
                LoadSumms();
        }

        private void LoadSumms()
        {
            var service = new RTypicalSummasLoadService(_baseDocumentID);
            // IsLoading stays true while rows are added. The finally block resets it even if a
            // read or Load throws, and in that case the rows added so far are kept.
            IsLoading = true;
            try
            {
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                using (IRDataReader reader = (IRDataReader)service.GetDataReader(provider))
                {
                    while (reader.Read())
                    {
                        // Each row gets its own RFinSumm that refers back to the owning document.
                        RFinSumm summ = new RFinSumm(_baseDocument);
                        summ.Load(reader);
                        Add(summ);
                    }
                }
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
