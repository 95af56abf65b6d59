/*
 * Drives a long PL/SQL phase procedure that may run in several threads. CreateThreads asks
 * PhaseScriptParallelStartLoadService for a reader of worker threads and turns any reported error
 * into an RGeneralException. Protocol output reaches the base only for the currently selected
 * thread, and SelectedThread swaps the protocol text box content when another thread is picked.
 * OutputProcedureParameter exposes the first thread's output string, which
 * PLSQLPhaseLongProcedureActivity parses when it terminates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Core.Resources;
using QUARATOR.Business.OperationEngine;
using QUARATOR.Core.Internal;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Common;

using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Application;

namespace QUARATOR.ViewModel.OperationEngine
{
    internal class PLSQLPhaseLongProcedureViewModel : LongProcedureViewModel
    {
        bool m_bCheckOutputParameters;
        int m_ThreadsCount;
        object m_SelectedThread = null;

        public PLSQLPhaseLongProcedureViewModel(IActivity activity, bool checkOutputParameters, int threadsCount)
            : base(activity)
        {
            m_bCheckOutputParameters = checkOutputParameters;
            m_ThreadsCount = threadsCount;
            ShowProtocol = true;    // Всегда показ протокола
            IsProgressType = true;  // Всегда отображаем в процентах сколько операций осталось до конца
        }

        #region ILongProcedureViewModel

        public string OutputProcedureParameter
        {
            get
            {
                string result = string.Empty;
                // Empty unless the activity asked for output parameters. Only the first thread's
                // output is returned, whatever the thread count.
                if (m_bCheckOutputParameters)
                {
                    var threadObjCollection = ThreadsInternal;
                    if (threadObjCollection != null && threadObjCollection.Count > 0)
                    {
                        result = threadObjCollection[0].OutputProcedureParameter;
                    }
                }
                return result;
            }
        }

        #endregion

        #region Свойства, связанные c View

        public object SelectedThread
        {
            get { return m_SelectedThread; }
            set
            {
                // Compares by reference, so setting the same object again neither clears the text
                // box nor raises a change notification.
                if (m_SelectedThread != value)
                {
                    var selectedThread = value as LongProcedureThreadViewModel;
                    m_SelectedThread = value;
                    if (ProtocolTextBox != null)
                    {
                        // The box is cleared first, so a value that is not a
                        // LongProcedureThreadViewModel, such as null, leaves it empty.
                        ProtocolTextBox.Text = string.Empty;
                        if (selectedThread != null)
                        {                        
                            ProtocolTextBox.Text = selectedThread.Protocol;
                        }
                    }
                    RaisePropertyChanged(() => SelectedThread);
                }
            }
        }

        internal override void AddProtocol(LongProcedureThreadViewModel thread)
        {
            // With one thread or none, the incoming thread becomes the selection. The field is
            // written directly, bypassing the setter, so the text box is not cleared and no
            // notification is raised. Output from threads that are not selected is not passed to
            // the base.
            if (m_ThreadsCount == 0 || m_ThreadsCount == 1)
            {
                m_SelectedThread = thread;
            }
            var selectedThread = SelectedThread as LongProcedureThreadViewModel;
            if (thread == selectedThread)
            {
                base.AddProtocol(thread);
            }
        }
        #endregion

        protected override IDataReader CreateThreads(IRSaveProvider provider)
        {
            IDataReader workerThreadsReader = null;
            long opId = Convert.ToInt64(ScriptState.OPID);
            // Math.Max turns a thread count of 0 (non-parallel mode) into 1, so at least one
            // thread is always requested.
            var threadsLoadService = new PhaseScriptParallelStartLoadService(ParameterString, opId,
				ScriptState.PHID, ScriptState.SEID, TraceFlag, !IsProgressType, ScriptState.Rollback, Math.Max(m_ThreadsCount, 1));
            // открываем резидера по строковым данным
            workerThreadsReader = threadsLoadService.GetDataReader(provider);

            // A reader returned together with a non-blank Error counts as a failure. It is
            // disposed and cleared so that the throw below handles both cases the same way.
            if (workerThreadsReader != null && !string.IsNullOrWhiteSpace(threadsLoadService.Error))
            {
                workerThreadsReader.Dispose();
                workerThreadsReader = null;
            }
            if (workerThreadsReader == null)
            {
                RError error = null;
                if (!string.IsNullOrWhiteSpace(threadsLoadService.Error))
                {
                    error = new RError(threadsLoadService.Error, threadsLoadService.ErrorParam);
                }
                if (error == null)
                {
                    // Fallback for when the service returned neither a reader nor any error text.
                    error = new RError(RError.TEXT, "Неизвестная ошибка при создании длительных процессов");
                }
                throw new RGeneralException(error);
            }

            return workerThreadsReader;
        }

        protected override bool CanInterrupt()
        {
            // Interruption is allowed only while the process is in the Running state.
            return this.ProcessState == LongProcedureProcessState.Running;
        }
    }
}
