/*
 * Base view model for the operator's file-processing phase. It starts a BackgroundWorker as soon
 * as the phase initializes, and the worker calls the subclass's SendingProcess, which walks the
 * files and updates the counters held here. Protocol records are fetched from the bank operation
 * in increments and appended as batches; ProtocolText rebuilds the displayed text from those
 * batches. While a run is active the OK and Close commands are disabled. When the run ends, the
 * completion handler either leaves at most one error in the script state or continues the phase
 * itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовая ViewModel для операциониста. Выполняет обработку файлов в фоне и отображает протокол
    /// </summary>
    public abstract class ClientFilesWorkViewModel : RBaseEditablePhaseViewModel
    {
        private BackgroundWorker bw;
        private int totalFiles;
        private int processedFiles;
        /// <summary>
        /// Shared with subclasses: the ID of the file being processed, or -1 once the services
        /// report no more files.
        /// </summary>
        protected long nextFileID;
        private bool isPocessStarting;
        private bool isBreaking;
        private int progressPercentage;
        private int errorFiles;
        /// <summary>
        /// Last batch fetched from the bank operation protocol; its final record number sets where
        /// the next fetch starts.
        /// </summary>
        protected IOperationProtocol lastOperationProtocol;
        /// <summary>
        /// Batches of protocol records in fetch order, created on first access.
        /// </summary>
        private List<IOperationProtocol> protocol;
        private ClientFilesWorkModes workMode;
        private RPostReceiveFile receivingFile;
        private RPostSendFile sendingFile;
        private RExchangeFileMemberPathSettingCollection memberPathSetting;

        /// <summary>
        /// Runs on the worker thread. Implementations set TotalFiles, loop over the files and stop
        /// by setting e.Cancel when worker.CancellationPending is seen.
        /// </summary>
        protected abstract void SendingProcess(BackgroundWorker worker, DoWorkEventArgs e);

        public ClientFilesWorkViewModel(IActivity activity, ClientFilesWorkModes workMode)
            : base(activity)
        {
            WorkMode = workMode;
        }

        /// <summary>
        /// Loaded once on first use and then reused for every file of the run.
        /// </summary>
        protected RExchangeFileMemberPathSettingCollection MemberPathSetting
        {
            get
            {
                if (memberPathSetting == null)
                {
                    memberPathSetting = new RExchangeFileMemberPathSettingCollection();
                    memberPathSetting.Load();
                }
                return memberPathSetting;
            }
        }

        public int TotalFiles
        {
            get
            {
                return totalFiles;
            }
            set
            {
                totalFiles = value;
                RaisePropertyChanged(() => TotalFiles);
            }
        }

        public int ProcessedFiles
        {
            get
            {
                return processedFiles;
            }
            set
            {
                processedFiles = value;
                RaisePropertyChanged(() => ProcessedFiles);
            }
        }

        public int ErrorFiles
        {
            get
            {
                return errorFiles;
            }
            set
            {
                errorFiles = value;
                RaisePropertyChanged(() => ErrorFiles);
                // HasError is derived from ErrorFiles, so its change is raised here as well.
                RaisePropertyChanged(() => HasError);
            }
        }

        public bool HasError
        {
            get
            {
                return ErrorFiles > 0;
            }
        }

        public bool IsPocessStarting
        {
            get
            {
                return isPocessStarting;
            }
            set
            {
                isPocessStarting = value;
                RaisePropertyChanged(() => IsPocessStarting);
            }
        }

        public bool IsBreaking
        {
            get
            {
                return isBreaking;
            }
            set
            {
                isBreaking = value;
                RaisePropertyChanged(() => IsBreaking);
            }
        }

        public int ProgressPercentage
        {
            get
            {
                return progressPercentage;
            }
            set
            {
                progressPercentage = value;
                RaisePropertyChanged(() => ProgressPercentage);
            }
        }

        public List<IOperationProtocol> Protocol
        {
            get
            {
                if (protocol == null)
                {
                    protocol = new List<IOperationProtocol>();
                }
                return protocol;
            }
        }

        /// <summary>
        /// Rebuilt on every read: one line per record across all batches, in fetch order.
        /// </summary>
        public string ProtocolText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (IOperationProtocol item in this.Protocol)
                {
                    foreach (IOperationProtocolRecord record in item)
                    {
                        builder.AppendLine(record.Text);
                    }
                }
                return builder.ToString();
            }
        }

        public ClientFilesWorkModes WorkMode
        {
            get
            {
                return workMode;
            }
            set
            {
                workMode = value;
                RaisePropertyChanged(() => WorkMode);
            }
        }

        public RPostSendFile SendingFile
        {
            get
            {
                return sendingFile;
            }
            set
            {
                sendingFile = value;
                RaisePropertyChanged(() => SendingFile);
            }
        }

        public RPostReceiveFile ReceivingFile
        {
            get
            {
                return receivingFile;
            }
            set
            {
                receivingFile = value;
                RaisePropertyChanged(() => ReceivingFile);
            }
        }

        /// <summary>
        /// The worker starts as soon as the phase initializes; no user action is needed to begin.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            InitializeBackgroundWorker();
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// IsPocessStarting stays true for the whole run, so the phase cannot be closed or
        /// confirmed until it ends.
        /// </summary>
        protected override bool OnCanCloseCommand()
        {
            return base.OnCanCloseCommand() && !IsPocessStarting;
        }

        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && !IsPocessStarting;
        }

        private void InitializeBackgroundWorker()
        {
            bw = new BackgroundWorker();
            // CancelProcess relies on this; BackgroundWorker.CancelAsync throws
            // InvalidOperationException when cancellation support is off.
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
        }

        /// <summary>
        /// Only requests cancellation; the running loop sees CancellationPending after it finishes
        /// its current file.
        /// </summary>
        private void CancelProcess()
        {
            IsBreaking = true;
            bw.CancelAsync();
        }

        protected void Continue()
        {
            base.OnOkCommand();
        }

        /// <summary>
        /// The text is stored through a service, not in Protocol, and appears on screen only after
        /// the next ReadProtocol.
        /// </summary>
        protected void PutSendProtocol(string text)
        {
            RClientSendFilesPutProtocolService service = new RClientSendFilesPutProtocolService(text);
            service.Execute();
        }

        protected void PutReceiveProtocol(string text)
        {
            RClientReceiveFilesPutProtocolService service = new RClientReceiveFilesPutProtocolService(text);
            service.Execute();
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Counters are reset before SendingProcess, so each run starts from zero.
            IsPocessStarting = true;
            ProcessedFiles = 0;
            ProgressPercentage = 0;
            ErrorFiles = 0;
            IsBreaking = false;
            // Primes lastOperationProtocol so that ReadProtocol calls during the run fetch only
            // later records; this batch itself is not displayed.
            GetLastOperationProtocol();
            SendingProcess(worker, e);
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool hasErrors = false;
            // Cleared before the command requery, so OK and Close become available again.
            IsPocessStarting = false;
            ReadProtocol();
            CommandManager.InvalidateRequerySuggested();
            // The collection is cleared, then at most one entry is added: the worker's exception,
            // USER_BREAK on cancel, or ELEMENTS_HAVE_ERRORS if any file failed.
            ScriptState.ErrorCollection.Clear();
            // An exception takes precedence over cancellation and over the error count.
            if (e.Error != null)
            {
                ShowErrors(e.Error);
                ScriptState.ErrorCollection.Add(e.Error);
                return;
            }
            if (e.Cancelled)
            {
                ScriptState.ErrorCollection.Add(new RError("USER_BREAK"));
                return;
            }
            // Polls once a second while the activity is still starting, before continuing the
            // phase; an activity that has already ended is not waited for.
            while (Activity.State == ActivityState.Created || Activity.State == ActivityState.Starting)
            {
                Thread.Sleep(1000);
            }
            // Only a run with ErrorFiles at zero continues the phase automatically.
            if (HasError)
            {
                hasErrors = true;
            }
            if (hasErrors)
            {
                ScriptState.ErrorCollection.Add(new RError("ELEMENTS_HAVE_ERRORS"));
            }
            else
            {
                Continue();
            }
        }

        /// <summary>
        /// For example, if the previous batch ended at record 41, the next call asks from 42 and
        /// passes null as the end. If there was no batch yet, or it was empty, the start is null
        /// too.
        /// </summary>
        private IOperationProtocol GetLastOperationProtocol()
        {
            long? fromRecord = null;
            long? toRecord = null;
            if (lastOperationProtocol != null && lastOperationProtocol.Count > 0)
            {
                fromRecord = lastOperationProtocol.Last().RecordNumber + 1L;
            }
            lastOperationProtocol = ScriptState.BankOperation.GetOperationProtocol(fromRecord, toRecord);
            return lastOperationProtocol;
        }

        protected void ReadProtocol()
        {
            IOperationProtocol lastProtocol = GetLastOperationProtocol();
            // Empty batches are dropped, so Protocol holds only batches with records and
            // ProtocolText is re-raised only when something new arrived.
            if (lastProtocol.Count > 0)
            {
                this.Protocol.Add(lastProtocol);
                RaisePropertyChanged(() => ProtocolText);
            }
        }

        /// <summary>
        /// A new command object is created on each read; unlike OK and Close, it is not disabled
        /// during the run.
        /// </summary>
        public ICommand BreakCommand
        {
            get
            {
                return new RDelegateCommand(() => CancelProcess());
            }
        }

        /// <summary>
        /// Calls OnOkCommand directly, the same step the completion handler takes after a clean
        /// run.
        /// </summary>
        public ICommand ContinueCommand
        {
            get
            {
                return new RDelegateCommand(() => Continue());
            }
        }
    }
}
