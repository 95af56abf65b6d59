using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the bank order: the debit and credit sides, the sums and the purpose
    /// </summary>
    public partial class BankOrderView : RContentControl
    {
        public BankOrderView()
        {
            InitializeComponent();
        }
    }
}
