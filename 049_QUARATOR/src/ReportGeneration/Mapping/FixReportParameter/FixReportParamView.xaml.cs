using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.Mapping.FixReportParameter
{
    /// <summary>
    /// View of a request edit form: its number, dates, state, external system and bank, with the
    /// bank search, ok and close commands
    /// </summary>
    public partial class FixReportParamView : RContentControl
    {
        public FixReportParamView()
        {
            InitializeComponent();
        }
    }
}
