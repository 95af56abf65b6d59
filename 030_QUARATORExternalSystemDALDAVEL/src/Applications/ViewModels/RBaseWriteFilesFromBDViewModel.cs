/*
 * Base class for exporting stored large objects to files. Each list entry names a target file and
 * a large object ID, and ProcessMethod writes the object's content to that file inside the base
 * class's transaction. Progress is measured against the object's length as read from the database.
 * Derived classes fill filesToProcess and implement OnProcessFileOk.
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
using System.IO;
using QUARATOR.Log;
using QUARATOR.Core.Reports;
using QUARATOR.Core.Workflow;
using QUARATOR.BankOperation;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовый класс выгрузки сохранённых в БД объектов в файлы по заданным путям
    /// </summary>
    public abstract class RBaseWriteFilesFromBDViewModel : RBaseFilesClobProcessViewModel
    {

        /// <summary>Блок синхронной записи файлов в бдостаточно на одно соединение</summary>
        private FileCLOBProcessAsync wftc;
        /// <summary>
        /// Starts empty, and derived classes fill it. It is returned as FilesToProcess.
        /// </summary>
        protected List<FileClobProcessInfo> filesToProcess;
        public RBaseWriteFilesFromBDViewModel(IActivity activity)
            : base(activity)
        {
            wftc = new FileCLOBProcessAsync();
            this.filesToProcess = new List<FileClobProcessInfo>();
            
        }

        protected override long CurrentObjectSize
        {
            get
            {
                // Uses the provider opened by ProcessFiles. A null length from the database gives
                // 0, which the progress handler shows as 100%.
                RPortionLargeStringLoader loader = new RPortionLargeStringLoader(FilesToProcess[CurrentIndex].LargeObjectID.Value);
                decimal? length = loader.GetClobLength(pConnection);
                if (length != null)
                {
                    return (long)length;
                }
                else
                {
                    return 0;
                }  
            }
        }

        protected override object ProcessMethod(IRSaveProvider pConnection, FileClobProcessInfo param, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // An existing file is never overwritten. The exception aborts the run and rolls back
            // the transaction.
            if (File.Exists(param.FileName))
            {
                throw new RGeneralException("Файл " + param.FileName + " уже существует");
            }
            
            wftc.WriteFileFromClob(pConnection, param.FileName, param.LargeObjectID.Value, worker, e);
            // A constant result, which derived OnProcessFileOk implementations receive as the
            // per-file result.
            return 1;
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
            // Errors are cleared before OnOkCommand so that the successful run leaves none in the
            // script state.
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

        protected override bool OnPrevProcessOk()
        {
            return true;
        }

        public override bool CanUserCancelProcess
        {
            get
            {
                return false;
            }
        }
    }
    
}
