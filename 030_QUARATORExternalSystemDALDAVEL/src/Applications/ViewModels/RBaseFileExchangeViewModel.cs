/*
 * Loads a named report, walks its rows on a background thread and then saves results, leaving the
 * per-row and save work to subclass hooks. OnInitialize reads the report name, parameters and auto
 * flags from the activity and checks the required directory settings. Reload (ReloadCommand) runs
 * bwReport to build and fill ReportResult. On success its completion starts bwScan, which calls
 * OnProcessReportStart, OnProcessReportRow for each row and, unless cancelled or failed,
 * OnProcessReportComplete. StartSaving runs bwProcess through OnProcessSaveStart and
 * OnProcessSaveComplete, and IsPocessStarting is the shared flag that gates reloading and closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using System.Security.Principal;
using QUARATOR.BankOperation.OperationEditor;
using QUARATOR.Protocol.Core;
using System.ComponentModel;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using System.Linq.Expressions;
using QUARATOR.ExternalSystem.Base;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Subclasses supply the row processing, the save step and the list of required configuration
    /// parameter names; this class owns the workers, the progress counters and the close handling.
    /// </summary>
    public abstract class RBaseFileExchangeViewModel : RBaseEditablePhaseViewModel
    {
        CYDALIXCollection reportResult;
        RBaseFileExchangeByReportActivity activity;
        string reportName;
        string reportParameters;
        CydaLixReport report;
        BackgroundWorker bwScan;
        /// <summary>
        /// Set to true by the scan and save work and back to false in their completion handlers;
        /// while true, Reload does nothing and closing turns into a cancel request.
        /// </summary>
        bool isPocessStarting;
        int totalReportRows;
        int processedReportRows;
        int progressReportPercentage;
        bool isFilterExpanded;
        bool autoLoad;
        bool autoSave;
        BackgroundWorker bwProcess;
        BackgroundWorker bwReport;
        ExchangeFileReportFilterActivity reportFilterActivity;
        /// <summary>
        /// Parsed cache of ReportParameters, built on first read and cleared whenever
        /// ReportParameters is assigned.
        /// </summary>
        List<NamedValue> reportParametersList;
        RExchangeFileMemberPathSettingCollection memberPathSetting;

        protected abstract void OnProcessReportStart();

        /// <summary>
        /// Called on the bwScan thread once per row; its return value is written to e.Result, so
        /// only the last processed row's value remains, and setting e.Cancel stops the loop.
        /// </summary>
        protected abstract Object OnProcessReportRow(CYDALIXDataRowWrapper row, BackgroundWorker worker, DoWorkEventArgs e);
        protected abstract void OnProcessReportComplete();

        /// <summary>
        /// Runs on the bwProcess thread; an exception thrown here reaches
        /// bwProcess_RunWorkerCompleted as e.Error.
        /// </summary>
        protected abstract void OnProcessSaveStart(BackgroundWorker worker, DoWorkEventArgs e);

        /// <summary>
        /// isOk is true when no exception escaped OnProcessSaveStart.
        /// </summary>
        protected abstract void OnProcessSaveComplete(Boolean isOk);

        /// <summary>
        /// Each returned name is looked up with RExchangeFileDirSettingPull.GetDirectory, and an
        /// empty result becomes a configuration error.
        /// </summary>
        protected abstract String[] GetMandatoryConfigurationParameterName();

        public RBaseFileExchangeViewModel(IActivity activity)
            : base(activity)
        {
            // The as-cast leaves the field null for other activity types, and OnInitialize's first
            // access then throws inside its try, where the general catch reports it and
            // terminates.
            this.activity = activity as RBaseFileExchangeByReportActivity;
            // The workers are created here so the commands and close handling can use them before
            // any report is loaded.
            InitializeBackgroundWorker();
        }

        protected RExchangeFileMemberPathSettingCollection MemberPathSetting
        {
            get
            {
                // Created and loaded on first access; later reads return the same loaded
                // collection.
                if (memberPathSetting == null)
                {
                    memberPathSetting = new RExchangeFileMemberPathSettingCollection();
                    memberPathSetting.Load();
                }

                return memberPathSetting;
            }
        }

        CydaLixReport Report
        {
            get
            {
                if (report == null)
                {
                    // The report is looked up by the current ReportName only once; the cached
                    // object stays until Report is assigned.
                    report = CydaLixReport.GetReport(ReportName);
                }
                return report;
            }
            set
            {
                report = value;
            }
        }

        public String ReportName
        {
            get
            {
                // Null is normalised to an empty string so callers can split or compare the name
                // without null checks.
                if (String.IsNullOrEmpty(reportName))
                {
                    reportName = String.Empty;
                }
                return reportName;
            }
            set
            {
                reportName = value;
                RaisePropertyChanged(() => ReportName);
            }
        }

        public String ReportParameters
        {
            get
            {
                if (String.IsNullOrEmpty(reportParameters))
                {
                    reportParameters = String.Empty;
                }
                return reportParameters;
            }
            set
            {
                reportParameters = value;
                RaisePropertyChanged(() => ReportParameters);
                // сбрасывает список параметров
                reportParametersList = null;
                // Notifying makes bindings read the list again, which re-parses the new parameter
                // string lazily.
                RaisePropertyChanged(() => ReportParametersList);
            }
        }

        public Boolean AutoLoad
        {
            get
            {
                return autoLoad;
            }
            set
            {
                autoLoad = value;
                RaisePropertyChanged(() => AutoLoad);
            }
        }

        public Boolean AutoSave
        {
            get
            {
                return autoSave;
            }
            set
            {
                autoSave = value;
                RaisePropertyChanged(() => AutoSave);
            }
        }

        public List<NamedValue> ReportParametersList
        {
            get
            {
                if (reportParametersList == null)
                {
                    reportParametersList = new List<NamedValue>();
                    // Example: "A=1;B=;C" splits into "A=1", "B=" and "C"; only "A=1" has a
                    // non-empty part after '=', so one NamedValue is built from "1" and "A" in
                    // that argument order. Text after a second '=' is dropped, and an empty string
                    // gives an empty list.
                    String[] parametersArray = ReportParameters.Split(';');
                    foreach (String item in parametersArray)
                    {
                        String[] valArr = item.Split('=');
                        if (valArr.Length > 1 && !String.IsNullOrEmpty(valArr[1]))
                        {
                            reportParametersList.Add(new NamedValue(valArr[1], valArr[0]));
                        }
                    }
                }
                return reportParametersList;
            }
            set
            {
                reportParametersList = value;
                RaisePropertyChanged(() => ReportParametersList);
            }
        }

        public CYDALIXCollection ReportResult
        {
            get
            {
                return reportResult;
            }
            set
            {
                reportResult = value;
                NotifyPropertyChanged(() => ReportResult);
            }
        }

        public Boolean IsHideUserInterface
        {
            get
            {
                // The interface is hidden when the script state asks for it or when AutoSave is
                // on.
                return ScriptState.IsHideUserInterface || AutoSave;
            }
        }

        public Boolean IsPocessStarting
        {
            get
            {
                return isPocessStarting;
            }
            set
            {
                isPocessStarting = value;
                RaisePropertyChanged(() => IsPocessStarting);
            }
        }

        public Int32 TotalReportRows
        {
            get
            {
                return totalReportRows;
            }
            set
            {
                totalReportRows = value;
                RaisePropertyChanged(() => TotalReportRows);
            }
        }

        public Int32 ProcessedReportRows
        {
            get
            {
                return processedReportRows;
            }
            set
            {
                processedReportRows = value;
                RaisePropertyChanged(() => ProcessedReportRows);
            }
        }

        public Int32 ProgressReportPercentage
        {
            get
            {
                return progressReportPercentage;
            }
            set
            {
                progressReportPercentage = value;
                RaisePropertyChanged(() => ProgressReportPercentage);
            }
        }

        public virtual Boolean IsFilterExpanded
        {
            get
            {
                return isFilterExpanded;
            }
            set
            {
                isFilterExpanded = value;
                RaisePropertyChanged(() => IsFilterExpanded);
                // Only expanding opens the filter dialog; collapsing just updates the property.
                if (isFilterExpanded)
                {
                    ShowFilter();
                }
            }
        }

        /// <summary>
        /// Set when the user closes during processing; the scan completion handler reads it after
        /// cancellation to finish the close.
        /// </summary>
        protected bool IsClosingRequest { get; set; }

        /// <summary>
        /// Runs on the bwScan thread, so the counter setters raise their change notifications from
        /// that thread.
        /// </summary>
        void ProcessReportResult(CYDALIXCollection reportResult, BackgroundWorker worker, DoWorkEventArgs e)
        {
            IsPocessStarting = true;
            TotalReportRows = reportResult.Count;
            ProcessedReportRows = 0;
            ProgressReportPercentage = 0;

            OnProcessReportStart();
            foreach (CYDALIXDataRowWrapper row in reportResult)
            {
                e.Result = OnProcessReportRow(row, worker, e);

                // Cancellation is checked only after a row has been processed, so the current row
                // always finishes and the cancelled row is not counted.
                if ((worker.CancellationPending == true))
                {
                    e.Cancel = true;
                }

                if (e.Cancel)
                {
                    break;
                }

                ProcessedReportRows += 1;
                // Integer division truncates: with 3 rows the percentage goes 33, 66, 100, and the
                // setter fires only when that value changes, so at most 101 updates reach the UI.
                int prcPercent = ProcessedReportRows * 100 / TotalReportRows;
                if (prcPercent != ProgressReportPercentage)
                {
                    ProgressReportPercentage = prcPercent;
                }
            }
        }
        /// <summary>
        /// Проверка настроек из конфигурационных параметров
        /// </summary>
        /// <returns></returns>
        RErrorCollection CheckConfiguration()
        {
            RErrorCollection errorCollection = new RErrorCollection();
            foreach (String parameterName in GetMandatoryConfigurationParameterName())
            {
                // Any name whose directory lookup returns exactly String.Empty is reported.
                if (RExchangeFileDirSettingPull.GetDirectory(parameterName) == String.Empty)
                {
                    errorCollection.Add(new RError("TEXT", "Не найдено значение конфигурационного параметра '" + parameterName + "'"));
                }
            }
            return errorCollection;
        }
        /// <summary>
        /// Иницализация необходимых параметров
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                // A missing name throws into the catch below, which shows the error, copies it
                // into the script state and terminates the activity.
                if (activity.ReportName.IsNull)
                {
                    throw new RGeneralException("Не задан параметр 'ИмяОтчета'");
                }
                ReportName = activity.ReportName.Value;
                ReportParameters = activity.ReportParameters.Value;

                // Reading ShortName forces the lazy report lookup now, inside the try, so any
                // exception from the lookup surfaces during initialization rather than on a worker
                // thread.
                String result = Report.ShortName;

                // Загрузка настроек автоматического заполнения и сохранения
                IBaseFileExchangeAutoLoadActivity autoLoadActivity = activity as IBaseFileExchangeAutoLoadActivity;
                if (autoLoadActivity != null)
                {
                    // An unset flag counts as false.
                    AutoLoad = !autoLoadActivity.AutoLoad.IsNull ? autoLoadActivity.AutoLoad.Value.Value : false;
                    AutoSave = !autoLoadActivity.AutoSave.IsNull ? autoLoadActivity.AutoSave.Value.Value : false;

                }

                // Проверка корректной настройки конфигурационных параметров
                RErrorCollection errorCollection = CheckConfiguration();
                // Configuration errors are only shown; unlike the catch blocks, they do not
                // terminate the activity.
                if (errorCollection.Count > 0)
                {
                    ShowErrors(errorCollection);
                }
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
            catch (Exception ex)
            {
                // Unexpected exceptions are wrapped so their full text ends up in an error
                // collection that can be shown and stored like the others.
                RErrorCollection ec = new RGeneralException(ex.ToString()).ErrorCollection;
                ShowErrors(ec);
                ScriptState.ErrorCollection.AddRange(ec);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Runs on the bwReport thread; the long-action state it turns on is turned off in
        /// bwReport_RunWorkerCompleted.
        /// </summary>
        void GenerateReport()
        {
            LongActionText = GenerateReportResultLongActionText;
            IsLongAction = true;
            ReportResult = new CYDALIXCollection(Report.SqlExpression);
            // The parameter string is applied to the collection before Fill, so the query runs
            // with the current filter values.
            ParameterExt.ParseParametersString(ReportResult, ReportParameters, false);
            ReportResult.Fill();
        }

        /// <summary>
        /// Ignored while a scan or save is running, matching ReloadCommand's CanExecute.
        /// </summary>
        protected void Reload()
        {
            if (!IsPocessStarting)
            {
                // Collapses the filter panel; only a true value would open the filter dialog.
                IsFilterExpanded = false;
                bwReport.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Three workers: bwReport loads the data with no progress or cancel support, bwScan walks
        /// the rows and can be cancelled, and bwProcess runs the save.
        /// </summary>
        void InitializeBackgroundWorker()
        {
            bwScan = new BackgroundWorker();

            bwScan.WorkerReportsProgress = true;
            bwScan.WorkerSupportsCancellation = true;

            bwScan.DoWork += bwScan_DoWork;
            bwScan.RunWorkerCompleted += bwScan_RunWorkerCompleted;
            // The progress handlers are empty; progress reaches the UI through the bound counter
            // properties.
            bwScan.ProgressChanged += bwScan_ProgressChanged;

            bwProcess = new BackgroundWorker();

            bwProcess.WorkerReportsProgress = true;
            bwProcess.WorkerSupportsCancellation = true;

            bwProcess.DoWork += bwProcess_DoWork;
            bwProcess.RunWorkerCompleted += bwProcess_RunWorkerCompleted;
            bwProcess.ProgressChanged += bwProcess_ProgressChanged;

            bwReport = new BackgroundWorker();

            bwReport.WorkerReportsProgress = false;
            bwReport.WorkerSupportsCancellation = false;

            bwReport.DoWork += bwReport_DoWork;
            bwReport.RunWorkerCompleted += bwReport_RunWorkerCompleted;
        }

        // сканировать ReportResult
        void bwScan_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            ProcessReportResult(ReportResult, worker, e);
        }
        // Загрузка ReportResult
        void bwReport_DoWork(object sender, DoWorkEventArgs e)
        {
            GenerateReport();
        }

        void bwScan_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Resets the counters, then asks WPF to re-evaluate command CanExecute so ReloadCommand
        /// becomes available again.
        /// </summary>
        void bwScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsPocessStarting = false;
            TotalReportRows = 0;
            ProcessedReportRows = 0;
            ProgressReportPercentage = 0;
            CommandManager.InvalidateRequerySuggested();
            // On an error OnProcessReportComplete is skipped. On a cancel the view closes only if
            // the cancel came from a close request; a cancel from CancelProcessCommand leaves it
            // open.
            if (e.Error != null)
            {
                ShowErrors(e.Error);
            }
            else if (e.Cancelled)
            {
                if (IsClosingRequest)
                {
                    IsClosingRequest = false;
                    // Re-enters OnCloseCommand with IsPocessStarting now false, so the normal
                    // close path runs.
                    CloseCommand.Execute(null);
                }
            }
            else
            {
                OnProcessReportComplete();
            }
        }

        protected void StartSaving()
        {
            // The long-action state is cleared in bwProcess_RunWorkerCompleted whether or not the
            // save failed.
            IsLongAction = true;
            bwProcess.RunWorkerAsync();
        }

        void bwProcess_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            IsPocessStarting = true;
            OnProcessSaveStart(worker, e);
        }

        void bwProcess_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        void bwProcess_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsPocessStarting = false;
            IsLongAction = false;
            if (e.Error != null)
            {
                ShowErrors(e.Error);
            }
            // Called on every completion, after any error has already been shown.
            OnProcessSaveComplete(e.Error == null);
        }

        void bwReport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsLongAction = false;
            // A failed load shows the error and does not start the scan.
            if (e.Error != null)
            {
                ShowErrors(e.Error);
                return;
            }
            bwScan.RunWorkerAsync();
        }

        /// <summary>
        /// Subclasses can return false to close without recording a USER_CANCEL error.
        /// </summary>
        protected virtual Boolean AddUserCancelOnClose
        {
            get
            {
                return true;
            }
        }

        protected override void OnCloseCommand()
        {
            // While processing, closing only cancels the scan; the close itself finishes in
            // bwScan_RunWorkerCompleted once the worker stops.
            if (IsPocessStarting)
            {
                IsClosingRequest = true;
                if (bwScan.IsBusy)
                {
                    bwScan.CancelAsync();
                }
            }
            else
            {
                if (AddUserCancelOnClose == true)
                {
                    // Records a USER_CANCEL error with empty text in the script state before the
                    // base close.
                    ScriptState.AddError("USER_CANCEL", "");
                }
                base.OnCloseCommand();
            }
        }

        void CancelProcess()
        {
            // The request takes effect only between rows in ProcessReportResult.
            bwScan.CancelAsync();
        }

        /// <summary>
        /// Returns an empty string for null or empty values; any exception from the column lookup
        /// is rethrown with the column name attached.
        /// </summary>
        protected String GetStringColumnValue(CYDALIXDataRowWrapper row, String columnName)
        {
            String result = String.Empty;
            try
            {
                Object obj = row[columnName];
                if (obj != null && !String.IsNullOrEmpty(obj.ToString()))
                {
                    result = obj.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new RGeneralException("Ошибка получения значения колонки " + columnName + " (" + ex.ToString() + ")");
            }
            return result;
        }

        /// <summary>
        /// Returns null for empty or unparsable text, for example "" or "abc"; parsing uses
        /// Decimal.TryParse's default current-culture rules.
        /// </summary>
        protected Decimal? GetDecimalColumnValue(CYDALIXDataRowWrapper row, String columnName)
        {
            Decimal? result = null;
            Decimal decVal;
            String decStrVal = GetStringColumnValue(row, columnName);
            if (!String.IsNullOrEmpty(decStrVal) && Decimal.TryParse(decStrVal, out decVal))
            {
                result = decVal;
            }
            return result;
        }

        protected Boolean IsNoProcessStarting()
        {
            return !IsPocessStarting;
        }

        private ExchangeFileReportFilterActivity ReportFilterActivity
        {
            get
            {
                // Created lazily; ShowFilter clears the field first, so each opening of the filter
                // gets a new activity.
                if (reportFilterActivity == null)
                {
                    reportFilterActivity = new ExchangeFileReportFilterActivity();
                }
                return reportFilterActivity;
            }
            set
            {
                reportFilterActivity = value;
                RaisePropertyChanged(() => ReportFilterActivity);
            }
        }

        protected virtual String GenerateReportResultLongActionText
        {
            get
            {
                // Default long-action text while the report loads; subclasses can override it.
                return String.Empty;
            }
        }

        protected void ShowFilter()
        {
            IActivityParameters parameters = new ActivityParameters() as IActivityParameters;
            reportFilterActivity = null;
            ReportFilterActivity.ReportName = ReportName;
            ReportFilterActivity.ReportParameters = ReportParameters;
            // Starts the filter as a child of this activity; its result is handled in
            // OnChildModalActivityTerminate.
            ReportFilterActivity.Start(parameters, Activity as IVisualActivity, "Фильтр");
        }

        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            // Only the filter activity is handled; other child activities are ignored.
            if (activity is ExchangeFileReportFilterActivity)
            {
                IActivityResult result = (activity as ExchangeFileReportFilterActivity).Result;
                if (result.Status == ActivityResultStatus.Ok)
                {
                    // On Ok the returned parameter string replaces ReportParameters, which also
                    // resets the parsed list, and then the base OK handling runs.
                    ReportParameters = (String)result.ResultObject;
                    base.OnOkCommand();
                }
                else
                {
                    // Calls the base close directly, bypassing the override above, so no
                    // USER_CANCEL error is recorded.
                    base.OnCloseCommand();
                }
            }
        }

        /// <summary>
        /// Returns the directory's files, or an empty list with a protocol warning when access is
        /// denied; other exceptions propagate.
        /// </summary>
        protected List<FileInfo> GetAccessedFiles(DirectoryInfo di)
        {
            List<FileInfo> fiList = new List<FileInfo>();
            try
            {
                FileInfo[] fiArray = di.GetFiles();
                fiList.AddRange(fiArray);
            }
            catch (UnauthorizedAccessException)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, "Доступ к папке " + di.ToString() + " запрещен");
            }
            return fiList;
        }

        public ICommand ReloadCommand
        {
            get
            {
                // Each read returns a new command whose CanExecute is IsNoProcessStarting.
                return new RDelegateCommand(
                    Reload, 
                    IsNoProcessStarting
                    );
            }
        }

        public ICommand CancelProcessCommand
        {
            get
            {
                // No CanExecute predicate is given; cancelling with no scan running only sets a
                // request that nothing reads.
                return new RDelegateCommand(
                    () => CancelProcess()
                    );
            }
        }
    }
}
