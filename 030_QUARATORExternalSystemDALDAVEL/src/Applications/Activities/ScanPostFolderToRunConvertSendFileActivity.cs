/*
 * Collects the outgoing files of the current operation that have a send converter configured and
 * groups them by file type and receiver. If any are found, it creates and runs a new FILE_CSEND
 * bank operation to convert them. Process calls ScanFiles, which fills FileCollection, and then
 * StartOperation, which packs report data derived from that collection into the ПараметрыОтчета
 * parameter. The new operation is created and committed in a transaction on a pooled save
 * provider, and only then executed. Creation errors go into ScriptState and terminate this
 * operation.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Assistants;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.Tablo;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessOperation.Assistants;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.DataProviders;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.UI;
using QUARATOR.Core.UI.MessageControl;
using QUARATOR.Core.UI.MessageControl.Providers;
using QUARATOR.Fragment.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using ViewModels = QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Выполнить почтовую папку на конверсию файлов.
    /// </summary>
    public class ScanPostFolderToRunConvertSendFileActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// Created lazily by FileCollection and filled by ScanFiles.
        /// </summary>
        private ViewModels.RReceivingExchangeFileCollection fileCollection = null;

        /// <summary>
        /// Операторный механизм
        /// </summary>
        private IOperationEngineHelper m_OperationEngineHelper;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ScanPostFolderToRunConvertSendFileActivity"/>.
        /// </summary>
        /// <param name="scriptState">Описывает переменые состояния выполнения операции.</param>
        public ScanPostFolderToRunConvertSendFileActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Реализация обработки фазы активности
        /// </summary>
        /// <param name="parameters">Коллекция считанных параметров</param>
        protected override void Process(IActivityParameters parameters)
        {
            this.ScanFiles();

            // With no matching files, no operation is created and the phase simply continues.
            if (this.FileCollection.Count > 0)
            {
                StartOperation();
            }

            base.Process(parameters);
        }

        #region -- Properties ----

        /// <summary>
        /// Gets or sets Перечень принимаемых файлов - Список принятых файлов для обработки
        /// </summary>
        public ViewModels.RReceivingExchangeFileCollection FileCollection
        {
            get
            {
                if (this.fileCollection == null)
                {
                    this.fileCollection = new ViewModels.RReceivingExchangeFileCollection();
                }

                return this.fileCollection;
            }

            set
            {
                this.fileCollection = value;
            }
        }

        /// <summary>
        /// Gets the operation engine helper.
        /// </summary>
        public IOperationEngineHelper OperationEngineHelper
        {
            get
            {
                if (this.m_OperationEngineHelper == null)
                {
                    // Double-checked locking on SyncObject resolves the helper from the service
                    // locator at most once per activity, even when several threads read the
                    // property.
                    lock (this.SyncObject)
                    {
                        if (this.m_OperationEngineHelper == null)
                        {
                            this.m_OperationEngineHelper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
                        }
                    }
                }

                return this.m_OperationEngineHelper;
            }
        }

        #endregion

        #region --------------- Функции -----------------

        private void ScanFiles()
        {
            foreach (var fileOperationID in ViewModels.RSendingFileInfoCollection.GetFileIDsByOperation(this.ScriptState))
            {
                // RPostSendFileNotFountException is caught and ignored, so an ID without a
                // send-file record is skipped and the scan moves on; any other exception leaves
                // Process.
                try
                {
                    var operation = new QUARATOR.BankOperation.ROperationDocument(fileOperationID);
                    var sendFile = new RPostSendFile(operation.ID);

                    // A file that is no longer on disk is skipped without an error.
                    if (System.IO.File.Exists(sendFile.Name))
                    {
                        var fileInfo = new System.IO.FileInfo(sendFile.Name);

                        // Тип файла
                        var exportFileType = RExchangeFileTypeSettingCollectionPull.AllExchangeFileType.GetByFormat(sendFile.FileType.FileFormatID);

                        // Only settings for the file's format that are enabled for sending and
                        // have a send converter take part; a file matching several of them is
                        // added to its group once per match.
                        foreach (RExchangeFileTypeSetting reportFileTypeSetting in exportFileType.Where(v => v.UseForSend && v.Converters != null && v.Converters.SendConverter != null).ToList())
                        {
                            if (reportFileTypeSetting.FileNameIsMatch(fileInfo.Name))
                            {
                                // Groups are keyed by the file type and receiver ID of the send
                                // file; the first file for a pair creates the group with an empty
                                // string as the third argument.
                                ViewModels.RReceivingExchangeFile file = this.FileCollection.Find(sendFile.FileType, sendFile.ReceiverID.Value);

                                if (file == null)
                                {
                                    file = new ViewModels.RReceivingExchangeFile(sendFile.FileType, sendFile.ReceiverID.Value, string.Empty);
                                    this.FileCollection.Add(file);
                                }

                                file.ReceiveFiles.Add(fileInfo);
                            }
                        }
                    }
                }
                catch (RPostSendFileNotFountException)
                {
                }
            }
        }

        private void StartOperation()
        {
            try
            {
                // формируем параметры операции
                var parameters = string.Empty;

                string reportName;
                string shortName;
                string reportParams;

                // Report name, short name and parameters are derived from all the groups and
                // joined with semicolons, e.g. R, S and P give 'R;S;P'.
                ViewModels.RReceivingExchangeFileCollection.GetReportParameters(this.FileCollection.ToList(), out reportName, out shortName, out reportParams);

                parameters = reportName + ";" + shortName + ";" + reportParams;

                var typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.FILE_CSEND);

                // A missing typical operation becomes an RGeneralException, which the outer catch
                // turns into a script error.
                if (typicalOperation == null)
                {
                    throw new RGeneralException("Не найдена типовая операция с системным именем 'FILE_CSEND'");
                }

                // создаём временный объект транзакции
                using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(this.ScriptState);

                            // The names match the activity parameters of
                            // RBaseFileExchangeActivity: ПараметрыОтчета carries the packed
                            // string, and Автозаполнение and Автообработка are both true.
                            RNamedNullableValueListBase activityParameters = new RNamedNullableValueList();

                            // Добавляем параметры для операции отчета
                            RNamedNullableValue nnValue = new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(parameters));
                            activityParameters.Add(nnValue);

                            // Автоматическое заполнение обязательных полей
                            nnValue = new RNamedNullableValue("Автозаполнение", new BoolWrapper(true));
                            activityParameters.Add(nnValue);

                            // Автоматическая обработка при заполнении обязательных полей
                            nnValue = new RNamedNullableValue("Автообработка", new BoolWrapper(true));
                            activityParameters.Add(nnValue);

                            // The operation is committed before ExecuteBankOperation runs, so an
                            // exception thrown during execution reaches the catch after the
                            // transaction has already ended.
                            var op = this.OperationEngineHelper.CreateBankOperation(
                                   provider,
                                   typicalOperation,
                                   null,
                                   null,
                                   activityParameters,
                                   this.ScriptState.User,
                                   this.ScriptState.Workstation,
                                   this.ScriptState.Department,
                                   this.ScriptState.ODDT);

                            // здесь коммитим транзакцию
                            provider.Commit();

                            // запускаем на обработку созданную операцию
                            this.OperationEngineHelper.ExecuteBankOperation(op);
                        }
                        catch (RGeneralException ex)
                        {
                            // Rolls back only if the transaction is still open, i.e. the failure
                            // came before Commit; the original error collection is rethrown.
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (provider.IsTransactionActive)
                            {
                                provider.Rollback();
                            }

                            // Any other exception becomes an RGeneralException that carries its
                            // full text, so the outer handler deals with a single exception type.
                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException gex)
            {
                // Выполняем обработку ошибок
                RErrorCollection errorCollection = gex.ErrorCollection;
                // The errors are copied into ScriptState before Terminate ends this operation.
                this.ScriptState.AddError(errorCollection.Errors, errorCollection.ErrorParams);

                // Завершаем работу операции.
                this.Terminate();
            }
        }

        #endregion
    }
}
