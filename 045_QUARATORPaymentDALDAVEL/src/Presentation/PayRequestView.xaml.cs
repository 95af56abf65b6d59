using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the payment request: its number and date, the payer, the recipient, the sum and the purpose
    /// </summary>
    public partial class PayRequestView : RContentControl
    {
        public PayRequestView()
        {
            InitializeComponent();
        }
    }
}
