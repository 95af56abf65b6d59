using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the new linked cards: the card documents, the card group, design and the holder
    /// </summary>
    public partial class NewLinkCardsView : RContentControl
    {
        public NewLinkCardsView()
        {
            InitializeComponent();
        }
    }
}
