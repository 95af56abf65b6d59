namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of a certificate: its name, external system, owner, holder, dates, login and password
    /// </summary>
    public partial class RCertificateView : RContentControl
    {
        public RCertificateView()
        {
            InitializeComponent();
        }
    }
}
