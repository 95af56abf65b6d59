/*
 * Backs an edit screen for one typical notification record, and converts an e-mail delivery mode
 * to and from booleans for a pair of bound controls. The constructor reads a read-only flag and an
 * optional ID from the owning activity. Without an ID it builds a new record with defaults; with
 * one it loads the record and restores the event type and object type from the record's form.
 * Bound properties mostly pass straight through to the record and raise change notices. Several
 * lists are cached in fields and set back to null when a value they depend on changes, so the next
 * read rebuilds them: event type resets object types, which reset the form list, and report resets
 * report form, which can reset output format. Save and delete each prompt Yes/No, run inside a
 * transaction from a pooled save provider, and call the base OK handling only on success.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Reports;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Business.Core;
using QUARATOR.ProviderService.DALDAVEL.Applications.Activities;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The activity passed in must be an RTypicalNotificationEditActivity, because the constructor
    /// casts to it to read the read-only flag and the record ID.
    /// </summary>
    public class RTypicalNotificationEditViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Resolved at the end of the constructor, and used for the save and delete prompts; if
        /// resolution fails, the field stays null and the activity is terminated.
        /// </summary>
        private QUARATOR.View.Core.IMessageBoxService messageboxService;

        private bool isReadOnly;

        private bool isNew;

        /// <summary>
        /// The record being edited. Most bound properties read and write its members directly, so
        /// it is set in the constructor before anything else touches them.
        /// </summary>
        private RTypicalNotification typicalNotification;

        /// <summary>
        /// Cached channel list, built on first read of ChannelCollection and cleared whenever
        /// SelectedForm changes, because for a new record the allowed channels depend on the form.
        /// </summary>
        private IList<RNotificationChannel> channelCollection;
        
        private RStandardCollection keepingMessageModeCollection;

        private RStandardCollection actualPeriodTypeDurationCollection;
        
        /// <summary>
        /// Cached list of export reports, built once on first read and never cleared.
        /// </summary>
        private List<cutReport> reportCollection;

        private RTypicalNotificationCollection allTypicalNotifications;
        
        /// <summary>
        /// One-item list holding only RAvailableExportFormats.No, built on first need and reused
        /// whenever the report form offers no formats.
        /// </summary>
        private ReadOnlyCollection<RAvailableExportFormats> emptyAvailableFormats;

        private List<IMetadataType> notificationEventTypes;

        private IMetadataType notificationEventType;

        private ICollection<INamedValue> notificationEventObjectTypes;

        private INamedValue notificationEventObjectType;

        /// <summary>
        /// Cached, not yet evaluated form query, cleared when the object type changes so that
        /// FormCollection builds a new one.
        /// </summary>
        private IOrderedEnumerable<RNotificationEvent> objForCollection;

        public RTypicalNotificationEditViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // The flag is read through two levels of Value, so the activity must supply both
            // levels filled in before this view model is built.
            IsReadOnly = ((RTypicalNotificationEditActivity)this.Activity).IsReadOnly.Value.Value;
            // A missing ID means a new record; a present ID is loaded from storage below.
            var typicalNotificationID = ((RTypicalNotificationEditActivity)this.Activity).TypicalNotificationID.Value;

            // IsNew is only ever set to true here; for existing records it keeps its default
            // false.
            if (!typicalNotificationID.HasValue)
            {
                this.IsNew = true;
            }

            if (this.IsNew)
            {
                this.TypicalNotification = new RTypicalNotification(true);
                // Reading KeepingMessageModeCollection loads it on first use, and the item with ID
                // 0 becomes the default keeping mode. The event type chosen next is left null if
                // no type in the list has the requested ID.
                this.TypicalNotification.KeepingMessageMode = this.KeepingMessageModeCollection.FindByID(0);
                // Нотификация "Не передается"
                this.NotificationEventType = this.NotificationEventTypes.Where(t => t.ID == 945).FirstOrDefault();
            }
            else
            {
                // The stored ID is cast to int for the record constructor, and Load then fills the
                // record from storage.
                this.TypicalNotification = new RTypicalNotification((int)typicalNotificationID.Value);
                this.TypicalNotification.Load();

                // Event type and object type are not kept as separate fields of the record. They
                // are restored from its form when that form is an RNotificationEvent, and stay
                // null otherwise.
                if (NotificationEvent != null)
                {
                    this.NotificationEventType = this.NotificationEvent.MetadataObject;
                    // Setting NotificationEventType above cleared the object type list, so this
                    // read rebuilds it for the restored type, and the rebuild may auto-select a
                    // single entry that this assignment then replaces. A value matches when its
                    // text parses to the event's object type ID, for example a value "12" matches
                    // ID 12, or when the value is null and the event has no object type ID. With
                    // no match the selection becomes null.
                    this.NotificationEventObjectType = this.NotificationEventObjectTypes.Where(p =>
                        {
                            // The empty-string check runs before decimal.Parse, so only non-empty
                            // value text is parsed, and that text must be numeric.
                            if (p.Value != null && !string.IsNullOrEmpty(p.Value.ToString()) && decimal.Parse(p.Value.ToString()) == this.NotificationEvent.NotifyEventObjectTypeID)
                            {
                                return true;
                            }
                            if (p.Value == null && !this.NotificationEvent.NotifyEventObjectTypeID.HasValue)
                            {
                                return true;
                            }
                            return false;
                        }
                    ).FirstOrDefault();
                }
            }

            try
            {
                // This runs last, so the record and its selections are already loaded even when
                // resolution fails and the activity is terminated.
                this.messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IMessageBoxService>();
            }
            catch (QUARATOR.Unity.Core.ResolutionFailedException rfe)
            {
                this.ScriptState.AddError("U0001", rfe.RequestedTypeName);
                this.Activity.Terminate();
            }
        }

        #region Bind-свойства

        /// <summary>
        /// OnCanOkCommand also reads this flag, so setting it to true disables saving.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Decides in ChannelCollection whether the channel list is narrowed by form.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return this.isNew;
            }

            set
            {
                this.isNew = value;
                this.RaisePropertyChanged("IsNew");
            }
        }

        public RTypicalNotification TypicalNotification
        {
            get
            {
                return this.typicalNotification;
            }

            set
            {
                this.typicalNotification = value;
                this.RaisePropertyChanged("TypicalNotification");
            }
        }

        /// <summary>
        /// Null whenever the record's form is not an RNotificationEvent, and also when no form is
        /// set.
        /// </summary>
        public RNotificationEvent NotificationEvent
        {
            get
            {
                return this.SelectedForm as RNotificationEvent;
            }
        }

        /// <summary>
        /// Setting a form also clears the cached channel list and announces ChannelCollection, so a
        /// new record sees only the channels still unused for that form.
        /// </summary>
        public ITypicalNotificationForm SelectedForm
        {
            get
            {
                return this.TypicalNotification.Form;
            }

            set
            {
                this.TypicalNotification.Form = value;
                this.RaisePropertyChanged(() => this.SelectedForm);
                this.channelCollection = null;
                this.RaisePropertyChanged(() => this.ChannelCollection);
            }
        }

        /// <summary>
        /// Takes the events from the shared pool whose object type ID equals the selected object
        /// type's parsed value and whose metadata type is the selected event type, sorted by
        /// Comment. A null or empty object type gives a null ID, which matches only events with no
        /// object type ID. The parsed ID is fixed when the query is built, but the lambda reads
        /// NotificationEventType each time the result is enumerated.
        /// </summary>
        public IOrderedEnumerable<RNotificationEvent> FormCollection
        {
            get
            {
                if (this.objForCollection == null)
                {
                    decimal? objectTypeID = (this.NotificationEventObjectType == null || this.NotificationEventObjectType.Value == null || string.IsNullOrEmpty(this.NotificationEventObjectType.Value.ToString()) ? null : (decimal?)decimal.Parse(this.NotificationEventObjectType.Value.ToString()));
                    this.objForCollection = RNotificationCollectionPull.NotificationEvents.Where(entry => entry.NotifyEventObjectTypeID == objectTypeID && entry.MetadataObject == this.NotificationEventType).OrderBy(entry => entry.Comment);
                }
                return this.objForCollection;
            }
        }

        /// <summary>
        /// A new record with a form gets the channels not yet used by other typical notifications
        /// for that form, and this loads all typical notifications on first need. A new record
        /// without a form, and any existing record, gets the full channel list.
        /// </summary>
        public IList<RNotificationChannel> ChannelCollection
        {
            get
            {
                if (this.channelCollection == null)
                {
                    if (this.IsNew)
                    {
                        if (this.TypicalNotification.Form != null)
                        {
                            this.channelCollection = this.AllTypicalNotifications.GetUnUsedChannelsForForm(this.TypicalNotification.Form);
                        }
                        else
                        {
                            this.channelCollection = RNotificationChannelList.NotificationChannelList;
                        }
                    }
                    else
                    {
                        this.channelCollection = RNotificationChannelList.NotificationChannelList;
                    }
                }

                return this.channelCollection;
            }
        }
        
        /// <summary>
        /// Not cached: every read returns the application states of the record's current metadata
        /// type.
        /// </summary>
        public IStateCollection SendingModeCollection
        {
            get
            {
                return this.TypicalNotification.MetadataObject.ApplicationStates;
            }
        }
        
        /// <summary>
        /// Loaded once from the shared standard collection pool and then reused; the display list
        /// below is built from it.
        /// </summary>
        private RStandardCollection ActualPeriodTypeDurationCollection
        {
            get
            {
                if (this.actualPeriodTypeDurationCollection == null)
                {
                    this.actualPeriodTypeDurationCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodType, true);
                }

                return this.actualPeriodTypeDurationCollection;
            }
        }

        /// <summary>
        /// A new collection is built on every read, so callers that keep a selected item must look
        /// it up again by ID, as RefreshActualPeriodTypeDurationCollection does. Each item keeps
        /// its ID, StringID and Name, but its display text comes from the period type symbol
        /// combined with the current number of periods. An empty text is replaced by the
        /// placeholder string.
        /// </summary>
        public RStandardCollection ActualPeriodTypeDurationCollectionForShow
        {
            get
            {
                RStandardCollection colltn = new RStandardCollection();
                string str;
                RStandardCollectionItem stdCollectionItem;
                foreach (var item in this.ActualPeriodTypeDurationCollection)
                {
                    str = RDatePeriodDuration.PeriodTypeToString(RUnitToDays.Symbol2Number(item.StringID), this.TypicalNotification.ActualPeriodDuration.NumberOfPeriods);
                    stdCollectionItem = new RStandardCollectionItem(item.ID, item.StringID, (string.IsNullOrEmpty(str) ? "<Не отслеживается>" : str), item.Name);
                    colltn.Add(stdCollectionItem);
                }

                return colltn;
            }
        }

        /// <summary>
        /// The display texts depend on this number, so the setter rebuilds the period type list and
        /// selects the same period type again.
        /// </summary>
        public decimal? NumberOfPeriods
        {
            get
            {
                return this.TypicalNotification.ActualPeriodDuration.NumberOfPeriods;
            }
            set
            {
                this.TypicalNotification.ActualPeriodDuration.NumberOfPeriods = value;
                this.RaisePropertyChanged("NumberOfPeriods");
                this.RefreshActualPeriodTypeDurationCollection();
            }
        }

        /// <summary>
        /// Writes directly into the record's period duration; no list is rebuilt.
        /// </summary>
        public QUARATOR.Collection.IStandardCollectionItem SelectedActualPeriodTypeDuration
        {
            get
            {
                return this.TypicalNotification.ActualPeriodDuration.PeriodType;
            }
            set
            {
                this.TypicalNotification.ActualPeriodDuration.PeriodType = value;
                this.RaisePropertyChanged("SelectedActualPeriodTypeDuration");
            }
        }

        public RNotificationChannel SelectedChannel
        {
            get
            {
                return this.TypicalNotification.NotificationChannel;
            }
            set
            {
                // The record holds the channel, so reading it back returns what was stored here.
                this.TypicalNotification.NotificationChannel = value;

                this.RaisePropertyChanged("SelectedChannel");

                // Сбор почты
                if (this.TypicalNotification.NotificationChannel != null && this.TypicalNotification.NotificationChannel.NotificationChannel == NotificationChannels.EmailReceiving && this.TypicalNotification.EmailDeliveryMode == EmailNotificationDeliveryModes.Unknown)
                {
                    // Gives e-mail receiving a default delivery mode, but only when the mode is
                    // still Unknown, so a mode the user already chose is kept.
                    this.TypicalNotification.EmailDeliveryMode = EmailNotificationDeliveryModes.ViewAndSBS;
                }
            }
        }

        /// <summary>
        /// Loaded on first read, including the read in the constructor for a new record, and cached
        /// afterwards.
        /// </summary>
        public RStandardCollection KeepingMessageModeCollection
        {
            get
            {
                if (this.keepingMessageModeCollection == null)
                {
                    this.keepingMessageModeCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.EmailNotificationKeepingMessageMode);
                }

                return this.keepingMessageModeCollection;
            }
        }

        /// <summary>
        /// Takes all reports, sorts them by name and keeps only those of type ExportToReport,
        /// copying them into a list once. Later changes to the report source are not picked up.
        /// </summary>
        public List<cutReport> ReportCollection
        {
            get
            {
                if (this.reportCollection == null)
                {
                    var fullCollection = RReportsList.Reports;
                    var ordCollection = fullCollection.OrderBy(entry => entry.Name);
                    var expCollection = ordCollection.Where<cutReport>(entry => entry.Type == RReportType.ExportToReport);

                    this.reportCollection = new List<cutReport>();

                    foreach (var item in expCollection)
                    {
                        this.reportCollection.Add(item);
                    }
                }
                
                return this.reportCollection;
            }
        }

        /// <summary>
        /// Not cached: every read looks the selected report up again by its ShortName and returns
        /// its forms. With no report selected it returns null.
        /// </summary>
        public List<RReportForm> ReportFormCollection
        {
            get
            {
                if (this.TypicalNotification.Report != null)
                {
                    return CydaLixReport.GetReport(this.TypicalNotification.Report.ShortName).Forms;
                }

                return null;
            }
        }

        /// <summary>
        /// Changing the report announces a new form list and then clears the selected form. Through
        /// the SelectedReportForm setter, that clearing can also reset the output format.
        /// </summary>
        public cutReport SelectedReport
        {
            get
            {
                return this.TypicalNotification.Report;
            }
            set
            {
                this.TypicalNotification.Report = value;

                this.RaisePropertyChanged("SelectedReport");
                this.RaisePropertyChanged("ReportFormCollection");
                this.SelectedReportForm = null;
            }
        }

        /// <summary>
        /// Loaded from storage on first use, which happens only when a new record with a form asks
        /// for its channel list.
        /// </summary>
        private RTypicalNotificationCollection AllTypicalNotifications
        {
            get
            {
                if (this.allTypicalNotifications == null)
                {
                    this.allTypicalNotifications = new RTypicalNotificationCollection();
                    this.allTypicalNotifications.Load();
                }

                return this.allTypicalNotifications;
            }
        }

        /// <summary>
        /// After the form changes, an output format that the new form does not offer falls back to
        /// No. For example, clearing the form leaves AvailableFormats holding only No, so any other
        /// format is replaced by No. A format that is already No is left unchanged.
        /// </summary>
        public RReportForm SelectedReportForm
        {
            get
            {
                return this.TypicalNotification.ReportForm;
            }
            set
            {
                this.TypicalNotification.ReportForm = value;

                this.RaisePropertyChanged("SelectedReportForm");
                this.RaisePropertyChanged("ReportFormOutputFormatCollection");

                // Проверяем, поддерживает ли форма отчета выбранный формат
                if (this.AvailableFormats.IndexOf(this.SelectedReportFormOutputFormat) < 0 && this.SelectedReportFormOutputFormat != RAvailableExportFormats.No)
                {
                    this.SelectedReportFormOutputFormat = RAvailableExportFormats.No;
                }
            }
        }

        /// <summary>
        /// Returns the report form's own formats when it lists at least one. With no form, or a
        /// form listing none, it returns the shared list holding only No, so the result is never
        /// null or empty.
        /// </summary>
        private ReadOnlyCollection<RAvailableExportFormats> AvailableFormats
        {
            get
            {
                ReadOnlyCollection<RAvailableExportFormats> availableFormats = null;
                if (this.TypicalNotification.ReportForm != null)
                {
                    availableFormats = this.TypicalNotification.ReportForm.AvailableExportFormats;
                }

                if (availableFormats == null || (availableFormats != null && availableFormats.Count == 0))
                {
                    if (this.emptyAvailableFormats == null)
                    {
                        List<RAvailableExportFormats> localList = new List<RAvailableExportFormats>();
                        localList.Add(RAvailableExportFormats.No);
                        this.emptyAvailableFormats = new ReadOnlyCollection<RAvailableExportFormats>(localList);
                    }

                    availableFormats = this.emptyAvailableFormats;
                }
                
                return availableFormats;
            }
        }

        /// <summary>
        /// Rebuilt on every read from the currently available formats, so it follows the report
        /// form.
        /// </summary>
        public IDictionary<RAvailableExportFormats, string> ReportFormOutputFormatCollection
        {
            get
            {
                return EnumUtility.GetDictionary<RAvailableExportFormats>(this.AvailableFormats);
            }
        }

        public RAvailableExportFormats SelectedReportFormOutputFormat
        {
            get
            {
                return this.TypicalNotification.ReportFormOutputFormat;
            }
            set
            {
                this.TypicalNotification.ReportFormOutputFormat = value;
                this.RaisePropertyChanged("SelectedReportFormOutputFormat");
            }
        }

        /// <summary>
        /// Built once from the business metadata type fetched by ID: its real child types, leaving
        /// out the parent type's own ID, sorted by name.
        /// </summary>
        public List<IMetadataType> NotificationEventTypes
        {
            get
            {
                if (this.notificationEventTypes == null)
                {
                    // "Извещение об исполненном событии"
                    var notificationEventType = REnvironment.Current.SystemPreferences.MetadataManager.GetBusinessMetadataType(953);
                    this.notificationEventTypes = notificationEventType.AllRealChildrenTypes.Where(t => t.ID != 953).OrderBy(t => t.Name).ToList();
                }

                return this.notificationEventTypes;
            }
        }
        /// <summary>
        /// Clears the object type list so that the next read rebuilds it for this type. The form
        /// list is cleared only through NotificationEventObjectType, and the rebuild sets that
        /// property only when exactly one object type exists.
        /// </summary>
        public IMetadataType NotificationEventType
        {
            get
            {
                return this.notificationEventType;
            }
            set
            {
                this.notificationEventType = value;

                this.RaisePropertyChanged(() => this.NotificationEventType);

                this.notificationEventObjectTypes = null;
                this.RaisePropertyChanged(() => this.NotificationEventObjectTypes);
            }
        }

        /// <summary>
        /// Reads the possible values of the event type's ANID attribute, so NotificationEventType
        /// must be set before this is read. When exactly one value exists, it is selected at once,
        /// which also clears the form list.
        /// </summary>
        public ICollection<INamedValue> NotificationEventObjectTypes
        {
            get
            {
                if (this.notificationEventObjectTypes == null)
                {
                    // Атрибут "Вид объекта, на котором проставлена отметка об исполненном наступлении события"
                    this.notificationEventObjectTypes = ((IHavePossibleValues)this.NotificationEventType.Attributes.FindByShortName("ANID")).GetPossibleValues(null);
                    if (this.notificationEventObjectTypes.Count == 1)
                    {
                        this.NotificationEventObjectType = this.notificationEventObjectTypes.First();
                    }
                }

                return this.notificationEventObjectTypes;
            }
        }
        /// <summary>
        /// Every change clears the cached form query and announces FormCollection, so the form list
        /// always reflects the current object type.
        /// </summary>
        public INamedValue NotificationEventObjectType
        {
            get
            {
                return this.notificationEventObjectType;
            }
            set
            {
                this.notificationEventObjectType = value;

                this.RaisePropertyChanged(() => this.NotificationEventObjectType);

                this.objForCollection = null;
                this.RaisePropertyChanged(() => this.FormCollection);
            }
        }
        #endregion

        #region Обработчики событий
        /// <summary>
        /// The change notice goes out first, so the binding rereads the display list. The current
        /// period type ID is then saved, because PeriodType must not be null at this point. The
        /// selection is cleared and set again to the item with that ID in a freshly built list, so
        /// it points to an item from a current list rather than an older one. If no item has that
        /// ID, the selection ends up null.
        /// </summary>
        private void RefreshActualPeriodTypeDurationCollection()
        {
            this.RaisePropertyChanged("ActualPeriodTypeDurationCollectionForShow");
            int selectedID = this.TypicalNotification.ActualPeriodDuration.PeriodType.ID;
            this.SelectedActualPeriodTypeDuration = null;
            this.SelectedActualPeriodTypeDuration = this.ActualPeriodTypeDurationCollectionForShow.FindByID(selectedID);
        }
        #endregion

        /// <summary>
        /// Builds the period type display list and its selection before the base initialization
        /// runs.
        /// </summary>
        protected override void OnInitialize()
        {
            this.RefreshActualPeriodTypeDurationCollection();
            base.OnInitialize();
        }

        #region Команды
        /// <summary>
        /// A new command instance is created on each read, and it can always execute.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RDelegateCommand(() => this.DeleteDocument(), () => this.CanDeleteDocument());
            }
        }

        /// <summary>
        /// After a Yes answer, the delete runs in its own transaction. Any failure rolls back and
        /// shows errors; an exception that is not an RGeneralException is wrapped using its full
        /// ToString text. Only a completed delete leads to base.OnOkCommand, which skips the save
        /// prompt in this class's OnOkCommand override.
        /// </summary>
        private void DeleteDocument()
        {
            bool isSuccess = false;
            
            if (this.messageboxService.Show("Удалить типовое информационное уведомление?", "Внимание", QUARATOR.View.Core.MessageBoxServiceButton.YesNo, QUARATOR.View.Core.MessageBoxServiceImage.Question) == QUARATOR.View.Core.MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider currentSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {                        
                        currentSaveProvider.BeginTransaction(this.ScriptState);

                        this.TypicalNotification.Delete(currentSaveProvider);

                        currentSaveProvider.Commit();
                        isSuccess = true;
                    }
                    catch (RGeneralException gex)
                    {
                        currentSaveProvider.Rollback();
                        this.ShowErrors(gex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        currentSaveProvider.Rollback();
                        this.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                    }
                }
            }

            if (isSuccess)
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Always allows deleting, read-only mode included.
        /// </summary>
        private bool CanDeleteDocument()
        {
            return true;
        }
        #endregion

        #region Переопределение
        /// <summary>
        /// OK is enabled only when editing is allowed and the record reports unsaved changes.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return !this.IsReadOnly && this.TypicalNotification.NeedToSave;
        }

        /// <summary>
        /// After a Yes answer, the record is saved in a transaction, with one optional retry when
        /// the first attempt raises an RGeneralException. A No answer or a failed save leaves the
        /// screen open, because base.OnOkCommand runs only after a commit.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool isSuccess = false;
            if (this.messageboxService.Show("Сохранить параметры типового информационного уведомления?", "Внимание", QUARATOR.View.Core.MessageBoxServiceButton.YesNo, QUARATOR.View.Core.MessageBoxServiceImage.Question) == QUARATOR.View.Core.MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider currentSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        currentSaveProvider.BeginTransaction(this.ScriptState);

                        // When the selected period type has ID 0, the number of periods and the
                        // addition days are cleared before saving. For example, 3 periods with
                        // type ID 0 are stored as null.
                        if (this.SelectedActualPeriodTypeDuration.ID == 0)
                        {
                            this.TypicalNotification.ActualPeriodDuration.NumberOfPeriods = null;
                            this.TypicalNotification.ActualPeriodDuration.AdditionDays = null;
                        }

                        this.TypicalNotification.Save(currentSaveProvider);

                        currentSaveProvider.Commit();
                        isSuccess = true;
                    }
                    catch (RGeneralException gex)
                    {
                        // The rollback is guarded because the transaction may already have ended
                        // when the exception was raised.
                        if (currentSaveProvider.IsTransactionActive)
                        {
                            currentSaveProvider.Rollback();
                        }
                        
                        // A true result from ShowErrors leads to a second save attempt in a fresh
                        // transaction; false ends the command without closing the screen.
                        var isContinue = this.ShowErrors(gex.ErrorCollection);

                        if (isContinue)
                        {
                            try
                            {
                                currentSaveProvider.BeginTransaction(this.ScriptState);
                                this.TypicalNotification.Save(currentSaveProvider);

                                currentSaveProvider.Commit();
                                isSuccess = true;
                            }
                            catch (RGeneralException retryException)
                            {
                                // Only real errors in the retry's collection roll back and get
                                // recorded and shown. When it holds no real errors, the data was
                                // already written, so a still-active transaction is committed and
                                // the save counts as a success.
                                if (retryException.ErrorCollection.GetOnlyErrorsCollection.Count() > 0)
                                {
                                    if (currentSaveProvider.IsTransactionActive)
                                    {
                                        currentSaveProvider.Rollback();
                                    }

                                    this.ScriptState.ErrorCollection.Add(retryException);
                                    this.ShowErrors(retryException.ErrorCollection);
                                }
                                else
                                {
                                    // Значит, произошел какой то фатал, который позволил сохранить, а на выполнении скрипта произошла ошибка
                                    if (currentSaveProvider.IsTransactionActive)
                                    {
                                        currentSaveProvider.Commit();
                                        isSuccess = true;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any other exception during the retry is rolled back if still
                                // active, recorded in ScriptState and shown.
                                if (currentSaveProvider.IsTransactionActive)
                                {
                                    currentSaveProvider.Rollback();
                                }

                                this.ScriptState.ErrorCollection.Add(ex);
                                this.ShowErrors(ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handles exceptions from the first attempt that are not
                        // RGeneralException; there is no retry for these.
                        if (currentSaveProvider.IsTransactionActive)
                        {
                            currentSaveProvider.Rollback();
                        }

                        this.ScriptState.ErrorCollection.Add(ex);
                        this.ShowErrors(ex);
                    }
                }
            }

            // The base OK handling runs only after a successful commit, whether from the first
            // attempt or from the retry.
            if (isSuccess)
            {
                base.OnOkCommand();
            }
        }
        #endregion
    }

    /// <summary>
    /// Двоичный конвертер значения <see cref="EmailNotificationDeliveryModes"/> в определенные режимы работы с представлениями.
    /// </summary>
    [ValueConversion(typeof(EmailNotificationDeliveryModes), typeof(bool?))]
    public class EmailNotificationDeliveryModesToBoolConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Maps a delivery mode to a bool for one of two paired controls, chosen by the parameter
        /// "1" or anything else, with "0" as the default. ViewAndSBS gives true for "1" and false
        /// otherwise; Save gives the opposite; any other mode gives null. For example, Save with
        /// parameter "1" gives false, and Save with no parameter gives true. The value must be an
        /// EmailNotificationDeliveryModes value, and a non-null parameter must be a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? result = null;

            var caseValue = (EmailNotificationDeliveryModes)value;
            string par = "0";
            if (parameter != null)
            {
                par = (string)parameter;
            }

            if (caseValue == EmailNotificationDeliveryModes.ViewAndSBS)
            {
                if (par == "1")
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                if (caseValue == EmailNotificationDeliveryModes.Save)
                {
                    if (par == "1")
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reverses Convert. A null value gives Unknown; true gives ViewAndSBS for "1" and Save
        /// otherwise; false gives the opposite pair. For example, false with the default "0" gives
        /// ViewAndSBS, which Convert turns back into false for "0".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = EmailNotificationDeliveryModes.Unknown;
            string par = "0";
            if (parameter != null)
            {
                par = (string)parameter;
            }

            if (value != null)
            {
                var caseValue = (bool)value;

                if (caseValue)
                {
                    if (par == "1")
                    {
                        result = EmailNotificationDeliveryModes.ViewAndSBS;
                    }
                    else
                    {
                        result = EmailNotificationDeliveryModes.Save;
                    }
                }
                else
                {
                    if (par == "1")
                    {
                        result = EmailNotificationDeliveryModes.Save;
                    }
                    else
                    {
                        result = EmailNotificationDeliveryModes.ViewAndSBS;
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
