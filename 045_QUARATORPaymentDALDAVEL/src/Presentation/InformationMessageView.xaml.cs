using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    public partial class InformationMessageView : RContentControl
    {
        /// <summary>
        /// InitializeComponent must run before any named field such as STAT or PSUM is touched,
        /// otherwise they are null.
        /// </summary>
        public InformationMessageView()
        {
            InitializeComponent();
        }
    }
}
