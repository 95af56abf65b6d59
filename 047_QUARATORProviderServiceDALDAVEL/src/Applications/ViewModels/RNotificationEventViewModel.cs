/*
 * Edits, creates or copies an event of the notification system. NotifyEvent is built lazily on its
 * first read, from the first operation document or, with none, from the activity's CreateTypeId,
 * and its shape depends on IsCreateNew at that moment. The type list, property checkbox, attribute
 * value lists and package list are likewise cached on first read and derived from that event, so
 * IsCreateNew and IsEditMode have to be set before any of these is read. OK runs SaveProperties,
 * which copies the checkbox into IsStandart, then the base OK handling, while VirtOnSave writes
 * the event through the save provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.ProviderServices.Notification;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ProviderService.DALDAVEL.Activities;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Business;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    class RNotificationEventViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Команда выполняющая получения нового ID
        /// </summary>
        private ICommand objGetAvailableIDCommand;
        public ICommand GetAvailableIDCommand
        {
            get
            {
                if (objGetAvailableIDCommand == null)
                {
                    // Created once; its can-execute check follows IsCreateNew, so new IDs can be
                    // requested only while creating.
                    objGetAvailableIDCommand = new RDelegateCommand(() => this.OnGetAvailableIDCommand(), () => this.CanGetAvailableIDCommand());
                }

                return objGetAvailableIDCommand;
            }
        }

        private bool bIsEditMode;
        private bool bIsCreateNew;

        public RNotificationEventViewModel(IActivity activity):base(activity)
        {
            // Both modes start false; the last two lines configure the question the base class
            // puts to the user on OK.
            IsCreateNew = false;
            IsEditMode = false;
            UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить событие системы уведомлений?";
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set 
            {
                bIsEditMode = value; 
                RaisePropertyChanged(() => IsEditMode);
            }
        }

        public bool IsCreateNew
        {
            get { return bIsCreateNew; }
            set 
            {
                bIsCreateNew = value;
                RaisePropertyChanged(() => IsCreateNew);
            }
        }

        /// <summary>
        /// Кнопки "Выбрать" и "Удалить" для Специальных атрибутов доступны только для События которое уже создано
        /// </summary>
        public bool IsSpecialAttributesAvailable
        {
            // Mirrors IsEditMode, so the buttons stay unavailable while creating.
            get { return IsEditMode; }
        }

        /// <summary>
        /// Список Внешних систем доступен только для Событий представленных в виде Внешнего события Системы уведомлений
        /// </summary>
        public bool IsExternalSystemListAvailable
        {
            get 
            {
                // True only in edit mode and when the event was built as the external subtype,
                // which is also the only case in which the ExternalSystem setter's cast succeeds.
                if (IsEditMode && NotifyEvent is RExternalNotificationEvent)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Список Внешних систем
        /// </summary>
        public IList ExternalSystemList
        {
            // Fetched and sorted by name on every read, not cached.
            get { return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationSystemCollection).OrderBy(entry => entry.Name).ToList(); }
        }

        /// <summary>
        /// Получение Внешней системы по идентификатору
        /// </summary>
        public IStandardCollectionItem ExternalSystem 
        {
            get 
            {
                IStandardCollectionItem externalSystem = null;
                // Non-external events have no external system, so the getter returns null for
                // them; for external ones the stored name is looked up by ID in the same
                // collection.
                if (NotifyEvent is RExternalNotificationEvent)
                    externalSystem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationSystemCollection).FindByID(((RExternalNotificationEvent)NotifyEvent).ExternalSystemName);
                
                return externalSystem;
            }
            set 
            {
                // A null selection is stored as an empty name. The cast requires NotifyEvent to be
                // an RExternalNotificationEvent and throws InvalidCastException otherwise.
                if (value != null)
                    ((RExternalNotificationEvent)NotifyEvent).ExternalSystemName = value.StringID;
                else
                    ((RExternalNotificationEvent)NotifyEvent).ExternalSystemName = string.Empty;

                RaisePropertyChanged(() => ExternalSystem);
            }
        }

        private RNotificationEvent objNotifyEvent;
        /// <summary>
        /// Событие Системы уведомлений
        /// </summary>
        public RNotificationEvent NotifyEvent
        {
            get
            {
                if (objNotifyEvent == null)
                {
                    // The type comes from the first operation document when one exists; otherwise
                    // it comes from the activity's CreateTypeId, which is unwrapped twice and must
                    // hold a value.
                    long localTypeId;
                    if (ScriptState.OperationDocuments.Count() > 0)
                    {
                        localTypeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                    else
                    {
                        localTypeId = (long)((RNotificationEventActivity)this.Activity).CreateTypeId.Value.Value;
                    }

                    //Событие которое представлено тремя классами (Событие, Событие -внешнее, Шаблон черновика движения по счету) не может быть создано непосредственно, для создания всегда используются типы с указанием на класс.
                    if (localTypeId == 946)
                    {
                        // Type 946 gets the external subclass; every other type gets the base
                        // event class.
                        objNotifyEvent = new RExternalNotificationEvent();
                    }
                    else
                    {
                        objNotifyEvent = new RNotificationEvent();
                    }
                    objNotifyEvent.TypeID = localTypeId;
                    
                    // In create mode without documents the event is brand new. With a document it
                    // becomes a copy: the source event is loaded by its ID, then marked New with
                    // ID reset to 0 so saving stores a separate event. IsStandart is true only in
                    // a debug developer environment, so copying a standard event elsewhere yields
                    // a non-standard copy.
                    if (IsCreateNew)
                    {
                        if (ScriptState.OperationDocuments.Count() == 0)
                        {
                            objNotifyEvent.New = true;
                            if (Common.REnvironment.Current.IsDebug && Common.REnvironment.Current.IsDeveloper)
                                objNotifyEvent.IsStandart = true;
                            else
                                objNotifyEvent.IsStandart = false;
                        }
                        else
                        {
                            objNotifyEvent.ID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                            objNotifyEvent.Load();
                            objNotifyEvent.New = true;
                            objNotifyEvent.ID = 0;

                            if (objNotifyEvent.IsStandart)
                            {
                                if (Common.REnvironment.Current.IsDebug && Common.REnvironment.Current.IsDeveloper)
                                    objNotifyEvent.IsStandart = true;
                                else
                                    objNotifyEvent.IsStandart = false;
                            }
                        }

                        //Получаем доступный идентификатор для нового события
                        objNotifyEvent.RETT = RNotificationEvent.GetAvailableID();
                    }
                    else
                    {
                        // Edit mode needs at least one operation document; only the ID is assigned
                        // here, and nothing is loaded in this getter.
                        objNotifyEvent.ID = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    }
                }
                return objNotifyEvent;
            }
            private set 
            {
                objNotifyEvent = value;
                RaisePropertyChanged(() => NotifyEvent);
            }
        }

        private IOrderedEnumerable<IMetadataType> objNotifyEventTypeCollection;
        /// <summary>
        /// Список типов Событий
        /// </summary>
        public IOrderedEnumerable<IMetadataType> NotifyEventTypeCollection
        {
            get 
            {
                if (objNotifyEventTypeCollection == null)
                {
                    // Computed once: the child types of type 953 minus the two excluded IDs,
                    // sorted by name. The sort is deferred and reruns on each enumeration over the
                    // fixed list.
                    IType eventType = RTypePull.GetTypeDeclaration(953);
                    ITypeCollection typeChildColl = eventType.AllChildrenTypes;
                    List<IMetadataType> tempColl = new List<IMetadataType>();
                    foreach (IMetadataType type in typeChildColl)
                    {
                        //Event - СУ - Событие Системы уведомлений, NotifyEventWithSpecAttrStruct - СУ - Событие с указанием на класс сущности, содержащейся в специальных атрибутах
                        if (type.ID != 953 && type.ID != 988) 
                            tempColl.Add(type);
                    }
                    objNotifyEventTypeCollection = tempColl.OrderBy(entry => entry.Name);
                }

                return objNotifyEventTypeCollection;
            }
        }

        /// <summary>
        /// Выбранный тип события СУ
        /// </summary>
        public IMetadataType SelectedNotifyEventType
        {
            get 
            {
                // Resolved from the event's current TypeID on every read.
                return RTypePull.GetTypeDeclaration(NotifyEvent.TypeID);
            }
        }

        private List<CheckedItem> objNotifyEventProperties;
        /// <summary>
        /// Cвойства события системы уведомлений
        /// </summary>
        public List<CheckedItem> NotifyEventProperties
        {
            get
            {
                if (objNotifyEventProperties == null)
                {
                    objNotifyEventProperties = new List<CheckedItem>();
                    // A single row, read back at index 0 by SaveProperties. It is editable only
                    // when creating in a debug developer environment, and it starts from the
                    // event's IsStandart.
                    objNotifyEventProperties.Add(new CheckedItem("Стандартно-поставляемое", (IsCreateNew && Common.REnvironment.Current.IsDebug && Common.REnvironment.Current.IsDeveloper), NotifyEvent.IsStandart));  //"IsStandart"
                }

                return objNotifyEventProperties;
            }
        }

        private ICollection<INamedValue> objNotificationEventObjectTypes;
        /// <summary>
        /// Список допустипых классов для Тип объекта
        /// </summary>
        public ICollection<INamedValue> NotificationEventObjectTypes
        {
            get
            {
                if (objNotificationEventObjectTypes == null)
                {
                    // Allowed values of the ANID attribute from the event's metadata, fetched
                    // once.
                    objNotificationEventObjectTypes = NotifyEvent.MetadataObject.Attributes.FindByShortName("ANID").GetPossibleValues(null);
                }
                return objNotificationEventObjectTypes;
            }
        }
        /// <summary>
        /// Тип объекта класса Собьтия
        /// </summary>
        public decimal NotificationObjectTypeId
        {
            get { return NotifyEvent.SourceObject.ID; }
            set 
            {
                // The chosen ID is wrapped in a new RObject with type code 98 and replaces the
                // event's SourceObject.
                NotifyEvent.SourceObject = new RObject(value, 98);
                RaisePropertyChanged(() => NotificationObjectTypeId);
            }
        }
        private ICollection<INamedValue> objSpecialAttributesStructList;
        /// <summary>
        /// Список допустипых структур для Специальных атрибутов
        /// </summary>
        public ICollection<INamedValue> SpecialAttributesStructList
        {
            get
            {
                if (objSpecialAttributesStructList == null)
                {
                    // Same pattern as NotificationEventObjectTypes, for the
                    // SpecialAttributesStruct attribute.
                    objSpecialAttributesStructList = NotifyEvent.MetadataObject.Attributes.FindByShortName("SpecialAttributesStruct").GetPossibleValues(null);
                }
                return objSpecialAttributesStructList;
            }
        }

        /// <summary>
        /// Выбранная структура для Специальных атрибутов
        /// </summary>
        public decimal? SpecialAttributesStructId
        {
            get { return NotifyEvent.SpecialAttributesStructID; }
            set
            {
                NotifyEvent.SpecialAttributesStructID = value;
                RaisePropertyChanged(() => SpecialAttributesStructId);
            }
        }
        
        private List<RPackageNotificationEventVM> objNotifyEventPackageList;
        /// <summary>
        /// Выбранная структура для тела сообщения
        /// </summary>
        public List<RPackageNotificationEventVM> NotifyEventPackageList
        {
            get
            {
                if (objNotifyEventPackageList == null)
                {
                    RPackageNotificationEventCollection objPackageEventColl = new RPackageNotificationEventCollection();
                    objNotifyEventPackageList = new List<RPackageNotificationEventVM>();
                    objPackageEventColl.Load();
                    // The placeholder with a null ID is added before the sorted packages, so it
                    // always stays first. Only packages whose source object ID equals the event's
                    // NotifyEventObjectTypeID are listed, and in create mode packages with
                    // ApplicationStateID 0 are dropped as well. The list is built once, so a later
                    // change of the event's object type does not refilter it.
                    objNotifyEventPackageList.Add(new RPackageNotificationEventVM(null, "<Не задана>"));

                    if (IsCreateNew)
                    {
                        objNotifyEventPackageList.AddRange(objPackageEventColl.Where(entry => entry.State.ApplicationStateID != 0 && entry.SourceObject.ID == NotifyEvent.NotifyEventObjectTypeID).Select(entry => new RPackageNotificationEventVM(entry.ID, entry.Name)).OrderBy(entry => entry.Name).ToList());
                    }
                    else
                    {
                        objNotifyEventPackageList.AddRange(objPackageEventColl.Where(entry => entry.SourceObject.ID == NotifyEvent.NotifyEventObjectTypeID).Select(entry => new RPackageNotificationEventVM(entry.ID, entry.Name)).OrderBy(entry => entry.Name).ToList());
                    }
                }
                return objNotifyEventPackageList;
            }
        }


        #region Методы заполнения

        /// <summary>
        /// Получение нового доступного идентификатора для события
        /// </summary>
        private void OnGetAvailableIDCommand()
        {
            // Replaces RETT with a freshly obtained available ID on the event held in the field.
            objNotifyEvent.RETT = RNotificationEvent.GetAvailableID();
        }

        /// <summary>
        /// Получение нового идентификатора доступно только при создании события
        /// </summary>
        private bool CanGetAvailableIDCommand()
        {
            return IsCreateNew;
        }
        
        #endregion

        protected override bool OnCanOkCommand()
        {
            // OK is enabled only in edit mode and while the event's NeedToSave is true.
            if (IsEditMode && NotifyEvent.NeedToSave)
            {
                return true;
            }
            return false;
        }

        protected override void OnValidate()
        {
            base.OnValidate();
        }



        protected override void OnCloseCommand()
        {
            // The shared error collection is emptied before the base close runs, so errors
            // gathered on this screen are not left in ScriptState.
            ScriptState.ErrorCollection.Clear();
            base.OnCloseCommand();
        }

        protected override void OnOkCommand()
        {
            // The checkbox is copied into the event before the base OK handling, so IsStandart
            // carries the user's choice by the time the event is saved.
            SaveProperties();
            base.OnOkCommand();
        }

        /// <summary>
        /// Метод сохранения документа
        /// </summary>
        protected override void VirtOnSave(Common.IRSaveProvider provider, object okCommandParam)
        {         
            // The event is written through the provider before the base save step runs.
            NotifyEvent.Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Установка редактируемых свойств класса Событие Системы уведомлений
        /// </summary>
        private void SaveProperties()
        {
            // Reads row 0, the only row NotifyEventProperties creates.
            NotifyEvent.IsStandart = NotifyEventProperties[0].Checked;
        }
    }
}
