using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of the choice of messages sent on processing
    /// </summary>
    public partial class RSelectMesForProcessing : RContentControl
    {
        public RSelectMesForProcessing()
        {
            InitializeComponent();
        }
    }
}
