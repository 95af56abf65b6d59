/*
 * Moves received files back to the path recorded as their name, on a background worker, one
 * database transaction per file. The init service, called with false, gives the count and the
 * first file and element IDs. Each process-next call handles one file and yields the next pair,
 * until the file ID is -1. For an accepted file, the code looks in the sender's InCorrect working
 * directory first, then in the In one. If the recorded path is still free, it moves the file
 * there, then logs the outcome and completes the file's operation document. A rejected file only
 * raises the error count.
 */
using System;
using System.IO;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel для операциониста. Работа с прочими сервисами. Отображает процесс загрузки
    /// </summary>
    public class ClientDeleteReceiveFilesViewModel : ClientFilesWorkViewModel
    {

        public ClientDeleteReceiveFilesViewModel(IActivity activity)
            : base(activity, ClientFilesWorkModes.ReceiveRollback)
        {

        }

        protected override void SendingProcess(System.ComponentModel.BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            using (var saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The second argument is fixed to false here, unlike the send rollback view, which
                // takes it from its constructor.
                RClientBackReceiveFilesInitService startService = new RClientBackReceiveFilesInitService(this.ScriptState, false);
                startService.Execute(saveProvider);
                TotalFiles = (int)startService.TotalFiles.Value; 
                nextFileID = (long)startService.NextFileID.Value;
                long seid = (long)startService.NextSeidID.Value;

                while (nextFileID != -1)
                {
                    // Reloaded for each ID. Its Name is the target path, and its ShortFileName is
                    // joined to the working directories below.
                    ReceivingFile = new RPostReceiveFile((decimal)nextFileID);
                    // The lock spans the whole per-file transaction: begin, service call, file
                    // moves and commit.
                    lock (saveProvider)
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);

                        RClientBackReceiveFilesProcessNextService processNextService = new RClientBackReceiveFilesProcessNextService((decimal)nextFileID);
                        processNextService.Execute(saveProvider);

                        ProcessedFiles += 1;

                        if (String.IsNullOrEmpty(processNextService.Errors))
                        {
                            // Paths are joined by plain concatenation, so GetWorkingDirectory must
                            // return a directory ending in a separator. For example, a directory
                            // "X:\in\" and the short name "f.xml" give "X:\in\f.xml".
                            string directory = ReceivingFile.FileType.GetWorkingDirectory(ReceivingFile.SenderID.Value, RExchangeFileDirectionTypes.Receive, RExchangeFileDirectoryTypes.InCorrect, this.MemberPathSetting);
                            string outFileName = directory + ReceivingFile.ShortFileName; ;
                            if (!System.IO.File.Exists(outFileName))
                            {
                                directory = ReceivingFile.FileType.GetWorkingDirectory(ReceivingFile.SenderID.Value, RExchangeFileDirectionTypes.Receive, RExchangeFileDirectoryTypes.In, this.MemberPathSetting);
                                outFileName = directory + ReceivingFile.ShortFileName;
                                if (!System.IO.File.Exists(outFileName))
                                {
                                    // An empty name marks "found in neither directory" and is what
                                    // the check below tests.
                                    outFileName = String.Empty;
                                }
                            }
                            if (!String.IsNullOrEmpty(outFileName))
                            {
                                // An existing file at the target path is never overwritten; the
                                // copy that was found stays in place and only a note is logged.
                                if (!System.IO.File.Exists(ReceivingFile.Name))
                                {
                                    System.IO.File.Move(outFileName, ReceivingFile.Name);
                                    System.IO.File.Delete(outFileName);
                                    PutReceiveProtocol("Файл " + ReceivingFile.ShortFileName + " перенесен в каталог IN");
                                }
                                else
                                {
                                    PutReceiveProtocol("Файл " + ReceivingFile.ShortFileName + " уже находиться в каталоге IN");
                                }
                            }
                            else
                            {
                                if (!System.IO.File.Exists(ReceivingFile.Name))
                                {
                                    PutReceiveProtocol("Файл " + ReceivingFile.ShortFileName + " не найден на диске");
                                }
                                else
                                {
                                    PutReceiveProtocol("Файл " + ReceivingFile.ShortFileName + " уже находиться в каталоге IN");
                                }
                            }
                            // No catch for ROperationDocumentNotFoundException surrounds these
                            // calls, so any exception they throw ends the whole run through the
                            // catch blocks below.
                            var element = new ROperationDocument((decimal)seid);
                            element.CompleteElement(saveProvider);
                            PutReceiveProtocol("-----------------------");
                        }
                        else
                        {
                            // Discards the service's work and reopens a transaction, so the shared
                            // Commit below has one to close.
                            saveProvider.Rollback();
                            ErrorFiles += 1;
                            saveProvider.BeginTransaction(ScriptState);
                        }

                        saveProvider.Commit();
                        this.ReadProtocol();

                        // Same integer progress as the other views: 5 of 20 files gives 25.
                        base.ProgressPercentage = (int)(100.0 * this.ProcessedFiles / base.TotalFiles);
                        nextFileID = (long)processNextService.NextFileID.Value;
                        seid = (long)processNextService.NextSeidID.Value;
                    }
                    catch (RGeneralException ex)
                    {
                        // Rolls back and rethrows wrapped; the end service is then skipped and the
                        // worker reports the error as e.Error.
                        if (saveProvider.IsTransactionActive) saveProvider.Rollback();
                        throw new RGeneralException(new RErrorCollection(ex));
                    }
                    catch (Exception ex)
                    {
                        if (saveProvider.IsTransactionActive) saveProvider.Rollback();
                        throw new RGeneralException(new RErrorCollection(ex));
                    }

                    // Checked only after a file's transaction has finished.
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
                    PutReceiveProtocol("Прервано операционистом");
                }
                // Runs without the save provider after the last file or a cancel.
                RClientBackReceiveFilesEndService finishService = new RClientBackReceiveFilesEndService();
                finishService.Execute();
            }


        }



    }
}
