using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of the repeated message on an accepted reject: the card transaction and the errors
    /// </summary>
    public partial class RPostRejectView : RContentControl
    {
        public RPostRejectView()
        {
            InitializeComponent();
        }
    }
}
