namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of an export file: its records line by line, the search, and the buttons that show a record and check the totals
    /// </summary>
    public partial class RABSExportFileViewView : RContentControl
    {
        public RABSExportFileViewView()
        {
            InitializeComponent();
        }
    }
}
