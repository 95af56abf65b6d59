using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class InformationMessageTemplateView : RContentControl
    {
        /// <summary>
        /// The template markup holds only an empty Grid, so InitializeComponent here creates no
        /// named controls.
        /// </summary>
        public InformationMessageTemplateView()
        {
            InitializeComponent();
        }
    }
}
