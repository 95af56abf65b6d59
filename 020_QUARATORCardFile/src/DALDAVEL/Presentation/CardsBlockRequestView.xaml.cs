using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the blocking of cards on request: the card documents of the operation and the group mode
    /// </summary>
    public partial class CardsBlockRequestView : RContentControl
    {
        public CardsBlockRequestView()
        {
            InitializeComponent();
        }
    }
}
