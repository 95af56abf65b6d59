/*
 * Runs one abstract per-document operation over a batch of documents on a BackgroundWorker, and
 * manages the group-mode panel around it. ShowGroupMode or ShowGroupModeForSelected first sets
 * MultiIsAllDocuments and then opens the panel through IsShowGroupMode, which also disables the
 * rest of the view. GroupModeOk copies either all Documents or the real selection into
 * GroupModeProcessingDocuments and starts the worker. The worker's DoWork calls GroupModeOkSingle
 * for each document and reports rising percentages. On completion, StartGroupModeProcess and
 * IsShowGroupMode are cleared and any exception from the work is shown, while GroupModeBreak only
 * requests cancellation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

using QUARATOR.Business.Card;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public abstract class BaseMultiEditCardGroupOperationViewModel : BaseCardGroupOperationViewModel
    {
        public BaseMultiEditCardGroupOperationViewModel(IActivity activity)
            : base(activity)
        { }

        /// <summary>
        /// Defaults to all documents. ShowGroupModeForSelected sets it to false, and opening or
        /// staying in group mode with an empty selection resets it to true.
        /// </summary>
        private Boolean multiIsAllDocuments = true;

        private Boolean isShowGroupMode;
        public Boolean IsShowGroupMode
        {
            get
            {
                return isShowGroupMode;
            }
            set
            {
                this.isShowGroupMode = value;
                this.RaisePropertyChanged(() => IsShowGroupMode);

                // With no selection there is nothing to process in selected-only mode, so the
                // panel falls back to all documents. ShowGroupModeForSelected sets
                // MultiIsAllDocuments before this setter runs, so an empty selection overrides its
                // false.
                if (isShowGroupMode && selectedDocuments.Count == 0)
                {
                    MultiIsAllDocuments = true;
                }
                
                // The rest of the view stays disabled while the group panel is open and is enabled
                // again when it closes, including when the worker completes.
                Enabled = !isShowGroupMode;
            }
        }

       protected void ShowGroupMode()
        {
            MultiIsAllDocuments = true;
            IsShowGroupMode = true;
        }

        public ICommand ShowGroupModeCommand
        {
            get
            {
                return new RDelegateCommand(ShowGroupMode);
            }
        }

        protected void ShowGroupModeForSelected()
        {
            MultiIsAllDocuments = false;
            IsShowGroupMode = true;
        }

        public ICommand ShowGroupModeForSelectedCommand
        {
            get
            {
                return new RDelegateCommand(ShowGroupModeForSelected);
            }
        }

        protected void HideGroupMode()
        {
            IsShowGroupMode = false;
        }

        public ICommand GroupModeCloseCommand
        {
            get
            {
                return new RDelegateCommand(HideGroupMode);
            }
        }

        /// <summary>
        /// Список документов, которые будут проводиться в группе
        /// </summary>
        private List<RBaseCardSourceDoc> groupModeProcessingDocuments;
        public List<RBaseCardSourceDoc> GroupModeProcessingDocuments
        {
            get
            {
                return groupModeProcessingDocuments;
            }
            set
            {
                this.groupModeProcessingDocuments = value;
                this.RaisePropertyChanged(() => GroupModeProcessingDocuments);
            }
        }

        /// <summary>
        /// Выполнялись ли до нажатия на кнопку ОК какие-либо действия в режиме "Для всех уведомлений"
        /// </summary>
        public virtual Boolean MultiIsAllDocuments
        {
            get
            {
                return multiIsAllDocuments;
            }
            set
            {
                this.multiIsAllDocuments = value;
                this.RaisePropertyChanged(() => MultiIsAllDocuments);
            }
        }

        private int groupModePercent;
        public int GroupModePercent
        {
            get
            {
                return groupModePercent;
            }
            set
            {
                this.groupModePercent = value;
                this.RaisePropertyChanged(() => GroupModePercent);
            }
        }

        private Boolean startGroupModeProcess;
        public Boolean StartGroupModeProcess
        {
            get
            {
                return startGroupModeProcess;
            }
            set
            {
                this.startGroupModeProcess = value;
                this.RaisePropertyChanged(() => StartGroupModeProcess);
            }
        }

        //Этап проведения в режиме "Для всех уведомлений"
        protected BackgroundWorker backgroundWorkerGroupMode;
        /// <summary>
        /// Holds the last percentage sent to ReportProgress in the current run. DoWork resets it to
        /// 0 so that each run reports from the beginning.
        /// </summary>
        private int highestPercentageReached;
        private delegate void GroupModeOkSingleDelegate(RBaseCardSourceDoc doc);

        private void backgroundWorkerGroupMode_DoWork(object sender, DoWorkEventArgs e)
        {
            //We can get the sender, cast it and and call the worker as a convenience
            BackgroundWorker worker = sender as BackgroundWorker;

            int index = 0;
            this.highestPercentageReached = 0;
            int count = this.GroupModeProcessingDocuments.Count;

            foreach (RBaseCardSourceDoc doc in this.GroupModeProcessingDocuments)
            {
                if (worker.CancellationPending)
                {
                    // Once cancellation is requested, the loop keeps going but skips every
                    // remaining document. The document being processed when CancelAsync is called
                    // still finishes.
                    e.Cancel = true;
                }
                else
                {
                    GroupModeOkSingle(doc);
                    // Uses the index before its increment, so with 4 documents the values are 0,
                    // 25, 50 and 75. 0 is never reported because it does not exceed the initial 0,
                    // and 100 is never produced here. An empty list never enters the loop, so
                    // count is not 0 at this division.
                    int percentage = (int)((index * 100.0) / count);
                    if (percentage > this.highestPercentageReached)
                    {
                        this.highestPercentageReached = percentage;
                        worker.ReportProgress(percentage);
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// BackgroundWorker raises this event on the thread that started it when that thread has a
        /// synchronization context, such as the UI thread, so the bound properties are set
        /// directly.
        /// </summary>
        private void backgroundWorkerGroupMode_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            StartGroupModeProcess = false;
            IsShowGroupMode = false;

            // e.Error holds any exception thrown in DoWork, including one from GroupModeOkSingle.
            // The panel is already closed when the error is shown.
            if (e.Error != null)
            {
                ShowErrors(e.Error);
            }
        }

        private void backgroundWorkerGroupMode_ProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            GroupModePercent = e.ProgressPercentage;
        }

        protected abstract void GroupModeOkSingle(RBaseCardSourceDoc doc);

        protected void GroupModeOk()
        {
            // A new list is built on each OK, so the worker processes a fixed batch chosen at this
            // moment and later selection changes do not alter it.
            GroupModeProcessingDocuments = new List<RBaseCardSourceDoc>();
            if (MultiIsAllDocuments)
            {
                GroupModeProcessingDocuments.AddRange(this.Documents);
            }
            else
            {
                foreach (var doc in this.RealSelectedDocuments)
                {
                    // Each selected item is cast to RBaseCardSourceDoc. An item of another type
                    // throws InvalidCastException here, before the worker starts.
                    GroupModeProcessingDocuments.Add((RBaseCardSourceDoc)doc);
                }
            }
            
            GroupModePercent = 0;
            StartGroupModeProcess = true;
            // A new worker with its own handler subscriptions is created for each run. Progress
            // and cancellation support must be enabled before RunWorkerAsync; without them,
            // ReportProgress and CancelAsync throw InvalidOperationException.
            backgroundWorkerGroupMode = new BackgroundWorker();
            backgroundWorkerGroupMode.DoWork += new DoWorkEventHandler(backgroundWorkerGroupMode_DoWork);
            backgroundWorkerGroupMode.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerGroupMode_RunWorkerCompleted);
            backgroundWorkerGroupMode.ProgressChanged += new ProgressChangedEventHandler(backgroundWorkerGroupMode_ProgressChanged);
            backgroundWorkerGroupMode.WorkerReportsProgress = true;
            backgroundWorkerGroupMode.WorkerSupportsCancellation = true;
            backgroundWorkerGroupMode.RunWorkerAsync();
        }

        /// <summary>
        /// Virtual, so a derived class can restrict the OK command; here it is allowed
        /// unconditionally.
        /// </summary>
        public virtual Boolean CanGroupModeOk()
        {
            return true;
        }

        public ICommand GroupModeOkCommand
        {
            get
            {
                return new RDelegateCommand(GroupModeOk, CanGroupModeOk);
            }
        }

        protected void GroupModeBreak()
        {
            // The worker is only created in GroupModeOk, so the views offer this only while
            // StartGroupModeProcess is set.
            this.backgroundWorkerGroupMode.CancelAsync();
        }

        public ICommand GroupModeBreakCommand
        {
            get
            {
                return new RDelegateCommand(GroupModeBreak);
            }
        }

        protected override void OnSelectedDocuments()
        {
            // If the real selection is empty while the panel is open, the batch switches back to
            // all documents, the same rule the IsShowGroupMode setter applies.
            if (this.RealSelectedDocuments.Count == 0 && this.IsShowGroupMode)
            {
                this.MultiIsAllDocuments = true;
            }
        }
    }
}
