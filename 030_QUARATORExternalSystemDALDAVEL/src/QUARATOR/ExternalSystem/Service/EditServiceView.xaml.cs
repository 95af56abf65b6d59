namespace QUARATOR.ExternalSystem.Service
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of a provider's service: its code and its node of the services tree
    /// </summary>
    public partial class EditServiceView : RContentControl
    {
        public EditServiceView()
        {
            InitializeComponent();
        }
    }
}
