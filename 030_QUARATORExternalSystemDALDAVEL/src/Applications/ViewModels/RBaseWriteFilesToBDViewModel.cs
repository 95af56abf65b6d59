/*
 * Base class for importing files into the database. Each file is read from disk and written as a
 * large object through FileCLOBProcessAsync in the shared transaction, optionally in portions.
 * Progress is measured against the file's length on disk. Derived classes fill filesToProcess and
 * decide in OnProcessFileOk what to record with the returned object.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Unity.Core;
using QUARATOR.Controls.Library;
using QUARATOR.Unity.WPF;
using QUARATOR.View.WPF;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using System.ComponentModel;
using QUARATOR.Business.BankOperation;
using QUARATOR.Configuration.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common.Internal.Service;
using QUARATOR.Log;
using QUARATOR.Core.Reports;
using QUARATOR.Core.Workflow;
using QUARATOR.BankOperation;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовый класс чтения по написанному пути сохраняет и переносит файлы по заданным путям
    /// </summary>
    public abstract class RBaseWriteFilesToBDViewModel : RBaseFilesClobProcessViewModel
    {
        /// <summary>
        /// Starts empty, and derived constructors fill it. It is returned as FilesToProcess.
        /// </summary>
        protected List<FileClobProcessInfo> filesToProcess;

        /// <summary>
        /// Блок синхронной записи файлов в бдостаточно на одно соединение
        /// </summary>
        private FileCLOBProcessAsync wftc;
     

        public RBaseWriteFilesToBDViewModel(IActivity activity)
            : base(activity)
        {
            
            wftc = new FileCLOBProcessAsync();
            this.filesToProcess = new List<FileClobProcessInfo>();
            
        }

        /// <summary>
        /// Null by default and passed unchanged to WriteClobFromFile. Derived classes override it
        /// to set a portion size.
        /// </summary>
        protected virtual int? PortionSize
        {
            get
            {
                return null;
            }
        }

        protected override long CurrentObjectSize
        {
            get 
            {
                // FileInfo.Length throws FileNotFoundException for a missing file. This is read in
                // ProcessNextFile before ProcessMethod, so a missing file fails the run at that
                // point and the transaction is rolled back.
                return CurrentFile.Length;
            }
        }

        protected override object ProcessMethod(IRSaveProvider pConnection, FileClobProcessInfo param, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // The returned object reaches OnProcessFileOk as its result, and the derived classes
            // save it as an object ID.
            return wftc.WriteClobFromFile(pConnection, param.FileName, PortionSize, worker, e);
        }

        /// <summary>
        /// Действия при прерывании обработки
        /// </summary>
        protected override void OnProcessCancelled()
        {
            ScriptState.AddError("USER_BREAK", "");
        }

        /// <summary>
        /// Действия при ошибке обработки
        /// </summary>
        /// <param name="e"></param>
        protected override void OnProcessError(Exception e)
        {
            ScriptState.AddError("TEXT", e.ToString());
        }
        /// <summary>
        /// Действия при удачном завершении обработки
        /// </summary>
        protected override void OnProcessOk()
        {
            // Clears errors left by earlier steps before the phase is confirmed through
            // OnOkCommand.
            ScriptState.ErrorCollection.Clear();
            base.OnOkCommand();
        }


        public override List<FileClobProcessInfo> FilesToProcess
        {
            get
            {
                return filesToProcess;
            }
        }


        public override bool CanUserCancelProcess
        {
            get
            {
                return true;
            }
        }

        protected override bool OnPrevProcessOk()
        {
            return true;
        }
    }
    
}
