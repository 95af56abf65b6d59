namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an external system's identity document types: the external reference, its types and their client types
    /// </summary>
    public partial class ExternalIdentDocTypeManagerView : RContentControl
    {
        public ExternalIdentDocTypeManagerView()
        {
            InitializeComponent();
        }
    }
}
