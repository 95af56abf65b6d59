using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the reissue of cards: the card documents, the card group and design
    /// </summary>
    public partial class ReIssueCardsView : RContentControl
    {
        public ReIssueCardsView()
        {
            InitializeComponent();
        }
    }
}
