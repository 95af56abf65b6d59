namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// View of the image demo screen: the images of SampleImageLisViewModel.Images, one row each.
    /// </summary>
    public partial class SampleImageLisView : QUARATOR.View.Core.RContentControl
    {
        public SampleImageLisView()
        {
            InitializeComponent();
        }
    }
}
