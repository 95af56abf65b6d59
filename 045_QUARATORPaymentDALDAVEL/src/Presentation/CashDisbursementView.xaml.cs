using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the cash disbursement order
    /// </summary>
    public partial class CashDisbursementView : RContentControl
    {
        public CashDisbursementView()
        {
            InitializeComponent();
        }
    }
}
