/*
 * Rolls back or completes a batch of previously sent files on a background worker, one database
 * transaction per file. The init service returns the file count and the first file and element
 * IDs. Each process-next call handles one file and returns the next pair; a file ID of -1 ends the
 * loop. For a file the service accepts, the file is deleted from disk and its operation document
 * is rolled back or completed, depending on the constructor flag. A rejected file only raises the
 * error count. Protocol lines are written through services and read back after each commit.
 */
using System;
using System.ComponentModel;
using System.IO;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для операциониста. Работа с прочими сервисами. Отображает процесс загрузки
    /// </summary>
    public class ClientBackSendFilesViewModel : ClientFilesWorkViewModel
    {
        /// <summary>
        /// Chooses, for each accepted file, between RollbackElement (true) and CompleteElement
        /// (false) on its operation document; it is also passed to the init service.
        /// </summary>
        private bool backByCreationOperation;

        public ClientBackSendFilesViewModel(IActivity activity, bool backByCreationOperation)
            : base(activity, ClientFilesWorkModes.SendRollback)
        {
            this.backByCreationOperation = backByCreationOperation;
        }

        protected override void SendingProcess(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RClientBackSendFilesInitService startService = new RClientBackSendFilesInitService(this.ScriptState, this.backByCreationOperation);
                startService.Execute(saveProvider);
                // The .Value casts expect the init service to have filled its output parameters;
                // TotalFiles is later the divisor of ProgressPercentage.
                TotalFiles = (int)startService.TotalFiles.Value; 
                nextFileID = (long)startService.NextFileID.Value;
                long seid = (long)startService.NextSeidID.Value;

                while (nextFileID != -1)
                {
                    SendingFile = new RPostSendFile((decimal)nextFileID);
                    // The lock spans the whole per-file transaction, so begin, service call, disk
                    // work and commit for one file run without another thread that locks the same
                    // provider getting in between.
                    lock (saveProvider)
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);

                        RClientBackSendFilesProcessNextService processNextService = new RClientBackSendFilesProcessNextService((decimal)nextFileID);
                        processNextService.Execute(saveProvider);

                        ProcessedFiles += 1;

                        // An empty Errors string means the service accepted the file; only then is
                        // the disk file touched.
                        if (String.IsNullOrEmpty(processNextService.Errors))
                        {
                            if (System.IO.File.Exists(SendingFile.Name))
                            {
                                System.IO.File.Delete(SendingFile.Name);
                               PutSendProtocol("Файл " + SendingFile.Name + " удален с диска");
                            }
                            else
                            {
                                PutSendProtocol("Файл " + SendingFile.Name + " на диске не найден");
                            }


                            // A missing operation document is swallowed, so the file still counts
                            // as processed and the transaction still commits.
                            try
                            {
                                var element = new ROperationDocument((decimal)seid);
                                if (this.backByCreationOperation)
                                {
                                    element.RollbackElement(saveProvider);
                                }
                                else
                                {
                                    element.CompleteElement(saveProvider);
                                }
                            }
                            catch (ROperationDocumentNotFoundException)
                            {

                            }
                            PutSendProtocol("-----------------------");
                        }
                        else
                        {
                            // Discards the service's work and opens a fresh transaction, so the
                            // shared Commit below always has one to close.
                            saveProvider.Rollback();
                            ErrorFiles += 1;
                            saveProvider.BeginTransaction(ScriptState);
                        }

                        saveProvider.Commit();
                        this.ReadProtocol();

                        // Integer progress: 3 of 8 files processed gives (int)37.5 = 37.
                        base.ProgressPercentage = (int)(100.0 * this.ProcessedFiles / base.TotalFiles);
                        nextFileID = (long)processNextService.NextFileID.Value;
                        seid = (long)processNextService.NextSeidID.Value;
                    }
                    catch (RGeneralException ex)
                    {
                        // Any failure rolls back the open transaction and rethrows it wrapped. The
                        // exception leaves the using block, so the end service is not run, and the
                        // worker reports it as e.Error to the completion handler.
                        if (saveProvider.IsTransactionActive) saveProvider.Rollback();
                        throw new RGeneralException(new RErrorCollection(ex));
                    }
                    catch (Exception ex)
                    {
                        if (saveProvider.IsTransactionActive) saveProvider.Rollback();
                        throw new RGeneralException(new RErrorCollection(ex));
                    }

                    // Cancellation is checked only between files, after the commit, so a file
                    // already started is always committed or rolled back.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                    }
                    if (e.Cancel)
                    {
                        break;
                    }
                }
                if (e.Cancel)
                {
                    PutSendProtocol("Прервано операционистом");
                }
                // Reached after the last file or after a cancel, and runs without the save
                // provider.
                RClientBackSendFilesEndService finishService = new RClientBackSendFilesEndService();
                finishService.Execute();
            }

        }



    }
}
