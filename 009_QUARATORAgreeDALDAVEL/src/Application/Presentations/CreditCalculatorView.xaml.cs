using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of the credit calculator: the product, the credit's terms, the client's income and the computed payments
    /// </summary>
    public partial class CreditCalculatorView : RContentControl
    {
        public CreditCalculatorView()
        {
            InitializeComponent();
        }
    }
}
