using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a parameter of a communal payment template
    /// </summary>
    public partial class RCommunalPaymentParametersEditView : RContentControl
    {
        public RCommunalPaymentParametersEditView()
        {
            InitializeComponent();
        }
    }
}
