namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an external system's message handlers: each message's handler, operation, gateway and application server
    /// </summary>
    public partial class MessageHandlerListView : RContentControl
    {
        public MessageHandlerListView()
        {
            InitializeComponent();
        }
    }
}
