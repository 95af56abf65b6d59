using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.TypicalAccountingDocument
{
    /// <summary>
    /// View of a typical accounting document: its code, printed form, storno template, cash kind
    /// and groups, with the save and close buttons
    /// </summary>
    public partial class TypicalAccountingDocumentView : RContentControl
    {
        public TypicalAccountingDocumentView()
        {
            InitializeComponent();
        }
    }
}
