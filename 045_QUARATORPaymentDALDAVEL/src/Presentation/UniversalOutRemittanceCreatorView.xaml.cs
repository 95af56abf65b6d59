using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the creation of an outgoing remittance through a provider
    /// </summary>
    public partial class UniversalOutRemittanceCreatorView : RContentControl
    {
        public UniversalOutRemittanceCreatorView()
        {
            InitializeComponent();
        }
    }
}
