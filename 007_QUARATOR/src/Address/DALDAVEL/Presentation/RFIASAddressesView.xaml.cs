using QUARATOR.View.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the search of FIAS address objects and their houses.
    /// </summary>
    public partial class RFIASAddressesView : RContentControl
    {
        public RFIASAddressesView()
        {
            InitializeComponent();
        }
    }
}
