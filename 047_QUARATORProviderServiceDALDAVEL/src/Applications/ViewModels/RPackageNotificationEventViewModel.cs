/*
 * Edits a package of notification events, together with its "standard" flag and the list of events
 * assigned to it. The package object is assigned from inside the assembly and must be set before
 * any list is read. Its source object, the message type, decides which events appear: typical and
 * external events are merged and filtered to those of that type that are unassigned or already in
 * this package. Each one is then wrapped as a checkable item. Changing the message type clears
 * both cached lists so they rebuild. OK copies the "standard" checkbox into the package, and the
 * base save calls VirtOnSave, which saves the package and then each event with its package ID set
 * or cleared.
 */
#pragma warning disable 1591

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Windows;
	using System.Linq.Expressions;

    using QUARATOR.View.Core;
    using QUARATOR.SignatureService;
    using QUARATOR.Core;
	using QUARATOR.Core.Collections;
	using QUARATOR.AccessControl.Simple;
	using QUARATOR.Activity.Core;
	using QUARATOR.Interop;
	using QUARATOR.ViewModel.Core;
	using QUARATOR.Common;
	using QUARATOR.Exceptions.Core;
	using QUARATOR.Protocol.Core;

    using QUARATOR.BDOperations;
    using QUARATOR.Collection;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.TimeService;
    using QUARATOR.Business.TypeManager;

	/// <summary>
	/// Модель представления для редактирования Пакета событий системы уведомлений
	/// </summary>
    internal class RPackageNotificationEventViewModel : RBaseEditablePhaseViewModel
	{

#region Property

		/// <summary>
		/// bool - включен ли режим редактирования ? 
		/// </summary>
		private bool bIsEditMode;

        /// <summary>
        /// bool - включен ли режим создания нового объекта ?     
        /// </summary>
        private bool bIsCreateNew;

        /// <summary>
        /// Пакет событий системы уведомлений
        /// </summary>
        private QUARATOR.Business.ProviderServices.Notification.RPackageNotificationEvent objNotifyEventPackage;
		
		/// <summary>
		/// коллекция свойств Пакет событий системы уведомлений (вкладка "Основные")
		/// </summary>
		private List<CheckedItem> objNotifyEventProperties;

        /// <summary>
        /// коллекция Список событий системы уведомлений (вкладка "События")
        /// </summary>
        private List<CheckedItem> objNotifyEventList;

        /// <summary>
        /// Коллеция видов сообщения
        /// </summary>
        private ICollection<INamedValue> objNotificationEventPackageObjectTypes;

        /// <summary>
        /// Коллекция событий системы уведомлений
        /// </summary>
        private List<QUARATOR.Business.ProviderServices.Notification.ITypicalNotificationForm> objNotificationEventList;

#endregion Property

        /// <summary>
        /// Создает экземпляр
        /// </summary>
        public RPackageNotificationEventViewModel (IActivity activity) : base(activity)
        {
            // Both flags start false. Confirmation on OK is left to the base class's confirm
            // framework with this question text, rather than an explicit message box.
            this.IsCreateNew = false;
            this.IsEditMode = false;
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить пакет событий системы уведомлений?";
		}

        #region Implementation QUARATOR.ViewModel.Core.RBaseViewModel

        /// <summary>
        /// Действия при закрытии окна
        /// </summary>
        protected override void OnClose()
        {
            // Only base behaviour runs here, since this view model attaches no event handlers of
            // its own.
            base.OnClose();

		}

        #endregion Implementation QUARATOR.ViewModel.Core.RBaseViewModel

        #region Property
        
        #region Основные свойства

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

        /// <summary>
        /// Пакет событий системы уведомлений
        /// </summary>
        public QUARATOR.Business.ProviderServices.Notification.RPackageNotificationEvent NotifyEventPackage
		{
			get
			{
				return this.objNotifyEventPackage;
			}

            // The setter is internal, so the package is supplied from inside the assembly. Every
            // list below reads it and assumes it is non-null.
            internal set
			{
				this.objNotifyEventPackage = value;
                this.RaisePropertyChanged(() => NotifyEventPackage);          
			}
		}

        #endregion Основные свойства
        //------------------------------------------------------------------------------------
        //------------------------------------------------------------------------------------

        #region Список коллекций свойств CheckedItem
		/// <summary>
		/// Коллекция свойств пакета (вкладка "Основные")
		/// </summary>
		public List<CheckedItem> NotifyEventPackageProperties
		{
			get
			{
				// The list is built once and holds exactly one item, which SaveProperties reads at
				// index 0. Its second argument is true only when creating in debug mode for a
				// developer, and its third argument takes the package's IsStandart value.
				if (this.objNotifyEventProperties == null)
				{
					this.objNotifyEventProperties = new List<CheckedItem>();
					// стандартно поставляемое (сохранять при добавлении новой записи могут разработчики-бд)
					this.objNotifyEventProperties.Add(new CheckedItem("Стандартно-поставляемое", this.IsCreateNew && REnvironment.Current.IsDebug && REnvironment.Current.IsDeveloper, this.NotifyEventPackage.IsStandart));
				}

				return this.objNotifyEventProperties;
			}
        }

        /// <summary>
        /// Коллекция списка событий
        /// </summary>
        public List<CheckedItem> NotifyEventList
        {
            get
            {
                // Each event becomes a checkable item. The second argument is true in edit mode
                // for events with NotifyStateId 1 or already in this package. The third is true
                // for events in this package when not creating. For example, in edit mode an
                // unassigned event with state 1 gets true and false. The event itself is kept as
                // the item's object for SaveNotifyEvents.
                if (this.objNotifyEventList == null)
                {
                    this.objNotifyEventList = (from entry in NotificationEventList
                                               select new CheckedItem(entry.NotifyName,
                                                                      this.IsEditMode && ( ((entry.NotifyStateId == 1) || (entry.PackageID == this.NotifyEventPackage.ID)) == true),
                                                                      entry.PackageID == this.NotifyEventPackage.ID && !this.IsCreateNew,
                                                                      entry)
                                              ).ToList();
                
                }

                return this.objNotifyEventList;
            }

            private set
            {
                // Setting null makes the next read rebuild the items from NotificationEventList.
                this.objNotifyEventList = value;
                this.NotifyPropertyChanged(() => NotifyEventList);
			}
        }
        #endregion Список коллекций свойств CheckedItem

        #region Справочники
        
        /// <summary>
        /// Коллекция справочника ВИДЫ СООБЩЕНИЙ
        /// </summary>
        public ICollection<INamedValue> NotificationEventPackageObjectTypes
        {
            get
            {
                if (this.objNotificationEventPackageObjectTypes == null)
                {
                    // The message types are the possible values of the package metadata attribute
                    // ANID. They are fetched once and cached.
                    this.objNotificationEventPackageObjectTypes = ((IHavePossibleValues)((IMetadataType)this.NotifyEventPackage.MetadataObject).Attributes.FindByShortName("ANID")).GetPossibleValues(null);
                }

                return this.objNotificationEventPackageObjectTypes;   
            }
        }

        /// <summary>
        /// Вид сообщения
        /// </summary>
        public decimal NotificationPackageObjectTypeId
        {
            get
            {
                // The getter reads SourceObject.ID directly.
                return this.NotifyEventPackage.SourceObject.ID;
            }

            set
            {
                // The message type is stored as a new RObject of type 98L. Clearing
                // NotificationEventList then also clears NotifyEventList through its setter, so
                // both lists rebuild for the new type.
                this.NotifyEventPackage.SourceObject = new QUARATOR.Common.RObject(value, 98L);
                this.RaisePropertyChanged(() => NotificationPackageObjectTypeId);
                this.NotificationEventList = null;
            }
        }

        /// <summary>
        /// Коллекция событий системы уведомлений
        /// </summary>
        public List<QUARATOR.Business.ProviderServices.Notification.ITypicalNotificationForm> NotificationEventList
        {
            get
            {
                // The list is built only once a message type is set. Without one, it stays null.
                if ((this.objNotificationEventList == null) && (this.NotifyEventPackage.SourceObject != null))
                {
                    
                    QUARATOR.Business.ProviderServices.Notification.RExternalNotificationEventsCollection notificationExternalEvents = new Business.ProviderServices.Notification.RExternalNotificationEventsCollection();
                    QUARATOR.Business.ProviderServices.Notification.RNotificationEventsCollection notificationEvents = new Business.ProviderServices.Notification.RNotificationEventsCollection();

                    // Типовые события системы уведомлений
                    this.objNotificationEventList = new List<QUARATOR.Business.ProviderServices.Notification.ITypicalNotificationForm>();
                    // Load failures are written to the protocol as errors and then rethrown, so
                    // the caller still receives the exception.
                    try
                    {
                        notificationEvents.Load();
                    }
                    catch(Exception e)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, e.Message);
                        throw;
                    }

                    // Внешние события системы уведомлений
                    try
                    {
                        notificationExternalEvents.Load();
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, e.Message);
                        throw;
                    }

                    // Объединенный список
                    this.objNotificationEventList.AddRange(notificationEvents);
                    // Typical events are added first and external events after them. The filter
                    // below then re-sorts the combined list by name.
                    this.objNotificationEventList.AddRange(notificationExternalEvents);

                    // отбор событий по виду сообщения
                    this.objNotificationEventList =(from entry in this.objNotificationEventList where (((entry.NotifyEventObjectTypeID == this.NotifyEventPackage.SourceObject.ID) && entry.PackageID == null) || ((entry.NotifyEventObjectTypeID == this.NotifyEventPackage.SourceObject.ID) && entry.PackageID == this.NotifyEventPackage.ID)) orderby entry.NotifyName select entry).ToList();

                }
                return this.objNotificationEventList;   
            }

            private set
            {
                this.objNotificationEventList = value;
                this.NotifyPropertyChanged(() => NotificationEventList);
                // Clearing the event items here forces them to be rebuilt from the new event list.
                this.NotifyEventList = null;
            }
        }
        #endregion Справочники

        #endregion Property
		//------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------

        /// <summary>
        /// Проверяет, можно ли выполнить команду ПолучитьДоступныйИдентификатор
        /// </summary>
        /// <returns>
        /// Возвращает результат проверки
        /// </returns>
        private bool CanGetAvailableIDCommand()
        {
            // Available only in create mode.
            return this.IsCreateNew;
        }

        /// <summary>
        /// Проверяет, можно ли выполнить команду ОК
        /// </summary>
        /// <returns>
        /// Возвращает результат проверки
        /// </returns>
        protected override bool OnCanOkCommand()
        {
            // OK depends only on edit mode, unlike the create-mode requirement in
            // RNotificationViewModel.
            if (!this.IsEditMode)
                return false;

            return true;
		}

        /// <summary>
        /// Проверяет PrincipalObjectList инициированного командой OkCommand 
        /// </summary>        
        protected override void OnValidate()
        {
            base.OnValidate();
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.ScriptState.ErrorCollection.Clear();
            base.OnCloseCommand();
        }

        /// <summary>
        /// действие сохранения окна
        /// </summary>
        protected override void OnOkCommand()
		{
            // The checkbox value must be copied into the package before the base OK, whose save
            // path calls VirtOnSave.
            this.SaveProperties();

            // выполняем базовое сохранение, в котором создается операция сохранения и вызывается VirtOnSave
            base.OnOkCommand();
        }

        /// <summary>
        /// Сохранение пакета событий системы уведомлений
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        /// <param name="okCommandParam">Параметр команды ОК</param>
		protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
		{
            // The package is saved before its events, and both use the same provider and so the
            // same save operation.
            this.NotifyEventPackage.Save(provider);
            this.SaveNotifyEvents(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        private void SaveProperties()
        {
            QUARATOR.Business.ProviderServices.Notification.RPackageNotificationEvent pkNotifyEventPackage = this.NotifyEventPackage;

            // Index 0 is the single "standard" item created in NotifyEventPackageProperties.
            pkNotifyEventPackage.IsStandart = this.NotifyEventPackageProperties[0].Checked;

        }
        
        /// <summary>
        /// Сохранение событий НСУ
        /// </summary>
        /// <param name="provider">Провайдер сохранения</param>
        private void SaveNotifyEvents(IRSaveProvider provider)
        {
            foreach (CheckedItem item in this.NotifyEventList)
            {
                // A checked event is assigned to this package. An unchecked one is detached only
                // if it currently belongs to this package. Every listed event is saved, whether or
                // not it changed.
                if (item.Checked)
                {
                    ((QUARATOR.Business.ProviderServices.Notification.RNotificationEvent)item.Obj).PackageID = this.NotifyEventPackage.ID;
                }
                else if (!item.Checked)
                {
                    if (((QUARATOR.Business.ProviderServices.Notification.RNotificationEvent)item.Obj).PackageID == this.NotifyEventPackage.ID)
                        ((QUARATOR.Business.ProviderServices.Notification.RNotificationEvent)item.Obj).PackageID = null;
                }

                ((IBaseObject)item.Obj).Save(provider);

            }
        }
	}

}
