/*
 * Contains the sluice and send file phases and a shared static helper.
 * RWriteSluiceFilesFromBDActivity and RWriteSendFilesToBDActivity are interactive phases that open
 * RWriteFilesToBDView with RWriteSluiceFilesFromBDViewModel. The reverse phases run without a UI
 * inside one locked provider transaction. The sluice reverse phase deletes output and response
 * files and moves each input file back to the working folder, recording its new path. The send
 * reverse phase deletes each post send file from disk and rolls back its document element.
 * RWriteFilesToBDHelper reads typed document parameters, builds renamed paths and moves files,
 * creating missing folders.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation.AttachmentOperation;
using QUARATOR.Common;
using QUARATOR.Common.Internal.Service;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Configuration.Core.Expertise;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.enums;
using Entity.QUARATORCommon;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    public class RWriteSluiceFilesFromBDActivity : RBasePhaseActivity
    {
        public RWriteSluiceFilesFromBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RWriteFilesToBDView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWriteSluiceFilesFromBDViewModel(this);
        }

        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // An unset flag becomes false, so its Value is never null once the phase starts.
            if (NeedDeleteClob.IsNull)
                NeedDeleteClob.Value = false;
            base.OnStarting(activityParameters);
        }
        #region Свойства

        /// <summary>
        /// Необходимость удалять временные записи в БД
        /// </summary>
        [ActivityParameter(AlternativeName = "УдалениеВременныхФайловИзБД")]
        public BoolWrapper NeedDeleteClob { get; set; }
        #endregion Свойства
    }

    public class RBackWriteSluiceFilesFromBDActivity : RNonInterfacePhaseActivity
    {
        #region Инициализация и финализация

        public RBackWriteSluiceFilesFromBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void Process(IActivityParameters parameters)
        {
            BackProcessFiles();
            base.Process(parameters);
        }

        #endregion Инициализация и финализация

        #region Обработка файлов

        /// <summary>
        /// Обработка файлов после роллбэка операции
        /// </summary>
        private void BackProcessFiles()
        {
            // Fixed names of the document parameters read for every document: three file name and
            // ID pairs, and the working, correct and incorrect folders.
            string inputFName = "InputFileName";
            string inputFId = "InputFileID";
            string outputFName = "OutputFileName";
            string outputFId = "OutputFileID";
            string reqestFName = "ResponseFileName";
            string reqestFId = "ResponseFileID";
            string workP = "WorkingDir";
            string correctP = "CorrectDir";
            string errorP = "InCorrectDir";
            RPortionLargeStringWriter rls = new RPortionLargeStringWriter();
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            // Same pattern as the other reverse phases: one pooled provider,
                            // locked, with each document's parameter save and CompleteElement
                            // committed together in one transaction.
                            provider.BeginTransaction(ScriptState);
                            foreach (IOperationDocument od in ScriptState.OperationDocuments)
                            {
                                ROperationDocument rod = od as ROperationDocument;
                                // Missing string parameters come back as empty strings and missing
                                // numbers as null, and the checks below treat both as absent.
                                string inFName = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, inputFName);
                                decimal? inFId = RWriteFilesToBDHelper.GetOperDocNumberParameter(rod, inputFId);
                                string outFName = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, outputFName);
                                decimal? outFId = RWriteFilesToBDHelper.GetOperDocNumberParameter(rod, outputFId);
                                string repFName = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, reqestFName);
                                decimal? repFId = RWriteFilesToBDHelper.GetOperDocNumberParameter(rod, reqestFId);
                                string wDir = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, workP);
                                string cDir = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, correctP);
                                string eDir = RWriteFilesToBDHelper.GetOperDocStringParameter(rod, errorP);
                                // An output file is deleted only when both its ID and its name are
                                // present; deletion errors are ignored. The response file below
                                // follows the same rule.
                                if (outFId.HasValue && !string.IsNullOrEmpty(outFName))
                                {
                                    try
                                    {
                                        File.Delete(outFName);
                                    }
                                    catch
                                    {
                                    }
                                }
                                if (repFId.HasValue && !string.IsNullOrEmpty(repFName))
                                {
                                    try
                                    {
                                        File.Delete(repFName);
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The input file is moved only if it has an ID and a name. Its
                                // bare name is taken from the stored path. Its current location is
                                // CorrectDir when an output ID exists and InCorrectDir otherwise,
                                // and it is moved to WorkingDir: for input X\a.xml with an output
                                // ID, CorrectDir\a.xml is moved to WorkingDir\a.xml.
                                if (inFId.HasValue && !string.IsNullOrEmpty(inFName))
                                {
                                    string nName = string.Empty;
                                    try
                                    {
                                        FileInfo fi = new System.IO.FileInfo(inFName);

                                        if (outFId.HasValue)
                                        {
                                            nName = cDir + @"\" + fi.Name;
                                        }
                                        else
                                        {
                                            nName = eDir + @"\" + fi.Name;
                                        }
                                        string oName = wDir + @"\" + fi.Name;
                                        // MoveFile creates the working folder if it is missing.
                                        // File.Move throws if the target file already exists; that
                                        // failure is swallowed and the parameter is left unsaved.
                                        RWriteFilesToBDHelper.MoveFile(nName, oName);
                                        // The restored working-folder path is saved under the
                                        // InputFileName parameter of the document, in the same
                                        // transaction.
                                        IBankOperationParameter op = rod.CreateOperationParameter(TypeOfParameter.String, inputFName, oName);
                                        op.Save(provider);
                                    }
                                    catch
                                    {
                                    }
                                }
                                // The document is completed even when a file step failed, because
                                // those failures are swallowed above.
                                rod.CompleteElement(provider);
                            }
                            provider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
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
                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                RErrorCollection exp = ex.ErrorCollection;
                ScriptState.AddError(exp.Errors, exp.ErrorParams);
                Terminate();
            }
        }
        #endregion Обработка файлов
    }

    /// <summary>
    /// Reverse phase for sent post files. It deletes each file from disk and rolls the document
    /// element back rather than completing it.
    /// </summary>
    public class RBackWriteSendFilesFromBDActivity : RNonInterfacePhaseActivity
    {
        #region Инициализация и финализация

        public RBackWriteSendFilesFromBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void Process(IActivityParameters parameters)
        {
            DeleteFiles();
            base.Process(parameters);
        }

        #endregion Инициализация и финализация

        #region Обработка файлов

        /// <summary>
        /// Обработка файлов после роллбэка операции
        /// </summary>
        private void DeleteFiles()
        {
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        try
                        {
                            provider.BeginTransaction(ScriptState);
                            foreach (IOperationDocument od in ScriptState.OperationDocuments)
                            {
                                ROperationDocument rod = od as ROperationDocument;
                                try
                                {
                                    // A missing post send file throws the not-found exception,
                                    // which skips this document entirely, including
                                    // RollbackElement.
                                    RPostSendFile rPSF = new RPostSendFile(rod.ID);
                                    //del file
                                    if (File.Exists(rPSF.Name))
                                    {
                                        // The file is deleted only if it exists. Here a delete
                                        // error is not swallowed: it reaches the general handler
                                        // and rolls back the whole transaction.
                                        File.Delete(rPSF.Name);
                                    }
                                    rod.RollbackElement(provider);
                                }
                                catch (RPostSendFileNotFountException)
                                {
                                    //не обрабатывает объекта - нефиг и обрабатывать;)
                                }
                            }
                            // Commit happens after all documents. Files already deleted are not
                            // restored if a later step forces a rollback.
                            provider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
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
                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                RErrorCollection exp = ex.ErrorCollection;
                ScriptState.AddError(exp.Errors, exp.ErrorParams);
                Terminate();
            }
        }
        #endregion Обработка файлов
    }

    /// <summary>
    /// Interactive send phase with no parameters of its own; it reuses the sluice view model.
    /// </summary>
    public class RWriteSendFilesToBDActivity : RBasePhaseActivity
    {
        public RWriteSendFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RWriteFilesToBDView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWriteSluiceFilesFromBDViewModel(this);
        }
    }

    /// <summary>
    /// Static helpers shared by the reverse phases for building paths, moving files and reading
    /// typed document parameters.
    /// </summary>
    internal class RWriteFilesToBDHelper
    {
        /// <summary>
        /// Получить новое имя файла. вернуть новое и заполнить папку
        /// </summary>
        public static string GetNewFileName(string fileName, string prefix, out string newFolder)
        {
            // Keeps every path segment before the parent folder, replaces the parent with prefix
            // and appends the file name. For example, C:\in\day\a.txt with prefix X gives
            // newFolder C:\in\X and result C:\in\X\a.txt. A bare name a.txt gives X\a.txt.
            string[] tmp = fileName.Split(new char[] { '\\' });
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tmp.Length - 2; i++)
            {
                sb.Append(tmp[i]);
                sb.Append(@"\");
            }
            sb.Append(prefix);
            newFolder = sb.ToString();
            sb.Append(@"\");
            sb.Append(tmp[tmp.Length - 1]);
            return sb.ToString();
        }

        public static void MoveFile(string fileName, string newFileName)
        {
            // The destination's folder is created first if needed; File.Move still throws if the
            // destination file exists or the source is missing.
            FileInfo fi = new System.IO.FileInfo(newFileName);
            if (!System.IO.Directory.Exists(fi.DirectoryName))
            {
                System.IO.Directory.CreateDirectory(fi.DirectoryName);
            }
            File.Move(fileName, newFileName);
        }

        public static string GetOperDocStringParameter(ROperationDocument doc, string paramName)
        {
            string val = string.Empty;
            // A missing parameter or a null value gives an empty string; otherwise the value is
            // cast to string.
            IDataWrapper dw = doc[paramName];
            if (dw != null && !dw.IsNull)
            {
                val = (string)dw.GetValue();
            }
            return val;
        }

        public static decimal? GetOperDocNumberParameter(ROperationDocument doc, string paramName)
        {
            decimal? val = null;
            // A missing parameter or a null value gives null; otherwise the value is unboxed as
            // decimal, so it must be stored as one.
            IDataWrapper dw = doc[paramName];
            if (dw != null && !dw.IsNull)
            {
                val = (decimal)dw.GetValue();
            }
            return val;
        }
    }
}
