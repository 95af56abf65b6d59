using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the card block types: the types, the edited one and its block codes
    /// </summary>
    public partial class CardBlockTypesView : RContentControl
    {
        public CardBlockTypesView()
        {
            InitializeComponent();
        }
    }
}
