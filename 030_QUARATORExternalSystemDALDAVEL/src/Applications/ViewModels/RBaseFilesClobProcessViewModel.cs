/*
 * Runs a list of file-to-large-object transfers on a BackgroundWorker inside one database
 * transaction and reports progress to bound views. OnInitialize starts the worker; bw_DoWork waits
 * for the activity to start, then ProcessFiles opens a provider, begins a transaction and, for
 * each file, calls the derived ProcessMethod and OnProcessFileOk. After the last file,
 * OnPrevProcessOk decides between commit and rollback. bw_RunWorkerCompleted then routes the
 * outcome to OnProcessError, OnProcessCancelled or OnProcessOk. The provider is kept in the
 * pConnection field so that derived hooks running inside the loop share the open transaction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;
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
using System.Threading;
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
using QUARATOR.Protocol.Core;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Derived classes supply the file list, the size used for progress, and the per-file and final
    /// hooks. The loop re-reads FilesToProcess and its Count on every step, so changing the list
    /// during a run changes what is processed.
    /// </summary>
    public abstract class RBaseFilesClobProcessViewModel : RBaseEditablePhaseViewModel
    {
        #region Fields

        /// <summary>
        /// Assigned by ProcessFiles for one run and disposed at its end. Derived hooks such as
        /// OnProcessFileOk and CurrentObjectSize read it while the loop runs, and it is only
        /// meaningful during that time.
        /// </summary>
        protected IRSaveProvider pConnection;
        private bool isPocessStarting;
        /// <summary>
        /// Created in the constructor and configured to report progress and to accept cancellation.
        /// </summary>
        private BackgroundWorker bw;
        private int currentFileProgressPercentage = 0;

        private int totalProgressPercentage = 0;

        /// <summary>
        /// Set to true only when OnPrevProcessOk approved the run and the commit follows. OnClose
        /// reads it to decide whether to clear errors.
        /// </summary>
        protected bool isOk = false;
        /// <summary>
        /// Starts at zero. ProcessFiles resets it to -1 through the field, with no notifications,
        /// so the first increment in ProcessNextFile lands on index 0.
        /// </summary>
        private int currentIndex = 0;

        private string result;

        protected IMessageBoxService messageboxService;
        /// <summary>
        /// The size of the current object, cached once per file by ProcessNextFile so that
        /// bw_ProgressChanged can compute a percentage without calling CurrentObjectSize again.
        /// </summary>
        private long currentObjectSize = 0;

        private FileInfo currentFile;
        #endregion


        #region Constructor
        public RBaseFilesClobProcessViewModel(IActivity activity): base(activity)
        {
            // The handlers are wired here so the worker exists before OnInitialize calls
            // RunWorkerAsync.
            InitializeBackgroundWorker();
        }
        #endregion


        #region Properties

        /// <summary>
        /// Files in processing order. CurrentIndex indexes into this list, and derived classes keep
        /// their own per-file lists aligned with it.
        /// </summary>
        public abstract List<FileClobProcessInfo> FilesToProcess { get;  }

        private RExchangeFileMemberPathSettingCollection memberPathSetting;
        protected RExchangeFileMemberPathSettingCollection MemberPathSetting
        {
            get
            {
                // Loaded once on first access and cached for the lifetime of the view model.
                if (memberPathSetting == null)
                {
                    memberPathSetting = new RExchangeFileMemberPathSettingCollection();
                    memberPathSetting.Load();
                }
                return memberPathSetting;
            }
        }

        /// <summary>
        /// When true, a null or empty file list makes ProcessFiles throw, which rolls back and ends
        /// the run as an error. When false, the loop is skipped and the run goes straight to
        /// OnPrevProcessOk and the commit.
        /// </summary>
        protected virtual bool RaiseErrorOnEmptyCollection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Признак запуска обработки
        /// </summary>
        public bool IsPocessStarting
        {
            get { return isPocessStarting; }
            set
            {
                isPocessStarting = value;
                RaisePropertyChanged("IsPocessStarting");
            }
        }

        /// <summary>
        /// Процент выполнения текущего файла
        /// </summary>
        public int CurrentFileProgressPercentage
        {
            get { return currentFileProgressPercentage; }
            set
            {

                currentFileProgressPercentage = value;
                RaisePropertyChanged("CurrentFileProgressPercentage");
                
            }
        }

        /// <summary>
        /// Индекс обрабатываемого файла
        /// </summary>
        protected int CurrentIndex
        {
            get { return currentIndex; }
            set
            {
                currentIndex = value;
                RaisePropertyChanged("CurrentIndex");
                // ProcessingFileIndex is derived from CurrentIndex, so its change is raised here
                // as well.
                RaisePropertyChanged("ProcessingFileIndex");

            }
        }

        /// <summary>
        /// Процент выполнения общий по всем файлам
        /// </summary>
        public int TotalProgressPercentage
        {
            get { return totalProgressPercentage; }
            set
            {
                totalProgressPercentage = value;
                RaisePropertyChanged("TotalProgressPercentage");

            }
        }

        /// <summary>
        /// Номер обрабатываемого файла
        /// </summary>
        public int ProcessingFileIndex
        {
            // One-based for display: CurrentIndex 0 shows as file 1.
            get { return CurrentIndex + 1; }
        }

        /// <summary>
        /// Результат обработки
        /// </summary>
        public string Result
        {
            get { return result; }
            set
            {
                result = value;
                RaisePropertyChanged("Result");
                // Every assignment is also written to the debug protocol, including the ones made
                // in bw_RunWorkerCompleted.
                Protocol("Result=" + result);
                
            }
        }

        /// <summary>
        /// Данные о текущем файле формирования
        /// </summary>
        public FileInfo CurrentFile
        {
            get { return currentFile; }
            set
            {
                currentFile = value;
                RaisePropertyChanged("CurrentFile");
            }
        }

        
        #endregion


        #region Private Metodys

        
        #region Overrided Methods

        protected override void OnInitialize()
        {            
            base.OnInitialize();

            #region unity

            try
            {
                messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException ex)
            {
                ScriptState.AddError("U0001", ex.RequestedTypeName);
                Activity.Terminate();
            }

            #endregion

            // The list reference is passed as the worker argument. bw_DoWork casts it back, but
            // the loop in ProcessFiles reads FilesToProcess itself.
            bw.RunWorkerAsync(FilesToProcess);
        }

        #endregion

        /// <summary>
        /// Writes a debug message with a fixed prefix to the environment protocol. It is used to
        /// trace the current file and Result.
        /// </summary>
        internal void Protocol(string message)
        {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Debug, "Отладка: " + message);
        }


        #region Обработка

        /// <summary>
        /// Обработка следующего файла
        /// </summary>
        /// <param name="pConnection"></param>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        private void ProcessNextFile(IRSaveProvider pConnection, BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            // Moves from -1 to 0 on the first call. The setter raises change notifications from
            // the worker thread.
            this.CurrentIndex += 1;
            RaisePropertyChanged("ProcessInfo");
            string filename = FilesToProcess[CurrentIndex].FileName;
            CurrentFile = new FileInfo(filename);
            // Cached for bw_ProgressChanged. The getter may read pConnection, which ProcessFiles
            // has already assigned at this point.
            currentObjectSize = CurrentObjectSize;
            this.CurrentFileProgressPercentage = 0;

            Protocol("Текущий файл: " + CurrentFile.ToString() + ", размер файла: " + CurrentObjectSize);

            // Stored in e.Result so ProcessFiles can pass it to OnProcessFileOk. After the last
            // file, it also becomes the worker's result.
            e.Result = ProcessMethod(pConnection, FilesToProcess[CurrentIndex], worker, e);
            
            
        }


        /// <summary>
        /// Runs the whole batch in one transaction. Any exception, including a false return from
        /// OnProcessFileOk or OnPrevProcessOk, rolls back and rethrows as RGeneralException, which
        /// BackgroundWorker hands to bw_RunWorkerCompleted as e.Error. Cancellation rolls back and
        /// returns without throwing. The files parameter is used only for the empty check.
        /// </summary>
        private void ProcessFiles(List<FileClobProcessInfo> files, BackgroundWorker worker, System.ComponentModel.DoWorkEventArgs e)
        {
            this.TotalProgressPercentage = 0;


            // Assigning the field rather than a local lets derived hooks use this provider. The
            // using block disposes it when the run ends, whatever the outcome.
            using (pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Serializes this run with any other code that locks the same provider object.
                lock (pConnection)
                {
                    try
                    {
                        pConnection.BeginTransaction(ScriptState);
                        currentIndex = -1;
                        IsPocessStarting = true;
                        isOk = false;
                    
                   

                        #region Обработка файла


                        if (files == null || files.Count == 0)
                        {
                            if (RaiseErrorOnEmptyCollection)
                                throw new RGeneralException("Задана пустая коллекция файлов для обработки");
                        }

                        // Runs while another file remains. With 3 files, indices 0, 1 and 2 are
                        // processed, and the loop stops once CurrentIndex is 2.
                        while (CurrentIndex < FilesToProcess.Count - 1)
                        {
                            ProcessNextFile(pConnection, worker, e);
                            // Cancellation is checked only between files. e.Cancel is also tested
                            // on its own, so ProcessMethod can stop the run by setting it.
                            if (worker.CancellationPending)
                            {
                                e.Cancel = true;
                            }

                            // A cancelled file skips OnProcessFileOk, so its post-processing never
                            // runs.
                            if (e.Cancel)
                            {
                                break;
                            }
                            // Integer percentage of files done. After the second of 3 files, (1 +
                            // 1) * 100 / 3 = 66.
                            this.TotalProgressPercentage = (currentIndex + 1) * 100 / FilesToProcess.Count;
                            
                            // A false return aborts the whole run. If the hook set a message in
                            // Result, that message becomes the exception text.
                            if (!OnProcessFileOk(e.Result))
                            {
                                if (!string.IsNullOrEmpty(Result))
                                {
                                    throw new RGeneralException(Result);
                                }
                                else
                                {
                                    throw new RGeneralException("Ошибка постобработки файла");
                                }
                            }
                                
                        }



                        #endregion

                        // Rollback undoes every file written so far. Returning normally with
                        // e.Cancel set makes the completed handler see Cancelled.
                        if (e.Cancel)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }
                           
                            return;
                        }
                        // A final check over all processed files before the commit. The outcome is
                        // stored in isOk for OnClose.
                        isOk = OnPrevProcessOk();
                        if (isOk)
                        {
                            // OnProcessOk runs once, in the completed handler, after the commit.
                            pConnection.Commit();
                        
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(Result))
                            {
                                throw new RGeneralException(Result);
                            }
                            else
                            {
                                throw new RGeneralException("Ошибка на завершающей стадии обработки");
                            }
                        }
                    

                    }
                    catch (RGeneralException err)
                    {
                        // Logged before the rollback. The rethrow keeps the error collection of
                        // the original exception.
                        REnvironment.Current.Protocol.PutExceptionMessage(err);
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }
                        throw new RGeneralException(err.ErrorCollection);
                    }
                    catch (Exception err)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(err);
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }
                   

                        // Other exceptions are wrapped with their full text, which includes the
                        // stack trace.
                        throw new RGeneralException(err.ToString());
                    }
                }
            }
            


        }

        
       
        /// <summary>
        /// Метод обработки файла делегируется классу наследнику каждый обрабатывает данные по своему
        /// </summary>
        /// <param name="pConnection"></param>
        /// <param name="param"></param>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        protected abstract object ProcessMethod(IRSaveProvider pConnection, FileClobProcessInfo param, BackgroundWorker worker, DoWorkEventArgs e);

        /// <summary>
        /// Действия при удачной обработке файла
        /// </summary>
        /// <param name="result"></param>
        protected abstract bool OnProcessFileOk(object result);
        /// <summary>
        /// Действия при ошибке
        /// </summary>
        /// <param name="error"></param>
        protected abstract void OnProcessError(Exception error);

        /// <summary>
        /// Проверка перед завершением обработки всех файлов
        /// проверки объектов со связанными файлами
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnPrevProcessOk();

        /// <summary>
        /// Действия при удачном завершении обработки
        /// </summary>
        protected abstract void OnProcessOk();

        /// <summary>
        /// Действия при прерывании обработки
        /// </summary>
        protected abstract void OnProcessCancelled();
        

        /// <summary>
        /// Must be in the same units as the worker's progress reports. It is read once per file in
        /// ProcessNextFile, and bw_ProgressChanged treats zero as 100%.
        /// </summary>
        protected abstract long CurrentObjectSize { get; }

        #endregion
       

        #region Start/Cancel/Change Process

      #region Cancel

        private void CancelProcess()
        {
            // Only requests cancellation. ProcessFiles sees the request after the current file has
            // been handled.
            bw.CancelAsync();
        }


      #endregion

        #endregion

        #region Overrides


        /// <summary>
        /// CancelProcessCommand cancels regardless of this value.
        /// </summary>
        public abstract bool CanUserCancelProcess { get; }
        protected override void OnClose()
        {
            // Errors are cleared only after a committed run has finished. A failed or cancelled
            // run keeps its errors in the script state.
            if (isOk && !IsPocessStarting)
            {
                ScriptState.ErrorCollection.Clear();
            }
            base.OnClose();
        }
        protected override bool OnCanCloseCommand()
        {
            // Closing is always allowed, even while the worker is running.
            return true;
        }

        #endregion Overrides

        #region Background Worker

        private void InitializeBackgroundWorker()
        {
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);

        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception thrown by ProcessFiles is caught by
        /// BackgroundWorker and surfaces as e.Error in bw_RunWorkerCompleted.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            
            while (true)
            {
                // Busy-waits in half-second steps until the workflow has started the activity, and
                // never times out. An activity that has ended before it was seen started processes
                // nothing, and the run is reported as cancelled.
                if (Activity.State == ActivityState.Started)
                {
                    break;
                }
                else if (Activity.State != ActivityState.Created && Activity.State != ActivityState.Starting)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    Thread.Sleep(500);
                }
            }


            BackgroundWorker worker = sender as BackgroundWorker;

            List<FileClobProcessInfo> filesToProcess = (List<FileClobProcessInfo>)e.Argument;

            ProcessFiles(filesToProcess, worker, e); 

        }

        /// <summary>
        /// Raised on the synchronization context captured when RunWorkerAsync was called. UserState
        /// must carry the processed amount as a boxed long, or the unboxing cast throws.
        /// </summary>
        void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            long progress = (long)e.UserState;
            int p = 100;
            // A zero size shows as complete. Example: 2500 of 10000 gives 25. The multiplication
            // is done in long, so large sizes do not overflow before the division.
            if (currentObjectSize != 0)
            {
                p = (int)((progress * 100)/ currentObjectSize) ;
            }
            // Skips a repeat notification when the integer percentage has not changed.
            if (p != CurrentFileProgressPercentage)
            {
                CurrentFileProgressPercentage = p;
            }
        }

        /// <summary>
        /// Exactly one hook runs per run. An error takes precedence over cancellation, and the
        /// success branch is reached only after ProcessFiles has committed.
        /// </summary>
        void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                IsPocessStarting = false;
                // A message already placed in Result by a hook is kept instead of the exception
                // message.
                if (string.IsNullOrEmpty(Result))
                {
                    Result = "Ошибка: " + e.Error.Message;
                }
                OnProcessError(e.Error);
            }
            else if (e.Cancelled)
            {
                IsPocessStarting = false;
                Result = "Прервано";
                OnProcessCancelled();


            }
            else
            {
                IsPocessStarting = false;
                OnProcessOk();
                
            }
            // With the interface hidden, the activity is ended here after the hooks run, unless it
            // is already terminating or terminated.
            if (ScriptState.IsHideUserInterface
                && (Activity.State != ActivityState.Terminating
                && Activity.State != ActivityState.Terminated))
            {
                Activity.Terminate();
            }
        }

        #endregion

        #region Команды


       

        public ICommand CancelProcessCommand
        {
            get
            {
                // A new command object is built on each read, and it cancels whenever it is
                // executed.
                return new RDelegateCommand(() =>
                {
                    this.CancelProcess();
                });
            }
        }


        #endregion



        #endregion
    }
}
