using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a card: its number, embossing name and main card
    /// </summary>
    public partial class CardDetailView : RContentControl
    {
        public CardDetailView()
        {
            InitializeComponent();
        }
    }
}
