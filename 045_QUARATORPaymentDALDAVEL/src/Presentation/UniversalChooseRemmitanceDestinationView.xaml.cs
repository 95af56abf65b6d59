using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of the remittance's destination and sum
    /// </summary>
    public partial class UniversalChooseRemmitanceDestinationView : RContentControl
    {
        public UniversalChooseRemmitanceDestinationView()
        {
            InitializeComponent();
        }
    }
}
