using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of a chargeback of an original card transaction
    /// </summary>
    public partial class RChargebackView : RContentControl
    {
        public RChargebackView()
        {
            InitializeComponent();
        }
    }
}
