using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of an adjustment to an original card transaction: the transaction, the reason code and the errors
    /// </summary>
    public partial class RAdjustmentView : RContentControl
    {
        public RAdjustmentView()
        {
            InitializeComponent();
        }
    }
}
