using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View of a communal payment template with its parameters
    /// </summary>
    public partial class RCommunalPaymentTemplateEditView : RContentControl
    {
        public RCommunalPaymentTemplateEditView()
        {
            InitializeComponent();
        }
    }
}
