using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the annulment of cards: the card documents, the annulment date and its group mode
    /// </summary>
    public partial class NullCardsView : RContentControl
    {
        public NullCardsView()
        {
            InitializeComponent();
        }
    }
}
