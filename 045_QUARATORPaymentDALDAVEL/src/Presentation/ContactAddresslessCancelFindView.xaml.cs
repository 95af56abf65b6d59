using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the search for an unaddressed remittance to cancel
    /// </summary>
    public partial class ContactAddresslessCancelFindView : RContentControl
    {
        public ContactAddresslessCancelFindView()
        {
            InitializeComponent();
        }
    }
}
