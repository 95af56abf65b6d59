using QUARATOR.View.Core;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the assignment of the transit country to transactions
    /// </summary>
    public partial class SetTranzCountryView : RContentControl
    {
        public SetTranzCountryView()
        {
            InitializeComponent();
        }
    }
}
