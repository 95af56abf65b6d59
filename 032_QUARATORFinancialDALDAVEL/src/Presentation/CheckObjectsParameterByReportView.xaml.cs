namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the check of objects' parameters by a report.
    /// </summary>
    public partial class CheckObjectsParameterByReportView
    {
        public CheckObjectsParameterByReportView()
        {
            InitializeComponent();
        }
    }
}
