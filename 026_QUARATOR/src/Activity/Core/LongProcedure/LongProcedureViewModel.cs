/*
 * Runs a long server procedure for a phase and follows it to the end on a thread-pool thread. Run
 * reads the procedure name, parameters and unique name from the activity; with no procedure the
 * phase ends at once, otherwise Execute starts the procedure's background processes, polls each
 * process until all have ended, releases them and copies their errors into the script state.
 * Progress and protocol text are updated while polling, the protocol being written to the
 * activity's text box through its dispatcher. An interrupt from the UI only sets a flag that the
 * polling loop acts on. Whatever happens, the state becomes Ended and OnEnded decides from the
 * close mode and the errors whether to terminate the phase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using QUARATOR.Activity.Core.LongProcedure.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.Core.LongProcedure
{
    /// <summary>
    /// Запускает длительную процедуру на сервере, опрашивает ее фоновые процессы до окончания,
    /// выводит ход выполнения и протокол, по окончании передает ошибки в этап и закрывает его
    /// согласно режиму закрытия.
    /// </summary>
    public class LongProcedureViewModel : RBasePhaseViewModel
    {
        /// <summary>
        /// Время ожидания изменений процесса на сервере при одном опросе, секунд.
        /// </summary>
        private const int PollTimeOut = 1;

        private readonly LongProcedureActivityBase m_Activity;
        private readonly List<LongProcedureThreadViewModel> m_Threads = new List<LongProcedureThreadViewModel>();
        private LongProcedureProcessState m_ProcessState = LongProcedureProcessState.Starting;
        private decimal m_Progress;
        private bool m_ShowProtocol = true;
        private bool m_IsProgressType = true;
        /// <summary>
        /// Written by Interrupt on the UI side and read by the polling thread; volatile keeps the
        /// polling loop from missing the change.
        /// </summary>
        private volatile bool m_InterruptRequested;
        private ICommand m_InterruptCommand;

        public LongProcedureViewModel(IActivity activity)
            : base(activity)
        {
            // Null when the activity is not a LongProcedureActivityBase; the iteration text and
            // progress mode then keep their defaults.
            m_Activity = activity as LongProcedureActivityBase;
            if (m_Activity != null)
            {
                IterationDiscription = m_Activity.GetIterationText();
                m_IsProgressType = m_Activity.GetProgressInPercent();
            }
            // Without a script state tracing is off.
            TraceFlag = ScriptState != null && ScriptState.IsSQLTrace;
        }

        #region Параметры запуска

        public string ProcedureName { get; protected set; }

        public string ParameterString { get; protected set; }

        public string UniqueName { get; protected set; }

        /// <summary>
        /// Включена ли трассировка SQL для процедуры.
        /// </summary>
        public bool TraceFlag { get; protected set; }

        #endregion

        #region Свойства, связанные c View

        public string IterationDiscription { get; private set; }

        /// <summary>
        /// true - ход выполнения в процентах, false - в количестве обработанных записей.
        /// </summary>
        public bool IsProgressType
        {
            get { return m_IsProgressType; }
            set
            {
                m_IsProgressType = value;
                RaisePropertyChanged(() => IsProgressType);
            }
        }

        public bool ShowProtocol
        {
            get { return m_ShowProtocol; }
            set
            {
                m_ShowProtocol = value;
                RaisePropertyChanged(() => ShowProtocol);
            }
        }

        public LongProcedureProcessState ProcessState
        {
            get { return m_ProcessState; }
            protected set
            {
                m_ProcessState = value;
                RaisePropertyChanged(() => ProcessState);
            }
        }

        /// <summary>
        /// Ход выполнения: средний процент по процессам или общее количество обработанных записей.
        /// </summary>
        public decimal Progress
        {
            get { return m_Progress; }
            private set
            {
                m_Progress = value;
                RaisePropertyChanged(() => Progress);
            }
        }

        public IList<LongProcedureThreadViewModel> Threads
        {
            // Each call returns a new read-only wrapper over the live list, so the view sees
            // threads added later.
            get { return ThreadsInternal.AsReadOnly(); }
        }

        internal List<LongProcedureThreadViewModel> ThreadsInternal
        {
            get { return m_Threads; }
        }

        protected TextBox ProtocolTextBox
        {
            get { return m_Activity != null ? m_Activity.ProtocolTextBox : null; }
        }

        public ICommand InterruptCommand
        {
            get
            {
                if (m_InterruptCommand == null)
                {
                    m_InterruptCommand = new RDelegateCommand(o => Interrupt(), o => CanInterrupt());
                }
                return m_InterruptCommand;
            }
        }

        #endregion

        /// <summary>
        /// Запускает процедуру и ее опрос в фоновом потоке.
        /// </summary>
        internal void Run()
        {
            // строка параметров готова только после OnStarting этапа
            ProcedureName = m_Activity.GetProcedureNameForDirection();
            ParameterString = m_Activity.GetProcedureParamsForDirection();
            UniqueName = m_Activity.GetUniqueProcedureName();
            if (string.IsNullOrWhiteSpace(ProcedureName))
            {
                // нет процедуры для этого направления (например, отката) - этап выполнен
                ProcessState = LongProcedureProcessState.NotExists;
                m_Activity.Terminate();
                return;
            }
            // Polling runs on a pool thread so the caller, typically the UI, is not blocked while
            // the procedure works.
            ThreadPool.QueueUserWorkItem(o => Execute());
        }

        private void Execute()
        {
            try
            {
                // One provider serves start, polling and release of all processes, and is returned
                // to the pool before errors are copied.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    StartThreads(provider);
                    ProcessState = LongProcedureProcessState.Running;
                    PollThreads(provider);
                    foreach (var thread in m_Threads)
                    {
                        // Every process is released after polling, including those that ended with
                        // an error.
                        thread.End(provider);
                    }
                }
                foreach (var thread in m_Threads.Where(t => t.HasError))
                {
                    // Thread errors reach the script state only after a normal run; on an
                    // exception only the exception is recorded.
                    ScriptState.AddError(thread.Error, thread.ErrorParam);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a start error raised by CreateThreads, is recorded
                // instead of escaping the pool thread.
                ScriptState.ErrorCollection.Add(ex);
            }
            // Reached on both success and failure, so the view always sees Ended and OnEnded
            // always runs.
            ProcessState = LongProcedureProcessState.Ended;
            OnEnded();
        }

        private void StartThreads(IRSaveProvider provider)
        {
            using (IDataReader reader = CreateThreads(provider))
            {
                while (reader.Read())
                {
                    // The first column of each row is the id of one started process; all share the
                    // unique name and OPID.
                    m_Threads.Add(new LongProcedureThreadViewModel(Convert.ToDecimal(reader[0]), UniqueName, ScriptState.OPID));
                }
            }
            // Raised once after all rows are read, so the view refreshes the list in a single
            // step.
            RaisePropertyChanged(() => Threads);
        }

        private void PollThreads(IRSaveProvider provider)
        {
            // With no processes started the loop is skipped, so Average below never sees an empty
            // list.
            while (m_Threads.Any(t => !t.IsEnded))
            {
                if (m_InterruptRequested)
                {
                    // Cleared first so the interrupt is sent once; the state then leaves Running,
                    // which makes CanInterrupt refuse further requests.
                    m_InterruptRequested = false;
                    ProcessState = LongProcedureProcessState.Interrupting;
                    foreach (var thread in m_Threads.Where(t => !t.IsEnded))
                    {
                        thread.Interrupt(provider);
                    }
                }
                // Each unfinished process is polled in turn with the same short timeout per pass.
                foreach (var thread in m_Threads.Where(t => !t.IsEnded))
                {
                    if (thread.Refresh(provider, PollTimeOut))
                    {
                        AddProtocol(thread);
                    }
                }
                // Percent mode averages the processes: 40 and 60 give 50. Record mode adds them:
                // 100 and 250 give 350.
                Progress = IsProgressType
                    ? m_Threads.Average(t => t.Progress)
                    : m_Threads.Sum(t => t.Progress);
            }
        }

        /// <summary>
        /// Закрывает этап по окончании согласно режиму закрытия.
        /// </summary>
        protected virtual void OnEnded()
        {
            var closeMode = m_Activity != null ? m_Activity.GetCloseMode() : LongProcedureCloseMode.Close;
            // Without a script state there are no errors to count.
            bool hasErrors = ScriptState != null && ScriptState.ErrorCollection.Count > 0;
            // Close always terminates; DoNotCloseIfError terminates only when the error collection
            // is empty; any other mode leaves the phase open. DoNotCloseIfError with one recorded
            // error keeps the phase open.
            if (closeMode == LongProcedureCloseMode.Close
                || (closeMode == LongProcedureCloseMode.DoNotCloseIfError && !hasErrors))
            {
                m_Activity.Terminate();
            }
        }

        /// <summary>
        /// Запускает фоновые процессы процедуры; каждая строка результата - идентификатор процесса.
        /// </summary>
        protected virtual IDataReader CreateThreads(IRSaveProvider provider)
        {
            // The operation date is passed only when a script state exists; otherwise null.
            DateTime? workplaceOperDate = ScriptState != null ? (DateTime?)ScriptState.ODDT : null;
            // The progress flag is passed inverted: true means progress is counted in records.
            var startService = new RBackgroundWorkerStartLoadService(ProcedureName, ParameterString, UniqueName,
                Convert.ToInt64(ScriptState.OPID), TraceFlag, !IsProgressType, ScriptState.Rollback, workplaceOperDate);
            IDataReader reader = startService.GetDataReader(provider);
            if (!string.IsNullOrWhiteSpace(startService.Error))
            {
                // The reader is released before throwing, so a failed start leaves no open reader
                // behind.
                if (reader != null)
                {
                    reader.Dispose();
                }
                // The exception is caught in Execute and recorded in the script state.
                throw new RGeneralException(startService.Error, startService.ErrorParam);
            }
            return reader;
        }

        /// <summary>
        /// Выводит новую часть протокола процесса.
        /// </summary>
        internal virtual void AddProtocol(LongProcedureThreadViewModel thread)
        {
            var textBox = ProtocolTextBox;
            // Copied to a local so the queued append keeps this text even after later polls
            // replace LastProtocol.
            string text = thread.LastProtocol;
            if (!ShowProtocol || textBox == null || string.IsNullOrEmpty(text))
            {
                return;
            }
            // The text box belongs to the UI thread, so the append is queued to its dispatcher
            // instead of being made from the polling thread.
            textBox.Dispatcher.BeginInvoke(new Action(() => textBox.AppendText(text)));
        }

        protected virtual bool CanInterrupt()
        {
            // Only a running procedure can be interrupted; Starting, Interrupting and Ended all
            // disable the command.
            return ProcessState == LongProcedureProcessState.Running;
        }

        /// <summary>
        /// Просит фоновые процессы прерваться; прерывание выполняет поток опроса.
        /// </summary>
        public void Interrupt()
        {
            if (CanInterrupt())
            {
                // Only records the request; the polling thread sends it to the processes on its
                // next pass.
                m_InterruptRequested = true;
            }
        }
    }
}
