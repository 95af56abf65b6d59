/*
 * Lets the user grant or revoke, in one pass, access rights on the objects named by the
 * operation's documents for a chosen set of rights subjects such as employees and roles. The
 * constructor reads the work mode from the activity and builds the target objects. Setting
 * EARightFlag then lazily loads every potential access right through
 * RVisualAllObjectAccessRightsCollection, minus entries owned by the targets themselves. Type and
 * flag filters rebuild VisualRightsCollection from that shared master list, while checkbox clicks
 * and select-all move items in and out of m_AccessRightsForSave. Saving pairs every target with
 * every queued item inside one provider transaction, then refreshes rights and raises modify
 * events in separate transactions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using QUARATOR.ViewModel.Core;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BusinessFactories;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.TypeManager.Common;
using QUARATOR.BusinessFactory;

using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Представляет вмодель для возможности производить массовую выдачу (отзыв) прав доступа для некоторое множества сотрудников или ролей.
    /// </summary>
    public class GroupObjectAccessRightsViewModel : ContextMenuViewModel
    {
        #region Constructor

        /// <summary>
        /// Конструктор <see cref="GroupObjectAccessRightsViewModel">модели представлений для сущности массовой выдачи прав сотрудникам активити</see>
        /// </summary>
        /// <param name="activity">Активность</param>
        public GroupObjectAccessRightsViewModel(IActivity activity)
            : base(activity)
        {
            // The direct cast throws InvalidCastException if the activity is of any other type.
            GroupObjectAccessRightsActivity activ = (GroupObjectAccessRightsActivity)Activity;
            // A missing WorkMode wrapper or an empty nullable value falls back to mode 0;
            // otherwise the stored value is converted through int into the enum.
            m_Mode = (GroupUserAccessRightsModes)(int)(activ.WorkMode == null || !activ.WorkMode.Value.HasValue ? 0 : (int)activ.WorkMode.Value.Value);
            // This must run before EARightFlag is set below. That setter builds AllAccessRights,
            // which drops the entries owned by these objects; with an empty list nothing would be
            // dropped.
            InitializeObjects();
            // Sets the button caption at once. The EARightFlag setter on the next line runs
            // resetEthalonFlag, which recomputes the flag from the items actually shown.
            EthalonUserAccessFlag = IsWorkModeAccessRightOn;
            // Picks the starting filter from the mode: No while granting, Yes while revoking. The
            // setter also triggers the first filtered build of the list.
            EARightFlag = IsWorkModeAccessRightOn ? EnableAccessRight.No : EnableAccessRight.Yes;
            // The title is the typical operation's name followed by one trailing space.
            Title = ((IName)ScriptState.BankOperation.TypicalOperation).Name + " ";
        }

        # endregion Constructor
        private void InitializeObjects()
        {
            IObject temp;
            foreach (IOperationDocument doc in ScriptState.OperationDocuments)
            {
                // Each document yields one target object from its primary ID and type, so two
                // documents with the same primary object add it twice.
                temp = RBusinessObjectFactory.Current.CreateObject(((IDraftOperationDocument)doc).PrimaryObjectID, doc.PrimaryObjectTypeID);
                m_Objects.Add(temp);
            }
        }

        #region Properties

        /// <summary>
        /// Коллекция типов прав доступа
        /// </summary>
        public RUserAccessRightTypesCollection AccessRightsTypes
        {
            get
            {
                if (m_AccessRightsTypes == null)
                {
                    m_AccessRightsTypes = new RUserAccessRightTypesCollection();
                    // The role and employee entries below share ID 110. The filter tells them
                    // apart only by name, so these strings must equal the MainOwnerTypeName values
                    // of the loaded rights. The role string is also compared literally in save and
                    // auditAccessRights.
                    m_AccessRightsTypes.Insert(0, new RUserAccessRightType(decimal.Zero, "Все типы"));
                    m_AccessRightsTypes.Insert(1, new RUserAccessRightType(110, "Роль (набор прав доступа)"));
                    m_AccessRightsTypes.Insert(2, new RUserAccessRightType(110, "Сотрудник"));
                }
                return m_AccessRightsTypes;
            }
            set
            {
                m_AccessRightsTypes = value;
                RaisePropertyChanged<RUserAccessRightTypesCollection>(() => AccessRightsTypes);
            }
        }
        /// <summary>
        /// Текущий тип прав доступа
        /// </summary>
        public RUserAccessRightType CurrentType
        {
            get
            {
                if (m_CurrentType == null)
                {
                    // Defaults to the "All types" entry, so the getter returns null only if the
                    // type list has no such item.
                    m_CurrentType = AccessRightsTypes[0];
                }
                return m_CurrentType;
            }
            set
            {
                m_CurrentType = value;
                // The list is rebuilt before the change is raised, so bindings see the new type
                // and the filtered items together.
                reformAccRightsCollection();
                RaisePropertyChanged<RUserAccessRightType>(() => CurrentType);
            }
        }

        /// <summary>
        /// Коллекция всех существующих прав доступа для данного объекта исключая текущим
        /// </summary>
        public RVisualAllObjectAccessRightsCollection AllAccessRights
        {
            get
            {
                if (m_AllAccessRights == null)
                {
                    // The begin flag is the inverse of the mode: in grant mode every item starts
                    // unchecked, in revoke mode checked. Every item gets this one command
                    // instance, because the CheckUncheckCommand getter creates a new command on
                    // each call.
                    m_AllAccessRights = new RVisualAllObjectAccessRightsCollection(CheckUncheckCommand, !IsWorkModeAccessRightOn);
                    RVisualPotentialAccessRight temp;
                    foreach (IObject obj in m_Objects)
                    {
                        // FirstOrDefault removes at most one entry per target. An owner of type
                        // 110 also matches a target of type 220 with the same ID.
                        temp = 
                            m_AllAccessRights.ObservableCollection.FirstOrDefault(
                            delegate(RVisualPotentialAccessRight cur)
                            {
                                return cur.AccessRight.MainOwnerID == obj.ID && (cur.AccessRight.MainOwnerTypeID == obj.TypeID || cur.AccessRight.MainOwnerTypeID == 110
                                    && obj.TypeID == 220);
                            });
                        if (temp != null)
                        {
                            m_AllAccessRights.ObservableCollection.Remove(temp);
                        }
                    }
                }
                return m_AllAccessRights;
            }
            set
            {
                m_AllAccessRights = value;
                RaisePropertyChanged<RVisualAllObjectAccessRightsCollection>(() => AllAccessRights);
            }
        }

        /// <summary>
        /// Коллекция прав доступа для отображения на представлении
        /// </summary>
        public ObservableCollection<RVisualPotentialAccessRight> VisualRightsCollection
        {
            get
            {
                if (m_VisualRightsCollection == null)
                {
                    // On first access this is the master list itself. Each filter pass later
                    // replaces it with a copy holding the same item instances, so checkbox state
                    // is shared with AllAccessRights.
                    m_VisualRightsCollection = AllAccessRights.ObservableCollection;
                }
                return m_VisualRightsCollection;
            }
            set
            {
                m_VisualRightsCollection = value;
                RaisePropertyChanged<ObservableCollection<RVisualPotentialAccessRight>>(() => VisualRightsCollection);
            }
        }

        /// <summary>
        /// Состояние флажка разрешения доступа.
        /// </summary>
        public EnableAccessRight EARightFlag
        {
            get
            {
                return m_EARightFlag;
            }
            set
            {
                m_EARightFlag = value;
                // Changing the flag re-filters the list, which also resets the select-all flag and
                // caption.
                reformAccRightsCollection();
                RaisePropertyChanged<EnableAccessRight>(() => EARightFlag);
            }
        }

        /// <summary>
        /// Текущий выбранный элемент представляющий право доступа
        /// </summary>
        public RVisualPotentialAccessRight SelectedVisualRight
        {
            get
            {
                return m_SelectedVisualRight;
            }
            set
            {
                m_SelectedVisualRight = value;
                RaisePropertyChanged<RVisualPotentialAccessRight>(() => SelectedVisualRight);
            }
        }

        /// <summary>
        /// Еталонный флаг состояния бинов.
        /// </summary>
        public bool EthalonUserAccessFlag
        {
            get
            {
                return m_EthalonUserAccessFlag;
            }
            set
            {
                m_EthalonUserAccessFlag = value;
                // True means the next press of the button checks everything; false means it clears
                // everything.
                ChooseUnchooseAllButtonCaption = m_EthalonUserAccessFlag ? "Отметить всё" : "Снять всё";
                RaisePropertyChanged<bool>(() => EthalonUserAccessFlag);
            }
        }

        /// <summary>
        /// Заголовок кнопки Отметить/Снять всё.
        /// </summary>
        public string ChooseUnchooseAllButtonCaption
        {
            get
            {
                return m_ChooseUnchooseAllButtonCaption;
            }
            set
            {
                m_ChooseUnchooseAllButtonCaption = value;
                RaisePropertyChanged<string>(() => ChooseUnchooseAllButtonCaption);
            }
        }

        #endregion Properties

        #region Helpers

        /// <summary>
        /// Свойство указывающее запущена ли в данный момент активность в режиме "выдачи прав".
        /// </summary>
        public bool IsWorkModeAccessRightOn
        {
            get
            {
                return m_Mode == GroupUserAccessRightsModes.AccessRightOn;
            }
        }

        #endregion Helpers

        #region Commands

        /// <summary>
        /// Комманда отметить всё/снять всё.
        /// </summary>
        public System.Windows.Input.ICommand ChooseAllCommand
        {
            get
            {
                // Each get returns a new command object wrapping chooseAll.
                return new RDelegateCommand(() => { this.chooseAll(); });
            }
        }

        /// <summary>
        /// Команда "Сохранить".
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand(() => { this.OnOkCommand(); });
            }
        }

        /// <summary>
        /// Комманда отметить/снять всё.
        /// </summary>
        public System.Windows.Input.ICommand CheckUncheckCommand
        {
            get
            {
                return new RDelegateCommand(() => { this.checkUncheck(); });
            }
        }

        #endregion Commands

        #region Private

        # region Private Methods

        private void resetEthalonFlag()
        {
            // An empty list leaves this false, and the flag below becomes true because 0 <= 0.
            bool ethalonBool = false;
            if (VisualRightsCollection.Count > 0)
            {
                ethalonBool = VisualRightsCollection[0].IsAccessEnabled;
            }

            // This loop leaves ethalonBool equal to the first item's value only when every item
            // agrees. Otherwise it takes the first differing value and stops.
            foreach (RVisualPotentialAccessRight item in VisualRightsCollection)
            {
                if (item.IsAccessEnabled != ethalonBool)
                {
                    ethalonBool = item.IsAccessEnabled;
                    break;
                }
            }

            int count = VisualRightsCollection.Where(cur => cur.IsAccessEnabled).Count();
            // The flag is true when checked items are no more than unchecked ones. With [true,
            // false, true], count is 2, 2 <= 1 is false, so the flag is false and the caption
            // reads "Снять всё".
            EthalonUserAccessFlag = count <= VisualRightsCollection.Count - count;
            // For a uniform non-empty list the flag is the inverse of the shared value: all
            // checked gives false, all unchecked gives true.
            if (VisualRightsCollection.Count > 0 && ethalonBool == VisualRightsCollection[0].IsAccessEnabled)
            {
                EthalonUserAccessFlag = !ethalonBool;
            }
        }

        private void reformAccRightsCollection()
        {
            ObservableCollection<RVisualPotentialAccessRight> tempNewCollection = new ObservableCollection<RVisualPotentialAccessRight>();
            IEnumerable<RVisualPotentialAccessRight> tempCol = null;
            if (CurrentType == null || CurrentType.ID == decimal.Zero)/*если тип = "Все типы"*/
            {
                // The enum value is compared numerically with IsAccessEnabledDec.
                // EnableAccessRight.All lets every item through.
                tempCol = AllAccessRights.ObservableCollection.Where(cur => cur.IsAccessEnabledDec == (decimal)EARightFlag
                    || EARightFlag == EnableAccessRight.All);
            }
            else if (CurrentType != null)
            {
                tempCol = AllAccessRights.ObservableCollection.Where(
                    delegate(RVisualPotentialAccessRight cur)
                    {
                        if (cur.AccessRight.MainOwnerTypeID == CurrentType.ID)/*если тип = расширенному типу*/
                        {
                            // Owner type 110 covers more than one list entry, so the owner type
                            // name must also equal the selected entry's name. Other types match on
                            // ID alone.
                            if ((cur.AccessRight.MainOwnerTypeID == 110 && cur.AccessRight.MainOwnerTypeName == CurrentType.Name) || cur.AccessRight.MainOwnerTypeID != 110) /*Если тип расширенный то имя оъекта = имени типа */
                            {
                                return cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All;
                            }
                        }
                        return false;
                    });
            }

            // The deferred Where query is enumerated here, so it reads EARightFlag and CurrentType
            // at this moment.
            foreach (RVisualPotentialAccessRight item in tempCol)
            {
                tempNewCollection.Add(item);
            }
            // Assigning a new collection through the property raises its change event, so the view
            // rebinds to the filtered set.
            VisualRightsCollection = tempNewCollection;
            resetEthalonFlag();
        }

        private void reloadVisualRightsCollection()
        {
            // This changes the ID of the shared entry in AccessRightsTypes in place. For example,
            // ID 0 becomes 110 for one filter pass and is then restored.
            decimal temp = CurrentType.ID;
            CurrentType.ID = CurrentType.ID == 0 ? 110 : 0;
            reformAccRightsCollection();
            CurrentType.ID = temp;
            // The last pass uses the restored type, so the final list matches the current filter.
            // The view gets two collection replacements in a row.
            reformAccRightsCollection();
        }

        private void checkUncheck()
        {
            if (SelectedVisualRight != null)
            {
                // A right is queued when its checkbox state equals the mode (checked while
                // granting, unchecked while revoking). Otherwise it is taken out of the queue.
                if (SelectedVisualRight.IsAccessEnabled == IsWorkModeAccessRightOn)
                {
                    m_AccessRightsForSave.Add(SelectedVisualRight);
                }
                else
                {
                    m_AccessRightsForSave.Remove(SelectedVisualRight);
                }
            }
        }

        private void chooseAll()
        {
            // Every visible item takes the current select-all flag. Items hidden by the filters
            // keep their state and their place in the save queue.
            bool tempBool = m_EthalonUserAccessFlag;
            foreach (RVisualPotentialAccessRight item in VisualRightsCollection)
            {
                item.IsAccessEnabled = tempBool;
                // This uses the same queue rule as checkUncheck. The Contains check keeps a second
                // press from queuing an item twice.
                if (item.IsAccessEnabled == IsWorkModeAccessRightOn)
                {
                    if (!m_AccessRightsForSave.Contains(item))
                    {
                        m_AccessRightsForSave.Add(item);
                    }
                }
                else
                {
                    m_AccessRightsForSave.Remove(item);
                }
            }
            // Rebuilds the visible list after the bulk change, then recomputes the button state
            // from it.
            reloadVisualRightsCollection();
            resetEthalonFlag();
        }

        private bool checkForNeedToSave(IObject owner, IObject obj)
        {
            RGetAccessRightsForSaveAdapter adap;
            // For a target of type 220 the key goes in the third adapter argument with type 110;
            // for any other type it goes in the fourth with the object's own type. Object 15 of
            // type 300 gives "15|300"; role 7 gives "7|110".
            if (obj.TypeID != 220)
            {
                // The second argument is 1 when granting and 0 when revoking.
                adap = new RGetAccessRightsForSaveAdapter(owner.ID, IsWorkModeAccessRightOn ? 1 : 0, "", obj.ID + "|" + obj.TypeID);
            }
            else
            {  
                // для ролей, тк у роли только один тип "роль", записи в всегда создаются с этим типом
                adap = new RGetAccessRightsForSaveAdapter(owner.ID, IsWorkModeAccessRightOn ? 1 : 0, (obj.ID + "|" + 110), "");          
            }
            RUserAccessRights tempCol = new RUserAccessRights(owner);
            tempCol.Adapter = (RBaseCollectionServiceAdapter)adap;
            tempCol.Load();
            // A save is needed only when this lookup returns at least one row for the subject.
            return tempCol.Count > 0;
        }

        /// <summary>
        /// метод-обработчик события OK. Вызывается когда юзер на презентере нажмет ok. Отправляет сообщения связанные с этим событием
        /// </summary>
        protected override void OnOkCommand()
        {
            this.save();
        }

        /// <summary>
        /// Метод для сохранения введенной информации.
        /// </summary>
        private void save()
        {
            // Holds each rights subject saved in this pass, so each subject is saved and added to
            // history once.
            List<IObject> savedObjects = new List<IObject>();
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                // Every pair of target and queued item is written in this single transaction, so
                // one failure rolls back all of them.
                provider.BeginTransaction(ScriptState);
                foreach (IObject owner in m_Objects)
                {
                    foreach (RVisualPotentialAccessRight vpar in m_AccessRightsForSave)
                    {
                        // The queued item's ID, type and names are overwritten for each target.
                        // They describe the current target only during this pass, and the audit
                        // below reads them.
                        vpar.ID = owner.ID;
                        // A target of type 220 is recorded with type 110.
                        vpar.TypeID = owner.TypeID != 220 ? owner.TypeID : 110;
                        vpar.Name = ((IName)owner).Name;
                        vpar.TypeName = ((IName)((IObjectReference)owner).MetadataObject).Name;
                        // The subject is loaded as type 220 when its owner type is 110 and its
                        // type name is the role entry's name; otherwise its own owner type is
                        // used.
                        IObject ownerAccessRights = RBusinessObjectFactory.Current.GetObject(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeID == 110 && vpar.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" ? 220 :vpar.AccessRight.MainOwnerTypeID);
                        // Remembered so that the error message can name the subject being
                        // processed.
                        m_CurrentSavedObject = ownerAccessRights;
                        // The right links the subject, by owner ID and type, to the target's ID
                        // and recorded type.
                        RObjectAccessRight saveRight = new RObjectAccessRight(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeID, vpar.ID, vpar.TypeID);
                        if (checkForNeedToSave(ownerAccessRights, owner))
                        {
                            // The flag tells the save provider whether to insert the link or
                            // delete it.
                            if (IsWorkModeAccessRightOn)
                            {
                                saveRight.New = true;
                            }
                            else
                            {
                                saveRight.Deleted = true;
                            }
                            /*аудит сохранения прав доступа*/
                            if (vpar.AccessRight.MainOwnerTypeID == 110)
                            {
                                // For owner type 110 the right is added to the subject's Rights
                                // collection inside auditAccessRights instead of being saved by
                                // itself here.
                                auditAccessRights(vpar, saveRight);
                            }
                            else
                            {
                                // Other subjects, e.g. a workstation, hold no Rights collection,
                                // so the right is saved on its own.
                                saveRight.Save(provider);
                            }

                            //заполнение коллекции объектов для сохранения. 
                            if (!savedObjects.Contains(ownerAccessRights))
                            {
                                // The subject is saved and added to history only the first time it
                                // appears in this pass, even though it may pair with several
                                // targets.
                                savedObjects.Add(ownerAccessRights);
                                ownerAccessRights.Save(provider);
                                provider.HistoryObjects.Add(ownerAccessRights);
                            }
                        }
                    }// end foreach
                }// end foreach
                provider.Commit();
            }
            catch (Exception ex)
            {
                // Clearing the list stops the refresh steps below from working on subjects whose
                // changes were rolled back.
                savedObjects.Clear();
                provider.Rollback();
                ShowErrors(new RGeneralException("Ошибка сохранения прав доступа. Субъект прав доступа:  " + (m_CurrentSavedObject != null ? ((IName)m_CurrentSavedObject).Name : string.Empty), ex).ErrorCollection);
            }
            // Each saved subject's rights are refreshed in its own transaction after the commit.
            foreach (IObject obj in savedObjects)
            {
               reloadNewAccessRights(obj);
            }
            reloadRoleAndUsersObjectsInBusinessFactory(savedObjects);
            // The base OK handling runs whether or not the save succeeded.
            base.OnOkCommand();
        }

        /// <summary>
        /// Метод перезагрузки объекта в кэше 
        /// </summary>
        /// <param name="savedObjects">сохраненные объекты</param>
        private void reloadRoleAndUsersObjectsInBusinessFactory(List<IObject> savedObjects)
        {
            // Modify events are raised in a separate transaction after the rights have been
            // committed or rolled back.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);
                foreach (IObject obj in savedObjects)
                {
                    // Only users and roles raise the event; a workstation is skipped. Failures
                    // are rolled back, and no error is shown.
                    if (obj is RUser)
                    {
                        (obj as RUser).RaiseModifyEvent(provider);
                    }
                    else if (obj is RUserRole)
                    {
                        (obj as RUserRole).RaiseModifyEvent(provider);
                    }
                }
                provider.Commit();
            }
            catch (Exception)
            {
                provider.Rollback();
            }
        }

        /// <summary>
        /// Метод дополнительного аудита сохранения прав доступа. Вызывает отображение диалогового окна типа аудита
        /// </summary>
        /// <param name="vpar">Представления для прав доступа</param>
        /// <param name="saveRight">Сохраняемое право доступа</param>
        private void auditAccessRights(RVisualPotentialAccessRight vpar, RObjectAccessRight saveRight)
        {
            // инициализация
            IObject ownerAccessRights = RBusinessObjectFactory.Current.GetObject(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeName != "Роль (набор прав доступа)" ? vpar.AccessRight.MainOwnerTypeID : 220);
            RUser user = ownerAccessRights as RUser;
            RUserRole role = ownerAccessRights as RUserRole;
            // создание коммента к аудиту       
            XmlDocument document = new XmlDocument();
            XmlElement node = document.CreateElement("UsersAccessRights");
            document.AppendChild(node);
            XmlElement description = document.CreateElement("Description");
            description.InnerText = "Аудит смены прав доступа.";
            XmlElement owner = document.CreateElement("Owner");
            // The owner line uses the subject object's string conversion.
            owner.InnerText = "Пользователь - " + ownerAccessRights;
            XmlElement ObjectsTextNote = document.CreateElement("Header");
            ObjectsTextNote.InnerText = " Объекты:";
            XmlElement objects = document.CreateElement("Objects");
            node.AppendChild(description);
            node.AppendChild(owner);
            node.AppendChild(ObjectsTextNote);
            node.AppendChild(objects);
            // добавление прав 
            if (user != null)
            {
                // The right goes into the user's Rights collection if the subject is a user,
                // otherwise into the role's.
                user.Rights.Add(saveRight);
            }
            else
            {
                role.Rights.Add(saveRight);
            }
            //вывод
            XmlElement nodeObject = document.CreateElement("Object");
            XmlElement typeName = document.CreateElement("TypeName");
            // These values are the ones save copied from the current target just before this call.
            typeName.InnerText = vpar.TypeName;
            nodeObject.AppendChild(typeName);
            XmlElement name = document.CreateElement("Name");
            name.InnerText = vpar.Name;
            nodeObject.AppendChild(name);
            objects.AppendChild(nodeObject);
            // вывод окна аудита.
            RAuditManager manager = new RAuditManager();
            // The audit comment is the serialized XML document with one Object element for this
            // right.
            manager.SetAuditComment(document.InnerXml);
            manager.AuditWithoutObjects(ScriptState);
        }

        /// <summary>
        /// Метод перезагрузки коллекции прав доступа соц группы у владельца прав доступа
        /// </summary>
        /// <param name="ownerAccessRights">Сохраненный объект</param>
        private void reloadNewAccessRights(IObject ownerAccessRights)
        {
            RUser user = ownerAccessRights as RUser;
            RUserRole role = ownerAccessRights as RUserRole;
            RWorkstation work = ownerAccessRights as RWorkstation;
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);
                UserRightsChangedService service;
                // The service is built for whichever type the object turns out to be; anything
                // that is neither a user nor a role is passed on as a workstation.
                if (user != null)
                {
                    service = new UserRightsChangedService(user);
                }
                else if (role != null)
                {
                    service = new UserRightsChangedService(role);
                }
                else
                {
                    service = new UserRightsChangedService(work);
                }
                service.Execute(provider);
    
                provider.Commit();
            }
            catch (Exception ex)
            {
                provider.Rollback();
                // Errors are shown per subject, so a failure here does not stop the refresh of the
                // other saved subjects.
                ShowErrors(ex);
            }
        }

        #endregion Private Methods

        #region Private Fields

        private string m_ChooseUnchooseAllButtonCaption;
        /// <summary>
        /// Null until first read; the getter then fills it with the "All types" entry.
        /// </summary>
        private RUserAccessRightType m_CurrentType;
        /// <summary>
        /// Коллекция типов прав доступа
        /// </summary>
        private RUserAccessRightTypesCollection m_AccessRightsTypes;
        /// <summary>
        /// Set once in the constructor from the activity's WorkMode and compared in
        /// IsWorkModeAccessRightOn.
        /// </summary>
        private GroupUserAccessRightsModes m_Mode;
        /// <summary>
        /// The master list of every loaded right. The type and flag filters select from it and
        /// never reload it.
        /// </summary>
        private RVisualAllObjectAccessRightsCollection m_AllAccessRights;
        /// <summary>
        /// Коллекция прав доступа для отображения на представлении
        /// </summary>
        private ObservableCollection<RVisualPotentialAccessRight> m_VisualRightsCollection;
        /// <summary>
        /// Текущий выбранный элемент представляющий право доступа
        /// </summary>
        private RVisualPotentialAccessRight m_SelectedVisualRight;
        /// <summary>
        /// Состояние флажка разрешения доступа.
        /// </summary>
        private EnableAccessRight m_EARightFlag;
        /// <summary>
        /// Список объектов к которым выдаются/отзываются права доступа.
        /// </summary>
        private List<IObject> m_Objects = new List<IObject>();
        /// <summary>
        /// Коллекция прав доступа для сохранения.
        /// </summary>
        private List<RVisualPotentialAccessRight> m_AccessRightsForSave = new List<RVisualPotentialAccessRight>();
        /// <summary>
        /// Еталонный флаг состояния бинов.
        /// </summary>
        private bool m_EthalonUserAccessFlag = true;
       
        /// <summary>
        /// Владелец прав доступа, в процессе обработки которого возникла ошибка.
        /// </summary>
        private IObject m_CurrentSavedObject;
        #endregion Private Fields

        #endregion Private
    }


    /// <summary>
    /// Класс коллекции визуальных прав доступа
    /// </summary>
    public class RVisualAllObjectAccessRightsCollection : ObservableObject
    {
        #region Propertys

        /// <summary>
        /// Built once on first access; later reads return the same collection even if the loaded
        /// rights change.
        /// </summary>
        public ObservableCollection<RVisualPotentialAccessRight> ObservableCollection
        {
            get
            {
                if (m_ObservableCollection == null)
                {
                    m_ObservableCollection = new ObservableCollection<RVisualPotentialAccessRight>();
                    if (m_Collection != null)
                    {
                        RVisualPotentialAccessRight temp;
                        foreach (RPotentialUserAccessRight right in m_Collection)
                        {
                            // Every loaded right is marked New before it is wrapped.
                            right.New = true;//сохранять все
                            temp = new RVisualPotentialAccessRight(right,CheckUncheckCommand);
                            // All items start in the state given by the constructor's begin flag.
                            temp.IsAccessEnabled = m_BeginFlag;
                            m_ObservableCollection.Add(temp);
                        }
                    }
                }
                return m_ObservableCollection;
            }
        }

        public ICommand CheckUncheckCommand
        {
            get { return m_CheckUncheckCommand; }
            set
            {
                m_CheckUncheckCommand = value;
                RaisePropertyChanged(() => CheckUncheckCommand);
            }
        }
        
        #endregion Propertys
        #region Constructors
        /// <summary>
        /// The loading adapter runs at once, so constructing this class queries all potential
        /// access rights.
        /// </summary>
        public RVisualAllObjectAccessRightsCollection(ICommand checkuncheckCommand, bool beginFlag)
        {
            m_CheckUncheckCommand = checkuncheckCommand;
            m_BeginFlag = beginFlag;
            m_Collection = new RPotentialUserAccessRightsCollection();
            RGetAllObjectAccessRightsAdapter adap = new RGetAllObjectAccessRightsAdapter();
            m_Collection.Adapter = adap;
            // Loads the rights here; the observable wrappers are created only when
            // ObservableCollection is first read.
            m_Collection.Load();
        }
        #endregion Constructors
        #region Private Fields
        private ICommand m_CheckUncheckCommand;
        private RPotentialUserAccessRightsCollection m_Collection;
        private ObservableCollection<RVisualPotentialAccessRight> m_ObservableCollection;
        private bool m_BeginFlag;
       #endregion Private Fields
    }
}
