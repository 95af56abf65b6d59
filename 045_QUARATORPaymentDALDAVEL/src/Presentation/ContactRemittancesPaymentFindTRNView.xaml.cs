using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the search for a remittance to pay out by its number
    /// </summary>
    public partial class ContactRemittancesPaymentFindTRNView : RContentControl
    {
        public ContactRemittancesPaymentFindTRNView()
        {
            InitializeComponent();
        }
    }
}
