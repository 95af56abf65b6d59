using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the prolongation of cards: the card documents, their validity dates and embossing name
    /// </summary>
    public partial class ProlongCardsView : RContentControl
    {
        public ProlongCardsView()
        {
            InitializeComponent();
        }
    }
}
