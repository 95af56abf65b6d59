using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the distribution of a payment over the client's debts
    /// </summary>
    public partial class DistributePaymentView : RContentControl
    {
        public DistributePaymentView()
        {
            InitializeComponent();
        }
    }
}
