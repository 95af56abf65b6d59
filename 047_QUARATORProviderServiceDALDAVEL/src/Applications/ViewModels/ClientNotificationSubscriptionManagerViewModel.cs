/*
 * Lets a user edit which notification forms a client, or a separate subscriber object, receives
 * and over which channels, and which client channels are switched off by default. The constructor
 * loads the subscriber's explicit subscription records and turns them into form and channel view
 * models. It then sorts their default collection views. Both bound lists copy their raw data on
 * first access. The add and edit commands start a modal editor and disable the form until
 * OnChildModalActivityTerminate merges the editor's result back. OnOkCommand asks for confirmation
 * and runs SaveSubscriptions inside a transaction. SaveSubscriptions reconciles the rows with the
 * loaded records by updating, creating or marking records deleted, and then saves the changed
 * ones. The class also exposes the selected contact's language and a command that copies client
 * contacts to the subscriber.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Unity.Core;
using QUARATOR.TypeManager;
using QUARATOR.PresentationCore;
using QUARATOR.ProviderService.DALDAVEL.Applications.Activities;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
	public class ClientNotificationSubscriptionManagerViewModel : RBaseEditablePhaseViewModel
	{
		public ClientNotificationSubscriptionManagerViewModel(IActivity activity) : base(activity)
		{
			// Edit mode is set before anything else because IsEnabled, IsReadOnly and the load
			// below all read IsEditObject.
			base.EditMode = PhaseActivity.IsReadOnly ? ViewModelEditMode.ReadOnly : ViewModelEditMode.EditObject;

			// Must run before the list properties are first read. Both lists copy their raw data
			// only once, and reading them earlier would leave them empty for good.
			LoadClientSubscriptions();

			GetFormListCollectionView().SortDescriptions.Add(new SortDescription("FormName", ListSortDirection.Ascending));
			GetUnsubscribedChannelsCollectionView().SortDescriptions.Add(new SortDescription("ChannelText", ListSortDirection.Ascending));

			IsFormEnabled = true;

			GloballyUnsubscribedChannels.CollectionChanged += new NotifyCollectionChangedEventHandler(GloballyUnsubscribedChannels_CollectionChanged);
		}
		/// <summary>
		/// Every form view model receives this same channel collection, so any addition or removal
		/// makes each form recompute its subscription mode.
		/// </summary>
		void GloballyUnsubscribedChannels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (TypicalNotificationFormViewModel lForm in TypicalNotificationFormList)
			{
				lForm.RefreshSubscriptionMode();
			}
		}

		#region Выбранный контакт
		private ICollection<INamedValue> objContactAvailableLanguages;
		/// <summary>
		/// Список языков для отображения выбранного контакта
		/// </summary>
		public ICollection<INamedValue> ContactAvailableLanguages
		{
			get
			{
				// The possible values of the WorkContactInfo attribute with short name "2" are
				// read once and cached for the life of the view model.
				if (this.objContactAvailableLanguages == null)
				{
					IMetadataType lContactInfoType = RTypePull.GetMetadataType(RObjectStandardTypes.WorkContactInfo);
					this.objContactAvailableLanguages = ((IHavePossibleValues)lContactInfoType.AllAttributes.FindByShortName("2")).GetPossibleValues();
				}
				return this.objContactAvailableLanguages;
			}
		}
		private string sContactLanguage;
		/// <summary>
		/// Язык выбранного контакта
		/// </summary>
		public string ContactLanguage
		{
			get
			{
				// With no selected contact, the getter returns whatever value was cached from the
				// last contact that was read.
				if (SelectedContact != null)
				{
					IAttribute lLanguageAttribute = SelectedContact.MetadataObject.AllAttributes.FindByShortName("2");
					INamedValue lLanguage = SelectedContact[lLanguageAttribute];
					if (lLanguage != null)
					{
						this.sContactLanguage = lLanguage.Value as String;
					}
					else
					{
						this.sContactLanguage = String.Empty;
					}
				}
				return this.sContactLanguage;
			}
			// Writes straight into the selected contact's attribute value, so SelectedContact has
			// to be set before this is assigned.
			set
			{
				IAttribute lLanguageAttribute = SelectedContact.MetadataObject.AllAttributes.FindByShortName("2");
				IAttributeValue lLanguage = SelectedContact[lLanguageAttribute];
				lLanguage.Value = value;
				RaisePropertyChanged(() => this.ContactLanguage);
			}
		}
		private IContactInfo objSelectedContact;
		/// <summary>
		/// Выбранный контакт
		/// </summary>
		public IContactInfo SelectedContact
		{
			get
			{
				return this.objSelectedContact;
			}
			set
			{
				this.objSelectedContact = value;
				RaisePropertyChanged(() => this.SelectedContact);
				// ContactLanguage and IsContactParamsEditable are derived from the selected
				// contact, so bindings to them are told to re-read as well.
				RaisePropertyChanged(() => this.ContactLanguage);
				RaisePropertyChanged(() => this.IsContactParamsEditable);
			}
		}
		#endregion

		/// <summary>
		/// Признак доступности элементов в редакторе
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return this.IsEditObject;
			}
		}

		/// <summary>
		/// Признак возможности выбирать язык для контакта 
		/// </summary>
		public bool IsContactParamsEditable
		{
			get
			{
				return this.IsEnabled && SelectedContact != null;
			}
		}

		/// <summary>
		/// Признак работы в режиме просмотра
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return !IsEditObject;
			}
		}

		/// <summary>
		/// Starts false and is set to true at the end of the constructor. The modal editor and the
		/// contacts view turn it off while they are open.
		/// </summary>
		private bool m_bIsFormEnabled = false;
		/// <summary>
		/// Признак доступности отображаемых на форме элементов
		/// </summary>
		public bool IsFormEnabled
		{
			get
			{
				return this.m_bIsFormEnabled;
			}
			set
			{
				this.m_bIsFormEnabled = value;
				RaisePropertyChanged(() => this.IsFormEnabled);
			}
		}

		private bool bIsContactViewEnabled;
		/// <summary>
		///  Признак того, выведен ли список контактов клиента
		/// </summary>
		public bool IsContactViewEnabled
		{
			get
			{
				return this.bIsContactViewEnabled;
			}
			set
			{
				this.bIsContactViewEnabled = value;
				RaisePropertyChanged(() => this.IsContactViewEnabled);
			}
		}

		#region Private part
		/// <summary>
		/// Supplies the read-only flag, the client id and the optional subscriber id and type id
		/// that drive loading.
		/// </summary>
		private ClientNotificationSubscriptionManagerActivity PhaseActivity
		{
			get
			{
				return (ClientNotificationSubscriptionManagerActivity)base.Activity;
			}
		}

		private IMessageBoxService messageBox;
		protected IMessageBoxService MessageBox
		{
			get
			{
				// The message box service is resolved from the service locator on first use and
				// reused afterwards.
				if (this.messageBox == null)
				{
					// Сервис просмотра сообщений
					this.messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
				}
				return this.messageBox;
			}
		}
		#region Команды
		#region Добавление типового уведомления
		private RDelegateCommand m_AddTypicalNotificationFormToSubscriptionsCommand;

		public RDelegateCommand AddTypicalNotificationFormToSubscriptionsCommand
		{
			get
			{
				// Created once. The can-execute delegate lets adding happen only in edit mode.
				if (m_AddTypicalNotificationFormToSubscriptionsCommand == null)
					m_AddTypicalNotificationFormToSubscriptionsCommand = new RDelegateCommand(() => AddTypicalNotificationFormToSubscriptionsCommandExecute(), () => AddTypicalNotificationFormToSubscriptionsCommandCanExecute());
				return m_AddTypicalNotificationFormToSubscriptionsCommand;
			}
		}
		/// <summary>
		/// Gives the editor the forms already shown, the shared global channel list and the
		/// subscriber. The form stays disabled until OnChildModalActivityTerminate turns it back
		/// on.
		/// </summary>
		public void AddTypicalNotificationFormToSubscriptionsCommandExecute()
		{
			IActivityParameters lParameters = new ActivityParameters();

			NotificationFormSubscriptionEditorActivity = new NotificationFormSubscriptionEditorActivity(TypicalNotificationFormList.Select(typicalNotificationFormVM => typicalNotificationFormVM.Form).ToList(), GloballyUnsubscribedChannels, Subscriber);

			// запускаем модальное окно для ввода данных для типового уведомления
			NotificationFormSubscriptionEditorActivity.Start(lParameters, Activity as IVisualActivity, "Ожидание редактирования подписки на типовое уведомление");

			IsFormEnabled = false;
		}
		public Boolean AddTypicalNotificationFormToSubscriptionsCommandCanExecute()
		{
			return this.IsEditObject;
		}
		#endregion
		#region Изменение подписки на уведомлени
		private RDelegateCommand m_EditTypicalNotificationFormSubscriptionCommand;

		public RDelegateCommand EditTypicalNotificationFormSubscriptionCommand
		{
			get
			{
				if (m_EditTypicalNotificationFormSubscriptionCommand == null)
					m_EditTypicalNotificationFormSubscriptionCommand = new RDelegateCommand(() => EditTypicalNotificationFormSubscriptionCommandExecute(), () => EditTypicalNotificationFormSubscriptionCommandCanExecute());
				return m_EditTypicalNotificationFormSubscriptionCommand;
			}
		}
		public void EditTypicalNotificationFormSubscriptionCommandExecute()
		{
			IActivityParameters lParameters = new ActivityParameters();

			// The editor gets the selected row itself, so changes made in the editor show up in
			// the grid row directly. Its read-only flag is the inverse of edit mode, which is why
			// editing can also open in view mode.
			NotificationFormSubscriptionEditorActivity = new NotificationFormSubscriptionEditorActivity(SelectedTypicalNotificationForm, !IsEditObject, Subscriber);

			// запускаем модальное окно для ввода данных для типового уведомления
			NotificationFormSubscriptionEditorActivity.Start(lParameters, Activity as IVisualActivity, "Ожидание редактирования подписки на типовое уведомление");

			IsFormEnabled = false;
		}
		public Boolean EditTypicalNotificationFormSubscriptionCommandCanExecute()
		{
			// Only a selection is required, not edit mode, so the command also works as a viewer.
			return SelectedTypicalNotificationForm != null;
		}
		#endregion
		#region Команды, относящиеся к контактам
		#region Команды добавления контактов клиента в контактную информацию
		/// <summary>
		/// Признак возможности импортировать контакты клиента
		/// </summary>
		private Boolean? bCanImportContactsCommand = (bool?)null;

		ICommand objImportContactsCommand;
		public ICommand ImportContactsCommand
		{
			get
			{
				if (objImportContactsCommand == null)
				{
					objImportContactsCommand = new RDelegateCommand(() => OnImportContactsCommand(), () => CanImportContactsCommand());
				}
				return objImportContactsCommand;
			}
		}
		#endregion
		#region Команда вывода списка контактов клиента
		/// <summary>
		/// Контакты, указанные на стороне клиента, которые могут быть скопированы в список контактов подписчика
		/// </summary>
		private List<String> objAvailableSubscriberContactTypes;

		ICommand objContactsViewCommand;
		public ICommand ContactsViewCommand
		{
			get
			{
				if (objContactsViewCommand == null)
				{
					// Created without a can-execute delegate, so the command is always enabled.
					objContactsViewCommand = new RDelegateCommand(() => OnContactsViewCommand());
				}
				return objContactsViewCommand;
			}
		}
		#endregion
		#region Команда скрытия списка контактов клиента
		ICommand objContactsViewCloseCommand;
		public ICommand ContactsViewCloseCommand
		{
			get
			{
				if (objContactsViewCloseCommand == null)
				{
					objContactsViewCloseCommand = new RDelegateCommand(() => OnCloseContactsViewCommand());
				}
				return objContactsViewCloseCommand;
			}
		}
		#endregion
		#endregion
		#endregion

		/// <summary>
		/// Признак доступности списка отключённых по умолчанию каналов
		/// </summary>
		public bool IsGloballyUnsubscribedChannelsEnabled
		{
			get
			{
				// Default channel switches can be edited only in edit mode and only when the
				// subscriber is the client itself. Subscriber falls back to Client when the
				// activity gives no subscriber id.
				return IsEnabled && this.Client.Equals(Subscriber);
			}
		}

		#region Private Properties
		INatural m_Client = null;
		public INatural Client
		{
			get
			{
				if (m_Client == null)
				{
					// Loaded once from the activity's client id and cached.
					m_Client = RBusinessObjectFactory.Current.GetObject<INatural>(PhaseActivity.ClientId.Value);
				}
				return m_Client;
			}
		}

		IObjectWithContactInfo objSubscriber = null;
		public IObjectWithContactInfo Subscriber
		{
			get
			{
				if (objSubscriber == null)
				{
					// Both the subscriber id and its type id are needed to load a separate
					// subscriber. Otherwise the client is its own subscriber.
					if (PhaseActivity.SubscriberId != null && PhaseActivity.SubscriberTypeId != null)
					{
						objSubscriber = RBusinessObjectFactory.Current.GetObject(PhaseActivity.SubscriberId.Value, PhaseActivity.SubscriberTypeId.Value) as IObjectWithContactInfo;
					}
					else
					{
						objSubscriber = Client;
					}
				}
				return objSubscriber;
			}
		}

		private RClientExplicitNotificationSubscriptionCollection m_ExplicitNotificationSubscriptionCollection = null;
		/// <summary>
		/// Коллекция явных подписок клиента на отправку уведомлений
		/// </summary>
		private RClientExplicitNotificationSubscriptionCollection ExplicitNotificationSubscriptionCollection
		{
			get
			{
				// Double-checked lazy load. The field is read into a local variable and is
				// assigned only after Load completes, so a concurrent reader never gets an
				// unloaded collection. The records are loaded using the client id and the
				// subscriber's id and type id.
				RClientExplicitNotificationSubscriptionCollection lExplicitNotificationSubscriptionCollection = m_ExplicitNotificationSubscriptionCollection;

				if (lExplicitNotificationSubscriptionCollection == null)
				{
					lock (SyncObject)
					{
						lExplicitNotificationSubscriptionCollection = m_ExplicitNotificationSubscriptionCollection;
						if (lExplicitNotificationSubscriptionCollection == null)
						{
							lExplicitNotificationSubscriptionCollection = new RClientExplicitNotificationSubscriptionCollection(Client.ID, Subscriber.ID, Subscriber.TypeID);
							lExplicitNotificationSubscriptionCollection.Load();
							m_ExplicitNotificationSubscriptionCollection = lExplicitNotificationSubscriptionCollection;
						}
					}
				}
				return lExplicitNotificationSubscriptionCollection;
			}
		}

		/// <summary>
		/// Holds the modal editor currently open. Add and Edit set it, and
		/// OnChildModalActivityTerminate reads it and then clears it.
		/// </summary>
		private NotificationFormSubscriptionEditorActivity NotificationFormSubscriptionEditorActivity { get; set; }

		/// <summary>
		/// Признак первой загрузки списка подписок
		/// </summary>
		bool m_bIsTypicalNotificationFormListFirstLoad = true;

		/// <summary>
		/// Непосредственный список подписок 
		/// </summary>
		IList<TypicalNotificationFormViewModel> m_FormSubscriptionsRaw = new List<TypicalNotificationFormViewModel>();

		ObservableCollectionWithViewFactory<TypicalNotificationFormViewModel> m_TypicalNotificationFormList = new ObservableCollectionWithViewFactory<TypicalNotificationFormViewModel>();
		/// <summary>
		/// Коллекция подписок на уведомления
		/// </summary>
		public ObservableCollectionWithViewFactory<TypicalNotificationFormViewModel> TypicalNotificationFormList
		{
			get
			{
				// The first read copies the rows built by LoadClientSubscriptions into the
				// observable list and clears the flag. Later changes go only into
				// m_TypicalNotificationFormList.
				if (m_bIsTypicalNotificationFormListFirstLoad)
				{
					m_TypicalNotificationFormList.AddRange(m_FormSubscriptionsRaw);
					m_bIsTypicalNotificationFormListFirstLoad = false;
				}
				return m_TypicalNotificationFormList;
			}
		}

		private ListCollectionView GetFormListCollectionView()
		{
			// Sorting is added to the default view that WPF keeps for this collection, so controls
			// bound to the collection show the sorted order.
			return (ListCollectionView)CollectionViewSource.GetDefaultView(this.TypicalNotificationFormList);
		}

		/// <summary>
		/// Признак первой загрузки списка каналов
		/// </summary>
		bool m_bIsUnsubscribedChannelsListFirstLoad = true;

		/// <summary>
		/// Непосредственный список каналов
		/// </summary>
		IEnumerable<NotificationChannelViewModel> m_ChannelUnsubscriptionsRaw = new List<NotificationChannelViewModel>();

		NotificationChannelViewModelCollection m_GloballyUnsubscribedChannels = new NotificationChannelViewModelCollection();
		/// <summary>
		/// Список отключённых по умолчанию каналов
		/// </summary>
		public NotificationChannelViewModelCollection GloballyUnsubscribedChannels
		{
			get
			{
				// The first read runs the deferred query stored in m_ChannelUnsubscriptionsRaw,
				// which creates the channel view models here. Only the channels added at this
				// point get the PropertyChanged handler.
				if (m_bIsUnsubscribedChannelsListFirstLoad)
				{
					m_GloballyUnsubscribedChannels.AddRange(m_ChannelUnsubscriptionsRaw);

					foreach (NotificationChannelViewModel lChannel in m_GloballyUnsubscribedChannels)
					{
						lChannel.PropertyChanged += new PropertyChangedEventHandler(GloballyUnsubscribedChannelsItem_PropertyChanged);
					}

					m_bIsUnsubscribedChannelsListFirstLoad = false;
				}
				return m_GloballyUnsubscribedChannels;
			}
		}

		void GloballyUnsubscribedChannelsItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change to IsChannelUsed affects the forms, so other property changes are
			// ignored.
			if (e.PropertyName == "IsChannelUsed")
			{
				foreach (TypicalNotificationFormViewModel lForm in TypicalNotificationFormList)
				{
					lForm.RefreshSubscriptionMode();
				}
			}
		}

		private ListCollectionView GetUnsubscribedChannelsCollectionView()
		{
			return (ListCollectionView)CollectionViewSource.GetDefaultView(this.GloballyUnsubscribedChannels);
		}

		/// <summary>
		/// Разделитель панели инструментов в гриде подписок
		/// </summary>
		public ObservableCollection<Object> SubscriptionGridToolBarItems
		{
			get
			{
				// A new collection is built on every read: a separator, then the edit item and the
				// add item bound to the two commands.
				return new ObservableCollection<object>()
				{
					RViewModelSeparator.Empty,
					new RViewModelMenuItem()
					{
						Icon = RResourceDictionary.GetImageSource("edit"),
						ToolTip = "Изменить",
						ItemCommand = EditTypicalNotificationFormSubscriptionCommand
					},
					new RViewModelMenuItem()
					{
						Icon = RResourceDictionary.GetImageSource("add16_3"),
						ToolTip = "Добавить",
						ItemCommand = AddTypicalNotificationFormToSubscriptionsCommand
						
					}
				};
			}
		}

		private TypicalNotificationFormViewModel m_SelectedTypicalNotificationForm;
		/// <summary>
		/// Выбранное типовое уведомление
		/// </summary>
		public TypicalNotificationFormViewModel SelectedTypicalNotificationForm
		{
			get
			{
				return m_SelectedTypicalNotificationForm;
			}
			set
			{
				// The setter raises no change notification.
				m_SelectedTypicalNotificationForm = value;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Загрузка подписок клиента
		/// </summary>
		private void LoadClientSubscriptions()
		{
			// Deferred query that yields one view model per client channel. The fourth argument is
			// true when an explicit record unsubscribes that channel's id. For example, a record
			// whose UnsubscribedChannel equals the channel's ID 2 marks channel 2. The query runs
			// on the first read of GloballyUnsubscribedChannels.
			this.m_ChannelUnsubscriptionsRaw =
				from channel in RNotificationChannelList.NotificationChannelList where channel.IsForClientChanel
				select new NotificationChannelViewModel(channel,
														this.IsReadOnly,
														true,
														 ExplicitNotificationSubscriptionCollection.Where(subscription => (int)subscription.UnsubscribedChannel == (int)channel.ID).Count() > 0,
														false,
														channel.Name,
														0);

			IList<TypicalNotificationFormViewModel> list = new List<TypicalNotificationFormViewModel>();
			TypicalNotificationFormViewModel vm;
			// Only the typical notifications that can be subscribed for the subscriber's object
			// type are considered.
			IList<RTypicalNotification> allSubscribableNotificationsForSubscriber = RTypicalNotificationCollection.TypicalNotificationCollection.GetForObjectTypeId(Subscriber.TypeID);

			// Keeps forms without a package id, on a client channel, whose notification state is
			// EnterFinished or Commissioned. Distinct collapses several typical notifications that
			// share one form into a single row.
			foreach (RNotificationEvent form in
					 (from typicalNotification in allSubscribableNotificationsForSubscriber
					 where !typicalNotification.Form.PackageID.HasValue &&
						   typicalNotification.NotificationChannel.IsForClientChanel &&
						   (typicalNotification.State.ApplicationStateID == (long)RStandardStateID.EnterFinished ||
						   typicalNotification.State.ApplicationStateID == (long)RStandardStateID.Commissioned)
					 select typicalNotification.Form).Distinct())
			{
				// The first explicit record for the same form, if any, supplies the row's channel
				// mask and encryption flag.
				IClientNotificationSubscription clientExplicitRichSubscription = ExplicitNotificationSubscriptionCollection.Where(clientNotification => clientNotification.Form == form).FirstOrDefault();

				if (clientExplicitRichSubscription == null)
				{
					// A form with no explicit record becomes a row with an empty channel mask, no
					// encryption and no extra attributes.
					vm = new TypicalNotificationFormViewModel(form, NotificationChannelsMask.None, false, IsEnabled, this.GloballyUnsubscribedChannels, null);
				}
				else
				{
					// For an existing record, the special attributes are a new structure object in
					// edited mode, built from the form's struct id when the form has one.
					vm = new TypicalNotificationFormViewModel(form, clientExplicitRichSubscription.Channels, clientExplicitRichSubscription.IsEncryptionNeeded, IsEnabled, this.GloballyUnsubscribedChannels, form.SpecialAttributesStructID.HasValue ? new RStructureBaseObject((long)form.SpecialAttributesStructID, ObjectUsingMode.Edited) : null);
				}
				list.Add(vm);
			}

			// Adds rows for form subscriptions, meaning records with no unsubscribed channel,
			// whose forms the first pass did not produce. Existing subscriptions stay visible even
			// if their form is no longer offered.
			foreach (IClientNotificationSubscription subscription in
					 from subscription in ExplicitNotificationSubscriptionCollection
					 where subscription.UnsubscribedChannel == NotificationChannels.NotSet
					 select subscription)
			{
				if (list.Where(existedSubscription => existedSubscription.Form == subscription.Form).Count() == 0)
				{
					vm = new TypicalNotificationFormViewModel((RNotificationEvent)subscription.Form, subscription.Channels, subscription.IsEncryptionNeeded, IsEnabled, this.GloballyUnsubscribedChannels, subscription.ISpecialAttributes as RStructureBaseObject);
					list.Add(vm);
				}
			}


			// Stored as raw data. TypicalNotificationFormList copies it on its first read.
			m_FormSubscriptionsRaw = list;
		}
		/// <summary>
		/// Сохранение подписок клиента
		/// </summary>
		private void SaveSubscriptions(IRSaveProvider p_ConnectionProvider)
		{
			// Сначала удаляем из списка не явных подписок записи, которых нет в списке явных подписок
			foreach (RClientNotificationSubscription subscription
				in ExplicitNotificationSubscriptionCollection.Where(subscription => subscription.UnsubscribedChannel == NotificationChannels.NotSet))
			{
				// A form subscription whose form no longer has a row in the grid is marked
				// deleted.
				if (TypicalNotificationFormList.Where(typicalNotificationForm => typicalNotificationForm.Form == subscription.Form).Count() == 0)
				{
					subscription.Deleted = true;
				}
			}
			// Готовим список новых подписок для сохранения
			IList<QUARATOR.Business.ProviderServices.Notification.RClientNotificationSubscription> lNewSubscriptions = new List<RClientNotificationSubscription>();

			foreach (var typicalNotificationFormVM in TypicalNotificationFormList)
			{
				// находим объект подписки для всех каналов или null если такового нет
				RClientNotificationSubscription subscriptionForAllChannelsObject = ExplicitNotificationSubscriptionCollection.Where(subscription => subscription.Form == typicalNotificationFormVM.Form).FirstOrDefault() as RClientNotificationSubscription;

				// A row with no channels selected means there should be no subscription record.
				// Any channel selected means one record should exist and carry the mask.
				if (typicalNotificationFormVM.NotificationChannelsMask != NotificationChannelsMask.None)
				{
					// Если в списке не подписанных нету подписки для всех каналов то необходимо добавлять её в список сохранения
					if (subscriptionForAllChannelsObject == null)
					{
						RClientNotificationSubscription newSubscription = new RClientNotificationSubscription(true);

						// Определяем тип подписки                                                                                                                                      
						if (typicalNotificationFormVM.Form.TypeID == (long)RObjectStandardTypes.PeriodicalTypicalEventNotificationForm)
							newSubscription.TypeID = (long)RObjectStandardTypes.ClientPeriodicalEventSubscription;
						else if (typicalNotificationFormVM.Form.TypeID == (long)RObjectStandardTypes.PeriodicalTypicalEventNotificationScoreForm)
							newSubscription.TypeID = (long)RObjectStandardTypes.ClientPeriodicalEventSubscriptionScore;

						newSubscription.Form = typicalNotificationFormVM.Form;
						newSubscription.Client = Client;
						newSubscription.Subscriber = Subscriber;
						newSubscription.Channels = typicalNotificationFormVM.NotificationChannelsMask;
						newSubscription.IsEncryptionNeeded = typicalNotificationFormVM.IsEncrtyptionNeeded;
						// состояние устанавливаем - ввод начат
						newSubscription.State = newSubscription.MetadataObject.States.FindByApplicationStateID((int)RStandardStateID.EnterStarted);
						// дополнительные параметры
						newSubscription.SpecialAttributes = typicalNotificationFormVM.SpecialAttributes;

						// добавляем в список на сохранение
						lNewSubscriptions.Add(newSubscription);
					}
					// если такая подписка есть, то имеет смысл обновить данные для всех каналов (в зависимости от выбора пользователя)
					else
					{
						// An existing record is updated in place rather than replaced.
						subscriptionForAllChannelsObject.Channels = typicalNotificationFormVM.NotificationChannelsMask;
						subscriptionForAllChannelsObject.IsEncryptionNeeded = typicalNotificationFormVM.IsEncrtyptionNeeded;
						subscriptionForAllChannelsObject.Subscriber = Subscriber;

					}
				}
				else
				{
					// если в списке не подписанных есть запись, которая указывает
					// то, что пользователь не подписан о подпской, то её следует удалить
					if (subscriptionForAllChannelsObject != null)
					{
						// Clearing every channel on a row removes its stored subscription.
						subscriptionForAllChannelsObject.Deleted = true;
					}
				}
			}
			// добавляем в список не явных подписок, список новых подписок
			ExplicitNotificationSubscriptionCollection.AddRange(lNewSubscriptions);

			IList<RClientNotificationSubscription> lNewUnsubscriptions = new List<RClientNotificationSubscription>();

			foreach (NotificationChannelViewModel channelVM in
					 from channelVM in GloballyUnsubscribedChannels where channelVM.IsChannelUsed select channelVM)
			{
				// создаем общий объект подписки, который будет отражать отказ на общие каналы (SMS,MAIL)
				RClientNotificationSubscription unsubscribeSubscriptionForChannel = new RClientNotificationSubscription(true);
				unsubscribeSubscriptionForChannel.TypeID = (long)RObjectStandardTypes.ClientNotificationUnsubscription;
				unsubscribeSubscriptionForChannel.Client = Client;
				unsubscribeSubscriptionForChannel.Subscriber = Subscriber;
				unsubscribeSubscriptionForChannel.UnsubscribedChannel = channelVM.NotificationChannel.NotificationChannel;

				// состояние устанавливаем - ввод начат
				unsubscribeSubscriptionForChannel.State = unsubscribeSubscriptionForChannel.MetadataObject.States.FindByApplicationStateID((int)RStandardStateID.EnterStarted);
				// если в коллекции еще не было подобного типа подписки, то добавляем в список на сохранение
				if (ExplicitNotificationSubscriptionCollection.Count(entry => entry.TypeID == (long)RObjectStandardTypes.ClientNotificationUnsubscription && entry.Client.Equals(this.Client) && entry.Subscriber.Equals(Subscriber) && entry.UnsubscribedChannel == channelVM.NotificationChannel.NotificationChannel) == 0)
				{
					lNewUnsubscriptions.Add(unsubscribeSubscriptionForChannel);
				}
			}

			// Проверяем на удаление подписки от непоказательного участия в канале
			foreach (RClientNotificationSubscription subscription
				in ExplicitNotificationSubscriptionCollection.Where(subscription => subscription.UnsubscribedChannel != NotificationChannels.NotSet))
			{
				// An unsubscription record is deleted only when its channel appears in the list
				// with IsChannelUsed false. A record whose channel is not in the list is left
				// alone.
				if (GloballyUnsubscribedChannels.Where(channelVM => !channelVM.IsChannelUsed && channelVM.NotificationChannel.NotificationChannel == subscription.UnsubscribedChannel).Count() > 0)
				{
					subscription.Deleted = true;
				}
			}

			// Added after the deletion pass. The new records are for channels in use, so that pass
			// would not have touched them anyway.
			ExplicitNotificationSubscriptionCollection.AddRange(lNewUnsubscriptions);

			foreach (RClientNotificationSubscription subscription in ExplicitNotificationSubscriptionCollection)
			{
				// Only records flagged NeedToSave are written, through the caller's provider and
				// within its open transaction.
				if (subscription.NeedToSave)
				{
					subscription.Save(p_ConnectionProvider);
				}
			}
		}
		#endregion

		#region Member
		protected override void OnOkCommand()
		{
			// Выводим запрос подтверждения сохранения подписки
			MessageBoxServiceResult lResult = MessageBox.Show("Сохранить?", "Подтверждение операции", MessageBoxServiceButton.OkCancel, MessageBoxServiceImage.Question);
			if (lResult == MessageBoxServiceResult.OK)
			{
				// The pooled provider is disposed by the using block, and the lock keeps other
				// users of the same provider out while the transaction runs.
				using (IRSaveProvider p = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					lock (p)
					{
						try
						{
							p.BeginTransaction(ScriptState);
							// сохраняем отметки
							this.SaveSubscriptions(p);
							p.Commit();
							base.OnOkCommand();
						}
						catch (RGeneralException p_Exception)
						{
							// The transaction is rolled back before the errors are shown, so a
							// retry starts a fresh transaction.
							if (p.IsTransactionActive)
							{
								p.Rollback();
							}
							// отображаем ошибки
							bool errorsWereRepaired = this.ShowErrors(p_Exception.ErrorCollection);
							// ShowErrors reports whether the errors were resolved. If they were,
							// the save is repeated once. If not, nothing is saved and
							// base.OnOkCommand is not called.
							if (errorsWereRepaired)
							{
								try
								{
									p.BeginTransaction(ScriptState, true);
									// сохраняем повторно
									this.SaveSubscriptions(p);
									p.Commit();
									base.OnOkCommand();
								}
								catch (RGeneralException e_Exception)
								{
									// When the second attempt fails only with entries that are not
									// errors, the open transaction is committed and the command
									// completes as if the save had succeeded.
									if (e_Exception.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
									{
										if (p.IsTransactionActive)
										{
											p.Rollback();
										}
										this.ShowErrors(e_Exception.ErrorCollection);
									}
									else
									{
										if (p.IsTransactionActive)
										{
											p.Commit();
											base.OnOkCommand();
										}
									}
								}
							}
						}
					}
				}
			}
		}

		protected override void OnClose()
		{
			base.OnClose();

			// Clears the errors collected in the script state after closing, so they do not carry
			// over to the next use.
			this.ScriptState.ErrorCollection.Clear();
		}

		protected override void OnChildModalActivityTerminate(IActivity activity)
		{
			// Runs for both add and edit. A result other than OK leaves the grid as it was, but
			// the editor reference is still cleared and the form re-enabled.
			IActivityResult lResult = NotificationFormSubscriptionEditorActivity.Result;
			if (lResult.Status == ActivityResultStatus.OK)
			{
				if (NotificationFormSubscriptionEditorActivity.WorkingMode == NotificationFormSubscriptionEditorActivityWorkigMode.New)
				{
					// добавляем только в том случае когда в списке каналов были выбраны хоть какие-нибудь каналы
					// в противном случае просто не добавляем в общий список нового элемента, тем самым игнорируя 
					// пользовательский ввод данных
					TypicalNotificationFormViewModel lNewForm = lResult.ResultObject as TypicalNotificationFormViewModel;
					// A new form is added only when at least one of its channels is marked used.
					// For example, a form with two channels that are both unused is dropped.
					if (lNewForm != null)
					{
						if (lNewForm.FormChannels.Where(channelVM => channelVM.IsChannelUsed).Count() > 0)
						{
							TypicalNotificationFormList.Add(lNewForm);
						}
					}

					// Обновляем список каналов в форме (т.к. он мог измениться, если установили новое значение маски каналов)
					lNewForm.ReloadChannelsList();
				}
				else
				{
					// In edit mode the result is the same row object that was edited, so it can be
					// removed from the list directly.
					TypicalNotificationFormViewModel lNewFormView = lResult.ResultObject as TypicalNotificationFormViewModel;

					// Обновляем список каналов в форме (т.к. он мог измениться, если установили новое значение маски каналов)
					lNewFormView.ReloadChannelsList();

					// Если после подписочных действий больше нет подписок и отказов на данный тип формы, то удаляем его из грида
					if (lNewFormView.ImplicitlySubscribedChannelsCollection.Count() == 0 &&
						lNewFormView.SubscribedChannelsCollection.Count() == 0 &&
						lNewFormView.UnsubscribedChannels.Count() == 0 &&
						lNewFormView.TurnedOffChannelsCollection.Count() == 0)
					{
						TypicalNotificationFormList.Remove(lNewFormView);
					}
				}
			}
			NotificationFormSubscriptionEditorActivity = null;
			base.OnChildModalActivityTerminate(activity);

			IsFormEnabled = true;
		}

		/// <summary>
		/// Обработка команды "Показать список контактов клиента"
		/// </summary>
		private void OnContactsViewCommand()
		{
			// The contacts view and the main form are mutually exclusive, so showing one disables
			// the other.
			this.IsFormEnabled = false;
			this.IsContactViewEnabled = true;
		}

		/// <summary>
		/// Обработка комманды "Закрыть список контактов клиента"
		/// </summary>
		private void OnCloseContactsViewCommand()
		{
			this.IsContactViewEnabled = false;
			this.IsFormEnabled = true;
			// After the contacts view is closed, importing stays disabled for the rest of this
			// view model's life.
			this.bCanImportContactsCommand = false;
		}

		/// <summary>
		/// Обработка команды добавления контактов клиента в список контактов подписчика
		/// </summary>
		private void OnImportContactsCommand()
		{
			// The command is disabled first, so the import can run at most once.
			this.bCanImportContactsCommand = false;
			foreach (IContactInfo lClientContactInfo in Client.ContactInfoCollection)
			{
				foreach (String sTypicalContactInfoType in objAvailableSubscriberContactTypes)
				{
					// Each client contact is copied at most once. The break stops at the first
					// type name it matches in the shared list.
					if (lClientContactInfo.ContactInfoType.Name == sTypicalContactInfoType)
					{
						// Копируем отдельный контакт с учетом типа контактной информации для подписчика
						RContactInfo lSubscriberContactInfo = new RContactInfo();
						lSubscriberContactInfo.New = true;
						lSubscriberContactInfo.Owner = Subscriber as RObject;
						// Uses the first subscriber contact type with the same name. One exists
						// because objAvailableSubscriberContactTypes holds only names common to
						// both types.
						lSubscriberContactInfo.ContactInfoType = RAddressCollectionPull.GetContactInfoTypeCollection(Subscriber.TypeID).Where(entry => entry.Name == sTypicalContactInfoType).ToList()[0];
						lSubscriberContactInfo.Value = lClientContactInfo.Value;
						lSubscriberContactInfo.Comment = lClientContactInfo.Comment;

						Subscriber.ContactInfoCollection.Add(lSubscriberContactInfo);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Проверка возможности копирования контактов клиента
		/// </summary>
		/// <returns>Результат проверки</returns>
		private Boolean CanImportContactsCommand()
		{
			// Computed once and then cached in bCanImportContactsCommand.
			if (this.bCanImportContactsCommand == null)
			{
				IObjectWithContactInfo lSubscriber = this.Subscriber;

				this.bCanImportContactsCommand = false;
				// Если типы объектов не совпадают и имеется редактор для объекта подписчика (и работаем не в режиме просмотра)
				// и в списке было больше чем 0 контактов для объекта (т.к. их может не оказаться по причине отсутствия прав 
				// на просмотр, то показываем кнопку)
				if (this.Client.TypeID != Subscriber.TypeID && IsEnabled && lSubscriber.ContactInfoCollection.Count() == 0 && this.Client.ContactInfoCollection.Count() > 0)
				{
					List<String> lClientContactTypes =
						RAddressCollectionPull.GetContactInfoTypeCollection(this.Client.TypeID).Select(entry => entry.Name).ToList();
					this.objAvailableSubscriberContactTypes =
						RAddressCollectionPull.GetContactInfoTypeCollection(Subscriber.TypeID).Select(entry => entry.Name).ToList();
					// Only the type names shared by both object types are kept. For example,
					// client types {A, B} and subscriber types {B, C} leave {B}, which enables the
					// command. An empty intersection keeps it disabled.
					this.objAvailableSubscriberContactTypes = this.objAvailableSubscriberContactTypes.Intersect(lClientContactTypes).ToList();

					if (this.objAvailableSubscriberContactTypes.Count() > 0)
					{
						this.bCanImportContactsCommand = true;
					}
				}
			}
			return this.bCanImportContactsCommand.Value;
		}
		#endregion
	}
	#endregion
}
