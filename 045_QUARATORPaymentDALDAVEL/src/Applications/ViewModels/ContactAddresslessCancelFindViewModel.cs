/*
 * Drives a search phase in which the user runs a background database search, views its rows
 * through a report, and picks one row to continue. Find starts a BackgroundWorker whose DoWork
 * runs the find service in a transaction. On success, completion sets IsRequestProcessComplete,
 * which sends FillResult to the UI dispatcher to rebuild the report context, fill its rows and
 * then run the clear service. A set of extra template-based parameters is loaded from the
 * database, and a change handler keeps at most one of them marked as used; the used one, if any,
 * is passed to the find service. Confirming OK copies the selected row's ID and TRN into the
 * activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.ReportGeneration;
using QUARATOR.Business.Payment;

using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using LANVOVO.Payment.DALDAVEL.Service;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class ContactAddresslessCancelFindViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Created on the first read of ExtendParameters. Unsigned_ParameterValue_PropertyChanged
        /// reads this field directly, so it does nothing if the collection was never built.
        /// </summary>
        private RFindContactAddresslessExtendParameterCollection extendParameters;
        private ContactAddresslessCancelFindActivity phaseActivity;

        public ContactAddresslessCancelFindViewModel(IActivity activity) : base(activity)
        {
            // phaseActivity supplies the report name during initialization and receives the chosen
            // ID and TRN on OK.
            phaseActivity = activity as ContactAddresslessCancelFindActivity;
        }

        public RFindContactAddresslessExtendParameterCollection ExtendParameters
        {
            get
            {
                // Building the collection queries the template list and loads each template, so
                // the first read touches the database. Each item then gets the handler that keeps
                // only one parameter in use.
                if (extendParameters == null)
                {
                    extendParameters = new RFindContactAddresslessExtendParameterCollection();
                    foreach (RFindContactAddresslessExtendParameter parameter in this.extendParameters)
                    {
                        parameter.PropertyChanged += ParameterValue_PropertyChanged;
                    }
                }
                return extendParameters;
            }
        }

        #region Report

        private CydaLixReport report;
        private string reportName;
        private string reportParameters;
        private CYDALIXCollection reportResult;
        private RReportContext reportContext;
        private CYDALIXDataRowWrapper selectedReportResult;
        /// <summary>
        /// Loaded by name through CydaLixReport.GetReport on the first read, so ReportName must be
        /// set first; OnInitialize does this before reading it.
        /// </summary>
        private CydaLixReport Report
        {
            get
            {
                if (report == null)
                {
                    report = CydaLixReport.GetReport(this.ReportName);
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
            get
            {
                // Null is turned into the empty string, so readers never get null;
                // ReportParameters does the same.
                if (string.IsNullOrEmpty(reportName))
                {
                    reportName = string.Empty;
                }
                return reportName;
            }
            set
            {
                reportName = value;
                this.RaisePropertyChanged(() => this.ReportName);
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
                this.RaisePropertyChanged(() => this.ReportParameters);
            }
        }
        public RReportContext ReportContext
        {
            get
            {
                // Built from the current Report and ReportParameters and then reused. FillResult
                // clears the backing field so that each search gets a fresh context.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.Report = this.Report;
                    reportContext.ParametersString = this.ReportParameters;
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
                this.RaisePropertyChanged(() => this.SelectedReportResult);
            }
        }
        /// <summary>
        /// Runs on the UI thread through the dispatcher. Nulling the field makes the getter build a
        /// new context. Parameters are then reassigned, rows are filled, and the clear service runs
        /// last.
        /// </summary>
        private void FillResult()
        {
            this.reportContext = null;
            if (ReportContext != null)
            {
                this.reportContext.ParametersString = this.ReportParameters;
                this.ReportContext.FillCollection();
                // Runs after FillCollection, so the rows are read before the clear service
                // executes.
                ClearRequestResult();
            }
        }
        #endregion

        #region очистка результатов выполнения запроса
        /// <summary>
        /// Runs the clear service in its own transaction. On failure it rolls back if a transaction
        /// is still open and shows the error instead of rethrowing, so FillResult still returns
        /// normally.
        /// </summary>
        private void ClearRequestResult()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Serializes this transaction with any other code that locks the same pooled
                // provider instance.
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);
                        RClearFindResultContactAddresslessCancelRemittanceService service = new RClearFindResultContactAddresslessCancelRemittanceService();
                        service.Execute(provider);
                        provider.Commit();
                    }
                    catch (RGeneralException exc)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        this.ShowErrors(exc);
                    }
                    catch (Exception exc)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        this.ShowErrors(exc);
                    }
                }
            }
        }
        #endregion

        #region Фоновый процесс запросов

        public bool IsRequestProcessComplete
        {
            get
            {
                return isRequestProcessComplete;
            }
            // Two callers set this value. RunWorkerCompleted sets true after a successful search,
            // which dispatches FillResult. Find sets false before a new search, which empties the
            // current rows and the selection. In both cases a ReportContext change is raised so
            // that bound views refresh.
            set
            {
                isRequestProcessComplete = value;
                this.RaisePropertyChanged(() => this.IsRequestProcessComplete);
                if (isRequestProcessComplete)
                {
                    FillResultDelegate fillResult = new FillResultDelegate(FillResult);
                    // Dispatcher.Invoke blocks until FillResult has finished on the UI thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, fillResult as Delegate);
                }
                else
                {
                    this.ReportContext.SqlCollection.Clear();
                    this.SelectedReportResult = null;
                }
                this.RaisePropertyChanged(() => this.ReportContext);
            }
        }
        delegate void FillResultDelegate();
        private BackgroundWorker bwRequest;
        private bool isRequestProcessComplete = false;
        /// <summary>
        /// Stays true from Find until RunWorkerCompleted, so a second Find during a running search
        /// is ignored.
        /// </summary>
        private bool doRequestFlag = false;

        #endregion

        /// <summary>
        /// ReportName from the activity is required. Any failure here shows the errors, adds them
        /// to the script state and terminates the activity.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                if (this.phaseActivity.ReportName.IsNull)
                {
                    throw new RGeneralException("Не задан параметр 'ИмяОтчета'");
                }
                this.ReportName = this.phaseActivity.ReportName.Value;
                //Отчет для выборки
                string reportShortName = this.Report.ShortName;

                InitializeBackgroundWorker();
            }
            catch (RGeneralException exc)
            {
                this.ShowErrors(exc.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                this.Activity.Terminate();
            }
            catch (Exception exc)
            {
                // Other exceptions are wrapped to obtain an RErrorCollection that holds the full
                // exception text.
                RErrorCollection errors = new RGeneralException(exc.ToString()).ErrorCollection;
                this.ShowErrors(errors);
                this.ScriptState.ErrorCollection.AddRange(errors);
                this.Activity.Terminate();
            }
        }

        /// <summary>
        /// When a parameter becomes used, every other one is set unused, so at most one is used at
        /// a time. For example, if A is used and the user marks B, A is cleared. Clearing A
        /// re-enters this handler, but it stops at the IsUsed check, so nothing cascades.
        /// </summary>
        private void ParameterValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsUsed")
            {
                RFindContactAddresslessExtendParameter changedParam = sender as RFindContactAddresslessExtendParameter;
                if (changedParam != null && changedParam.IsUsed)
                {
                    foreach (RFindContactAddresslessExtendParameter parameter in this.extendParameters)
                    {
                        if (parameter != changedParam)
                        {
                            parameter.IsUsed = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Detaches the handler from every item, so the items no longer hold a reference to this
        /// view model through the event.
        /// </summary>
        private void Unsigned_ParameterValue_PropertyChanged()
        {
            if (extendParameters != null)
            {
                foreach (RFindContactAddresslessExtendParameter parameter in this.extendParameters)
                {
                    parameter.PropertyChanged -= ParameterValue_PropertyChanged;
                }
            }
        }

        protected override void OnClose()
        {
            Unsigned_ParameterValue_PropertyChanged();
            base.OnClose();
        }

        /// <summary>
        /// Clears the previous result before starting the worker. The flag is set before
        /// RunWorkerAsync, so a repeated command returns early.
        /// </summary>
        private void Find()
        {
            if (this.doRequestFlag)
            {
                return;
            }
            this.IsRequestProcessComplete = false;
            this.doRequestFlag = true;
            this.bwRequest.RunWorkerAsync();
        }

        #region Background process worker
        private void InitializeBackgroundWorker()
        {
            this.bwRequest = new BackgroundWorker();
            this.bwRequest.WorkerReportsProgress = true;
            this.bwRequest.WorkerSupportsCancellation = true;
            this.bwRequest.DoWork += new DoWorkEventHandler(bwRequest_DoWork);
            this.bwRequest.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwRequest_RunWorkerCompleted);
        }

        /// <summary>
        /// Runs on a worker thread. Exceptions from doFind are not caught here, so BackgroundWorker
        /// passes them to RunWorkerCompleted in e.Error.
        /// </summary>
        private void bwRequest_DoWork(object sender, DoWorkEventArgs e)
        {
            this.LongActionText = "Отправка запроса";
            this.IsLongAction = true;
            doFind();
        }

        /// <summary>
        /// Always clears the busy flag and the long-action state first. On error it shows the error
        /// and leaves IsRequestProcessComplete false, so no result is filled.
        /// </summary>
        private void bwRequest_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.doRequestFlag = false;
            this.IsLongAction = false;
            if (e.Error != null)
            {
                this.ShowErrors(e.Error);
                return;
            }
            this.IsRequestProcessComplete = true;
        }
        #endregion

        /// <summary>
        /// Runs SendRequest in one transaction. Any failure is rolled back if the transaction is
        /// still active and rethrown as RGeneralException, so the worker sees only that type.
        /// </summary>
        private void doFind()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);
                        SendRequest(provider);
                        provider.Commit();
                    }
                    catch (RGeneralException e)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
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
        /// Passes the report parameter string and the first used extend parameter, or null if none
        /// is used, to the find service. A non-empty Errors output becomes an exception, which
        /// makes doFind roll back.
        /// </summary>
        private void SendRequest(IRSaveProvider provider)
        {
            RFindContactAddresslessCancelRemittanceService service = new RFindContactAddresslessCancelRemittanceService(this.ScriptState, ReportParameters, ExtendParameters.Where(p => p.IsUsed).FirstOrDefault());
            service.Execute(provider);
            if (!string.IsNullOrEmpty(service.Errors))
            {
                throw new RGeneralException(service.Errors, service.ErrorParameters);
            }
        }

        #region Выбор результата поиска и завершение процесса

        /// <summary>
        /// OK stays disabled until a row is selected, and OnOkCommand relies on this when it reads
        /// the row.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && this.SelectedReportResult != null;
        }
        /// <summary>
        /// Only a Yes answer copies the row's ID and TRN into the activity and completes the phase;
        /// No leaves the phase open.
        /// </summary>
        protected override void OnOkCommand()
        {
            if(System.Windows.MessageBox.Show("Продолжить процесс возврата выбранного безадресного перевода?", "Внимание", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                decimal? id = Convert.ToDecimal(this.SelectedReportResult["ID"]);
                string trn = Convert.ToString(this.SelectedReportResult["TRN"]);
                this.phaseActivity.ID.Value = id;
                this.phaseActivity.TRN.Value = trn;
                base.OnOkCommand();
            }
        }
        /// <summary>
        /// Clears earlier view-model errors and records USER_CANCEL in the script state, which
        /// marks the close as a user cancellation.
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ErrorCollection.Clear();
            this.ScriptState.AddError("USER_CANCEL", "");
            base.OnCloseCommand();
        }

        #endregion

        #region User commands

        #region FindCommand
        public System.Windows.Input.ICommand FindCommand
        {
            get
            {
                // Each read of FindCommand returns a new command instance that calls Find.
                return new RDelegateCommand(() =>
                {
                    this.Find();
                    return;
                });
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Holds one payment template loaded by ID, a provider parameter set tied to it, and the used
    /// flag that the view model watches.
    /// </summary>
    public class RFindContactAddresslessExtendParameter : RBaseObject
    {
        private bool isUsed;
        private RBaseProviderLegalPayment parameters;
        private RTypicalLegalPaymentTemplate template;

        /// <summary>
        /// Creates the template from its ID and calls Load on it at once, then attaches it to the
        /// lazily created Parameters.
        /// </summary>
        public RFindContactAddresslessExtendParameter(decimal templateID)
        {
            this.Template = new RTypicalLegalPaymentTemplate(templateID);
            this.Template.Load();
            this.Parameters.Template = this.Template;
            // This change notification fires before any handler is attached, because the
            // collection subscribes only after construction.
            this.IsUsed = false;
        }
        public RBaseProviderLegalPayment Parameters
        {
            get
            {
                if (parameters == null)
                {
                    parameters = new RBaseProviderLegalPayment(true);
                }
                return parameters;
            }
        }

        public RTypicalLegalPaymentTemplate Template
        {
            get
            {
                return template;
            }
            set
            {
                template = value;
                this.RaisePropertyChanged(() => this.Template);
            }
        }

        public bool IsUsed
        {
            get
            {
                return isUsed;
            }
            set
            {
                isUsed = value;
                this.RaisePropertyChanged(() => this.IsUsed);
            }
        }
    }

    /// <summary>
    /// Adds one item per template ID returned by the query, in reader order; an empty result gives
    /// an empty collection.
    /// </summary>
    public class RFindContactAddresslessExtendParameterCollection : RBaseObjectCollection<RFindContactAddresslessExtendParameter>
    {
        public RFindContactAddresslessExtendParameterCollection()
        {
            List<decimal> ids = GetTemplatesID();
            RFindContactAddresslessExtendParameter newParam;
            foreach (decimal id in ids)
            {
                newParam = new RFindContactAddresslessExtendParameter(id);
                this.Add(newParam);
            }
        }

        /// <summary>
        /// Reads COLUMN_VALUE from each row of the table function with no transaction; the provider
        /// and reader are disposed after reading.
        /// </summary>
        private List<decimal> GetTemplatesID()
        {
            List<decimal> resIDs = new List<decimal>();
            string sql = @"select COLUMN_VALUE from table (CONTACTNG_ONLINE.GetRules_GetTemplates)";
            RBaseCommand command = new RBaseCommand(sql);
            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IRDataReader rd = prov.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (rd.Read())
                    {
                        decimal id = Convert.ToDecimal(rd["COLUMN_VALUE"]);
                        resIDs.Add(id);
                    }
                }
            }
            return resIDs;
        }
    }
}
