using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the non-personal cards brought up to date: the card documents of the operation
    /// </summary>
    public partial class ActualNotPersCardsView : RContentControl
    {
        public ActualNotPersCardsView()
        {
            InitializeComponent();
        }
    }
}
