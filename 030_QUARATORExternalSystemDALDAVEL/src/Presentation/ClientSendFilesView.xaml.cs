namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of the operator's batch of files: the counts, the progress, the protocol, and the break and continue buttons
    /// </summary>
    public partial class ClientSendFilesView : RContentControl
    {
        public ClientSendFilesView()
        {
            InitializeComponent();
        }
    }
}
