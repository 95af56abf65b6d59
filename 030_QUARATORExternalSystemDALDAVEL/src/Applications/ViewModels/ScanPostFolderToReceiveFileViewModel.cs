/*
 * Scans each member's receive archive directory for incoming files and registers them for
 * reception. Report rows arrive through the T91 base. An exact file type setting is scanned
 * directly, while a bare format code fans out to every receive-enabled setting of that format
 * except reverse receivers. Matching files become entries in FileCollection, and ProcessFiles
 * creates one receive service per marked file within a single transaction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class ScanPostFolderToReceiveFileViewModel : ReceivingFileT91FileViewModel
    {
        /// <summary>
        /// Taken from the activity's ContinueOnNoFiles when that is set, and returned by
        /// ContinueOnNoData, so a hidden run can go on to OK after an empty scan.
        /// </summary>
        private bool continueOnNoFiles = false;
        /// <summary>
        /// Remembers the last working directory that was missing or had no accessible files, so a
        /// following row that resolves to the same path skips the disk access. It holds a single
        /// path and is not cleared in OnProcessReportStart, so it persists across reloads.
        /// </summary>
        private string lastEmptyScanDir = string.Empty;

        public ScanPostFolderToReceiveFileViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must be a ScanPostFolderToReceiveFileActivity; otherwise the as cast
            // yields null and the next line fails.
            ScanPostFolderToReceiveFileActivity sfa = activity as ScanPostFolderToReceiveFileActivity;
            if (!sfa.ContinueOnNoFiles.IsNull)
            {
                continueOnNoFiles = sfa.ContinueOnNoFiles.Value.Value;
            }
        }

        protected override string[] GetMandatoryConfigurationParameterName()
        {
            return new string[] { "DirEXTSYS", "DirMAIL", "DirJPID" ,"DirMAILBANK", "DirPAY_IN", "DirMAIL_IN"};
        }

        protected override object ProcessScanFile(decimal eftp, decimal? mbid, string mbidName)
        {
            List<RExchangeFileTypeSetting> setting = RExchangeFileTypeSettingCollectionPull.AllExchangeFileType.GetByFormat(eftp);
            // Reverse receiver settings and settings not used for receiving are left out of the
            // fan-out.
            foreach (RExchangeFileTypeSetting item in setting.Where(p => p.UseForReceive &&
                                                                        p.Application != RExchangeFileTypeApplicattions.ReverseReceiver))
            {
                ProcessScanFile(item, mbid, mbidName);
            }
            return null;
        }
        protected override object ProcessScanFile(RExchangeFileTypeSetting fs, decimal? mbid, string mbidName)
        {

            if (fs != null)
            {
                // mbid always has a value here, because the base class calls the scanners only for
                // rows that have MBID.
                string workingPath = fs.GetWorkingDirectory(mbid.Value, RExchangeFileDirectionTypes.Receive, RExchangeFileDirectoryTypes.ExchangArchive, MemberPathSetting); 
                if (!string.IsNullOrEmpty(workingPath) && !workingPath.Equals(lastEmptyScanDir))
                {
                    DirectoryInfo dir = new DirectoryInfo(workingPath);
                    if (dir.Exists)
                    {
                        List<FileInfo> files = GetAccessedFiles(dir);
                        if (files.Count > 0)
                        {
                            foreach (FileInfo file in files)
                            {
                                // A file must pass both the setting's own name rule and the FNAM
                                // report filter; a directory that has files but no matches is not
                                // recorded as empty.
                                if (fs.FileNameIsMatch(file.Name) && MatchFilterParameter("FNAM", file.Name))
                                {
                                    RReceivingExchangeFile newItem = new RReceivingExchangeFile(file, fs, mbid.Value, mbidName);
                                    FileCollection.Add(newItem);
                                }
                            }
                        }
                        else
                        {
                            lastEmptyScanDir = workingPath;
                        }
                    }
                    else
                    {
                        lastEmptyScanDir = workingPath;
                    }
                }
            }
            return null;
        }

        protected override string GenerateReportResultLongActionText
        {
            get
            {
                return "Заполнение списка участников файлового обмена...";
            }
        }

        protected override bool ProcessFiles()
        {
            bool result = false;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        // All receive services for the marked files share one transaction, so any
                        // failure rolls back the whole batch and is rethrown as RGeneralException.
                        provider.BeginTransaction(ScriptState);
                        foreach (RReceivingExchangeFile file in MarkedFiles)
                        {
                            file.FileTypeSetting.CreateReceiveFileService(provider, ScriptState,
                                                                            file.Sender, file.ReceiveFile);
                        }
                        provider.Commit();
                        result = true;
                    }
                    catch (RGeneralException gex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(new RErrorCollection(gex));
                    }
                    catch (Exception ex)
                    {
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                        }
                        throw new RGeneralException(new RErrorCollection(ex));
                    }
                }
            }
            return result;
        }

        protected override bool ContinueOnNoData { get { return continueOnNoFiles; } }
    }
}
