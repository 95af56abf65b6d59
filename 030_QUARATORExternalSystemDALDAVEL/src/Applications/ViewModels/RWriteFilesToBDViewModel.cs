/*
 * Imports one file per operation document. The constructor reads each document's file-name
 * parameter, whose name comes from the activity, into filesToProcess in document order. After each
 * file is stored, OnProcessFileOk can move the source file into a directory taken from another
 * document parameter, then records the returned ID and completes the document. When no document
 * lacks a name, the list follows ScriptState.OperationDocuments one to one, so CurrentIndex
 * indexes both.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Core.Workflow;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RWriteFilesToBDViewModel : RBaseWriteFilesToBDViewModel
    {
        #region Fields


        private string fileNameParameterName;
        private string clobIDParameterName;
        private string dirInfoParameterName;
        private string sourceFileNameParameterName;
        private int? portionSize;

        #endregion


        #region Constructor

        public RWriteFilesToBDViewModel(IActivity activity)
            : base(activity)
        {
            
            // Without documents there is nothing to import. VBS04 is recorded with the operation
            // ID.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04",ScriptState.OPID.ToString());
                Activity.Terminate();
            }

            fileNameParameterName = ((RWriteFilesToBDActivity)Activity).FileNameParameterName.Value;
            clobIDParameterName = ((RWriteFilesToBDActivity)Activity).ClobIDParameterName.Value;
            dirInfoParameterName = ((RWriteFilesToBDActivity)Activity).DirInfoParameterName.Value;


            Protocol("Старт");
            //список файлов для обработки
            foreach (IOperationDocument od in ScriptState.OperationDocuments)
            {
                ROperationDocument operationDocument = (ROperationDocument)od;
                IDataWrapper fileNameParameter = operationDocument[fileNameParameterName];
                string fileName  = string.Empty;
                if (fileNameParameter != null && fileNameParameter.IsNull == false)
                {
                    fileName = (string)fileNameParameter.GetValue();
                }
                // A document with a null or empty file name stops the activity under R0117, naming
                // the parameter.
                if (!string.IsNullOrEmpty(fileName))
                {
                    filesToProcess.Add(new FileClobProcessInfo(fileName));
                }
                else
                {
                    ScriptState.AddError("R0117", fileNameParameterName);
                    Activity.Terminate();
                }
            }

        }

        #endregion

        protected override bool OnProcessFileOk(object result)
        {
            bool isReplaced = false;
            // The move happens first. The ID is saved only when the move succeeded or no move was
            // configured.
            bool res = ReplaceProcessedFile(out isReplaced);

            // When no clob ID parameter name is configured, nothing is saved and the document is
            // not completed, though the file may already have been moved.
            if (res && !string.IsNullOrEmpty(clobIDParameterName))
            {

                ROperationDocument doc = (ROperationDocument)ScriptState.OperationDocuments[CurrentIndex];
                IBankOperationParameter param = doc.CreateOperationParameter(TypeOfParameter.Number, clobIDParameterName, result.ToString());
                param.Save(pConnection);
                
                if (isReplaced)
                {
                    // CurrentFile still holds the path from before the move, because File.Move
                    // does not update the FileInfo. This therefore saves the source path.
                    param = doc.CreateOperationParameter(TypeOfParameter.String, "ReplacedFileName", CurrentFile.FullName);
                    param.Save(pConnection);
                }
                doc.CompleteElement(pConnection);
            }
            // A false return makes ProcessFiles throw with Result, which rolls back the
            // transaction.
            return res;
        }

        /// <summary>
        /// Returns true when no target is configured or the move worked. isReplaced reports whether
        /// the file was actually moved.
        /// </summary>
        private bool ReplaceProcessedFile(out bool isReplaced)
        {
            isReplaced = false;
            bool res = true;
            if (!string.IsNullOrEmpty(dirInfoParameterName))
            {
                ROperationDocument doc = (ROperationDocument)ScriptState.OperationDocuments[CurrentIndex];

                string dirInfo = string.Empty;
                IDataWrapper parameter = doc[dirInfoParameterName];
                if (parameter != null && parameter.IsNull == false)
                {
                    dirInfo = (string)parameter.GetValue(); 
                }
                
                // A null or empty directory value on the document means the file stays where it
                // is.
                if (!string.IsNullOrEmpty(dirInfo))
                {
                    try
                    {
                        if (!System.IO.Directory.Exists(dirInfo))
                        {
                            System.IO.Directory.CreateDirectory(dirInfo);
                        }
                        // The target is the directory plus the file's own name. File.Move throws
                        // if that file already exists, and the exception lands in the catch below.
                        dirInfo = dirInfo + "\\" + CurrentFile.Name;
                        File.Move(CurrentFile.FullName, dirInfo);
                        isReplaced = true;
                    }
                    catch
                    {
                        // Result is set before returning false so that ProcessFiles uses it as the
                        // exception text.
                        Result = "Ошибка переноса файла " + CurrentFile.FullName + " в " + dirInfo;
                        ScriptState.AddError("TEXT", Result);
                        res = false;
                    }

                }

            }
            return res;
        }
    }
}
