/*
 * Scans per-sender working directories for exchange files that match a file-type setting. It then
 * runs an external converter program for each file the user marked and records which files
 * appeared in the destination and source directories as a result. ProcessScanFile groups the
 * matching files of one setting and sender into a single RReceivingExchangeFile in FileCollection.
 * ProcessFiles walks MarkedFiles, snapshots both directories before and after StartConverter, and
 * merges the new names into FileDestinationDiffs and FileSourceDiffs. Subclasses choose the
 * direction, the directory types and the converter, and can switch off the before/after comparison
 * through NeedGetDiff.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using System.IO;
using QUARATOR.Activity.Concrete.Windows;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using System.Diagnostics;
using QUARATOR.ExternalSystem.DALDAVEL.ServiceAPI.RExchangeFileService;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public abstract class RBaseFileExchangeConverterViewModel : ReceivingFileT91FileViewModel
    {
        //Список файлов назначением,
		//для которых была запущена конвертация
        private RReceivingExchangeFileCollection fileDestinationDiffs = null;
        //Список файлов источником,
		//для которых была запущена конвертация
        private RReceivingExchangeFileCollection fileSourceDiffs = null;

        public RBaseFileExchangeConverterViewModel(IActivity activity)
            : base(activity)
        {
        }

        /// <summary>
        /// These four hooks fix a subclass's behaviour: which directory type is compared as
        /// destination and which as source, which converter a file-type setting uses, and which
        /// exchange direction the scan uses.
        /// </summary>
        protected abstract RExchangeFileDirectoryTypes GetDestinationDirectoryType();
        protected abstract RExchangeFileDirectoryTypes GetSourceDirectoryType();
        protected abstract RExchangeFileConverter GetFileTypeConverter(RExchangeFileTypeSetting fs);
        protected abstract RExchangeFileDirectionTypes GetDirectionType();

        //Список файлов назначением,
		//для которых была запущена конвертация
        protected RReceivingExchangeFileCollection FileDestinationDiffs
        {
            get
            {
                // Created on first access, so callers can count or add to the collection without a
                // null check.
                if (fileDestinationDiffs == null)
                {
                    fileDestinationDiffs = new RReceivingExchangeFileCollection();
                }
                return fileDestinationDiffs;
            }
        }

        //Список файлов источником,
		//для которых была запущена конвертация
        protected RReceivingExchangeFileCollection FileSourceDiffs
        {
            get
            {
                if (fileSourceDiffs == null)
                {
                    fileSourceDiffs = new RReceivingExchangeFileCollection();
                }
                return fileSourceDiffs;
            }
        }

        /// <summary>
        /// When fs is not null, mbid must have a value, because mbid.Value throws on an empty
        /// nullable. Every path returns null; the result of the scan goes into FileCollection.
        /// </summary>
        protected override object ProcessScanFile(RExchangeFileTypeSetting fs, decimal? mbid, string mbidName)
        {
            if (fs != null)
            {
                // The scan directory is resolved with the subclass's direction and source
                // directory type. A null or empty path, or a directory that does not exist, adds
                // nothing.
                string dir = fs.GetWorkingDirectory(mbid.Value, GetDirectionType(), GetSourceDirectoryType(), MemberPathSetting);
                if (!string.IsNullOrEmpty(dir))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(dir);
                    if (dirInfo.Exists)
                    {
                        List<FileInfo> files = GetAccessedFiles(dirInfo);
                        RReceivingExchangeFile file = null;
                        foreach (FileInfo info in files)
                        {
                            // A file must match both the setting's name pattern and the FNAM
                            // filter parameter. Example: three matching files produce one
                            // RReceivingExchangeFile with three entries in ReceiveFiles; with no
                            // match, nothing is added to FileCollection.
                            if (fs.FileNameIsMatch(info.Name) && MatchFilterParameter("FNAM", info.Name))
                            {
                                if (file == null)
                                {
                                    file = new RReceivingExchangeFile(fs, mbid.Value, mbidName);
                                }
                                file.ReceiveFiles.Add(info);
                            }
                        }
                        if (file != null)
                        {
                            FileCollection.Add(file);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This overload, keyed by a numeric format id, produces no files in this class.
        /// </summary>
        protected override object ProcessScanFile(decimal eftp, decimal? mbid, string mbidName)
        {
            return null;
        }

        //Надо ли формировать список файлов, обработанных конвертором
        protected virtual bool NeedGetDiff
        {
            // The default is true, so ProcessFiles snapshots the directories around each converter
            // run. A subclass that returns false skips the snapshots, and this class then adds
            // nothing to either diff collection.
            get
            {
                return true;
            }
        }

        //запуск конвертации по списку выбранному пользователем
        protected override bool ProcessFiles()
        {
            // Returns true once every marked file has been processed. An RGeneralException is
            // rethrown wrapped in an RErrorCollection, so a failure shows up as an exception, not
            // as a false return.
            bool result = false;
            // fileInfo keeps the current file so that the catch block can mark the one that failed
            // as Error. Files finished before it keep their Processed state.
            RReceivingExchangeFile fileInfo = null;
            try
            {
                foreach (RReceivingExchangeFile file in MarkedFiles)
                {
                    fileInfo = file;
                    RExchangeFileConverter converter = GetFileTypeConverter(file.FileTypeSetting);
                    if (converter != null)
                    {
                        //получить список из выходного каталога
                        Dictionary<string, FileInfo> dirFilesBeforeDestination = null;
                        Dictionary<string, FileInfo> dirFilesBeforeSource = null;
                        // Snapshots are taken before the converter starts, so that anything it
                        // writes into the destination or source directory appears as a new name in
                        // the after snapshot.
                        if (NeedGetDiff)
                        {
                            dirFilesBeforeDestination = GetDirectoryFiles(file.FileTypeSetting, file.Sender.ID, GetDestinationDirectoryType());
                            dirFilesBeforeSource = GetDirectoryFiles(file.FileTypeSetting, file.Sender.ID, GetSourceDirectoryType());
                        }
                        //запустить конвертер
                        StartConverter(GetFileTypeConverter(file.FileTypeSetting), file.Sender.ID);

                        if (NeedGetDiff)
                        {
                            //получить список после выполнения конвертера
                            Dictionary<string, FileInfo> dirFilesAfterDestination = GetDirectoryFiles(file.FileTypeSetting, file.Sender.ID, GetDestinationDirectoryType());
                            Dictionary<string, FileInfo> dirFilesAfterSource = GetDirectoryFiles(file.FileTypeSetting, file.Sender.ID, GetSourceDirectoryType());
                            //получить разницу в спикоках
                            List<FileInfo> diffDestination = GetDirectoryFilesDifference(dirFilesBeforeDestination, dirFilesAfterDestination);
                            List<FileInfo> diffSource = GetDirectoryFilesDifference(dirFilesBeforeSource, dirFilesAfterSource);
                            // Example: the destination held a.txt before and a.txt and b.txt
                            // after, so diffDestination holds b.txt. A file the converter removes
                            // is not reported, and a file rewritten under an existing name counts
                            // as unchanged.
                            if (diffDestination.Count > 0 || diffSource.Count > 0)
                            {
                                //добавить разницу как результат выполнения конвертера
                                
                                RReceivingExchangeFile diffDestinationFile = FileDestinationDiffs.Find(file.FileTypeSetting, file.Sender.ID);
                                // One diff entry is kept per file-type setting and sender. Find
                                // matches by format id, file type and sender id, so later runs for
                                // the same pair merge into the same entry, and AddUniqueFiles
                                // drops names it already holds.
                                if (diffDestinationFile == null)
                                {
                                    diffDestinationFile = new RReceivingExchangeFile(file.FileTypeSetting, file.Sender.ID, file.Sender.Name);
                                    FileDestinationDiffs.Add(diffDestinationFile);
                                }
                                diffDestinationFile.AddUniqueFiles(diffDestination);
                                
                                // A source entry is created even when only the destination diff is
                                // non-empty, so such an entry can hold no files.
                                RReceivingExchangeFile diffSourceFile = FileSourceDiffs.Find(file.FileTypeSetting, file.Sender.ID);
                                if (diffSourceFile == null)
                                {
                                    diffSourceFile = new RReceivingExchangeFile(file.FileTypeSetting, file.Sender.ID, file.Sender.Name);
                                    FileSourceDiffs.Add(diffSourceFile);
                                }
                                diffSourceFile.AddUniqueFiles(diffSource);
                            }
                        }
                    }
                    else
                    {
                        // A marked file whose setting has no converter stops the whole batch. The
                        // catch below marks that file Error, and files after it are not touched.
                        throw new RGeneralException("Не настроен конвертер для формата " + file.FileTypeSetting.Name);
                    }
                    // The state is set only after the converter run and the diff bookkeeping for
                    // this file have finished.
                    fileInfo.State = RExchangeFileStates.Processed;
                }
                result = true;
            }
            catch (RGeneralException ex)
            {
                // Only RGeneralException is caught here. Other exception types propagate without
                // changing the file's state.
                fileInfo.State = RExchangeFileStates.Error;
                throw new RGeneralException(new RErrorCollection(ex));
            }
            return result;
        }


        private void StartConverter(RExchangeFileConverter converter, decimal mbid)
        {
            string config = "\"" + REnvironment.Current.ConfigFile.FullName + "\"";
            string fileName = AppDomain.CurrentDomain.BaseDirectory + converter.ConverterName;
            string arguments = converter.ConverterParameters;
            arguments = arguments.Replace("@CONFIG@", config);
            arguments = arguments.Replace("@MBID@", ((int)mbid).ToString());
            arguments = arguments.Replace("@WND@", "");
            try
            {
                // The caller is blocked until the converter process exits. WaitForExit is polled
                // in one-second steps, with no overall time limit.
                Process p = new Process();
                p.StartInfo.FileName = fileName;
                p.StartInfo.Arguments = arguments;
                p.Start();
                bool isExit;
                do
                {
                    isExit = p.HasExited;
                } while (!p.WaitForExit(1000));
            }
            catch (RGeneralException ex)
            {
                // Both catch blocks put a message naming the program and its arguments first, then
                // add the original errors, and throw them together as one RGeneralException.
                RErrorCollection pe = new RErrorCollection(new RGeneralException("Ошибка запуска конвертера " + fileName + " " + arguments));
                pe.AddRange(new RErrorCollection(ex));
                throw new RGeneralException(pe);
            }
            catch (Exception ex)
            {
				RErrorCollection pe = new RErrorCollection(new RGeneralException("Ошибка запуска конвертера " + fileName + " " + arguments));
                pe.AddRange(new RErrorCollection(ex));
                throw new RGeneralException(pe);
            }
        }

        //Получить полный список файлов указанного каталога
        private Dictionary<string, FileInfo> GetDirectoryFiles(RExchangeFileTypeSetting fs, decimal mbid, RExchangeFileDirectoryTypes directoryType)
        {
            // Files are keyed by name. A directory that does not exist yields an empty map, so
            // every file found there later counts as new. The path is resolved with the Receive
            // direction, whatever GetDirectionType returns.
            Dictionary<string, FileInfo> directoryFiles = new Dictionary<string, FileInfo>();
            string workingDir = fs.GetWorkingDirectory(mbid, RExchangeFileDirectionTypes.Receive, directoryType, MemberPathSetting);

            DirectoryInfo dirInfo = new DirectoryInfo(workingDir);
            if (dirInfo.Exists)
            {
                List<FileInfo> files = GetAccessedFiles(dirInfo);
                foreach (FileInfo file in files)
                {
                    directoryFiles.Add(file.Name, file);
                }
            }
            return directoryFiles;
        }

        //Получить список файлов в after-список которых нет в списке before
        private List<FileInfo> GetDirectoryFilesDifference(Dictionary<string, FileInfo> before, Dictionary<string, FileInfo> after)
        {
            // Only names present in after but absent from before are returned. The lookup uses the
            // dictionary's default comparer, which is ordinal and case-sensitive.
            FileInfo file;
            List<FileInfo> difference = new List<FileInfo>();
            foreach (KeyValuePair<string, FileInfo> pair in after)
            {
                if (!before.TryGetValue(pair.Key, out file))
                {
                    difference.Add(pair.Value);
                }
            }
            return difference;
        }
    }
}
