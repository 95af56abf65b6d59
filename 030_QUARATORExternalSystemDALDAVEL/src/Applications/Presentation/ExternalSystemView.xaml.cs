namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an external system's card: its names, transports, log level, properties, protocols and subscribed objects
    /// </summary>
    public partial class ExternalSystemView : RContentControl
    {
        public ExternalSystemView()
        {
            InitializeComponent();
        }
    }
}
