namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using QUARATOR.View.Core;

    /// <summary>
    /// Filter view of a file exchange report: the report's name and parameters, and the OK and close buttons
    /// </summary>
    public partial class ExchangeFileReportFilterView : RContentControl
    {
        public ExchangeFileReportFilterView()
        {
            InitializeComponent();
        }
    }
}
