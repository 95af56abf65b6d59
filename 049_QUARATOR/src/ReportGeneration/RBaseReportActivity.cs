/*
 * Runs a report as a script activity. Settings arrive either directly as the ...Base properties
 * or, in RMasterReportActivity, as wrapper-typed parameters that ConvertParam copies into those
 * properties once. Before start, SetReportAndCollection resolves the report from an operation
 * document or by name and loads its enabled forms; a failed lookup records an ERROR_PARAMS error
 * and terminates the activity. OnGetView builds a short or master view and places the report's
 * filter XAML into its FilterArea. OnStarted hands every setting to the shared
 * RMasterReportViewModel on the UI dispatcher. OutputModeConvert and InputParamConvert let
 * subclasses map a numeric output mode and a show-filter flag onto the same string settings.
 */
using System; 
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Common.CollectionManager;
using QUARATOR.Core;
using QUARATOR.Core.GeneratedComponent.ReportCore;
using QUARATOR.Core.OperationEngine;
using QUARATOR.PresentationCore;
using QUARATOR.Reports;
using QUARATOR.ReportGeneration;
using QUARATOR.ReportGeneration.MasterReport;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.View.Converter;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Validation;
using QUARATOR.Controls.Xaml;
using System.Collections;

namespace QUARATOR.ReportGeneration
{
    public class RBaseReportActivity : RBasePhaseActivity
    {
        private string _reportName = string.Empty;
        private string _TemplateFormName = string.Empty;
        private string _reportDir = string.Empty;
        private int _printCopies = 1;
        private bool _closeMasterWindowIfOk = true;
        private string _title = string.Empty;

        /// <summary>
        /// Checked at the end of OnStarted: when true, the activity terminates right after the view
        /// model has been initialised.
        /// </summary>
        internal bool CloseThis = false;

        private decimal _reportId;

        private string _parametersString;
        private string _exportFormatString;
        private string _EncodingString;
        private string _savePath;
        private string _ShowFilter;
        private bool _fileDivision;
        private bool _openSavedFileBase;
        private bool _forTest;
        /// <summary>
        /// Loaded once by SetReportAndCollection after the report is resolved; stays null while no
        /// report has been found.
        /// </summary>
        private IList<RReportForm> _enabledFroms;
        /// <summary>
        /// Set by the base ConvertParam so that OnStarting and OnGetView run the conversion only
        /// once, whichever comes first.
        /// </summary>
        private bool _convParam;

        public string ReportNameBase
        {
            get { return _reportName; }
            set { _reportName = value; }
        }


        public decimal ReportIdBase
        {
            get { return _reportId; }
            set { _reportId = value; }
        }

        public string TemplateFormNameBase
        {
            get { return _TemplateFormName; }
            set { _TemplateFormName = value; }
        }

        /// <summary>
        /// Resolved lazily by SetReportAndCollection unless assigned from outside; a non-null value
        /// here skips every lookup there.
        /// </summary>
        public CydaLixReport Report { get; set; }

        public string ParametersStringBase
        {
            get { return _parametersString; }
            set { _parametersString = value; }

        }

        public string ExportFormatStringBase
        {
            get { return _exportFormatString; }
            set { _exportFormatString = value; }
        }

        public string EncodingStringBase
        {
            get { return _EncodingString; }
            set { _EncodingString = value; }
        }

        public string ReportDirBase
        {
            get { return _reportDir; }
            set { _reportDir = value; }
        }

        public string SavePathBase
        {
            get { return _savePath; }
            set { _savePath = value; }
        }

        public string ShowFilterBase
        {
            get { return _ShowFilter; }
            set { _ShowFilter = value; }
        }

        public bool FileDivisionBase
        {
            get { return _fileDivision; }
            set { _fileDivision = value; }
        }

        public bool OpenSavedFileBase
        {
            get { return _openSavedFileBase; }
            set { _openSavedFileBase = value; }
        }

        public int PrintCopiesBase
        {
            get { return _printCopies; }
            set { _printCopies = value; }
        }

        public bool CloseMasterWindowIfOkBase
        {
            get { return _closeMasterWindowIfOk; }
            set { _closeMasterWindowIfOk = value; }
        }
        public bool ForTest
        {
            get { return _forTest; }
            set { _forTest = value; }
        }

        /// <summary>
        /// First access triggers report resolution; the result can still be null when no report was
        /// resolved.
        /// </summary>
        public IList<RReportForm> EnabledFroms
        {
            get
            {
                if (_enabledFroms == null)
                {
                    SetReportAndCollection();
                }
                return _enabledFroms;
            }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        static RBaseReportActivity()
        {
            OrConverter converter = new OrConverter();

        }

        public RBaseReportActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Only marks the conversion as done. Overrides copy their own parameters into the ...Base
        /// properties and must call this base version so that _convParam is set and the conversion
        /// is not repeated.
        /// </summary>
        protected virtual void ConvertParam()
        {
            _convParam = true;
        }

        /// <summary>
        /// Maps a numeric output mode onto ReportDirBase and, for file output, onto SavePathBase
        /// and ExportFormatStringBase. A null mode counts as 1 (screen). An unlisted mode such as 7
        /// becomes the text "7" in ReportDirBase.
        /// </summary>
        protected void OutputModeConvert(NumberWrapper outputMode, StringWrapper outputDevice)
        {
            int OutputMode;
            string ext;

            OutputMode = Convert.ToInt32(outputMode.Value ?? 1);

            switch (OutputMode)
            {
                case 1:     // отображение на экране
                    ReportDirBase = "Screen";
                    break;
                case 2:     // отправка по принтеру
                    ReportDirBase = "Printer";
                    break;
                case 3:     // сохранение в файл
                    {
                        ReportDirBase = "File";
                        SavePathBase = outputDevice.Value ?? string.Empty;

                        // The extension is upper-cased and its dot removed: "report.docx" gives
                        // "DOCX", which maps to WORD. A path without an extension, or an empty
                        // path, yields an empty string and falls through to TXT.
                        ext = Path.GetExtension(SavePathBase).ToUpper().TrimStart(new char[] { '.' });

                        switch (ext)
                        {
                            case "PDF":
                                ExportFormatStringBase = "PDF";
                                break;
                            case "DBF":
                                ExportFormatStringBase = "DBF";
                                break;
                            case "CSV":
                                ExportFormatStringBase = "CSV";
                                break;
                            case "DOC":
                                ExportFormatStringBase = "WORD";
                                break;
                            case "DOCX":
                                ExportFormatStringBase = "WORD";
                                break;
                            case "XLS":
                                ExportFormatStringBase = "Excel";
                                break;
                            case "XLSX":
                                ExportFormatStringBase = "Excel";
                                break;
                            default:
                                ExportFormatStringBase = "TXT";
                                break;
                        }
                        break;
                    }
                case 4:     // сохранение в RTF-файле
                    ReportDirBase = "File";
                    SavePathBase = outputDevice.Value ?? string.Empty;
                    ExportFormatStringBase = "RTF";
                    break;
                // Mode 5 shows on screen but needs a XAML-table form; when no form name was given,
                // one is picked from the enabled forms.
                case 5:
                    ReportDirBase = "Screen";
                    
                    if (string.IsNullOrEmpty(TemplateFormNameBase))
                    {

                        // There is no break, so the last default XAML-table form in list order
                        // wins.
                        foreach (RReportForm form in EnabledFroms)
                        {
                            if (form.IsDefault && form.IsXamlTable)
                            {
                                TemplateFormNameBase = form.Name;
                            }
                        }
                        // Fallback: the last XAML-table form of any kind.
                        if (string.IsNullOrEmpty(TemplateFormNameBase))
                        {
                            foreach (RReportForm form in EnabledFroms)
                            {
                                if (form.IsXamlTable)
                                {
                                    TemplateFormNameBase = form.Name;
                                }
                            }
                        }

                        // With no usable form the activity records an error and terminates instead
                        // of showing the report.
                        if (string.IsNullOrEmpty(TemplateFormNameBase))
                        {
                            ErrAndTerminate("Не найдена ни одна доступная форма");
                            return;
                        }
                    }
                    break;
                default:
                    ReportDirBase = string.Format("{0:0}", outputMode.Value);
                    break;
            }
        }
        /// <summary>
        /// A null flag counts as false, so the filter is forced open only when the flag is
        /// explicitly true; otherwise it is shown only if necessary.
        /// </summary>
        protected void InputParamConvert(BoolWrapper inputParam)
        {
            bool InputParam;
            InputParam = inputParam.Value ?? false;
            if (InputParam)
            {
                ShowFilterBase = "Show";
            }
            else
            {
                ShowFilterBase = "ShowIfNecessary";
            }


        }
        /// <summary>
        /// Runs parameter conversion if OnStarting has not done so yet, then builds a fresh view
        /// and tries to fill its FilterArea with the report's general filter. The view is
        /// ShortReportView when the window should close after a successful run, and
        /// MasterReportView otherwise.
        /// </summary>
        protected override IView OnGetView()
        {
            RTextBox t = new RTextBox();
            
            if (!_convParam)
            {
                ConvertParam();
            }

            // Cleared so that FilterArea is looked up again in the new view, together with the
            // filter area cached from an earlier view.
            _myView = null;
            _filterArea = null;
            if (CloseMasterWindowIfOkBase)
            {
                _myView = new ShortReportView();
            }
            else
            {
                _myView = new MasterReportView();
            }

            SetFilter("");

            return _myView;
        }

        /// <summary>
        /// Puts filter XAML into the current view's FilterArea. A blank name uses the report's
        /// general filter; any other name uses that named filter. Nothing happens when the view has
        /// no element named FilterArea. A Grid gets the element appended to its children, while a
        /// ContentControl has its content replaced. If parsing throws, the exception is shown to
        /// the user and an empty element is inserted instead. Afterwards the view model is told
        /// that the filter is shown in the view.
        /// </summary>
        internal void SetFilter(string name)
        {
            if (FilterArea != null)
            {
                // Makes sure Report is resolved before its filter XAML is read.
                SetReportAndCollection();
                FrameworkElement element = new FrameworkElement();
                try
                {
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        element = XamlReader.Parse(Report.AnyFilterXAML) as FrameworkElement;
                    }
                    else
                    {
                        element = XamlReader.Parse(Report.GetFilterXaml(name)) as FrameworkElement;
                    }

                }
                catch (Exception e)
                {
                    REnvironment.Current.ShowExceptionMessage(e);
                }
                element.Margin = new Thickness(0);
                if (FilterArea as Grid != null)
                {
                    (FilterArea as Grid).Children.Add(element);
                }
                else
                {
                    if (FilterArea as ContentControl != null)
                    {
                        (FilterArea as ContentControl).Content = element;
                    }
                }
                (ViewModel as RMasterReportViewModel).FilterShownInView = true;
            }
        }
        /// <summary>
        /// Resolves Report in priority order. A Report that is already set is kept. With no report
        /// name and at least one operation document, the first document's PrimaryObjectID is used
        /// as the report id. Otherwise the report is looked up by name. Exceptions from either
        /// lookup become an error and termination. Once a report exists, its enabled forms are
        /// loaded a single time for the current script state and ForTest flag.
        /// </summary>
        private void SetReportAndCollection()
        {
            if (Report == null && string.IsNullOrEmpty(ReportNameBase) && ScriptState.OperationDocuments.Count>0)
            {
                try
                {
                    Report = CydaLixReport.GetReport(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);
                }
                catch (Exception)
                {
                    ErrAndTerminate("Во входных параметрах OperationDocuments не найден отчет с id " + ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);
                }
            }

            if (this.Report == null && !string.IsNullOrWhiteSpace(this.ReportNameBase))
            {
                try
                {
                    Report = CydaLixReport.GetReport(this.ReportNameBase);
                }
                catch
                {
                    ErrAndTerminate("Не найден отчет " + ReportNameBase);
                }
            }
            // This error covers only the case where no name was given at all; a name lookup that
            // threw has already reported its own error above.
            if (Report == null)
            {
                if (string.IsNullOrWhiteSpace(ReportNameBase) || ReportNameBase == null)
                {
                    ErrAndTerminate("Не установлен отчет");
                }
                return;
            }
            // Report is set here, so the enabled forms can be loaded.
            if (_enabledFroms == null)
            {
                _enabledFroms = Report.GetFormsEnabled(ScriptState, ForTest, null);
            }
        }

        /// <summary>
        /// Records the message under the ERROR_PARAMS key on the script state, then terminates.
        /// Callers may keep running after it returns, so the code after a call must cope with a
        /// missing report.
        /// </summary>
        private void ErrAndTerminate(string err)
        {
            this.ScriptState.AddError("ERROR_PARAMS", err);
            this.Terminate();
        }

        /// <summary>
        /// Caches the FilterArea element of _myView; OnGetView clears both fields so that a new
        /// view is searched afresh.
        /// </summary>
        private FrameworkElement _filterArea;
        private IView _myView;

        /// <summary>
        /// On first access, searches the current view's logical tree for the element named
        /// FilterArea and caches it. Returns null while there is no view, or when the view is not a
        /// FrameworkElement or has no such element.
        /// </summary>
        private FrameworkElement FilterArea
        {
            get
            {
                if (_filterArea == null && _myView != null)
                {
                    FrameworkElement el = _myView as FrameworkElement;

                    if (el != null)
                    {
                        _filterArea = LogicalTreeHelper.FindLogicalNode(el, "FilterArea") as FrameworkElement;
                    }
                }
                return _filterArea;
            }
        }
        private RMasterReportViewModel _myViewModel;

        /// <summary>
        /// Created on first access and reused by OnGetViewModel and OnStarted. ForTest is read at
        /// that moment, so it must be set before the first access.
        /// </summary>
        public RMasterReportViewModel MyViewModel
        {
            get
            {
                if (_myViewModel == null)
                {
                    RMasterReportViewModel mastermodel = new RMasterReportViewModel(this, ForTest);
                    _myViewModel = mastermodel;
                }
                return _myViewModel;
            }
        }

        protected override IViewModel OnGetViewModel()
        {
            return MyViewModel;
        }

        /// <summary>
        /// Converts parameters if that has not happened yet and resolves the report and its forms
        /// before the base start logic, so Report is set by the time OnStarted initialises the view
        /// model.
        /// </summary>
        protected override void OnStarting(IActivityParameters parameters)
        {

            if (!_convParam)
            {
                ConvertParam();
            }

            SetReportAndCollection();

            base.OnStarting(parameters);


        }

        protected override void OnStarted()
        {
            base.OnStarted();

            // Dispatcher.Invoke runs the initialisation on the application's UI thread and blocks
            // until it finishes, so the view model is fully set up before the CloseThis check
            // below.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    MyViewModel.OpenSavedFile = OpenSavedFileBase;
                    // Default settings are applied at start only when no parameters string was
                    // supplied.
                    MyViewModel.SetDefaultSettingOnStart = string.IsNullOrEmpty(this.ParametersStringBase);
                    MyViewModel.Init(Report, ReportNameBase, ReportIdBase, TemplateFormNameBase, ReportDirBase, SavePathBase, ParametersStringBase, ExportFormatStringBase, EncodingStringBase, FileDivisionBase, ShowFilterBase, CloseMasterWindowIfOkBase, PrintCopiesBase);
                    MyViewModel.Title = Title;
                }));

            if (CloseThis)
            {
                this.Terminate();
            }
        }


        protected override void OnTerminating()
        {
            base.OnTerminating();
        }
    }

    /// <summary>
    /// Exposes the report settings as wrapper-typed activity parameters, several tagged with
    /// alternative names, and copies them into the base class's plain properties in ConvertParam.
    /// </summary>
    public class RMasterReportActivity : RBaseReportActivity
    {


        [ActivityParameter(AlternativeName = "ИмяОтчета")]
        protected virtual StringWrapper ReportName
        {
            get
            {
                return _reportName;
            }
            set
            {
                _reportName = value;
            }
        }

        protected virtual NumberWrapper ReportId
        {
            get { return reportId; }
            set { reportId = value; }
        }

        protected virtual StringWrapper TemplateFormName
        {
            get { return templateFormName; }
            set { templateFormName = value; }
        }

        [ActivityParameter(AlternativeName = "ReportDir")]
        protected virtual StringWrapper ReportDir
        {
            get { return reportDir; }
            set { reportDir = value; }
        }

        [ActivityParameter(AlternativeName = "SavePath")]
        protected virtual StringWrapper SavePath
        {
            get { return savePath; }
            set { savePath = value; }
        }

        protected virtual StringWrapper ParametersString
        {
            get { return parametersString; }
            set { parametersString = value; }
        }

        protected virtual StringWrapper ExportFormatString
        {
            get
            {
                return exportFormatString;
            }
            set
            {
                exportFormatString = value;
            }
        }

        [ActivityParameter(AlternativeName = "КодировкаВыходныхФайлов")]
        protected StringWrapper EncodingString
        {
            get { return encodingString; }
            set { encodingString = value; }
        }


        [ActivityParameter(AlternativeName = "ВключитьДелениеНаФайлы")]
        protected virtual BoolWrapper FileDivision
        {
            get { return fileDivision; }
            set { fileDivision = value; }
        }

        [ActivityParameter(AlternativeName = "ОткрыватьСохраненныйФайл")]
        protected virtual BoolWrapper OpenSavedFile
        {
            get { return _openSavedFile; }
            set { _openSavedFile = value; }
        }

        [ActivityParameter(AlternativeName = "ПоказыватьФильтр")]
        protected virtual StringWrapper ShowFilter
        {
            get { return showFilter; }
            set { showFilter = value; }
        }

        [ActivityParameter(AlternativeName = "ЗакрытьОкноЕслиOK")]
        protected virtual NumberWrapper CloseMasterWindowIfOk
        {
            get { return closeMasterWindowIfOk; }
            set { closeMasterWindowIfOk = value; }
        }

        [ActivityParameter(AlternativeName = "КоличествоКопийПриПечати")]
        protected virtual NumberWrapper PrintCopies
        {
            get
            {
                return _printCopies;
            }
            set
            {
                _printCopies = value;
            }
        }

        static RMasterReportActivity()
        {
            RResourceDictionary.Init();
        }

        /// <summary>
        /// These wrapper fields belong to this class. _reportName and _printCopies are separate
        /// from the base class's private fields of the same names, which are reached only through
        /// ReportNameBase and PrintCopiesBase.
        /// </summary>
        private StringWrapper _reportName = new StringWrapper();
        private NumberWrapper reportId = new NumberWrapper();
        private StringWrapper templateFormName = new StringWrapper();
        private StringWrapper reportDir = new StringWrapper();
        private StringWrapper savePath = new StringWrapper();
        private StringWrapper parametersString = new StringWrapper();
        private StringWrapper exportFormatString = new StringWrapper();
        private StringWrapper encodingString = new StringWrapper();
        private BoolWrapper fileDivision = new BoolWrapper();
        private BoolWrapper _openSavedFile = new BoolWrapper();
        private StringWrapper showFilter = new StringWrapper();
        private NumberWrapper closeMasterWindowIfOk = new NumberWrapper(0);
        private NumberWrapper _printCopies = new NumberWrapper();

        public RMasterReportActivity()
            : base(null)
        {
        }

        public RMasterReportActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        /// <summary>
        /// Copies each wrapper into its base property. Null strings become empty, the two flags are
        /// true only when explicitly true, and a missing copy count becomes 1.
        /// </summary>
        protected override void ConvertParam()
        {
            base.ConvertParam();

            this.ReportNameBase = ReportName.Value ?? string.Empty;
            this.TemplateFormNameBase = TemplateFormName.Value ?? string.Empty;
            this.ParametersStringBase = this.ParametersString.Value ?? string.Empty;
            this.ExportFormatStringBase = this.ExportFormatString.Value ?? string.Empty;
            this.EncodingStringBase = this.EncodingString.Value ?? string.Empty;
            this.ReportDirBase = ReportDir.Value ?? string.Empty;
            this.SavePathBase = this.SavePath.Value ?? string.Empty;
            this.FileDivisionBase = this.FileDivision.Value == true;
            this.ShowFilterBase = ShowFilter.Value ?? string.Empty;
            this.PrintCopiesBase = (int)(this.PrintCopies.Value ?? 1);
            this.OpenSavedFileBase = this.OpenSavedFile.Value == true;
            // Only an explicit 0 keeps the window open. Null or any other number, for example 2,
            // closes it after a successful run, which makes OnGetView choose ShortReportView.
            this.CloseMasterWindowIfOkBase = this.CloseMasterWindowIfOk.Value != 0 || this.CloseMasterWindowIfOk.Value == null;

        }
    }

}
