/*
 * Drives the tax inspection export step. Two dates bound to the view fill the events collection,
 * the chosen event fills the messages collection, and each message command runs a database adapter
 * for the selected message and then rebuilds the messages. Both collections are built lazily in
 * their getters. They are invalidated by nulling the field and raising the property, so the view's
 * next read reloads them. Each is loaded through the report the activity names, or without a
 * report when none is named.
 */
using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the export to the tax inspection step: the tax events of a period, through the
    /// step's events report, and the messages of the chosen event, through its messages report.
    /// A message is cancelled, sent again, deleted, restored, erased or sent anew after its
    /// cancellation as its state allows, its file is shown, and OK saves the messages marked for
    /// export.
    /// </summary>
    public class RExportToTaxInspectionViewModel : RBaseEditablePhaseViewModel
    {
        private readonly RExportToTaxInspectionActivity m_Activity;
        private DateTime m_BeginDate;
        private DateTime m_EndDate;
        private RTaxEventsCollection m_Events;
        private RTaxMessageEvent m_SelectedEvent;
        private RTaxEventMessagesCollection m_Messages;
        private RTaxMessage m_SelectedMessage;
        private ICommand m_RefreshCommand;
        private ICommand m_CancelMessageCommand;
        private ICommand m_ResendMessageCommand;
        private ICommand m_DeleteMessageCommand;
        private ICommand m_UnDeleteMessageCommand;
        private ICommand m_EraseMessageCommand;
        private ICommand m_SendNewAfterCancelCommand;
        private ICommand m_ShowFileCommand;

        public RExportToTaxInspectionViewModel(IActivity activity)
            : base(activity)
        {
            // The cast throws if the model is given any other activity type. Both dates start at
            // the operational day, so the first list covers one day.
            m_Activity = (RExportToTaxInspectionActivity)activity;
            m_BeginDate = m_EndDate = REnvironment.Current.OperDate;
            // OK saves the messages through VirtOnSave, which only the confirm framework runs.
            UseStandardUserConfirmFramework = true;
            Title = "Экспорт в налоговую инспекцию";
        }

        /// <summary>
        /// Начало периода налоговых событий
        /// </summary>
        public DateTime BeginDate
        {
            get { return m_BeginDate; }
            // Every assignment, even of the same date, drops the loaded events and the selection.
            // Nothing checks that the begin date is not after the end date.
            set
            {
                m_BeginDate = value;
                RaisePropertyChanged(() => BeginDate);
                Refresh();
            }
        }

        /// <summary>
        /// Конец периода налоговых событий
        /// </summary>
        public DateTime EndDate
        {
            get { return m_EndDate; }
            set
            {
                m_EndDate = value;
                RaisePropertyChanged(() => EndDate);
                Refresh();
            }
        }

        /// <summary>
        /// Налоговые события периода
        /// </summary>
        public RTaxEventsCollection Events
        {
            get
            {
                // The collection is loaded at most once per period. Refresh nulls the field, and
                // the next read builds and loads a new collection synchronously.
                if (m_Events == null)
                {
                    IReport report = GetReport(m_Activity.TaxEventsReport);
                    m_Events = report == null ? new RTaxEventsCollection(BeginDate, EndDate)
                        : new RTaxEventsCollection(BeginDate, EndDate, report);
                    m_Events.Load();
                }
                return m_Events;
            }
        }

        public RTaxMessageEvent SelectedEvent
        {
            get { return m_SelectedEvent; }
            // Clearing the cached messages before raising Messages makes the view read them again,
            // which loads the new event's messages; a null event leaves Messages null.
            set
            {
                m_SelectedEvent = value;
                m_Messages = null;
                RaisePropertyChanged(() => SelectedEvent);
                RaisePropertyChanged(() => Messages);
            }
        }

        /// <summary>
        /// Сообщения выбранного события
        /// </summary>
        public RTaxEventMessagesCollection Messages
        {
            get
            {
                // With no event selected, nothing is loaded and null is returned, which VirtOnSave
                // checks for.
                if (m_Messages == null && SelectedEvent != null)
                {
                    IReport report = GetReport(m_Activity.TaxMessagesReport);
                    m_Messages = report == null ? new RTaxEventMessagesCollection(SelectedEvent.ID)
                        : new RTaxEventMessagesCollection(SelectedEvent.ID, report);
                    m_Messages.Load();
                }
                return m_Messages;
            }
        }

        public RTaxMessage SelectedMessage
        {
            get { return m_SelectedMessage; }
            set
            {
                m_SelectedMessage = value;
                RaisePropertyChanged(() => SelectedMessage);
            }
        }

        public ICommand RefreshCommand
        {
            // Each command is created on first read and then reused, so its CanExecute always
            // judges whatever message is selected at that moment.
            get { return m_RefreshCommand ?? (m_RefreshCommand = new RDelegateCommand(Refresh)); }
        }

        public ICommand CancelMessageCommand
        {
            get
            {
                return m_CancelMessageCommand ?? (m_CancelMessageCommand = MessageCommand(m => m.IsReadyToCancel,
                    m => new CancelMessageForTaxAdapter(m.TransactionDate, m.TransactionIDInDate, m.RepeatAttemptNumber)));
            }
        }

        public ICommand ResendMessageCommand
        {
            get
            {
                return m_ResendMessageCommand ?? (m_ResendMessageCommand = MessageCommand(m => m.IsReadyToResend,
                    m => new CreateResendMessageForTaxAdapter(m.TransactionDate, m.TransactionIDInDate, m.RepeatAttemptNumber)));
            }
        }

        public ICommand DeleteMessageCommand
        {
            get
            {
                // Delete and undelete identify the message by its date and its number within the
                // date only, without the repeat attempt number the other procedures take.
                return m_DeleteMessageCommand ?? (m_DeleteMessageCommand = MessageCommand(m => m.IsReadyToDeleted,
                    m => new DeleteMessageForTaxAdapter(m.TransactionDate, m.TransactionIDInDate)));
            }
        }

        public ICommand UnDeleteMessageCommand
        {
            get
            {
                return m_UnDeleteMessageCommand ?? (m_UnDeleteMessageCommand = MessageCommand(m => m.IsReadyToUnDeleted,
                    m => new UnDeleteMessageForTaxAdapter(m.TransactionDate, m.TransactionIDInDate)));
            }
        }

        public ICommand EraseMessageCommand
        {
            get
            {
                // This adapter takes the number within the date before the date, the reverse of
                // the other adapters.
                return m_EraseMessageCommand ?? (m_EraseMessageCommand = MessageCommand(m => m.IsReadyToErase,
                    m => new DeleteOneMessageAdapter(m.TransactionIDInDate, m.TransactionDate)));
            }
        }

        public ICommand SendNewAfterCancelCommand
        {
            get
            {
                return m_SendNewAfterCancelCommand ?? (m_SendNewAfterCancelCommand = MessageCommand(m => m.IsReadyToSendNewAfterCancel,
                    m => new CreateNewTaxMessageAfterAdapter(m.TransactionDate, m.TransactionIDInDate, m.RepeatAttemptNumber)));
            }
        }

        /// <summary>
        /// Просмотр файла выбранного сообщения
        /// </summary>
        public ICommand ShowFileCommand
        {
            get
            {
                return m_ShowFileCommand ?? (m_ShowFileCommand = new RDelegateCommand(
                    () =>
                    {
                        // Passes the message's ClobID to the typical ShowClob operation as a
                        // number parameter named ClobId. The command stays disabled until the
                        // selected message can be shown.
                        RNamedNullableValueList parameters = new RNamedNullableValueList();
                        parameters.Add(new RNamedNullableValue("ClobId", new NumberWrapper(SelectedMessage.ClobID)));
                        StartChildOperation(TypicalOperationSystemName.ShowClob, null, parameters);
                    },
                    () => SelectedMessage != null && SelectedMessage.IsCanShowed));
            }
        }

        /// <summary>
        /// Saves the messages of the event; those not marked for export are skipped by the message.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // Reading Messages here may load the selected event's messages if the view has not
            // done so. With no event selected, nothing is saved before the base save runs.
            if (Messages != null)
            {
                foreach (RTaxMessage message in Messages)
                {
                    message.Save(provider);
                }
            }
            base.VirtOnSave(provider, commandParam);
        }

        private void Refresh()
        {
            // The order matters. The events field is nulled first, then clearing the selection
            // drops the messages and notifies, and raising Events last makes the view reload the
            // period's events.
            m_Events = null;
            SelectedEvent = null;
            RaisePropertyChanged(() => Events);
        }

        /// <summary>
        /// A command on the selected message, allowed where the message's state allows it: it runs
        /// the message's procedure and reads the event's messages again.
        /// </summary>
        private ICommand MessageCommand(Func<RTaxMessage, bool> allowed, Func<RTaxMessage, RExecServiceAdapter> adapter)
        {
            return new RDelegateCommand(
                () =>
                {
                    try
                    {
                        // An RGeneralException is shown as errors and the messages are still
                        // reloaded; any other exception escapes and skips the reload.
                        adapter(SelectedMessage).Execute();
                    }
                    catch (RGeneralException ex)
                    {
                        ShowErrors(ex.ErrorCollection);
                    }
                    // Only the messages are reloaded, not the events, so the message's new state
                    // appears while the event list stays as loaded.
                    m_Messages = null;
                    RaisePropertyChanged(() => Messages);
                },
                () => SelectedMessage != null && allowed(SelectedMessage));
        }

        private static IReport GetReport(StringWrapper reportName)
        {
            // A null or whitespace report name gives null, and the collections are then built
            // without a report; otherwise the report is looked up by name through
            // CydaLixReport.GetReport.
            return reportName == null || string.IsNullOrWhiteSpace(reportName.Value) ? null : CydaLixReport.GetReport(reportName.Value);
        }
    }
}
