using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the communal payment: the kind of payment, its parameters, the recipient and the purpose
    /// </summary>
    public partial class CommunalPaymentView : RContentControl
    {
        public CommunalPaymentView()
        {
            InitializeComponent();
        }
    }
}
