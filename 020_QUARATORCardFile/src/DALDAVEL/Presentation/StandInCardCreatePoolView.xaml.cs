using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the stand-in card pool: the pool and the parameters of its new cards
    /// </summary>
    public partial class StandInCardCreatePoolView : RContentControl
    {
        public StandInCardCreatePoolView()
        {
            InitializeComponent();
        }
    }
}
