using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the confirmation of a financial operation: the operations and the documents, agreement and client they show
    /// </summary>
    public partial class ConfirmFinancialOperationView : RContentControl
    {
        public ConfirmFinancialOperationView()
        {
            InitializeComponent();
        }
    }
}
