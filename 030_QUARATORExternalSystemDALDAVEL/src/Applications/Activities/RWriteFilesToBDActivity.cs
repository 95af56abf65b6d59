/*
 * Holds the forward and reverse phases for loading files into the database. The two interactive
 * phases, RWriteFilesToBDActivity and RWritePostFilesToBDActivity, only collect parameters and
 * open RWriteFilesToBDView with their own view models. The two non-interface reverse phases take
 * one pooled save provider, lock it and begin a transaction. For each operation document they
 * delete the stored CLOB text record, move the file back to where it came from and complete the
 * document element, then commit once. Any failure rolls back the transaction if it is still active
 * and ends as errors in ScriptState followed by Terminate.
 */
using System;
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
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common.enums;
using Entity.QUARATORCommon;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    public class RWriteFilesToBDActivity : RBasePhaseActivity
    {
        public RWriteFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Each unset parameter name becomes an empty string, so its Value is never null once the
        /// phase starts; the reverse phase reads the same three parameters and normalises them the
        /// same way.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            if (FileNameParameterName.IsNull)
                FileNameParameterName.Value = string.Empty;
            if (ClobIDParameterName.IsNull)
                ClobIDParameterName.Value = string.Empty;
            if (DirInfoParameterName.IsNull)
                DirInfoParameterName.Value = string.Empty;
            base.OnStarting(activityParameters);
        }

        protected override IView OnGetView()
        {
            return new RWriteFilesToBDView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWriteFilesToBDViewModel(this);
        }

        #region Свойства
        /// <summary>
        /// Имя параметра где указано имя перезаписы файла. 
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляИмениФайла")]
        public StringWrapper FileNameParameterName { get; set; }

        /// <summary>
        /// Имя параметра где указано ID перезаписываемой записи.
        /// Должен быть корректным.
        /// При активации данный записи будут удалены.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляИДСохрЗаписи")]
        public StringWrapper ClobIDParameterName { get; set; }

        /// <summary>
        /// Имя параметра где указана директория
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляЗаданияКаталога")]
        public StringWrapper DirInfoParameterName { get; set; }
        #endregion Свойства
    }

    /// <summary>
    /// Reverse counterpart of RWriteFilesToBDActivity with no UI. Each of its three parameters
    /// names a document parameter holding, in turn, the CLOB record ID, the original file path or
    /// the folder the file was moved into.
    /// </summary>
    public class RBackWriteFilesToBDActivity : RNonInterfacePhaseActivity
    {
        #region Инициализация и финализация
        /// <summary>
        /// Plain string copies of the three parameter names, filled in Process before
        /// BackProcessFiles reads them.
        /// </summary>
        private string fileNameParameterName;
        private string clobIDParameterName;
        private string dirInfoParameterName;

        public RBackWriteFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void Process(IActivityParameters parameters)
        {
            if (FileNameParameterName.IsNull)
                FileNameParameterName.Value = string.Empty;
            if (ClobIDParameterName.IsNull)
                ClobIDParameterName.Value = string.Empty;
            if (DirInfoParameterName.IsNull)
                DirInfoParameterName.Value = string.Empty;
            // The names are copied after null normalisation, so these fields hold empty strings
            // rather than null.
            fileNameParameterName = FileNameParameterName.Value;
            clobIDParameterName = ClobIDParameterName.Value;
            dirInfoParameterName = DirInfoParameterName.Value;
            // The file undo and its transaction finish before base.Process is called.
            BackProcessFiles();
            base.Process(parameters);
        }

        #endregion Инициализация и финализация

        #region Свойства
        /// <summary>
        /// Имя параметра где указано имя перезаписы файла. 
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляИмениФайла")]
        public StringWrapper FileNameParameterName { get; set; }

        /// <summary>
        /// Имя параметра где указано ID перезаписываемой записи.
        /// Должен быть корректным.
        /// При активации данный записи будут удалены.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляИДСохрЗаписи")]
        public StringWrapper ClobIDParameterName { get; set; }

        /// <summary>
        /// Имя параметра где указана директория
        /// </summary>
        [ActivityParameter(AlternativeName = "ИмяПараметраДляЗаданияКаталога")]
        public StringWrapper DirInfoParameterName { get; set; }
        #endregion Свойства

        #region Обработка файлов

        /// <summary>
        /// Обработка файлов после роллбэка операции
        /// </summary>
        private void BackProcessFiles()
        {
            RPortionLargeStringWriter rls = new RPortionLargeStringWriter();
            try
            {
                // One provider from the pool carries the whole loop in a single transaction, so
                // the CLOB deletions and CompleteElement calls for all documents commit or roll
                // back together. The lock keeps other users of this provider instance out
                // meanwhile. File moves on disk are outside that transaction and are not reversed
                // by Rollback.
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
                                // With an empty CLOB parameter name no record is deleted;
                                // otherwise the document parameter of that name, if present and
                                // non-null, supplies the ID.
                                if (!string.IsNullOrEmpty(clobIDParameterName))
                                {
                                    IDataWrapper dw = rod[clobIDParameterName];
                                    decimal? clobID = null;
                                    if (dw != null && !dw.IsNull)
                                    {
                                        // The stored value is unboxed as decimal, so the parameter
                                        // must hold a decimal.
                                        clobID = (decimal)dw.GetValue();
                                    }
                                    if (clobID != null)
                                    {
                                        //удаление запись в таблице CLOB_TEXT
                                        RPortionLargeStringWriter.DeleteClob(provider, clobID.Value);
                                    }
                                }
                                string fName = GetParamValue(rod, fileNameParameterName);
                                string folderName = GetParamValue(rod, dirInfoParameterName);
                                //смотрим есть ли переименованный файл
                                string fileNameReplaced = GetParamValue(rod, "ReplacedFileName");
                                if (!string.IsNullOrEmpty(fileNameReplaced))
                                {
                                    fName = fileNameReplaced;
                                }
                                //перепынуть файл (былторнуть его);)
                                if (!string.IsNullOrEmpty(fName) &&
                                    !string.IsNullOrEmpty(folderName))
                                {
                                    // Both the target path and the folder must be set. The file is
                                    // looked up by its bare name in folderName and moved back to
                                    // the full fName path: for fName C:\in\a.dbf and folderName
                                    // D:\done, D:\done\a.dbf is moved to C:\in\a.dbf. Any failure
                                    // of the move is swallowed and the loop goes on.
                                    try
                                    {
                                        FileInfo fi = new System.IO.FileInfo(fName);
                                        File.Move(folderName + @"\" + fi.Name, fName);
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Each document is completed inside the same transaction, after
                                // its CLOB record and file have been handled.
                                rod.CompleteElement(provider);
                            }
                            provider.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            // Rollback is attempted only if the transaction is still open; the
                            // error collection is then rethrown in a new RGeneralException.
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
                            // Any other exception is wrapped with its full ToString text, so the
                            // outer handler deals with every failure as an RGeneralException.
                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // Errors are added to ScriptState with their parameters and the phase is
                // terminated, instead of the exception propagating further.
                RErrorCollection exp = ex.ErrorCollection;
                ScriptState.AddError(exp.Errors, exp.ErrorParams);
                Terminate();
            }
        }

        /// <summary>
        /// Returns an empty string for an empty name, a missing parameter or a null value;
        /// otherwise the value is cast to string.
        /// </summary>
        private string GetParamValue(ROperationDocument od, string paramName)
        {
            string val = string.Empty;
            if (!string.IsNullOrEmpty(paramName))
            {
                IDataWrapper dw = od[paramName];
                if (dw != null && !dw.IsNull)
                {
                    val = (string)dw.GetValue();
                }
            }
            return val;
        }
        #endregion Обработка файлов
    }

    /// <summary>
    /// Interactive phase for post files that only exposes a portion size and opens
    /// RWriteFilesToBDView with RWritePostFilesToBDViewModel.
    /// </summary>
    public class RWritePostFilesToBDActivity : RBasePhaseActivity
    {
        public RWritePostFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override IView OnGetView()
        {
            return new RWriteFilesToBDView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RWritePostFilesToBDViewModel(this);
        }

        #region Свойства
        /// <summary>
        /// Размер порции
        /// </summary>
        [ActivityParameter(AlternativeName = "РазмерПорции")]
        public NumberWrapper PortionSize { get; set; }
        #endregion Свойства
    }

    /// <summary>
    /// Reverse phase for received post files. For each document it deletes the linked CLOB text
    /// record. For a file still in the New, Internal_Verify or External_Verify state, it moves the
    /// file back out of the correct-mail location and marks it as Error.
    /// </summary>
    public class RBackWritePostFilesToBDActivity : RNonInterfacePhaseActivity
    {
        #region Инициализация и финализация

        public RBackWritePostFilesToBDActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void Process(IActivityParameters parameters)
        {
            BackProcessFiles();
            base.Process(parameters);
        }

        #endregion Инициализация и финализация

        #region Свойства
        public string DirCorrectMail
        {
            get
            {
                // Read from configuration on every access, from the 'DirCORRECT_MAIL' entry of the
                // application directories section.
                return RConfigurationManager.Instance.GetApplicationDirectoriesSection().Directories["DirCORRECT_MAIL"].Path;
            }
        }
        #endregion Свойства

        #region Обработка файлов

        /// <summary>
        /// Обработка файлов после роллбэка операции
        /// </summary>
        private void BackProcessFiles()
        {
            RPortionLargeStringWriter rls = new RPortionLargeStringWriter();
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
                                // The CLOB record is identified by the document's secondary
                                // object, and only when that object is of type Clob_Text with a
                                // positive ID.
                                if (rod.SecondaryObjectTypeID == (long)SystemObjectType.Clob_Text &&
                                   rod.SecondaryObjectID > 0)
                                {
                                    //удаление запись в таблице CLOB_TEXT
                                    RPortionLargeStringWriter.DeleteClob(provider, rod.SecondaryObjectID);
                                }
                                try
                                {
                                    // Loads the post file by the document ID. If none exists, the
                                    // not-found exception skips the rest for that document,
                                    // including CompleteElement.
                                    RPostReceiveFile rPRF = new RPostReceiveFile(rod.ID);
                                    if (rPRF.State != null)
                                    {
                                        // Only files in one of these three states are moved back
                                        // and set to Error; in any other state, or with no state,
                                        // the document is just completed.
                                        if (rPRF.State.ApplicationStateID == (long)BusinessObjectState.New ||
                                            rPRF.State.ApplicationStateID == (long)BusinessObjectState.Internal_Verify ||
                                            rPRF.State.ApplicationStateID == (long)BusinessObjectState.External_Verify)
                                        {
                                            //перепынуть файл (былторнуть его);)
                                            string fName = string.Empty;
                                            if (!string.IsNullOrEmpty(rPRF.Name))
                                            {
                                                fName = rPRF.Name;
                                            }
                                            if (!string.IsNullOrEmpty(rPRF.Name))
                                            {
                                                string tmp;
                                                // GetNewFileName replaces the file's parent folder
                                                // with DirCorrectMail, and the file found at that
                                                // path is moved back to its recorded name; a failed
                                                // move is ignored.
                                                string newName = RWriteFilesToBDHelper.GetNewFileName(fName, DirCorrectMail, out tmp);
                                                try
                                                {
                                                    File.Move(newName, fName);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            // The Error state is looked up by application state ID
                                            // in the file's own type declaration, and the file is
                                            // saved with the same provider so the change joins the
                                            // transaction.
                                            rPRF.State = rPRF.State.TypeDeclaration.States.FindByApplicationStateID((int)BusinessObjectState.Error);
                                            rPRF.Save(provider);
                                        }
                                    }
                                    rod.CompleteElement(provider);
                                }
                                catch (RPostReceiveFileNotFountException)
                                {
                                    //нет такого объекта - нефиг и обрабатывать;)
                                }
                            }
                            // Commit happens only once, after every document in the loop has been
                            // handled.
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
}
