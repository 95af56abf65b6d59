using QUARATOR.View.Core;

namespace QUARATOR.Repayment.DALDAVEL
{
    /// <summary>
    /// View of the source document of an early repayment: the credit agreement, the debt codes and the
    /// OK and cancel buttons
    /// </summary>
    public partial class EarlyRepaymentSourceDocView : RContentControl
    {
        public EarlyRepaymentSourceDocView()
        {
            InitializeComponent();
        }
    }
}
