using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the deletion of cards: the card documents of the operation and the group mode
    /// </summary>
    public partial class DeleteCardsView : RContentControl
    {
        public DeleteCardsView()
        {
            InitializeComponent();
        }
    }
}
