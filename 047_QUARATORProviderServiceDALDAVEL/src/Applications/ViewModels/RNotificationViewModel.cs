/*
 * Binds one notification business object to an editing window. Either a new object is created or
 * an existing one is loaded, depending on IsCreateNew at the moment Notification is first read, so
 * that flag must be set before anything touches Notification. Choosing a typical notification
 * writes it into the object, clears the channel list and address, and re-raises the flags that
 * depend on its channel. Attached files are rebuilt from the notice's active links of typical link
 * 157. On OK, after the user confirms, missing file links are added, stale ones are marked
 * deleted, and the object is saved in one transaction; the base OK runs only when that save
 * succeeds or nothing needed saving.
 */
#pragma warning disable 1591

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
	using System.ComponentModel;
	using System.Windows;
	using System.Linq.Expressions;

	using QUARATOR.Core;
	using QUARATOR.Core.Collections;
	using QUARATOR.SignatureService;
	using QUARATOR.AccessControl.Simple;
	using QUARATOR.Activity.Core;
	using QUARATOR.Interop;
	using QUARATOR.ViewModel.Core;
	using QUARATOR.Common;
	using QUARATOR.Unity.Core;
	using QUARATOR.View.Core;
	using QUARATOR.Collection;

    /// <summary>
    /// Модель представления для информационного уведомления
    /// </summary>
	internal class RNotificationViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Сервис для взаимодействия с сообщениями
        /// </summary>
        private IMessageBoxService objMessageBoxService;

        /// <summary>
        /// bool - включен ли режим редактирования ? 
        /// </summary>
        private bool bIsEditMode;

        /// <summary>
        /// bool - включен ли режим создания нового объекта ?     
        /// </summary>
        private bool bIsCreateNew;

        /// <summary>
        /// бизнес-объект "Информационное уведомление"
        /// </summary>
        private Business.ProviderServices.Notification.RNotification objNotification;

        /// <summary>
        /// Коллекция бизнес-объктов "Типовое информационное уведомление"
        /// </summary>
        private Business.ProviderServices.Notification.RTypicalNotificationCollection objTypicalNotificationCollection;

        /// <summary>
        /// Бизнес-объект "Типовое информационное уведомление"
        /// </summary>
        private Business.ProviderServices.Notification.RTypicalNotification objSelectedTypicalNotification;

        /// <summary>
        /// Коллекция бизнес-объектов адресат
        /// </summary>
        private RStandardCollection objRecipients;
		
        /// <summary>
        /// Коллекция бизнес-объктов канал отправки информационного уведомлениия
        /// </summary>
        private RStandardCollection objStandardChannels;

        /// <summary>
        /// Коллекция бизнес-объктов канал отправки информационного уведомлениия
        /// </summary>
        private RStandardCollection objChannels;

        /// <summary>
        /// Бизнес-объект канал отправки информационного уведомлениия
        /// </summary>
        private IStandardCollectionItem objSelectedChannel;

        /// <summary>
        /// Бизнес-объект коллекция прикрепленных файлов
        /// </summary>
        private Business.Core.ROwnerFileObjectCollection objAttachedFiles;

        /// <summary>
        /// Создает экземпляр
        /// </summary>
        public RNotificationViewModel (IActivity activity) : base(activity)
        {
            // Both flags start false and their setters raise PropertyChanged. Until a caller sets
            // IsCreateNew, the first read of Notification loads an existing object instead of
            // creating one.
            this.IsCreateNew = false;
            this.IsEditMode = false;

        }

        #region Implementation QUARATOR.ViewModel.Core.RBaseViewModel

        /// <summary>
        /// Действия при закрытии окна
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            // Detaches the handler that the Notification getter attached when it built the object,
            // after the base close logic has run.
            this.objNotification.PropertyChanged -= this.Notification_PropertyChanged;
        }

        #endregion Implementation QUARATOR.ViewModel.Core.RBaseViewModel

        /// <summary>
        /// Сервис для взаимджествия с сообщениями
        /// </summary>
        private IMessageBoxService MessageBoxService
        {
            get
            {
                // The service is resolved once and cached. If resolution fails, error U0001 is
                // recorded with the requested type name, the activity is terminated, and the field
                // stays null, so null is returned.
                if (this.objMessageBoxService == null)
                    try
                    {
                        this.objMessageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    }
                    catch (ResolutionFailedException e)
                    {
                        this.ScriptState.AddError("U0001", e.RequestedTypeName);
                        this.Activity.Terminate();
                    }

                return this.objMessageBoxService;
            }
        }

#region IsEditMode

        /// <summary>
        /// Включен ли режим редактирования
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return this.bIsEditMode;
            }

            set
            {
                this.bIsEditMode = value;
                this.RaisePropertyChanged(() => IsEditMode);
            }
        }

        /// <summary>
        /// Включен ли режим создания новой записи
        /// </summary>
        public bool IsCreateNew
        {
            get
            {
                return this.bIsCreateNew;
            }

            set
            {
                this.bIsCreateNew = value;
                this.RaisePropertyChanged(() => IsCreateNew);
            }
        }

#endregion

#region Notification

        /// <summary>
        /// Информационное уведомление
        /// </summary>
        public Business.ProviderServices.Notification.RNotification Notification
        {
            get
            {
                // The object is built on the first read only. The IsCreateNew value at that moment
                // picks the branch, and later changes to IsCreateNew do not rebuild it.
                if (this.objNotification == null)
                {
                    if (IsCreateNew)
                    {
                        this.objNotification = new Business.ProviderServices.Notification.RNotification();
                        // A new notice is created against the current bank operation from the
                        // script state, with null as the second argument.
                        this.objNotification.Create(this.ScriptState.BankOperation, null);
                    }
                    else
                    {
                        // An existing notice comes from the primary object ID and type ID of the
                        // first operation document, so OperationDocuments must hold at least one
                        // entry on this path.
                        this.objNotification = BusinessFactory.RBusinessObjectFactory.Current.GetObject(this.ScriptState.OperationDocuments[0].PrimaryObjectID, this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID) as Business.ProviderServices.Notification.RNotification;
                        this.objNotification.Load();
                    }

                    // The subscription is made right after construction, so each object the getter
                    // builds is observed exactly once. OnClose removes it.
                    this.objNotification.PropertyChanged += this.Notification_PropertyChanged;
                }

                return this.objNotification;
            }
        }

        /// <summary>
        /// Обработка событий от Стандартного Свойства Notification в секции После обработчика PropertyChanged
        /// </summary>
        /// <param name="sender">отправитель события</param>
        /// <param name="e">аргументы</param>
        private void Notification_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Content changes are forwarded, as IsContentPresent, because that is the one
            // view-model property computed from Content.
            if (e.PropertyName == "Content")
            {
                this.RaisePropertyChanged("IsContentPresent");
            }
        }

#endregion Notification

        /// <summary>
        /// Типовые информационные уведомления
        /// </summary>
        public Business.ProviderServices.Notification.RTypicalNotificationCollection TypicalNotificationCollection
        {
            get
            {
                // The typical notifications are loaded from storage on the first read and reused
                // for the life of the view model.
                if (this.objTypicalNotificationCollection == null)
                {
                    this.objTypicalNotificationCollection = new Business.ProviderServices.Notification.RTypicalNotificationCollection();
                    this.objTypicalNotificationCollection.Load();
                }

                return this.objTypicalNotificationCollection;
            }
        }

        /// <summary>
        /// Выбранный пользователем типовой объект
        /// </summary>
        public Business.ProviderServices.Notification.RTypicalNotification SelectedTypicalNotification
        {
            get
            {
                // Until the user picks a value, the getter falls back to the typical notification
                // already stored on the notice, so an edited notice shows its saved choice.
                if (this.objSelectedTypicalNotification == null && Notification.TypicalNotification != null)
                {
                    this.objSelectedTypicalNotification = Notification.TypicalNotification;
                }
                return this.objSelectedTypicalNotification;
            }

            set
            {
                // The comparison is by reference, so assigning the same object again does nothing
                // and leaves the channel list and address untouched.
                if (this.objSelectedTypicalNotification != value)
                {
                    this.objSelectedTypicalNotification = value;
                    this.Notification.TypicalNotification = this.objSelectedTypicalNotification;

                    // Setting Channels to null drops the cached, possibly filtered list and raises
                    // Channels. The next read rebuilds the list from the new typical
                    // notification's channel.
                    this.Channels = null;
                    // The address is cleared because a new typical notification can change the
                    // channel and recipients. SelectedRecipient is re-raised below so bound
                    // controls re-read it from the cleared address.
                    this.Notification.Address = string.Empty;

                    // These three properties all depend on the selected typical notification or
                    // its channel, so bound controls must refresh after it changes.
                    RaisePropertyChanged("IsFilesPresent");
                    RaisePropertyChanged("IsRecipientsListVisibility");
                    RaisePropertyChanged("SelectedRecipient");
                }
            }
        }

#region Recipients

        /// <summary>
        /// Коллекция бизнес объктов Адресат
        /// </summary>
        public RStandardCollection Recipients
        {
            get
            {
                if (this.objRecipients == null)
                {
                    // The e-mail address collection comes from the standard collection pool and is
                    // cached on first read.
                    this.objRecipients = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.EmailAddresses);
                }

                return this.objRecipients;
            }
        }

        /// <summary>
        /// Выбранный адресат
        /// </summary>
        public RStandardCollectionItem SelectedRecipient
        {
            get
            {
                // No selection is stored here. The recipient is looked up in Recipients by
                // Notification.Address on every read, so the address on the notice is the only
                // source of truth.
                return Recipients.FindByID(this.Notification.Address);
            }
            set
            {
                // A null selection clears the address instead of leaving the previous one;
                // otherwise the item's StringID becomes the address.
                if (value != null)
                {
                    this.Notification.Address = value.StringID;
                }
                else
                {
                    this.Notification.Address = string.Empty;
                }
            }
        }

#endregion

#region Channels

        /// <summary>
        /// Коллекция бизнес объктов Канал отправки информационного уведомления
        /// </summary>
        private RStandardCollection StandardChannels
        {
            get
            {
                if (this.objStandardChannels == null)
                {
                    // This is the full list of sending-channel types from the pool, cached and
                    // used as the source for Channels.
                    this.objStandardChannels = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationSendingChannelTypes);
                }

                return this.objStandardChannels;
            }
        }

        /// <summary>
        /// Коллекция бизнес объктов Канал отправки информационного уведомления
        /// </summary>
        public RStandardCollection Channels
        {
            get
            {
                // When the typical notification names a channel, only the standard entries with
                // that ID are kept. For example, typical channel ID 5 gives a collection holding
                // just the standard entry with ID 5.
                if (this.objChannels == null && SelectedTypicalNotification != null && SelectedTypicalNotification.Channel != null)
                {
                    IEnumerable<IStandardCollectionItem> typicalChannels = from entry in this.StandardChannels where entry.ID == this.SelectedTypicalNotification.Channel.ID select entry;
                    this.objChannels = new RStandardCollection(typicalChannels);

                    // A channel chosen earlier that is not in the narrowed list is cleared through
                    // the setter. That also writes null to Notification.Channel and raises
                    // SelectedChannel.
                    if (SelectedChannel != null && objChannels.FindByID(SelectedChannel.ID) == null)
                        SelectedChannel = null;
                }
                else if (this.objChannels == null)
                {
                    // With no typical channel, the pooled standard collection itself is used as
                    // Channels rather than a copy.
                    this.objChannels = this.StandardChannels;
                }

                return this.objChannels;
            }

            private set
            {
                // This setter is private and is only used to reset the cache to null from
                // SelectedTypicalNotification.
                this.objChannels = value;
                RaisePropertyChanged("Channels");
            }
        }

        /// <summary>
        /// Бизнес объкт Канал отправки информационного уведомления
        /// </summary>
        public IStandardCollectionItem SelectedChannel
        {
            get
            {
                // As with the typical notification, the getter falls back to the channel stored on
                // the notice until one is chosen here.
                if (this.objSelectedChannel == null && Notification.Channel != null)
                {
                    this.objSelectedChannel = Notification.Channel;
                }

                return this.objSelectedChannel;
            }

            set
            {
                if (this.objSelectedChannel != value)
                {
                    this.objSelectedChannel = value;
                    // The choice is written straight through to the business object, so validation
                    // and saving see it without a separate copy step.
                    this.Notification.Channel = this.objSelectedChannel;
                    RaisePropertyChanged("SelectedChannel");
                }
            }
        }

#endregion

        /// <summary>
        /// Проверка наличия содержимого в информационном уведомлении
        /// </summary>
        public bool IsContentPresent
        {
            get
            {
                // True whenever Content is non-null, whatever its length.
                if (Notification.Content != null)
                    return true;
                else
                    return false;
            }
        }

#region AttachedFiles

        /// <summary>
        /// Бизнес-объект коллекция прикрепленных файлов
        /// </summary>
        public Business.Core.ROwnerFileObjectCollection AttachedFiles
        {
            get
            {
                // The collection is built once. Typical link 157 is looked up, and each active
                // link of that kind on the notice yields a freshly loaded file object.
                if (this.objAttachedFiles == null)
                {
                    Business.TypeManager.ITypicalLink objAttachedFilesTypicalLink = Business.TypeManager.RTypicalLinkCollectionPull.GetTypicalLinkCollection().FindByID(157);

                    objAttachedFiles = new Business.Core.ROwnerFileObjectCollection();
                    // The notice is set as owner before any file is added.
                    objAttachedFiles.Owner = this.Notification;

                    // If typical link 157 is not found, the collection stays empty but is still
                    // cached, so the lookup is not repeated.
                    if (objAttachedFilesTypicalLink != null)
                    {
                        // Only links whose typical link ID matches and whose state is Active are
                        // taken; inactive links are not shown as files.
                        IEnumerable<Business.Core.IObjectLink> attachedFilesLinks = from entry in this.Notification.ObjectLinkCollection where entry.TypicalLinkMember.TypicalLink.ID == objAttachedFilesTypicalLink.ID && entry.ApplicationState == Business.TypeManager.RTypicalLinkMemberState.Active select entry;
                        // The matches are copied into a separate collection before the loop,
                        // because the loop body reassigns each link's Member.
                        Business.Core.RObjectLinkCollection objAttachedFilesLinks = new Business.Core.RObjectLinkCollection(attachedFilesLinks);

                        foreach (Business.Core.RObjectLink entry in objAttachedFilesLinks)
                        {
                            Business.Core.RFileObject objFileObject = new Business.Core.RFileObject();
                            // Each file object is loaded by the ID of the link's current member,
                            // and the notice is set as its current owner.
                            objFileObject.ID = entry.Member.ID;
                            objFileObject.Load();
                            objFileObject.CurrentOwner = Notification;

                            objAttachedFiles.Add(objFileObject);

                            // The link's member is replaced by the loaded file object, so the link
                            // and AttachedFiles refer to the same object when OnOkCommand later
                            // calls Find(entry.Member).
                            entry.Member = objFileObject;
                        }
                    }
                }

                return this.objAttachedFiles;
            }
        }

        /// <summary>
        /// Проверка списка файлов доставки на наличие элементов
        /// </summary>
        public bool IsFilesPresent
        {
            get
            {
                // Any attached file makes this true, whatever the mode.
                if (AttachedFiles.Count() > 0)
                    return true;

                // In create mode, a typical notification with channel ID 1 or 5 also shows the
                // file area, even when no file is attached yet.
                if (IsCreateNew && SelectedTypicalNotification != null && SelectedTypicalNotification.Channel != null)
                {
                    if (this.SelectedTypicalNotification.Channel.ID == 1 ||
                        this.SelectedTypicalNotification.Channel.ID == 5)
                        return true;
                }

                return false;
            }
        }

#endregion

        /// <summary>
        /// Проверка наличия клиента в информационном уведомлении
        /// </summary>
        public bool IsClientPresent
        {
            get
            {
                // True whenever the notice has a non-null Client.
                if (Notification.Client != null)
                    return true;
                else
                    return false;
            }
        }
#region RecipientsListVisibility

        /// <summary>
        /// Выпадающий список получателей (участников) группового уведомления
        /// </summary>
        public bool IsRecipientsListVisibility
        {
            get
            {
                // The recipient list is shown only in create mode and only when the typical
                // notification's channel ID is 5.
                if (IsCreateNew && SelectedTypicalNotification != null && SelectedTypicalNotification.Channel != null)
                {
                    if (this.SelectedTypicalNotification.Channel.ID == 5)
                        return true;
                }
                return false;
            }
        }

#endregion

        /// <summary>
        /// Проверяет, можно ли выполнить команду ОК
        /// </summary>
        /// <returns>
        /// Возвращает результат проверки
        /// </returns>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled only when edit mode and create mode are both on. For example, edit
            // mode on with create mode off returns false.
            if (!IsEditMode || !IsCreateNew)
                return false;

            return true;
        }

        /// <summary>
        /// Проверяет PrincipalObjectList инициированного командой OkCommand 
        /// </summary>        
        protected override void OnValidate()
        {
            // Base validation runs first. Each failing rule then adds its own message under the
            // same code L1900, so one pass can collect several errors.
            base.OnValidate();

            if (this.SelectedTypicalNotification == null)
            {
                SetError("L1900", "Не выбрано типовое информационное уведомление");
            }

            if (this.SelectedChannel == null)
            {
                SetError("L1900", "Не выбран канал отправки информационного уведомления");
            }
            // Together with the next check, this keeps the address between 1 and 254 characters.
            // The subject checks below keep it between 1 and 2000.
            if (this.Notification.Address.Length > 254)
            {
                SetError("L1900", "Длина адреса не должна превышать 254 символа");
            }
            if (this.Notification.Address.Length == 0)
            {
                SetError("L1900", "Не задан адрес");
            }
            if (this.Notification.Subject.Length == 0)
            {
                SetError("L1900", "Не задана тема/краткое содержание информационного уведомления");
            }
            if (this.Notification.Subject.Length > 2000)
            {
                SetError("L1900", "Длина темы/краткого содержания не должна превышать 2000 символов");
            }
            
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Collected errors, such as those from a failed validation, are cleared before the
            // base close, so they are not left in the script state.
            this.ScriptState.ErrorCollection.Clear();

            base.OnCloseCommand();
        }
        /// <summary>
        /// действие сохранения окна
        /// </summary>
        protected override void OnOkCommand()
        {
            // If the notice does not need saving, no question is asked, bIsSucceeded stays true,
            // and the base OK runs.
            bool bIsSucceeded = true;
            // сохранение документов
            if (this.Notification.NeedToSave)
            {
                // Answering No counts as a failure, so base OnOkCommand is not called.
                if (this.MessageBoxService.Show("Сохранить информационное уведомление?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
                {
                    // Typical link member 248 is used as the link type for every new attached-file
                    // link.
                    Business.TypeManager.RTypicalLinkMember attachedFile = BusinessFactory.RBusinessObjectFactory.Current.GetObject(248, typeof(Business.TypeManager.RTypicalLinkMember)) as Business.TypeManager.RTypicalLinkMember;

                    if (this.AttachedFiles != null && this.AttachedFiles.Count > 0)
                    {
                        foreach (Business.Core.RFileObject entry in this.AttachedFiles)
                        {
                            // A link is added for each file that is new or is not yet linked under
                            // member 248. Files that are already linked are skipped.
                            if (entry.New || this.Notification.ObjectLinkCollection.FindLink(248, entry) == null)
                            {
                                Business.Core.RObjectLink objectLink = new Business.Core.RObjectLink();
                                objectLink.Create(attachedFile, this.Notification, new Business.TypeManager.RTypicalLinkRole(), entry, new Business.TypeManager.RTypicalLinkRole(), null, null, this.ScriptState.User, string.Empty, Business.TypeManager.RTypicalLinkMemberState.Active);
                                this.Notification.ObjectLinkCollection.Add(objectLink);
                            }
                        }
                    }

                    // This runs after the adding loop, so the links just created point at files
                    // that are in AttachedFiles and are kept.
                    if (this.AttachedFiles != null)
                    {
                        // Every attached-file link on the notice whose member is not in
                        // AttachedFiles is marked deleted; links of other kinds are kept.
                        foreach (Business.Core.RObjectLink entry in this.Notification.ObjectLinkCollection)
                        {
                            if (entry.TypicalLinkMember.TypicalLink.ID == 157 && this.AttachedFiles.Find(entry.Member) == null)
                                entry.Deleted = true;
                        }
                    }

                    RErrorCollection objErrorCollection = null;
                    // The provider comes from the pool and is disposed by the using block. The
                    // whole save happens inside one transaction.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        try
                        {
                            provider.BeginTransaction(ScriptState);
                            this.Notification.Save(provider);
                            provider.Commit();
                        }
                        catch (Exception e)
                        {
                            objErrorCollection = new RErrorCollection(e);
                            // Rollback is called only while a transaction is active, because the
                            // exception may come before BeginTransaction completes or after
                            // Commit.
                            if (provider.IsTransactionActive)
                                provider.Rollback();
                            // The errors are shown to the user and the flag is cleared, so the
                            // base OK step below is skipped.
                            ShowErrors(objErrorCollection);
                            bIsSucceeded = false;
                        }
                    }
                }
                else
                {
                    bIsSucceeded = false;
                }
            }

            // The base OK runs only after a successful save, or when there was nothing to save.
            if (bIsSucceeded)
                base.OnOkCommand();
        }
	} // end of RNotificationViewModel
} // end of namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
