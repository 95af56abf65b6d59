using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class InformationMessageCreateView : RContentControl
    {
        /// <summary>
        /// Builds the message composer controls declared in the XAML; named fields like TYPE and
        /// ReceiverList stay null until InitializeComponent runs.
        /// </summary>
        public InformationMessageCreateView()
        {
            InitializeComponent();
        }
    }
}
