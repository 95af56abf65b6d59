using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of the creation of a reject of a card transaction: the transaction and the errors
    /// </summary>
    public partial class RCreateRejectView : RContentControl
    {
        public RCreateRejectView()
        {
            InitializeComponent();
        }
    }
}
