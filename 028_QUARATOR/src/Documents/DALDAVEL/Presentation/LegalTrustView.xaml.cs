using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the trust over the servicing of an account: the owner, the agreements and the trustees
    /// </summary>
    public partial class LegalTrustView : RContentControl
    {
        public LegalTrustView()
        {
            InitializeComponent();
        }
    }
}
