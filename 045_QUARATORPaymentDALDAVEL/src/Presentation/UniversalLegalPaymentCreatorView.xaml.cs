using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the creation of a payment to a legal person through a provider
    /// </summary>
    public partial class UniversalLegalPaymentCreatorView : RContentControl
    {
        public UniversalLegalPaymentCreatorView()
        {
            InitializeComponent();
        }
    }
}
