using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a card design: its name and typical treasure
    /// </summary>
    public partial class CardDesignView : RContentControl
    {
        public CardDesignView()
        {
            InitializeComponent();
        }
    }
}
