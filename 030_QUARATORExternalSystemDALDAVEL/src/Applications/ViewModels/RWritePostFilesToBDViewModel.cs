/*
 * Imports received post files. Each operation document is paired with its post-file record, and
 * only records in the NotSended, Error or Declined state that have a name are queued. Three lists
 * (the files, the post records and the documents) are filled together so CurrentIndex addresses
 * all of them. After each file is stored, OnProcessFileOk links the new object to its document,
 * marks the record ReadyToSend, moves the file to the configured correct-mail directory and
 * completes the document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Core.Workflow;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;



namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RWritePostFilesToBDViewModel : RBaseWriteFilesToBDViewModel
    {
        #region Fields

        private List<RPostReceiveFile> posrfiles;

        /// <summary>
        /// Kept apart from ScriptState.OperationDocuments because documents without a post-file
        /// record are skipped, so indexes into that collection would not match.
        /// </summary>
        private List<ROperationDocument> processedOperationDocuments;
        private int? portionSize;
        #endregion


        #region Constructor

        public RWritePostFilesToBDViewModel(IActivity activity)
            : base(activity)
        {
            // Without documents there is nothing to import. VBS04 is recorded with the operation
            // ID.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Activity.Terminate();
            }

            processedOperationDocuments = new List<ROperationDocument>();
            RWritePostFilesToBDActivity act = activity as RWritePostFilesToBDActivity;
            // A null portion size on the activity leaves PortionSize null. Otherwise the value is
            // converted with Convert.ToInt32.
            this.portionSize = act.PortionSize.IsNull ? (int?)null : Convert.ToInt32(act.PortionSize.Value.Value);
            foreach (IOperationDocument od in ScriptState.OperationDocuments)
            {
                ROperationDocument operationDocument = (ROperationDocument)od;
                string fileName = string.Empty;
                try
                {
                    // A document with no post-file record throws
                    // RPostReceiveFileNotFountException. The empty catch below swallows it,
                    // leaving that document out of every list.
                    RPostReceiveFile par = new RPostReceiveFile(operationDocument.ID);

                    if (par.State != null)
                    {
                        // A record in any other state, or with an empty name, leaves fileName
                        // empty and stops the activity below.
                        if (par.State.ApplicationStateID == (int)RPostReceiveFile.RApplicationStateID.NotSended
                            || par.State.ApplicationStateID == (int)RPostReceiveFile.RApplicationStateID.Error
                            || par.State.ApplicationStateID == (int)RPostReceiveFile.RApplicationStateID.Declined)
                        {
                            if (!string.IsNullOrEmpty(par.Name))
                            {
                                fileName = par.Name;    
                            }
                        }

                    }
                    

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        filesToProcess.Add(new FileClobProcessInfo(fileName));
                        PostFiles.Add(par);
                        // The three lists grow together here and nowhere else, which keeps their
                        // indexes aligned.
                        this.processedOperationDocuments.Add(operationDocument);
                    }
                    else
                    {
                        ScriptState.AddError("ERR_ELEMENT_NOT_FOUND", operationDocument.ID.ToString());
                        Activity.Terminate();
                    }
                    
                }
                catch (RPostReceiveFileNotFountException)
                {
                }
            }

        }
        private List<RPostReceiveFile> PostFiles
        {
            get
            {
                // Created on first access. The constructor fills it alongside filesToProcess.
                if (posrfiles == null)
                {
                    posrfiles = new List<RPostReceiveFile>();
                }
                return posrfiles;
            }
        }

        public string DirCorrectMail
        {
            get
            {
                // Read from configuration on every access.
                return RConfigurationManager.Instance.GetApplicationDirectoriesSection().Directories["DirCORRECT_MAIL"].Path;
            }
        }

        protected override int? PortionSize
        {
            get
            {
                return portionSize;
            }
        }

        #endregion

        protected override bool OnProcessFileOk(object result)
        {
            
            bool res = false;
            ROperationDocument od = processedOperationDocuments[CurrentIndex];
            // The unboxing cast requires the result to be a boxed decimal.
            od.SecondaryObjectID = (decimal)result; 
            od.SecondaryObjectBaseTypeID = (long)BaseTypeID.BFILE;
            // The new state comes from the record's own type declaration, looked up by application
            // state ID. It is saved in the transaction, so a failed move below rolls it back with
            // the rest.
            PostFiles[CurrentIndex].State = PostFiles[CurrentIndex].State.TypeDeclaration.States.FindByApplicationStateID((int)RPostReceiveFile.RApplicationStateID.ReadyToSend);
            PostFiles[CurrentIndex].Save(pConnection);
          
            
            string newFullPathFileName;
            string newFileName = RWriteFilesToBDHelper.GetNewFileName(PostFiles[CurrentIndex].Name, DirCorrectMail, out newFullPathFileName);
            try
            {
                RWriteFilesToBDHelper.MoveFile(PostFiles[CurrentIndex].Name, newFileName);
                res = true;
            }
            catch
            {
                res = false;
                string resMes = "Ошибка перемещения файла " + PostFiles[CurrentIndex].Name + " в " + newFileName;
                Result = resMes;
                // The same message goes to Result, which ProcessFiles uses as the exception text,
                // and to the script errors.
                ScriptState.AddError("TEXT", resMes);
            }
            // The document is saved and completed only after a successful move. A false return
            // makes ProcessFiles throw with Result and roll back.
            if (res)
            {
                od.Save(pConnection);
                od.CompleteElement(pConnection);
            }
            return res;
        }

        /// <summary>
        /// An empty list is not an error here. When every document was skipped, the run commits
        /// with nothing imported and ends through OnProcessOk.
        /// </summary>
        protected override bool RaiseErrorOnEmptyCollection
        {
            get
            {
                return false;
            }
        }

        
    }
}
