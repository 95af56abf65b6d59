using QUARATOR.View.Core;

namespace QUARATOR.Financial.DALDAVEL.Views
{
    /// <summary>
    /// View of the repayment of a debt from an account: the client, the agreement, the account the
    /// debt is repaid from, the currency, the sum and the kinds of repayment
    /// </summary>
    public partial class RepaymentDebtFromAccountView : RContentControl
    {
        public RepaymentDebtFromAccountView()
        {
            InitializeComponent();
        }
    }
}
