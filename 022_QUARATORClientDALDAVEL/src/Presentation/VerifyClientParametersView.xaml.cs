using QUARATOR.View.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the client verification step: the verified client's card and the verification report's result
    /// </summary>
    public partial class VerifyClientParametersView : RContentControl
    {
        public VerifyClientParametersView()
        {
            InitializeComponent();
        }
    }
}
