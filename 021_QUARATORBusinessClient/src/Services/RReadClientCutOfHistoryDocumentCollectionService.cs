using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Сервис чтения списка общих документов исторического документа
    /// </summary>
    [RReadCollection("H_IDENTDOC.GetDocumentsCRS", Method = RReadMethod.InputOutputCursorByNumber)]
    internal class RReadClientCutOfHistoryDocumentCollectionService : RCollectionServiceAdapter
    {
        /// <summary>
        /// Конструктор для чтения
        /// </summary>
        /// <param name="htid">HTID</param>
        public RReadClientCutOfHistoryDocumentCollectionService(decimal htid)
        {
            HTID = htid;
        }

        /// <summary>
        /// Идентификатор hid
        /// </summary>
        [RServiceProperty("p_nHTID")]
        private decimal HTID { get; set; }

        /// <summary>
        /// признак активности документов
        /// </summary>
        [RServiceProperty("p_nActiveOnly")] 
        private decimal ActiveOnly
        {
            get
            {
                // Always sends 0, so inactive documents are never filtered out and the whole
                // historical set is read.
                return 0;
            }
        }
    }
}
