using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.CoreActivities.DataExport.Crystall;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Reports;
using QUARATOR.View.Core;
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

        /// <summary>The report's query with the parameters of the step and of the filter.</summary>
        private CYDALIXCollection m_SqlCollection;

        /// <summary>The filter form's data context: the parameters of the report's query.</summary>
        public ParameterViewModelBase FilterViewModel { get; private set; }

        /// <summary>Errors of the last run.</summary>
        public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();

        private ICommand m_ExecuteCommand;
        public ICommand ExecuteCommand
        {
            get
            {
                return m_ExecuteCommand ?? (m_ExecuteCommand = new RDelegateCommand(() =>
                {
                    if (Execute() && CloseMasterWindowIfOk)
                        Activity.Terminate();
                }, () => Report != null && !IsLongAction));
            }
        }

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

            m_SqlCollection = new CYDALIXCollection(report);
            try
            {
                m_SqlCollection.ParseParametersString(parametersString, false);
            }
            catch (Exception ex)
            {
                Errors.Add(ex.Message);
            }
            FilterViewModel = ParameterViewModelHelper.MadeViewModel_(Activity, m_SqlCollection);
            FilterViewModel.SetDefaultSettingOnStart = SetDefaultSettingOnStart;
            // The filter's Ok runs the report, as it refills a grid.
            FilterViewModel.NextEvent += (sender, e) => ExecuteCommand.Execute(null);
            RaisePropertyChanged("FilterViewModel");
            // The filter is needed only when it is asked for (1, "Show") or the parameters given are
            // not enough; a step started to close the window ends as it starts.
            if ((showFilter == "ShowIfNecessary" || showFilter == "NotShow" || showFilter == "2") && Errors.Count == 0 && !m_SqlCollection.Parameters.HasNotValidParameters
                && Execute() && closeMasterWindowIfOk)
                ((RBaseReportActivity)Activity).CloseThis = true;
        }

        /// <summary>
        /// Runs the report with the filter's parameters to the step's form and output; false when
        /// the run failed, its errors are then in Errors.
        /// </summary>
        private bool Execute()
        {
            Errors.Clear();
            ProgressRefl progress = new ProgressRefl(Report);
            IsLongAction = true;
            LongActionText = "Выполнение отчета \"" + Report.Name + "\"";
            try
            {
                if (m_SqlCollection.Parameters.HasNotValidParameters)
                    throw new Exception(m_SqlCollection.Parameters.GetNotValidParamsToString());
                Run(progress);
            }
            catch (Exception ex)
            {
                progress.ProgressDescr = ex.Message;
                progress.Error = true;
            }
            IsLongAction = false;
            LongActionText = progress.ProgressDescr;
            if (progress.Error)
                Errors.Add(progress.ProgressDescr);
            return !progress.Error;
        }

        /// <summary>
        /// The form named (else the default allowed output form, or the first) picks the export tool,
        /// ReportDir names its output ("Print" the printer) and ExportFormatString the file format
        /// (else the first one); a saved file is opened when OpenSavedFile is set.
        /// </summary>
        private void Run(ProgressRefl progress)
        {
            RReportForm form = ((RBaseReportActivity)Activity).EnabledFroms.OrderByDescending(f => f.IsDefault).FirstOrDefault(f =>
                string.IsNullOrEmpty(TemplateFormName) ? f.IsXamlTable || f.IsFileTemplate : f.Name == TemplateFormName);
            if (form == null)
                throw new Exception("Не найдена форма вывода \"" + TemplateFormName + "\"");
            string directory;
            Helper.GetConfigFileDirectory(Helper.ConfigReportDirName, out directory);
            string template = directory + form.TemplateFileName;
            ReportExportTool tool = new ReportTemplateView(form, directory).ExportTool;
            ExportDirection direction = tool.ExportDirectionCollection.FirstOrDefault(d => string.IsNullOrEmpty(ReportDir) || d.Name == (ReportDir == "Print" ? "Printer" : ReportDir));
            ExportFormatType format = direction == null ? null : string.IsNullOrEmpty(ExportFormatString)
                ? direction.ExportFormatTypeCollection.FirstOrDefault() : direction.ExportFormatTypeCollection.FindBy3CardRId(ExportFormatString);
            if (direction == null || (format == null && direction.TypeName == ExportDirection.DirectionType.File))
                throw new Exception("Для инструмента вывода \"" + tool.Name + "\" вывод \"" + ReportDir + " " + ExportFormatString + "\" не поддерживается");

            if (tool.TypeName == ReportExportTool.ExportToolType.ЗCardR && direction.TypeName == ExportDirection.DirectionType.Screen)
            {
                new DataGridActivity(ScriptState) { Report = Report, SqlCollection = m_SqlCollection, TableForm_Name = form.Name, ForTest = ForTest }
                    .Start(new ActivityParameters());
                return;
            }
            m_SqlCollection.Fill();
            switch (tool.TypeName)
            {
                case ReportExportTool.ExportToolType.Crystal:
                    if (direction.TypeName == ExportDirection.DirectionType.Screen)
                        new ReportCrystalActivity(ScriptState) { Report = Report, Collection = m_SqlCollection, ReportPath = template, Progress = progress,
                            SavePath = SavePath, FormatType = format, Direction = direction, FileDivision = FileDivision, PrintCopies = PrintCopies }
                            .Start(new ActivityParameters());
                    else
                        RCrystalReportHelper.Run(Report, m_SqlCollection, template, progress, SavePath, format, direction, FileDivision, PrintCopies);
                    break;
                case ReportExportTool.ExportToolType.Word:
                    bool? hasWingdings = null;
                    WordReporting.ExecuteReport(Report, m_SqlCollection, template, progress, SavePath, format, direction, FileDivision, PrintCopies, false, ref hasWingdings);
                    break;
                case ReportExportTool.ExportToolType.OpenOffice:
                    global::ROpenOfficeReport.ExecuteReport(Report, m_SqlCollection, template, progress, SavePath, format, direction, FileDivision, PrintCopies, false, EncodingString);
                    break;
                case ReportExportTool.ExportToolType.Excel:
                    ExcelReport.ReportExecute(Report, m_SqlCollection, template, progress, SavePath, format, direction, FileDivision, PrintCopies);
                    break;
                default:
                    throw new Exception("Для инструмента вывода \"" + tool.Name + "\" вывод \"" + direction.Name + "\" не поддерживается");
            }
            if (OpenSavedFile && !progress.Error && direction.TypeName == ExportDirection.DirectionType.File && System.IO.File.Exists(SavePath))
                System.Diagnostics.Process.Start(SavePath);
        }
    }
}
