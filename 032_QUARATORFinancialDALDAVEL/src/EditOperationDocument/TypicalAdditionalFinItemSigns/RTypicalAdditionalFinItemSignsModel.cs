using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument.TypicalAdditionalFinItemSigns
{
    /// <summary>
    /// Screen of the typical additional item signs of one operation document.
    /// </summary>
    public class RTypicalAdditionalFinItemSignsModel : RBaseEditablePhaseViewModel
    {
        public RTypicalAdditionalFinItemSignsModel(IActivity activity, decimal operationDocumentID)
            : base(activity)
        {
            OperationDocumentID = operationDocumentID;
        }

        /// <summary>
        /// The operation document whose signs the screen shows; 0 when the activity was given none.
        /// </summary>
        public decimal OperationDocumentID { get; private set; }
    }
}
