using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Views
{
    /// <summary>
    /// View of the reading of a card: its identifier, the external system, the card and its holder
    /// </summary>
    public partial class RReadingCardIdView : RContentControl
    {
        public RReadingCardIdView()
        {
            InitializeComponent();
        }
    }
}
