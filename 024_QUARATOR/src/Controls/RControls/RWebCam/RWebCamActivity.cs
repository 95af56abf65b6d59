using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.RControls.RWebCam
{
    /// <summary>
    /// Shows the picture of a web camera and ends with the JPEG bytes of the frame the user takes
    /// as its result; closed without a shot, it ends cancelled.
    /// </summary>
    public class RWebCamActivity : RBaseVisualActivity
    {
        private bool m_Captured;

        protected override IView OnGetView()
        {
            return new RWebCamView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWebCamViewModel(this);
        }

        /// <summary>Ends the activity with the image taken.</summary>
        internal void Capture(byte[] imageBytes)
        {
            m_Captured = true;
            SetResult(new RActivityResult(ActivityResultStatus.Ok, imageBytes));
            Terminate();
        }

        protected override void OnTerminating()
        {
            if (!m_Captured)
                SetResult(RActivityResult.Cancel);
            base.OnTerminating();
        }
    }
}
