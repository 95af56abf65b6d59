using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of a reversal of an original card transaction: the transaction, the reason code and the errors
    /// </summary>
    public partial class RReversalView : RContentControl
    {
        public RReversalView()
        {
            InitializeComponent();
        }
    }
}
