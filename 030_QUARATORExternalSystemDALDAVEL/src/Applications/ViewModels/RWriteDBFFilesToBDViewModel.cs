/*
 * Loads the files for a configured DBF load type into the database. The constructor matches each
 * load script's file mask in the load directory and requires exactly one file per mask, collecting
 * every error before terminating. After each file is stored, OnProcessFileOk saves the returned
 * result as an operation parameter named after the mask. When the real file name differs from the
 * mask, it saves that name as well.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Core.Workflow;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    public class RWriteDBFFilesToBDViewModel : RBaseWriteFilesToBDViewModel
    {
        #region Fields

       
        private RDbfLoaderSetting setting;
        #endregion


        #region Constructor

        public RWriteDBFFilesToBDViewModel(IActivity activity)
            : base(activity)
        {
            // The view model is built while the activity starts, when Terminate throws, so a failed
            // check below ends the constructor.
            decimal? loadType = ((RWriteDBFFilesToBDActivity)Activity).LoadType.Value;
            string dirInfo = ((RWriteDBFFilesToBDActivity)Activity).LoadDirectory.Value;

            if (loadType == null)
            {
                ScriptState.AddError("VL003","");
                Activity.Terminate();
            }

            if (string.IsNullOrEmpty(dirInfo))
            {
                ScriptState.AddError("VL002", "");
                Activity.Terminate();
            }

            // Normalizes the directory to end with a separator. The normalized form is also what
            // appears in the error messages below.
            if (!dirInfo.EndsWith("\\"))
            {
                dirInfo = dirInfo + "\\";
            }

            setting = new RDbfLoaderSetting(loadType.Value);
            string fileName;
            bool IsError = false;
            foreach (var scriptFile in setting.LoadScripts)
            {

                // The #DIR# marker is removed so that the rest of the name works as a search
                // pattern within the load directory.
                string fileMask = scriptFile.FileName.Replace("#DIR#", "");
                DirectoryInfo di = new DirectoryInfo(dirInfo);
                try
                {
                    FileInfo[] files = di.GetFiles(fileMask);
                    // Exactly one match is required. Zero or several matches are recorded as
                    // errors and the loop continues, so all problems are reported together before
                    // the single Terminate below.
                    if (files.Length == 1)
                    {
                        fileName = files[0].FullName;
                        filesToProcess.Add(new FileClobProcessInfo(fileName));
                    }
                    else if (files.Length == 0)
                    {
                        ScriptState.AddError("TEXT", "В каталоге: " + dirInfo + " не найден файл по маске: " + fileMask);
                        IsError = true;

                    }
                    else if (files.Length > 1)
                    {
                        ScriptState.AddError("TEXT", "В каталоге: " + dirInfo + " найдено более одного файла по маске: " + fileMask);
                        IsError = true;
                    }
                }
                catch(Exception scriptExc)
                {
                    // A failed search, for example on a missing directory, is recorded as an error
                    // for this script and the loop goes on.
                    ScriptState.AddError("TEXT", scriptExc.Message);
                    IsError = true;
                }

                
            };

            if (IsError)
                Activity.Terminate();

        }
        #endregion

        protected override bool OnProcessFileOk(object result)
        {
            // LoadScripts is indexed by CurrentIndex. This matches filesToProcess only when every
            // script added its file; any miss sets IsError in the constructor and terminates the
            // activity.
            string FileParamName = setting.LoadScripts[CurrentIndex].FileName;
            FileParamName = FileParamName.Replace("#DIR#", "");
            RBankOperationParameter param = new RBankOperationParameter(ScriptState.BankOperation, FileParamName);
            param.New = true;
            param.Type = TypeOfParameter.Number;
            param.Value = result.ToString();
            param.Save(pConnection);

            // When the mask is not the literal file name, the actual name is also saved under the
            // mask with a _FileName suffix. For example, mask DATA*.DBF matching DATA01.DBF saves
            // both parameters.
            if (!CurrentFile.Name.Equals(FileParamName, StringComparison.CurrentCultureIgnoreCase))
            {
                param = new RBankOperationParameter(ScriptState.BankOperation, FileParamName + "_FileName");
                param.New = true;
                param.Type = TypeOfParameter.String;
                param.Value = CurrentFile.Name;
                param.Save(pConnection);
            }

            // Always true, so this hook never rejects a file.
            return true;
        }
       
    }
}
