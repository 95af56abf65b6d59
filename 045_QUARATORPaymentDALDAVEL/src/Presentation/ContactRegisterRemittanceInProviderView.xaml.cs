using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the registration of a remittance in the provider's system
    /// </summary>
    public partial class ContactRegisterRemittanceInProviderView : RContentControl
    {
        public ContactRegisterRemittanceInProviderView()
        {
            InitializeComponent();
        }
    }
}
