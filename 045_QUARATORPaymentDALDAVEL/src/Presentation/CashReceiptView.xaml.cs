using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the cash receipt order
    /// </summary>
    public partial class CashReceiptView : RContentControl
    {
        public CashReceiptView()
        {
            InitializeComponent();
        }
    }
}
