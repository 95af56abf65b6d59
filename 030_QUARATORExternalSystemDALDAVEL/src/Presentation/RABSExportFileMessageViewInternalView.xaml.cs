namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of one record of an export file: its fields and their values
    /// </summary>
    public partial class RABSExportFileMessageViewInternalView : RContentControl
    {
        public RABSExportFileMessageViewInternalView()
        {
            InitializeComponent();
        }
    }
}
