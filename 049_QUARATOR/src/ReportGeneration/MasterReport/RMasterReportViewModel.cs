using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ReportGeneration.MasterReport
{
    /// <summary>
    /// View model of the report master: holds the report and the settings the step passes in
    /// (form, directory, file, export format, encoding, filter mode, copies) for running the
    /// report to screen, printer or file.
    /// </summary>
    public class RMasterReportViewModel : RBasePhaseViewModel
    {
        public RMasterReportViewModel(IActivity activity, bool forTest)
            : base(activity)
        {
            ForTest = forTest;
        }

        /// <summary>The report runs in test mode (from the report editor).</summary>
        public bool ForTest { get; private set; }

        /// <summary>The filter form has been placed into the view's filter area.</summary>
        public bool FilterShownInView { get; set; }

        /// <summary>A file saved by the report is opened afterwards.</summary>
        public bool OpenSavedFile { get; set; }

        /// <summary>Default settings are applied when no saved parameter string was passed in.</summary>
        public bool SetDefaultSettingOnStart { get; set; }

        public CydaLixReport Report { get; private set; }
        public string ReportName { get; private set; }
        public decimal ReportId { get; private set; }
        public string TemplateFormName { get; private set; }
        public string ReportDir { get; private set; }
        public string SavePath { get; private set; }
        public string ParametersString { get; private set; }
        public string ExportFormatString { get; private set; }
        public string EncodingString { get; private set; }
        public bool FileDivision { get; private set; }
        public string ShowFilter { get; private set; }
        public bool CloseMasterWindowIfOk { get; private set; }
        public int PrintCopies { get; private set; }

        /// <summary>
        /// Takes the settings of the step that opens the master.
        /// </summary>
        public void Init(CydaLixReport report, string reportName, decimal reportId, string templateFormName, string reportDir,
            string savePath, string parametersString, string exportFormatString, string encodingString, bool fileDivision,
            string showFilter, bool closeMasterWindowIfOk, int printCopies)
        {
            Report = report;
            ReportName = reportName;
            ReportId = reportId;
            TemplateFormName = templateFormName;
            ReportDir = reportDir;
            SavePath = savePath;
            ParametersString = parametersString;
            ExportFormatString = exportFormatString;
            EncodingString = encodingString;
            FileDivision = fileDivision;
            ShowFilter = showFilter;
            CloseMasterWindowIfOk = closeMasterWindowIfOk;
            PrintCopies = printCopies;
        }
    }
}
