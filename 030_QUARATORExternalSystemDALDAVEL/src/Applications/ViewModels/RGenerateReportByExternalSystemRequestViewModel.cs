/*
 * Calls a database request procedure for an external system, then builds a report from the
 * resulting parameters and lets the user pick one of its rows. OnInitialize checks the activity's
 * settings and normalizes the report parameter string, adding the OPID when the report expects it
 * and it is unset. When AutoLoad is on, it also starts a request after 500 ms. Each request runs
 * on a BackgroundWorker: doFind calls the request procedure in a transaction and may replace
 * ReportParameters. On success, FillResult is marshalled to the UI thread to rebuild and fill the
 * report context and then call the optional clear procedure. In ChoiceMode, OK stores the selected
 * row's RESULT column as a new large string object and hands its ID to the activity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.ReportGeneration;
using Timer=System.Timers.Timer;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RGenerateReportByExternalSystemRequestViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Typed activity supplying the settings read in OnInitialize, the refresh filter used in
        /// OnEvent and the ResultValueID written by setResult.
        /// </summary>
        private RGenerateReportByExternalSystemRequestActivity phaseActivity;

        /// <summary>
        /// Создает экземпляр класса RGenerateReportByExternalSystemRequestViewModel
        /// </summary>
        /// <param name="activity">activity типа <see cref="RGenerateReportByExternalSystemRequestActivity"/></param>
        public RGenerateReportByExternalSystemRequestViewModel(IActivity activity)
            : base(activity)
        {
            phaseActivity = activity as RGenerateReportByExternalSystemRequestActivity;
        }

        #endregion

        #region Public members

        #region ==================== Properties ======================

        private string reportName;
        private string reportParameters;
        private CydaLixReport report;
        private List<NamedValue> reportParametersList;
        private bool autoLoad;
        private string externalSystemName;
        private bool choiceMode;
        private string pPLSQLProcedureName;
        private string pPLSQLClearProcedureName;
        /// <summary>
        /// Runs doFind off the UI thread; created by InitializeBackgroundWorker during
        /// OnInitialize.
        /// </summary>
        private BackgroundWorker bwRequest;
        /// <summary>
        /// Built lazily by the ReportContext getter and reset by FillResult to force a rebuild.
        /// </summary>
        private RReportContext reportContext;
        /// <summary>
        /// Row picked by the user; setResult saves its RESULT column.
        /// </summary>
        private CYDALIXDataRowWrapper selectedReportResult;
        private bool isRequestProcessComplete;
        /// <summary>
        /// True from Find until the worker completes; it disables the Find command, closing and
        /// event-driven refreshes while a request runs.
        /// </summary>
        private bool doRequestFlag = false;

        /// <summary>
        /// Whole-string match of one or more letters, digits, underscores or the characters $ # . @
        /// and double quote. Names with spaces, semicolons, single quotes or parentheses fail it,
        /// and procedure names reach the PL/SQL text only after passing it.
        /// </summary>
        private static readonly Regex ProcedureNamePattern = new Regex(@"^[\w$#.@""]+$");

        /// <summary>
        /// Loaded by ReportName on first read and cached. ReportName must therefore be set before
        /// the first read; later changes to it do not reload the report.
        /// </summary>
        private CydaLixReport Report
        {
            get
            {
                if (report == null)
                {
                    report = CydaLixReport.GetReport(ReportName);
                }
                return report;
            }
            set
            {
                report = value;
            }
        }

        public string ReportName 
        {
            // A null name is replaced by an empty string, so readers never get null.
            get
            {
                if (string.IsNullOrEmpty(reportName))
                {
                    reportName = string.Empty;
                }
                return reportName;
            }
            set
            {
                reportName = value;
                RaisePropertyChanged(() => ReportName);
            }
        }

        public string ReportParameters
        {
            get
            {
                if (string.IsNullOrEmpty(reportParameters))
                {
                    reportParameters = string.Empty;
                }
                return reportParameters;
            }
            set
            {
                reportParameters = value;
                RaisePropertyChanged(() => ReportParameters);
                // Dropping the parsed list makes ReportParametersList reparse the new string on
                // its next read.
                reportParametersList = null;
                RaisePropertyChanged(() => ReportParametersList);
            }
        }

        /// <summary>
        /// Признак автоматической загрузки и разбора результата отчета. По умолчанию - false. Если установлся в значение true
        /// , то формирование окна запрашиваемых параметров не происходит, автоматически формируется отчет, затем автоматически
        /// происходит его разбор
        /// </summary>
        public bool AutoLoad 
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

        public string ExternalSystemName
        {
            get
            {
                if (string.IsNullOrEmpty(externalSystemName))
                {
                    externalSystemName = string.Empty;
                }
                return externalSystemName;
            }
            set
            {
                externalSystemName = value;
                RaisePropertyChanged(() => ExternalSystemName);
            }
        }

        public bool ChoiceMode
        {
            get
            {
                return choiceMode;
            }
            set
            {
                choiceMode = value;
                RaisePropertyChanged(() => ChoiceMode);
            }
        }


        /// <summary>
        /// Список параметров отчета в виде системных переменных вида {{Name=Value}}
        /// </summary>
        public List<NamedValue> ReportParametersList
        {
            get
            {
                // Parsed lazily: the string is split on ';', then each entry on '='. Example:
                // "A=1;B=;C" yields one NamedValue built from "1" (first argument) and "A"; "B="
                // is skipped for its empty value and "C" for lacking '='. Text after a second '='
                // is dropped.
                if (reportParametersList == null)
                {
                    reportParametersList = new List<NamedValue>();
                    string[] parameters = ReportParameters.Split(';');
                    foreach (string s in parameters)
                    {
                        string[] parameter = s.Split('=');
                        if (parameter.Length > 1 && !string.IsNullOrEmpty(parameter[1]))
                        {
                            reportParametersList.Add(new NamedValue(parameter[1], parameter[0]));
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

        /// <summary>
        /// Имя процедуры, которая формирует запрос. Параметры процедуры
        /// 1) (InOut) Параметры отчета в виде строки System.String
        /// 2) ЭД - EMID
        /// 3) OPID - число
        /// 4) Имя внешней системы - строка
        /// 5) (Out) Текст ошибки
        /// 6) (Out) Параметры ошибки
        /// </summary>
        public string PLSQLProcedureName 
        {
            get
            {
                return pPLSQLProcedureName;
            }
            set
            {
                pPLSQLProcedureName = value;
                RaisePropertyChanged(() => PLSQLProcedureName);
            }
        }


        /// <summary>
        /// Имя процедуры, которая очищает результат выполнения заранее сформированного запроса.
        /// Параметры процедуры:
        /// 1) OPID
        /// 2) Параметры
        /// </summary>
        public string PLSQLClearProcedureName
        {
            get
            {
                return pPLSQLClearProcedureName;
            }
            set
            {
                pPLSQLClearProcedureName = value;
                RaisePropertyChanged(() => PLSQLClearProcedureName);
            }
        }


        /// <summary>
        /// Runs on the UI thread. Nulling the field makes the ReportContext getter build a fresh
        /// context with the cached report and the current ReportParameters, which doFind may have
        /// just replaced.
        /// </summary>
        private void FillResult()
        {
            reportContext = null;
            if (this.ReportContext != null)
            {
                reportContext.ParametersString = ReportParameters;
                ReportContext.FillCollection();
                // The clear procedure runs only after the collection is filled, so the report
                // reads the request's results before they are cleared.
                ClearRequestResult();
            }
        }

        delegate void FillResultDelegate();

        public bool IsRequestProcessComplete { get { return isRequestProcessComplete; }
            set
            {
                isRequestProcessComplete = value;
                RaisePropertyChanged(() => IsRequestProcessComplete);
                // The setter may run off the UI thread, for example when Find was started by the
                // AutoLoad timer. So setting true runs FillResult through a blocking
                // Dispatcher.Invoke, while setting false empties the current rows and the
                // selection before a new request.
                if (isRequestProcessComplete)
                {
                    FillResultDelegate fillDelegate = FillResult;
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, fillDelegate);
                }
                else
                {
                    ReportContext.SqlCollection.Clear();
                    SelectedReportResult = null;
                }
                // Announced in both branches so bindings pick up the rebuilt or emptied context.
                RaisePropertyChanged(() => ReportContext);
            }
        }


        /// <summary>
        /// реализация свойства ReportContext
        /// </summary>
        public RReportContext ReportContext
        {
            get 
            {
                // Created on demand from the cached report and the current parameter string.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.Report = this.Report;
                    reportContext.ParametersString = ReportParameters;
                }
                return reportContext; 
            }
        }

        public CYDALIXDataRowWrapper SelectedReportResult
        {
            get
            {
                return selectedReportResult;
            }
            set
            {
                selectedReportResult = value;
                RaisePropertyChanged(() => SelectedReportResult);
            }
        }


        #endregion Properties

        #region ==================== Methods ======================

        /// <summary>
        /// Обработка события сообщения шины
        /// </summary>
        /// <param name="e">событие</param>
        protected override void OnEvent(IEvent e)
        {
            // Refresh applies only when the activity names both an object type and an object ID;
            // the event must match the type and reference that ID.
            if (!phaseActivity.ObjectTypeIDForRefresh.IsNull && !phaseActivity.ObjectIDForRefresh.IsNull)
            {
                bool isDataUpdated = false;
                if (e.ObjectTypeID == phaseActivity.ObjectTypeIDForRefresh.Value)
                {
                    IList<IBDObjectReference> ebeList = e.GetObjectReferences();
                    foreach (IBDObjectReference iref in ebeList)
                    {
                        if (iref.ID == phaseActivity.ObjectIDForRefresh.Value)
                        {
                            isDataUpdated = true;
                            break;
                        }
                    }
                }
                if (isDataUpdated)
                {
                    // An event never starts a second request while one is running.
                    if (this.CanFind() && !doRequestFlag)
                    this.Find();
                }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // A missing report name or request procedure goes to the catch blocks below, which
                // show the error, copy it to ScriptState and terminate the activity.
                if (phaseActivity.ReportName.IsNull)
                {
                    throw new RGeneralException("Не задан параметр 'ИмяОтчета'");
                }
                if (phaseActivity.PLSQLProcedureName.IsNull)
                {
                    throw new RGeneralException("Не задан параметр 'ПроцедураДляФормированияЗапросов'");
                }
                // The clear procedure is optional; an empty name makes ClearRequestResult do
                // nothing.
                PLSQLClearProcedureName = phaseActivity.PLSQLClearProcedureName.IsNull ? string.Empty : phaseActivity.PLSQLClearProcedureName.Value;
            
                ReportName = phaseActivity.ReportName.Value;
                ReportParameters = phaseActivity.ReportParameters.Value;
                CYDALIXCollection sqlCollection = new CYDALIXCollection(Report);
                CydaLixParameterCollection parameterCollection = sqlCollection.Parameters;
                if (!string.IsNullOrEmpty(ReportParameters))
                {
                    // Round-trips the string through the report's parameter collection. The stored
                    // string is rebuilt from the parsed values, and the collection keeps them for
                    // the OPID check below.
                    ParameterExt.ParseParametersString(parameterCollection, ReportParameters);
                    ReportParameters = ParameterExt.GetParametersString(parameterCollection);
                }
                // Collapses "^ R" into "^R", the form used by the OPID entry added below.
                ReportParameters = ReportParameters.Replace("^ R", "^R");
                CydaLixParameter par = parameterCollection.Where(p => p.Name.Equals("OPID", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                // OPID is appended only if the report declares an OPID parameter (any letter case)
                // that the string left without a value. Example: "A^R=1" with OPID 42 becomes
                // "A^R=1;OPID^R=42"; an empty string becomes "OPID^R=42".
                if (par != null && par.Value == null)
                {
                    if (!string.IsNullOrEmpty(ReportParameters))
                    {
                        ReportParameters += ";";
                    }
                    ReportParameters += "OPID^R=" + ScriptState.OPID.ToString();
                }

                string shortName = Report.ShortName;

                AutoLoad = !phaseActivity.IsAutoLoad.IsNull ? phaseActivity.IsAutoLoad.Value.Value : false;
                ChoiceMode = !phaseActivity.IsChoiceMode.IsNull ? phaseActivity.IsChoiceMode.Value.Value : false;
                ExternalSystemName = !phaseActivity.ExternalSystemName.IsNull ? phaseActivity.ExternalSystemName.Value : string.Empty;
                PLSQLProcedureName = phaseActivity.PLSQLProcedureName.Value;

                // The worker must exist before any Find call, including the one from the AutoLoad
                // timer.
                InitializeBackgroundWorker();
                if (AutoLoad)
                {
                    // One-shot timer (AutoReset false) that fires once 500 ms after
                    // initialization; its Elapsed handler runs on a thread-pool thread.
                    Timer aTimer = new Timer(500);
                    aTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
                    aTimer.AutoReset = false;
                    aTimer.Enabled = true;
                }
            }
            catch (RGeneralException e)
            {
                ShowErrors(e.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
            catch (Exception e)
            {
                // Unexpected exceptions are wrapped with their full text so they take the same
                // error path as RGeneralException.
                RErrorCollection errors = new RGeneralException(e.ToString()).ErrorCollection;
                ShowErrors(errors);
                ScriptState.ErrorCollection.AddRange(errors);
                Activity.Terminate();
            }
        }

        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            Find();
        }
        /// <summary>
        /// Clears the previous result, sets the busy flag and starts the worker. RunWorkerAsync
        /// throws if the worker is still busy, which is why CanFind and OnEvent test the flag
        /// first.
        /// </summary>
        private void Find()
        {
            IsRequestProcessComplete = false;
            doRequestFlag = true;
            bwRequest.RunWorkerAsync();
        }

        private bool CanFind()
        {
            return !doRequestFlag;
        }

        private void doFind()
        {
            // A provider is taken from the pool for each request and locked for the whole
            // transaction.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        string resultParameterString;
                        // The request procedure may rewrite the parameter string; a non-empty
                        // result replaces ReportParameters, which FillResult then uses for the
                        // report.
                        SendRequest(provider, out resultParameterString);
                        if (!string.IsNullOrEmpty(resultParameterString))
                        {
                            ReportParameters = resultParameterString;
                        }
                        provider.Commit();
                    }
                    catch (RGeneralException e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        // After rollback the error is rethrown as RGeneralException, so the worker
                        // reports it through RunWorkerCompleted's Error.
                        throw new RGeneralException(e.ErrorCollection);
                    }
                    catch (Exception e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(new RErrorCollection(e));
                    }
                }
            }
        }

        /// <summary>
        /// Очищает результат выполнения запроса (если до этого был отправлен такой запрос)
        /// </summary>
        private void ClearRequestResult()
        {
            // No-op when no clear procedure is configured.
            if (!string.IsNullOrEmpty(PLSQLClearProcedureName))
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(ScriptState);
                            ClearRequestResult(provider);
                            provider.Commit();
                        }
                        catch (RGeneralException e)
                        {
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }
                            // Failures are shown but not rethrown, so the already-filled report
                            // stays in place.
                            ShowErrors(e);
                        }
                        catch (Exception e)
                        {
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }
                            ShowErrors(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws on null or on any name outside ProcedureNamePattern, before the name is placed
        /// into PL/SQL text.
        /// </summary>
        private static void CheckProcedureName(string procedureName)
        {
            if (procedureName == null || !ProcedureNamePattern.IsMatch(procedureName))
            {
                throw new RGeneralException("Недопустимое имя процедуры");
            }
        }

        private void SendRequest(IRSaveProvider provider, out string resultParameterString)
        {
            resultParameterString = string.Empty;
            string errorMessage = string.Empty;
            string errorParameters = string.Empty;
            CheckProcedureName(PLSQLProcedureName);
            // Only the procedure name is concatenated; all values travel as bind parameters.
            // Argument order: parameter string, EMID, OPID, external system name, error text,
            // error parameters.
            string plsql = "BEGIN " + PLSQLProcedureName + "(:p_sParameters, :p_nEMID, :p_nOPID, :p_sSYSN, :p_sError, :p_sErrorParameters); END;";
            RSavedParamCollection sqlParams = new RSavedParamCollection();
            // Output buffers of up to 1000 characters of error text and 2000 of error parameters,
            // initialized to empty.
            RSavedParam errorMessageParam = new RSavedParam("p_sError", DbParameterType.String, 1000, ParameterDirection.Output);
            errorMessageParam.Value = string.Empty;
            RSavedParam errorParametersParam = new RSavedParam("p_sErrorParameters", DbParameterType.String, 2000, ParameterDirection.Output);
            errorParametersParam.Value = string.Empty;
                // In/out value of up to 2000 characters: sent as the current ReportParameters and
                // read back as the procedure's rewritten string.
                RSavedParam parametersParam = new RSavedParam("p_sParameters", DbParameterType.String, 2000, ParameterDirection.InputOutput);
                parametersParam.Value = ReportParameters;
                sqlParams.Add(errorMessageParam);
                sqlParams.Add(errorParametersParam);
                sqlParams.Add(parametersParam);
            sqlParams.Add(new RSavedParam("p_nEMID", DbParameterType.Number, ScriptState.EMID));
            sqlParams.Add(new RSavedParam("p_nOPID", DbParameterType.Number, ScriptState.OPID));
            sqlParams.Add(new RSavedParam("p_sSYSN", DbParameterType.String, ExternalSystemName));
            provider.ExecuteDml(plsql, sqlParams);
            errorMessage = Convert.ToString(errorMessageParam.Value);
            // Any non-blank error text becomes an RGeneralException carrying the text and its
            // parameters, which makes doFind roll back.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                errorParameters = Convert.ToString(errorParametersParam.Value);
                throw new RGeneralException(new RErrorCollection(errorMessage, errorParameters));
            }
            resultParameterString = Convert.ToString(parametersParam.Value);
        }

        private void ClearRequestResult(IRSaveProvider provider)
        {
            string errorMessage = string.Empty;
            string errorParameters = string.Empty;
            CheckProcedureName(PLSQLClearProcedureName);
            // Receives the OPID and the current ReportParameters, the string the request procedure
            // may have rewritten.
            string plsql = "BEGIN " + PLSQLClearProcedureName + "(:p_nOPID, :p_sParameters); END;";
            RSavedParamCollection sqlParams = new RSavedParamCollection();
            sqlParams.Add(new RSavedParam("p_nOPID", DbParameterType.Number, ScriptState.OPID));
            sqlParams.Add(new RSavedParam("p_sParameters", DbParameterType.String, ReportParameters));
            provider.ExecuteDml(plsql, sqlParams);
        }

        private void InitializeBackgroundWorker()
        {
            bwRequest = new BackgroundWorker();
            bwRequest.WorkerReportsProgress = true;
            bwRequest.WorkerSupportsCancellation = true;
            bwRequest.DoWork += new DoWorkEventHandler(bwRequest_DoWork);
            bwRequest.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwRequest_RunWorkerCompleted);
        }

        private void bwRequest_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread and sets the busy indicator shown during the request.
            LongActionText = "Отправка запроса";
            IsLongAction = true;

            doFind();
        }

        private void bwRequest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork whether it failed or not. The busy flag and indicator are always
            // cleared; then either the error is shown or IsRequestProcessComplete triggers
            // FillResult.
            doRequestFlag = false;
            IsLongAction = false;
            if (e.Error != null)
            {
                ShowErrors(e.Error);
            }
            else
            {
                IsRequestProcessComplete = true;
            }
        }



        /// <summary>
        /// Метод, вычисляющий возможность нажатия кнопки "Ок".
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK needs a selected report row in every mode, though only ChoiceMode stores it.
            return base.OnCanOkCommand() && SelectedReportResult != null;
        }


        /// <summary>
        /// Метод-обработчик события активации кнопки "Закрыть" ("Отмена").
        /// </summary>
        protected override void OnCloseCommand()
        {
            ErrorCollection.Clear();
            // Only in ChoiceMode does cancelling record USER_CANCEL in ScriptState; otherwise the
            // phase closes with no error.
            if (ChoiceMode)
                  ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        /// <summary>
        /// Метод, вычисляющий возможность нажатия кнопки "Закрыть" ("Отмена").
        /// </summary>
        /// <returns>Значение <see langword="true"/>, если кнопка доступна, в противном случае - <see langword="false"/>.</returns>
        protected override bool OnCanCloseCommand()
        {
            // Closing is disabled while a request is running.
            return (!doRequestFlag) && base.OnCanCloseCommand();
        }

        private bool setResult()
        {
            bool result = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(ScriptState);
                        // The selected row must carry a non-empty RESULT column; otherwise the
                        // transaction is rolled back and the error shown.
                        string resultValueString = Convert.ToString(this.SelectedReportResult["RESULT"]);
                        if (string.IsNullOrEmpty(resultValueString))
                        {
                            throw new RGeneralException("TEXT", "Колонка отчета RESULT либо не объявлена, либо содержит пустое значение");
                        }
                        RLargeStringObject resultValue = new RLargeStringObject();
                        resultValue.New = true;
                        resultValue.Value = resultValueString;
                        resultValue.Save(provider);
                        provider.Commit();
                        result = true;
                        // ResultValueID is set only after the commit, pointing the activity at the
                        // saved large string object.
                        this.phaseActivity.ResultValueID.Value = resultValue.ID;
                    }
                    catch (RGeneralException e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        ShowErrors(e);
                    }
                    catch (Exception e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        ShowErrors(e);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Метод-обработчик события активации кнопки "Ок".
        /// </summary>
        protected override void OnOkCommand()
        {
            bool success = true;
            // Outside ChoiceMode OK continues without storing anything.
            if (this.ChoiceMode)
            {
                success = setResult();
            }
            if (success)
            {
                base.OnOkCommand();
            }
        }

        #endregion Methods

        #region Commands ==================== Commands ======================

        public ICommand FindCommand
        {
            get
            {
                // A new command object on each read; its availability follows CanFind, so it is
                // unavailable while a request runs.
                return new RDelegateCommand(Find, CanFind);
            }
        }



        #endregion Commands

        #endregion Public members


    }

}
