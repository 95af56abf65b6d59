using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of a financial message (slip): card number, authorization, sum, currency, date and commission
    /// </summary>
    public partial class RSlipView : RContentControl
    {
        public RSlipView()
        {
            InitializeComponent();
        }
    }
}
