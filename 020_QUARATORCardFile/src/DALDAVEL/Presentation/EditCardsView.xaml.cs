using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the editing of cards: the card documents, their validity dates and embossing name
    /// </summary>
    public partial class EditCardsView : RContentControl
    {
        public EditCardsView()
        {
            InitializeComponent();
        }
    }
}
