namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of the external messages monitor: the received messages with their dates
    /// </summary>
    public partial class ExternalMessageMonitorView : RContentControl
    {
        public ExternalMessageMonitorView()
        {
            InitializeComponent();
        }
    }
}
