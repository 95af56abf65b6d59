namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an external system's gateway: its name, library, range and log level
    /// </summary>
    public partial class ExternalSystemsGatewaysView : RContentControl
    {
        public ExternalSystemsGatewaysView()
        {
            InitializeComponent();
        }
    }
}
