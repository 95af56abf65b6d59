using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of the reading of a Mifare card: its identifier
    /// </summary>
    public partial class RReadingCardMifareView : RContentControl
    {
        public RReadingCardMifareView()
        {
            InitializeComponent();
        }
    }
}
