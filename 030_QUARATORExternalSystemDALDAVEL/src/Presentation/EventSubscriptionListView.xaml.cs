namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an external system's event subscriptions: the typical event handlers, and the save and close buttons
    /// </summary>
    public partial class EventSubscriptionListView : RContentControl
    {
        public EventSubscriptionListView()
        {
            InitializeComponent();
        }
    }
}
