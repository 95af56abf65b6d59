using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of an authorization message: the card holder, the sum, currency and date of the operation
    /// </summary>
    public partial class RAuthorizeMessageView : RContentControl
    {
        public RAuthorizeMessageView()
        {
            InitializeComponent();
        }
    }
}
