using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class InformationMessageTemplateView : RContentControl
    {
        /// <summary>
        /// The template markup shows the template's typical message, direction, recipient, service,
        /// contact, subject and text; it names no controls.
        /// </summary>
        public InformationMessageTemplateView()
        {
            InitializeComponent();
        }
    }
}
