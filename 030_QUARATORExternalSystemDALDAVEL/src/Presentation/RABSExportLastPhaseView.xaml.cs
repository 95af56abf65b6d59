namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of the export's last phase: the report of the files made, and the button that shows the selected file
    /// </summary>
    public partial class RABSExportLastPhaseView : RContentControl
    {
        public RABSExportLastPhaseView()
        {
            InitializeComponent();
        }
    }
}
