/*
 * Shows a comparison report between two history cuts of a client and lets the user roll back
 * chosen changes. OnInitialize reads the report name and the current and optional previous cut IDs
 * from the activity. ReportContext turns them into the stored query's parameters, and the client
 * is derived from the owner of the current cut. On OK, rows marked for cancellation add their
 * restore SQL blocks, and after confirmation these run in one transaction through
 * RRestoreClientParametersByVerificationService. The dialog closes only if that succeeds or the
 * user declines the restore.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.ViewModel.Core;
using System.Data;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using System.Windows;
using QUARATOR.Business.Client;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ReportGeneration;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для исходящего отчета-сравнения проверяемых параметров клиента
    /// </summary>
    public class VerifyClientParametersViewModel : RBaseEditablePhaseViewModel
    {
        private CydaLixReport report;
        private CYDALIXCollection reportResult;
        private RCutOfHistory currentCutOfHistory;
        private RClient client;
        /// <summary>
        /// A separate flag, so that a null result from the lookup is cached too and the lookup is
        /// not repeated.
        /// </summary>
        private bool initShowClientOperation;
        private ITypicalOperation showClientOperation;
        private RNamedNullableValueListBase showClientOperationParameters;
        /// <summary>
        /// Filled from the IDs and name read in OnInitialize; those must be set before the first
        /// read, because the context and the objects below are cached once built.
        /// </summary>
        private RReportContext reportContext;
        private String reportName;
        private UInt32 currentCutOfHistoryID;
        private UInt32? previousCutOfHistoryID;

        public VerifyClientParametersViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// Контекст подключаемого хранимого запроса
        /// </summary>
        public RReportContext ReportContext
        {
            get
            {
                // Built once. The current cut goes in as htid2 and the previous cut as htid1 only
                // when one exists, so a context without a previous cut has a single parameter.
                if (reportContext == null)
                {
                    reportContext = new RReportContext();
                    reportContext.ParameterList.Add(new QUARATOR.Core.NamedValue(this.currentCutOfHistoryID.ToString(), "htid2"));
                    if (this.previousCutOfHistoryID.HasValue)
                    {
                        reportContext.ParameterList.Add(new QUARATOR.Core.NamedValue(this.previousCutOfHistoryID.ToString(), "htid1"));
                    }
                    reportContext.ReportName = this.reportName;
                    reportContext.ScriptState = this.ScriptState;
                }
                return reportContext;
            }
        }

        public CYDALIXCollection ReportResult
        {
            get
            {
                return this.reportResult;
            }
            set
            {
                this.reportResult = value;
                this.NotifyPropertyChanged(() => this.ReportResult);
            }
        }

        public RCutOfHistory CurrentCutOfHistory
        {
            get
            {
                if (this.currentCutOfHistory == null)
                {
                    // Created from the ID read in OnInitialize when nothing was assigned; the uint
                    // ID is widened to decimal for the constructor.
                    this.currentCutOfHistory = new RCutOfHistory((decimal)this.currentCutOfHistoryID);
                }
                return this.currentCutOfHistory;
            }
            set
            {
                this.currentCutOfHistory = value;
                this.NotifyPropertyChanged(() => this.CurrentCutOfHistory);
            }
        }
        public RClient Client
        {
            get
            {
                if (this.client == null && this.CurrentCutOfHistory != null)
                {
                    // The client is the owner of the current cut, identified by its ID and type
                    // ID, and is cached after the first read.
                    this.client = new RClient(this.CurrentCutOfHistory.Owner.ID, this.CurrentCutOfHistory.Owner.TypeID);
                }
                return this.client;
            }
        }

        public ITypicalOperation ShowClientOperation
        {
            get
            {
                if (this.initShowClientOperation == false)
                {
                    this.initShowClientOperation = true;
                    this.showClientOperation = QUARATOR.Business.TypeManager.RTypicalOperation.
                    GetOperation(TypicalOperationSystemName.ClientIntegrated_Object_List_Show_View);
                }
                return this.showClientOperation;
            }
        }

        public RNamedNullableValueListBase ShowClientOperationParameters
        {
            get
            {
                if (this.showClientOperationParameters == null)
                {
                    this.showClientOperationParameters = new RNamedNullableValueList();
                    // Built once with the client's ID under clientlist, wrapped in NumberWrapper;
                    // it reads Client, so the current cut must resolve by then.
                    RNamedNullableValue param = new RNamedNullableValue("clientlist", new NumberWrapper(this.Client.ID));
                    this.showClientOperationParameters.Add(param);
                }
                return this.showClientOperationParameters;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            //Параметры для сравнения
            this.reportName = ((VerifyClientParametersActivity)this.Activity).ReportName.Value;
            // The casts expect a VerifyClientParametersActivity; the previous cut ID may be
            // absent, and the nullable cast keeps it as null.
            this.currentCutOfHistoryID = (UInt32)((VerifyClientParametersActivity)this.Activity).CurrentCutOfHistoryID.Value;
            this.previousCutOfHistoryID = (UInt32?)((VerifyClientParametersActivity)this.Activity).PreviousCutOfHistoryID.Value;
        }

        /// <summary>
        /// Выполняется по нажатию OK
        /// Тут производится восстановление выбранных параметров клиента
        /// </summary>
        protected override void OnOkCommand()
        {
            // RestoreClientParameters returns false when the user cancels the confirmation or the
            // restore fails, which keeps the dialog open.
            if (RestoreClientParameters())
            {
                base.OnOkCommand();
            }

        }

        /// <summary>
        /// Производит восстановление выбранных параметров клиента
        /// </summary>
        /// <returns>True - все успешно выполнилось, False - иначе </returns>
        private bool RestoreClientParameters()
        {
            StringBuilder strBuilder = new StringBuilder();
            // Each selected block is followed by this control character, so the service receives
            // all blocks as one string. Example: the rows CANCEL_CHANGE 1 with RESTORE_SQL A,
            // CANCEL_CHANGE 0, and CANCEL_CHANGE 1 with RESTORE_SQL B give A, separator, B,
            // separator.
            char sqlBlockSeparator = '\u0001';

            //Цикл по всем строкам результата подключаемого хранимого запроса
            foreach (CYDALIXDataRowWrapper dataRowWrapper in this.reportContext.SqlCollection)
            {
                //Стоит галочка отмены изменения текущей строки
                object cancelChangeParam = dataRowWrapper["CANCEL_CHANGE"];
                // Only a value that parses to exactly 1 selects the row; null and empty values are
                // skipped before parsing.
                if (cancelChangeParam != null && !string.IsNullOrEmpty(cancelChangeParam.ToString()) && decimal.Parse(cancelChangeParam.ToString()) == 1m)
                {
                    //Берем SQL-блок отмены изменения и объединяем его с остальными
                    string sqlBlockParam = (string)dataRowWrapper["RESTORE_SQL"];
                    if (!string.IsNullOrEmpty(sqlBlockParam))
                    {
                        strBuilder.Append(sqlBlockParam).Append(sqlBlockSeparator);
                    }
                }
            }
            string sqlBlockSum = strBuilder.ToString();

            //Если это не пустая строка, то выполняем восстановление, иначе просто возвращаем результат Ok
            bool restoreResult = true;
            // With no row selected, nothing is executed and the method returns true without
            // asking.
            if (!string.IsNullOrEmpty(sqlBlockSum))
            {
                // Starts as failure, so that Cancel or an error in the Yes path leaves false.
                restoreResult = false;
                MessageBoxResult dialogResult = MessageBox.Show(
                    "Выполнить восстановление выбранных параметров клиента?",
                    "Внимание",
                    System.Windows.MessageBoxButton.YesNoCancel);

                if (dialogResult == MessageBoxResult.Yes)
                {
                    //Производим восстановление всех выбранных параметров
                    RRestoreClientParametersByVerificationService restoreClientParam =
                        new RRestoreClientParametersByVerificationService(this.Client, this.ScriptState, sqlBlockSum);

                    // The restore runs inside one transaction on a pooled provider that is
                    // disposed afterwards.
                    using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            saveProvider.BeginTransaction(this.ScriptState);
                            restoreClientParam.Execute(saveProvider);
                            // The service reports errors through its output parameter instead of
                            // throwing, so a non-empty Error is turned into an exception to reach
                            // the rollback.
                            if (!string.IsNullOrEmpty(restoreClientParam.Error))
                            {
                                throw new RGeneralException(restoreClientParam.Error, restoreClientParam.ErrorParam);
                            }
                            saveProvider.Commit();
                            restoreResult = true;
                        }
                        catch (RGeneralException ge)
                        {
                            saveProvider.Rollback();
                            //Вывод ошибки в окно лога
                            REnvironment.Current.ValidateResultForm.ShowErrors(ge.ErrorCollection);
                        }
                        catch (Exception e)
                        {
                            // Any other exception also rolls back and is wrapped, so it appears in
                            // the same error window.
                            saveProvider.Rollback();
                            //Вывод ошибки в окно лога
                            REnvironment.Current.ValidateResultForm.ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                        }
                    }
                }
                else if (dialogResult == MessageBoxResult.No)
                {
                    //Невыбирание параметров - считаем, что все в порядке и переходим дальше
                    restoreResult = true;
                }
                //В противном случае (Отмена) ничего не делаем
            }

            return restoreResult;
        }
    }

    /// <summary>
    /// Сервис на выполнения SQL-блока для восстановения параметров клиента
    /// </summary>
    [RServiceName("PERSON.VerifyPerson_Restore", AutoAddErrorParam = false)]
    class RRestoreClientParametersByVerificationService : RExecServiceAdapter
    {
        /// <summary>
        /// Only stores its inputs; the call's parameter values are read from them when the service
        /// executes.
        /// </summary>
        public RRestoreClientParametersByVerificationService(RClient client, IScriptState scriptState, string SqlBlock)
        {
            this.Client = client;
            this.ScriptState = scriptState;
            this.SqlBlock = SqlBlock;
        }

        #region Свойства - не входящие в сервис

        /// <summary>
        /// Marked as non-service so they are not sent themselves; the private properties below
        /// derive the call's parameters from them.
        /// </summary>
        [RNonServicePropertyAttribute]
        public RClient Client { get; set; }

        [RNonServicePropertyAttribute]
        public IScriptState ScriptState { get; set; }

        #endregion

        #region Сервисные свойства

        /// <summary>
        /// Параметр SqlBlock
        /// </summary>
        [RServicePropertyAttribute("p_sSQL")]
        public string SqlBlock { get; set; }

        /// <summary>
        /// Параметр opid
        /// </summary>
        [RServicePropertyAttribute("p_nOPID")]
        private decimal? nOPID
        {
            get
            {
                // OPID, PHID and EMID come straight from the script state, and null values are
                // sent as nulls.
                return this.ScriptState.OPID;
            }
        }

        /// <summary>
        /// Параметр phid
        /// </summary>
        [RServicePropertyAttribute("p_nPHID")]
        private decimal? nPHID
        {
            get
            {
                return this.ScriptState.PHID;
            }
        }

        /// <summary>
        /// Параметр seid
        /// </summary>
        [RServicePropertyAttribute("p_nSEID")]
        private decimal? nSEID
        {
            get
            {
                // Sends a document ID only when the operation has exactly one document; with none
                // or several, the parameter is null.
                if (this.ScriptState.OperationDocuments.Count != 1)
                {
                    return null;
                }
                else
                {
                    return this.ScriptState.OperationDocuments[0].ID;
                }
            }
        }

        /// <summary>
        /// Параметр emid
        /// </summary>
        [RServicePropertyAttribute("p_nEMID")]
        private decimal? nEMID
        {
            get
            {
                return this.ScriptState.EMID;
            }
        }

        /// <summary>
        /// Параметр clid
        /// </summary>
        [RServicePropertyAttribute("p_nCLID")]
        private decimal? nCLID
        {
            get
            {
                // The client ID and type come from the client the service was built with.
                return this.Client.ID;
            }
        }

        /// <summary>
        /// Параметр tpid
        /// </summary>
        [RServicePropertyAttribute("p_nTPID")]
        private decimal? nTPID
        {
            get
            {
                return this.Client.TypeID;
            }
        }

        /// <summary>
        /// ERROR
        /// </summary>
        [RServicePropertyAttribute("p_Error", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32 * 1000)]
        public string Error { get; set; }

        /// <summary>
        /// ERROR_PARAM
        /// </summary>
        [RServicePropertyAttribute("p_Error_Param", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32 * 1000)]
        public string ErrorParam { get; set; }

        #endregion
    }
}
