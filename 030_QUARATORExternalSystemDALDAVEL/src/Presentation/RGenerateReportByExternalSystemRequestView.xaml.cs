namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// View of a report requested from an external system: its parameters, the button that makes it, and its rows
    /// </summary>
    public partial class RGenerateReportByExternalSystemRequestView : RContentControl
    {
        public RGenerateReportByExternalSystemRequestView()
        {
            InitializeComponent();
        }
    }
}
