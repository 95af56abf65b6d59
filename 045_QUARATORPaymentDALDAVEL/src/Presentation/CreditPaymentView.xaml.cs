using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the credit payment order: its number and date, the payer, the recipient, the sum and the purpose
    /// </summary>
    public partial class CreditPaymentView : RContentControl
    {
        public CreditPaymentView()
        {
            InitializeComponent();
        }
    }
}
