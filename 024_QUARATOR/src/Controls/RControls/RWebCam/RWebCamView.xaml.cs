namespace QUARATOR.Controls.RControls.RWebCam
{
    /// <summary>
    /// View of the web camera activity: the device list, the live picture and its buttons.
    /// </summary>
    public partial class RWebCamView : QUARATOR.View.Core.RContentControl
    {
        public RWebCamView()
        {
            InitializeComponent();
        }
    }
}
