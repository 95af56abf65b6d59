using QUARATOR.ViewModel.Core;

namespace QUARATOR.AccountingDocument.Models
{
    /// <summary>
    /// Статус документа бух учета
    /// </summary>
    public enum RStartAccountingDocumentStatus
    {
        /// <summary>
        /// The numbering starts at 2, so 0 and 1 are not valid statuses.
        /// </summary>
        [DisplayString("Не обработан")]
        New = 2,

        [DisplayString("Актуализирован")]
        Actual = 3,
    }
}
