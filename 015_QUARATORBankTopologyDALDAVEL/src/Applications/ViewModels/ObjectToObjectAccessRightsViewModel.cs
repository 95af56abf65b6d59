/*
 * Drives a window that edits which users and roles hold access rights to one object. The
 * constructor resolves the object ID and type from the activity, loads the role-to-owner map and
 * builds the title. AllAccessRights lazily loads every candidate right once.
 * VisualRightsCollection is the filtered list the window shows, and the reform methods rebuild it
 * whenever the type filter or the enabled filter changes. Single and bulk toggles are recorded in
 * two change dictionaries. save turns those records, plus changed direct-access flags, into
 * deleted and added rights, writes them in one transaction, and then refreshes the rights services
 * and business factory objects for each saved owner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.TypeManager.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель внешнего представления для окна назначения прав доступа объекта к объекту
    /// </summary>
    public class ObjectToObjectAccessRightsViewModel : ContextMenuViewModel
    {
        #region Constructors

        /// <summary>
        /// Field values must be resolved before the first read of VisualRightsCollection, because
        /// that read builds AllAccessRights from m_ObjectID, m_ObjectTypeID, m_UserStatusID and
        /// m_RolesOwnersDictionary.
        /// </summary>
        public ObjectToObjectAccessRightsViewModel(IActivity activity)
            : base(activity)
        {
            ObjectToObjectAccessRightsActivity currentActivity = (ObjectToObjectAccessRightsActivity)Activity;

            // A null wrapper or an empty value both give -1. For example, an activity with no
            // object selected yields m_ObjectID = -1.
            m_ObjectID = currentActivity.ObjectID == null || !currentActivity.ObjectID.Value.HasValue ? new decimal(-1) : currentActivity.ObjectID.Value.Value;
            // Uses the same -1 fallback as the ID. A present value goes through a decimal-to-long
            // cast, which truncates any fraction.
            m_ObjectTypeID = (long)(currentActivity.ObjectTypeID == null || !currentActivity.ObjectTypeID.Value.HasValue ? new decimal(-1) : currentActivity.ObjectTypeID.Value.Value);
            // A missing status falls back to -11. A present value is truncated by the long cast
            // before it is stored as decimal, so 3.7 becomes 3.
            m_UserStatusID = currentActivity.UserStatusID == null || !currentActivity.UserStatusID.Value.HasValue ? new decimal(-11) : (long)currentActivity.UserStatusID.Value.Value;

            //Ролевые ID и объекты-владельцы для этих ролей
            RRoleWithOwnersStringCollectionObjectsCollection roleWithOwnersCol = new RRoleWithOwnersStringCollectionObjectsCollection();
            // The map is loaded once here and is only handed on to the AllAccessRights collection;
            // nothing in this class changes it afterwards.
            roleWithOwnersCol.Load();
            m_RolesOwnersDictionary = roleWithOwnersCol.RolesWithOwnersDictionary;

            // From here on, a role object is filtered and saved under the employee type ID, the
            // same ID that role rows carry as MainOwnerTypeID.
            if (m_ObjectTypeID == (long)RObjectStandardTypes.EmployeeRole)
            {
                m_ObjectTypeID = (long)RObjectStandardTypes.Employee;
            }

            if ((long)m_ObjectTypeID == (long)RObjectStandardTypes.RProductContractDocument)
            {
                // For a contract document the ID stays the product's ID, but the type becomes the
                // product's OwnerTypeID. That type is then used for every lookup, filter and saved
                // right below.
                RProductBase currentProduct = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(m_ObjectID, RObjectStandardTypes.RProductContractDocument) as RProductBase;
                m_ObjectTypeID = currentProduct.OwnerTypeID;
            }
            //Флаг, устанавливающий, что отобразить - все права (true), только действующие (false)
            //приминительно к текущему объекту (m_ObjectID) и типу объекта(m_ObjectTypeID)
            m_EARightFlag = EnableAccessRight.All;
            
            // This is the first read of VisualRightsCollection, so it triggers the lazy load of
            // AllAccessRights. That is why it comes after the type remapping above.
            resetEthalonFlag();

            // Types 0 and Unknown skip the name lookup, which leaves ObjectAccessRightsName null.
            // The title then concatenates to just the operation name followed by a space.
            if (m_ObjectTypeID != 0 && m_ObjectTypeID != (long)RObjectStandardTypes.Unknown)
            {
                RGetAccessRightObjectNameAdapter adapter = new RGetAccessRightObjectNameAdapter(m_ObjectID, m_ObjectTypeID);
                adapter.Execute();

                // Produces text such as "<TypeName>: Name" from the adapter's two results.
                ObjectAccessRightsName = "<" + adapter.TypeName + ">: " + adapter.Name;
            }
            Title = ScriptState.BankOperation.TypicalOperation.Name + " " + ObjectAccessRightsName;
        }

        #endregion

        #region Public members

        public string ObjectAccessRightsName { get; set; }

        /// <summary>
        /// Built lazily with three entries. ID 0 means no type filter. Entries 1 and 2 share the
        /// employee type ID and differ only by Name, which is why the filters and the save code
        /// compare MainOwnerTypeName against the role label as well as the ID.
        /// </summary>
        public RUserAccessRightTypesCollection AccessRightsTypes
        {
            get
            {
                if (m_AccessRightsTypes == null)
                {
                    m_AccessRightsTypes = new RUserAccessRightTypesCollection();
                    m_AccessRightsTypes.Insert(0, new RUserAccessRightType(0, "Все типы"));
                    m_AccessRightsTypes.Insert(1, new RUserAccessRightType((long)RObjectStandardTypes.Employee, "Роль (набор прав доступа)"));
                    m_AccessRightsTypes.Insert(2, new RUserAccessRightType((long)RObjectStandardTypes.Employee, "Сотрудник"));
                }

                return m_AccessRightsTypes;
            }

            set
            {
                m_AccessRightsTypes = value;
                RaisePropertyChanged(() => AccessRightsTypes);
            }
        }

        /// <summary>
        /// The getter defaults to the first entry (no type filter), so CurrentType is never null
        /// once read. The setter rebuilds VisualRightsCollection, including reloading owner-role
        /// IDs, before it raises the change.
        /// </summary>
        public RUserAccessRightType CurrentType
        {
            get
            {
                if (m_CurrentType == null)
                {
                    m_CurrentType = AccessRightsTypes[0];
                }

                return m_CurrentType;
            }
            
            set
            {
                m_CurrentType = value;

                // При сохранении и реобразовании типов прав доступа данные берутся только из коллекции AllAccessRights
                reformAccRightsCollection();

                RaisePropertyChanged(() => CurrentType);
            }
        }

        /// <summary>
        /// Each row receives the two commands, the shared role-changes dictionary and the
        /// role-owner map. After loading, the first row whose owner is the edited object itself is
        /// removed, so that object is not listed among the subjects of its own rights.
        /// </summary>
        public RVisualObjectAccessRightsCollection AllAccessRights
        {
            get
            {
                if (m_AllAccessRights == null)
                {
                    m_AllAccessRights = new RVisualObjectAccessRightsCollection(m_ObjectID, m_ObjectTypeID, CheckUncheckCommand, m_RolesAccessRightsChangesDictionary, m_UserStatusID, m_RolesOwnersDictionary, CheckUncheckDirectAccessRightCommand);
                    var vpar = m_AllAccessRights.ObservableCollection.FirstOrDefault(cur => cur.AccessRight.MainOwnerID == m_ObjectID && (cur.AccessRight.MainOwnerTypeID == m_ObjectTypeID || ((long)cur.AccessRight.MainOwnerTypeID == (long)RObjectStandardTypes.Employee && m_ObjectTypeID == (long)RObjectStandardTypes.EmployeeRole)));
                    if (vpar != null)
                    {
                        m_AllAccessRights.ObservableCollection.Remove(vpar);
                    }
                }

                return m_AllAccessRights;
            }

            set
            {
                m_AllAccessRights = value;
                RaisePropertyChanged(() => AllAccessRights);
            }
        }

        /// <summary>
        /// Until a reform runs, this is the same instance as AllAccessRights.ObservableCollection.
        /// After a reform it is a separate filtered collection holding the same row objects.
        /// </summary>
        public ObservableCollection<RVisualPotentialAccessRight> VisualRightsCollection
        {
            get
            {
                if (m_VisualRightsCollection == null)
                {
                    m_VisualRightsCollection = AllAccessRights.ObservableCollection;
                }
                return m_VisualRightsCollection;
            }
            
            set
            {
                m_VisualRightsCollection = value;

                RaisePropertyChanged(() => VisualRightsCollection);
            }
        }

        /// <summary>
        /// Changing the enabled filter rebuilds the list with the current type filter but without
        /// reloading the owner-role IDs.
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
                reformAccRightsCollectionWithReloadIsEnableFlag();
                RaisePropertyChanged(() => EARightFlag);
            }
        }

        public RVisualPotentialAccessRight SelectedVisualRight
        {
            get
            {
                return m_SelectedVisualRight;
            }
            set
            {
                m_SelectedVisualRight = value;
                RaisePropertyChanged(() => SelectedVisualRight);
            }
        }

        /// <summary>
        /// Set by resetEthalonFlag after every rebuild and read by chooseUnchooseAll as the state
        /// that bulk actions drive rows towards. chooseAll and resetAll write the field directly,
        /// bypassing this setter.
        /// </summary>
        public bool EthalonUserAccessFlag
        {
            get
            {
                return m_EthalonAccessFlag;
            }
            set
            {
                m_EthalonAccessFlag = value;
                RaisePropertyChanged(() => EthalonUserAccessFlag);
            }
        }

        public string ChooseAllButtonCaption
        {
            get
            {
                return m_ChooseAllButtonCaption;
            }
            set
            {
                m_ChooseAllButtonCaption = value;
                RaisePropertyChanged(() => ChooseAllButtonCaption);
            }
        }

        public string UnchooseAllButtonCaption
        {
            get
            {
                return m_UnchooseAllButtonCaption;
            }
            set
            {
                m_UnchooseAllButtonCaption = value;
                RaisePropertyChanged(() => UnchooseAllButtonCaption);
            }
        }

        /// <summary>
        /// Recomputed on every read and never raised as changed. It is true only when the selected
        /// row's owner is a role (checked by type name), the linked item is a role or an employee,
        /// and the owning role's ID appears among that item's OwnerRoles.
        /// </summary>
        public bool IsAccessRightNeedToRemoveForRemoveCycleDependency
        {
            get
            {
                bool val = SelectedVisualRight != null && SelectedVisualRight.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" && (SelectedVisualRight.TypeID == (long)RObjectStandardTypes.EmployeeRole || SelectedVisualRight.TypeID == (long)RObjectStandardTypes.Employee) && SelectedVisualRight.OwnerRoles.FirstOrDefault(cur => cur.ID == SelectedVisualRight.AccessRight.MainOwnerID) != null;
                return val;
            }
        }

        #region UI Commands

        /// <summary>
        /// Устанавливает (отмечает ) для всех прав доступа
        /// </summary>
        public ICommand ChooseAllCommand
        {
            get
            {
                // Every read of a command property returns a new RDelegateCommand wrapping the
                // private method.
                return new RDelegateCommand(() =>
                {
                    chooseAll();
                });
            }
        }
        /// <summary>
        /// Очищает (снимает) все права доступа
        /// </summary>
        public ICommand ResetAllCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    resetAll();
                });
            }
        }

        /// <summary>
        /// Команда "Сохранить"
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    OnOkCommand();
                });
            }
        }

        /// <summary>
        /// Handed to every row through the AllAccessRights constructor. It toggles whatever row is
        /// currently selected and runs the full reload path for role rows.
        /// </summary>
        public ICommand CheckUncheckCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    checkUncheck(true);
                });
            }
        }

        public ICommand RemoveCycleRolesDependencyCommand
        {
            get
            {
                // The command parameter is expected to be the row; removeCycleRolesDependency
                // casts it with as.
                return new RDelegateCommand((obj) =>
                {
                    removeCycleRolesDependency(obj);
                });
            }
        }

        public ICommand CheckUncheckDirectAccessRightCommand
        {
            get
            {
                // The command parameter is ignored.
                return new RDelegateCommand((obj) =>
                {
                    reloadOwnersOfAccessRights();
                });
            }
        }
        #endregion

        #endregion

        #region Private members

        /// <summary>
        /// Текущий выбранный объект
        /// </summary>
        private decimal m_ObjectID;

        /// <summary>
        /// Тип текущего объекта
        /// </summary>
        private long m_ObjectTypeID;
        /// <summary>
        /// Текущий выбранный тип прав
        /// </summary>
        private RUserAccessRightType m_CurrentType;
        /// <summary>
        /// Набор прав доступа
        /// </summary>
        private RUserAccessRightTypesCollection m_AccessRightsTypes;
        /// <summary>
        /// Все возможные варианты прав доступа по заданному пользователю и типу пользователя
        /// </summary>
        private RVisualObjectAccessRightsCollection m_AllAccessRights;
        /// <summary>
        /// Визуальная коллекция активных прав доступа
        /// </summary>
        private ObservableCollection<RVisualPotentialAccessRight> m_VisualRightsCollection;
        /// <summary>
        /// Выбранное активное право доступа
        /// </summary>
        private RVisualPotentialAccessRight m_SelectedVisualRight;
        /// <summary>
        /// Флаг включения/удаления текущего права доступа
        /// </summary>
        private bool m_EthalonAccessFlag = true;
        /// <summary>
        /// Флаг, отображения всех прав или только активных
        /// </summary>
        private EnableAccessRight m_EARightFlag;
        /// <summary>
        /// Словарь изменений состояния прав доступа для ролей
        /// </summary>
        private Dictionary<RUserRole, bool> m_RolesAccessRightsChangesDictionary = new Dictionary<RUserRole, bool>();

        /// <summary>
        /// Holds the owner most recently passed to saveOneAccessRightForSubject, so a save failure
        /// can name the subject being written.
        /// </summary>
        private IObject m_CurrentSavedObject;

        /// <summary>
        /// Passed unchanged to every rights collection that this class loads.
        /// </summary>
        private decimal m_UserStatusID;

        /// <summary>
        /// Maps a role ID to the IDs of its owners. It is read from the role-with-owners collection
        /// in the constructor.
        /// </summary>
        private Dictionary<decimal, List<decimal>> m_RolesOwnersDictionary;
        /// <summary>
        /// Текст на кнопке "Снять все"
        /// </summary>
        private string m_UnchooseAllButtonCaption = "Снять всё";
        /// <summary>
        /// Текст на кнопке "Отметить все"
        /// </summary>
        private string m_ChooseAllButtonCaption = "Отметить всё";

        /// <summary>
        /// Non-role toggles keyed by row. The value is the row's enabled state at the last toggle;
        /// Remove followed by Add keeps one entry per row. save only treats non-role rows in this
        /// dictionary as candidates.
        /// </summary>
        private Dictionary<RVisualPotentialAccessRight, bool> m_NotRolesAccessRightsForSaveDictionary = new Dictionary<RVisualPotentialAccessRight, bool>();
        #endregion

        #region Overridden

        #endregion
        #region Methods
        /// <summary>
        /// Chooses the next bulk target. With mixed states it is true when at most half the visible
        /// rows are enabled; with uniform states it is the opposite of the common state. For
        /// example, 2 of 5 enabled gives true, 3 of 5 gives false, 5 of 5 gives false, and an empty
        /// list gives true.
        /// </summary>
        private void resetEthalonFlag()
        {
            bool currentState = false;
            if (VisualRightsCollection.Count > 0)
            {
                currentState = VisualRightsCollection[0].IsAccessEnabled;
            }
            // Stops at the first row whose state differs from the first row's state, leaving
            // currentState equal to that different value. If no such row exists, currentState
            // keeps the first row's state.
            for (int i = 0; i < VisualRightsCollection.Count; i++)
            {
                RVisualPotentialAccessRight vpar = VisualRightsCollection[i];
                if (vpar.IsAccessEnabled != currentState)
                {
                    currentState = vpar.IsAccessEnabled;
                    break;
                }
            }
            int enabledCount = VisualRightsCollection.Where(cur => cur.IsAccessEnabled).Count();
            // Majority rule: 2 enabled and 3 disabled gives 2 <= 3, so the target is true
            // (enable). A 3 to 2 split gives false.
            EthalonUserAccessFlag = enabledCount <= VisualRightsCollection.Count - enabledCount;

            // Equality here means the loop found no differing row, so all rows share one state and
            // the target becomes its opposite.
            if (VisualRightsCollection.Count > 0 && currentState == VisualRightsCollection[0].IsAccessEnabled)
            {
                EthalonUserAccessFlag = !currentState;
            }
        }

        /// <summary>
        /// Перестраивает коллекцию AllAccessRights (Unique) в  коллекцию VisualRightsCollection (ChoosenQueue)
        /// </summary>
        private void reformAccRightsCollection()
        {
            // Each call returns a new collection, so the view's existing binding is replaced
            // rather than mutated, and every shown row is pointed at the new instance.
            ObservableCollection<RVisualPotentialAccessRight> tmpCollection = new ObservableCollection<RVisualPotentialAccessRight>();

            IEnumerable<RVisualPotentialAccessRight> result = null;

            RPotentialObjectAccessRightsCollectionWithRolesIDs potentialObjectAccessRights = null;

            // With no type filter, owner-role IDs are loaded for type 0. Otherwise the type passed
            // is the role type when the selected entry's name is the role label, and the employee
            // type in every other case.
            if (CurrentType == null || CurrentType.ID == 0)
            {
                potentialObjectAccessRights = new RPotentialObjectAccessRightsCollectionWithRolesIDs(m_ObjectID, m_ObjectTypeID, 0, m_UserStatusID);
                potentialObjectAccessRights.Load();

                foreach (RVisualPotentialAccessRight vpar in AllAccessRights.ObservableCollection)
                {
                    // Matches on UserID equal to the row's owner ID. A row with no match gets an
                    // empty OwnerRolesIDs string instead of keeping its old value.
                    var accRight = potentialObjectAccessRights.FirstOrDefault(cur => cur.UserID == vpar.AccessRight.MainOwnerID);
                    vpar.OwnerRolesIDs = accRight == null ? string.Empty : accRight.RolesIDsString;
                }

                // When EARightFlag is All, every row passes. Otherwise only rows whose
                // IsAccessEnabledDec equals the flag's numeric value pass.
                result = AllAccessRights.ObservableCollection.Where(cur => cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All);
            }
            else if (CurrentType != null)
            {
                // A non-zero selection reloads owner-role IDs for one owner type only, so rows of
                // other types get empty OwnerRolesIDs.
                potentialObjectAccessRights = new RPotentialObjectAccessRightsCollectionWithRolesIDs(m_ObjectID, m_ObjectTypeID, CurrentType.Name == "Роль (набор прав доступа)" ? new decimal((long)RObjectStandardTypes.EmployeeRole) : new decimal((long)RObjectStandardTypes.Employee), m_UserStatusID);
                potentialObjectAccessRights.Load();

                foreach (RVisualPotentialAccessRight vpar in AllAccessRights.ObservableCollection)
                {
                    var accRight = potentialObjectAccessRights.FirstOrDefault(cur => cur.UserID == vpar.AccessRight.MainOwnerID);
                    vpar.OwnerRolesIDs = accRight == null ? string.Empty : accRight.RolesIDsString;
                }

                result = AllAccessRights.ObservableCollection.Where(cur =>
                {
                    // The type ID must match first. Employee-typed rows also need the same type
                    // name as the selected entry, which separates role rows from employee rows
                    // that share the ID. Rows of any other type pass on the ID alone.
                    if (cur.AccessRight.MainOwnerTypeID == CurrentType.ID)
                    {
                        //если тип - роль, то надо провести проверку на то что выбранный тип ролей также "Роль"
                        //(потому что есть тип Роль (набор прав доступа) и Сотрудник (права доступа))
                        if ((cur.AccessRight.MainOwnerTypeID == (long)QUARATOR.Core.RObjectStandardTypes.Employee && cur.AccessRight.MainOwnerTypeName == CurrentType.Name)
                            || (cur.AccessRight.MainOwnerTypeID != (long)QUARATOR.Core.RObjectStandardTypes.Employee))
                        {
                            return cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All;
                        }
                    }
                    return false;
                });
            }

            // RightsCollection on each kept row is set to the same new collection that becomes
            // VisualRightsCollection below.
            foreach (RVisualPotentialAccessRight vpar in result)
            {
                var ror = vpar.OwnerRolesForOwners;
                tmpCollection.Add(vpar);
                vpar.RightsCollection = tmpCollection;
            }

            foreach (RVisualPotentialAccessRight vpar in tmpCollection)
            {
                var ror = vpar.OwnerRolesForOwners;
            }
            // Goes through the property setter so the view is notified of the replacement.
            VisualRightsCollection = tmpCollection;

            // The bulk target is recomputed against the newly visible rows only.
            resetEthalonFlag();
        }

        /// <summary>
        /// Перестраивает коллекцию AllAccessRights (Unique) в  коллекцию VisualRightsCollection (ChoosenQueue)
        /// Используется при выборе всех прав доступа
        /// </summary>
        private void reformAccRightsCollectionWithReloadIsEnableFlag()
        {
            // Uses the same type and enabled filtering as reformAccRightsCollection but does not
            // reload owner-role IDs. It is the cheaper rebuild used when the enabled filter
            // changes and inside bulk loops.
            ObservableCollection<RVisualPotentialAccessRight> tmpCollection = new ObservableCollection<RVisualPotentialAccessRight>();

            foreach (RVisualPotentialAccessRight vpar in AllAccessRights.ObservableCollection)
            {
                var ror = vpar.OwnerRolesForOwners;
            }

            IEnumerable<RVisualPotentialAccessRight> result = null;

            if (CurrentType == null || CurrentType.ID == 0)
            {
                result = AllAccessRights.ObservableCollection.Where(cur => cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All);
            }
            else if (CurrentType != null)
            {
                result = AllAccessRights.ObservableCollection.Where(cur =>
                {
                    if (cur.AccessRight.MainOwnerTypeID == CurrentType.ID)
                    {
                        //если тип - роль, то надо провести проверку на то что выбранный тип ролей также "Роль"
                        //(потому что есть тип Роль (набор прав доступа) и Сотрудник (права доступа))
                        if ((cur.AccessRight.MainOwnerTypeID == (long)QUARATOR.Core.RObjectStandardTypes.Employee && cur.AccessRight.MainOwnerTypeName == CurrentType.Name)
                            || (cur.AccessRight.MainOwnerTypeID != (long)QUARATOR.Core.RObjectStandardTypes.Employee))
                        {
                            return cur.IsAccessEnabledDec == (decimal)EARightFlag || EARightFlag == EnableAccessRight.All;
                        }
                    }
                    return false;
                });
            }

            foreach (RVisualPotentialAccessRight vpar in result)
            {
                var ror = vpar.OwnerRolesForOwners;
                tmpCollection.Add(vpar);
                vpar.RightsCollection = tmpCollection;
            }

            foreach (RVisualPotentialAccessRight vpar in tmpCollection)
            {
                var ror = vpar.OwnerRolesForOwners;
            }

            VisualRightsCollection = tmpCollection;

            resetEthalonFlag();
        }

        /// <summary>
        /// Приведение к готовому для обработки вида: AllAccessRights -> VisualRightsCollection
        /// </summary>
        private void reloadVisualRightsCollection()
        {
            // Rebuilds twice. First the shared CurrentType object's ID is temporarily flipped
            // between 0 and the employee type; then the real ID is restored and the rebuild
            // repeats. For example, with "Все типы" (0), owner-role IDs load for employee first
            // and then for 0, and the final view matches the real selection. CurrentType's setter
            // is not used, so no change notification is raised for it.
            decimal type = CurrentType.ID;
            CurrentType.ID = CurrentType.ID == 0 ? (long)QUARATOR.Core.RObjectStandardTypes.Employee : 0;
            reformAccRightsCollection();
            CurrentType.ID = type;
            reformAccRightsCollection();
        }

        /// <summary>
        /// Flips IsChanged and records the row's current enabled state for save. withReform decides
        /// whether a role change also rebuilds the whole view; bulk loops pass false and rebuild
        /// once at the end.
        /// </summary>
        private void checkUncheck(bool withReform)
        {
            if (SelectedVisualRight != null)
            {
                SelectedVisualRight.IsChanged = !SelectedVisualRight.IsChanged;
                // Role rows are recognised by the owner type name, because their type ID is the
                // employee ID.
                if (SelectedVisualRight.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)")
                {
                    RUserRole role = RBusinessObjectFactory.Current.GetObject(SelectedVisualRight.AccessRight.MainOwnerID, (long)RObjectStandardTypes.EmployeeRole) as RUserRole;
                    {
                        // Rows for which IsAccessRightContainOwner is set are not recorded and not
                        // rebuilt, although their IsChanged flag has already been flipped above.
                        if (!SelectedVisualRight.IsAccessRightContainOwner)
                        {
                            // Remove followed by Add keeps a single entry per role holding its
                            // latest enabled state.
                            m_RolesAccessRightsChangesDictionary.Remove(role);
                            m_RolesAccessRightsChangesDictionary.Add(role, SelectedVisualRight.IsAccessEnabled);
                            if (withReform)
                            {
                                reloadVisualRightsCollection();
                            }
                        }
                    }
                }
                else
                {
                    // The enabled state is captured once so the dictionary entry and the
                    // direct-access flag below use the same value.
                    bool accesIsEnabled = SelectedVisualRight.IsAccessEnabled;
                    
                    m_NotRolesAccessRightsForSaveDictionary.Remove(SelectedVisualRight);
                    m_NotRolesAccessRightsForSaveDictionary.Add(SelectedVisualRight, accesIsEnabled);

                    // A row with no owner roles can only hold direct access, so its direct-access
                    // flag follows the enabled state.
                    if (SelectedVisualRight != null && SelectedVisualRight.OwnerRolesForOwners.Count == 0)
                    {
                        SelectedVisualRight.IsObjectDirectAccessEnabled = accesIsEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the field rather than the property, so no change notification is raised before
        /// the bulk run.
        /// </summary>
        private void chooseAll()
        {
            m_EthalonAccessFlag = true;
            chooseUnchooseAll();
        }

        private void resetAll()
        {
            m_EthalonAccessFlag = false;
            chooseUnchooseAll();
        }
        /// <summary>
        /// Role rows are brought to the target first and other rows afterwards. When clearing,
        /// direct rights that coexist with owner roles are restored, and the view is then rebuilt.
        /// </summary>
        private void chooseUnchooseAll()
        {
            bool innerEthalonUserAccessFlag = m_EthalonAccessFlag;

            // The list is captured before anything changes: rows that have owner roles and whose
            // stored right has direct access enabled. It is materialised, so later state changes
            // do not alter its membership.
            IEnumerable<RVisualPotentialAccessRight> collForDirectAccessRightsInARWithOwnersRoles = saveDirectAccessRightsCollection(VisualRightsCollection);

            // A lazy query over the current VisualRightsCollection instance that selects role rows
            // not containing the owner. It is re-evaluated on each use.
            IEnumerable<RVisualPotentialAccessRight> roles = VisualRightsCollection.Where(cur => cur.AccessRight.MainOwnerTypeID == (long)RObjectStandardTypes.Employee && !cur.IsAccessRightContainOwner && cur.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)");

            IEnumerable<RVisualPotentialAccessRight> query = roles;
            decimal numQuery = 0;
            decimal numConQuery = 0;
            decimal numIterQuery = 0;

            // Repeats while any role row still differs from the target. Rows for which
            // IsRoleAccesRight is set are never changed inside, so the counters below are what end
            // the loop if only such rows remain.
            while (query.FirstOrDefault(cur => cur.IsAccessEnabled != innerEthalonUserAccessFlag && !cur.IsAccessRightContainOwner) != null)
            {
                {
                    query = roles.Where(cur => cur.IsAccessEnabled != innerEthalonUserAccessFlag && !cur.IsAccessRightContainOwner);

                    foreach (RVisualPotentialAccessRight vpar in query)
                    {
                        if (!vpar.IsRoleAccesRight)
                        {
                            SelectedVisualRight = vpar;
                            if (vpar.IsAccessEnabled != innerEthalonUserAccessFlag)
                            {
                                vpar.IsAccessEnabledWithoutRaise = innerEthalonUserAccessFlag;
                                checkUncheck(false);
                            }
                        }
                        // numQuery holds the remaining count from the previous pass. numConQuery
                        // advances only while that count is unchanged, because of short-circuit
                        // evaluation. On the eleventh such check (counter at 10) the view is
                        // rebuilt around a full toggle of the current selection, and numIterQuery
                        // counts these recoveries.
                        if (numQuery == query.Count() && numConQuery++ == 10)
                        {
                            reformAccRightsCollectionWithReloadIsEnableFlag();
                            checkUncheck(true);
                            reformAccRightsCollectionWithReloadIsEnableFlag();
                            numConQuery = 0;
                            numIterQuery++;
                        }
                    }
                    numQuery = query.Count();
                    // After 50 recoveries the outer loop stops, whatever role rows still differ.
                    if (numIterQuery >= 50)
                    {
                        break;
                    }
                }
            }

            // Every visible row that is neither a role-access row nor an owner-containing row is
            // set to the target without raising, and is recorded through checkUncheck.
            foreach (RVisualPotentialAccessRight vpar in VisualRightsCollection)
            {
                if (!vpar.IsRoleAccesRight && !vpar.IsAccessRightContainOwner)
                {
                    SelectedVisualRight = vpar;
                    vpar.IsAccessEnabledWithoutRaise = innerEthalonUserAccessFlag;
                    checkUncheck(false);
                }
            }

            // Only a reset restores the captured rows. Those rows end up enabled with direct
            // access on, even after "Снять всё".
            if (!innerEthalonUserAccessFlag)
            {
                returnDirectAccessRightToObjects(collForDirectAccessRightsInARWithOwnersRoles);
            }

            // The double rebuild reloads owner-role IDs after the bulk changes, and then the bulk
            // target is recomputed.
            reloadVisualRightsCollection();
            resetEthalonFlag();
        }

        /// <summary>
        /// Collects the rows whose stored right has direct access enabled while they also have
        /// owner roles.
        /// </summary>
        private List<RVisualPotentialAccessRight> saveDirectAccessRightsCollection(ObservableCollection<RVisualPotentialAccessRight> rightsColl)
        {
            List<RVisualPotentialAccessRight> collForDirectAccessRightsInARWithOwnersRoles = new List<RVisualPotentialAccessRight>();

            foreach (RVisualPotentialAccessRight vpar in rightsColl)
            {
                if (vpar.OwnerRolesForOwners.Count > 0 && vpar.AccessRight.DirectAccessEnabledFlag)
                {
                    collForDirectAccessRightsInARWithOwnersRoles.Add(vpar);
                }
            }
            return collForDirectAccessRightsInARWithOwnersRoles;
        }

        /// <summary>
        /// Sets both flags without the enabled-state notification, so the rows count as directly
        /// enabled again for save.
        /// </summary>
        private void returnDirectAccessRightToObjects(IEnumerable<RVisualPotentialAccessRight> collForDirectAccessRightsInARWithOwnersRoles)
        {
            foreach (RVisualPotentialAccessRight vpar in collForDirectAccessRightsInARWithOwnersRoles)
            {
                vpar.IsAccessEnabledWithoutRaise = true;
                vpar.IsObjectDirectAccessEnabled = true;
            }
        }

        private bool checkForNeedToSave(RVisualPotentialAccessRight accR, IObject owner)
        {
            // The key string joins the row's ID and type with a pipe; for example, ID 42 and type
            // 7 give "42|7". The enabled state is passed as 1 or 0.
            RGetAccessRightsForSaveAdapter adapter = new RGetAccessRightsForSaveAdapter(accR.AccessRight.MainOwnerID, (long)(accR.IsAccessEnabled ? 1 : 0), "", accR.ID + "|" + accR.TypeID);
            QUARATOR.Business.BankTopology.RUserAccessRights userRights = new QUARATOR.Business.BankTopology.RUserAccessRights(owner);
            
            userRights.Adapter = adapter;
            userRights.Load();

            // A change is queued for writing only when this lookup loads at least one row.
            return userRights.Count > 0;
        }

        /// <summary>
        /// Fills the two dictionaries for one enabled state. The first pass takes rows whose
        /// enabled state equals searchFlag; the second takes rows whose direct-access flag equals
        /// it. Keys are owners fetched from the business factory.
        /// </summary>
        private void FindAllAccessRightsByFlagForSaveWithSubjectOwner(
            Dictionary<IObject, RObjectAccessRight> deleteddAccRights
             , Dictionary<IObject, RObjectAccessRight> addedAccRights
            , bool searchFlag
            )
        {
            foreach (RVisualPotentialAccessRight vpar in AllAccessRights.ObservableCollection.Where(cur => cur.IsAccessEnabled == searchFlag))
            {
                // Role-access rows are considered only when their direct right was changed.
                if (!vpar.IsRoleAccesRight || vpar.IsDirectAccessRigthChanged)
                {
                    // This RUserRole instance only carries the owner's ID and resolved type for
                    // the checks below. The real owner is fetched from the factory only if the
                    // right will be saved.
                    IObject owner = new RUserRole(true);
                    owner.ID = vpar.AccessRight.MainOwnerID;
                    // An employee-typed row with the role label resolves to the role type; any
                    // other row keeps its own type. For example, a row with the employee ID and
                    // the name "Роль (набор прав доступа)" becomes EmployeeRole.
                    owner.TypeID = (long)vpar.AccessRight.MainOwnerTypeID == (long)RObjectStandardTypes.Employee && vpar.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" ? (long)RObjectStandardTypes.EmployeeRole : vpar.AccessRight.MainOwnerTypeID;

                    QUARATOR.Business.BankTopology.RObjectAccessRight right = new QUARATOR.Business.BankTopology.RObjectAccessRight(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeID, m_ObjectID, m_ObjectTypeID);
                    // A row qualifies only if the user toggled it: a role owner must be in the
                    // role-changes dictionary, matched by ID and TypeID, or the row must be in the
                    // non-role dictionary.
                    if ((owner.TypeID == (long)RObjectStandardTypes.EmployeeRole
                            && m_RolesAccessRightsChangesDictionary.Keys.FirstOrDefault(cur => cur.ID == owner.ID && cur.TypeID == owner.TypeID) != null)
                        || m_NotRolesAccessRightsForSaveDictionary.ContainsKey(vpar)
                        )
                    {
                        if (checkForNeedToSave(vpar, owner))
                        {
                            IObject newOwner = RBusinessObjectFactory.Current.GetObject(owner.ID, owner.TypeID);
                            if (vpar.IsAccessEnabled)
                            {
                                right.New = true;
                                // Add throws ArgumentException if this owner is already a key.
                                // save catches that, rolls back and shows the error.
                                addedAccRights.Add(newOwner, right);
                            }
                            else
                            {
                                right.Deleted = true;
                                deleteddAccRights.Add(newOwner, right);
                            }
                        }
                    }
                }
            }

            // The second pass covers direct-access changes. The ContainsKey checks keep an owner
            // already queued by the first pass from being added twice.
            foreach (RVisualPotentialAccessRight vpar in AllAccessRights.ObservableCollection.Where(cur => cur.IsObjectDirectAccessEnabled == searchFlag))
            {
                RObjectAccessRight right = new QUARATOR.Business.BankTopology.RObjectAccessRight(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeID, m_ObjectID, m_ObjectTypeID);
                IObject owner = new RUserRole(true);
                owner.ID = vpar.AccessRight.MainOwnerID;
                owner.TypeID = (long)vpar.AccessRight.MainOwnerTypeID == (long)RObjectStandardTypes.Employee && vpar.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" ? (long)RObjectStandardTypes.EmployeeRole : vpar.AccessRight.MainOwnerTypeID;

                // Rows whose direct right was not changed are skipped.
                if (vpar.IsDirectAccessRigthChanged)//только измененные
                {
                    IObject newOwner = RBusinessObjectFactory.Current.GetObject(owner.ID, owner.TypeID);
                    if (vpar.IsObjectDirectAccessEnabled)
                    {
                        if (!addedAccRights.ContainsKey(newOwner))
                        {
                            right.New = true;
                            addedAccRights.Add(newOwner, right);
                        }
                    }
                    else
                    {
                        if (!deleteddAccRights.ContainsKey(newOwner))
                        {
                            right.Deleted = true;
                            deleteddAccRights.Add(newOwner, right);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Сохранение
        /// </summary>
        protected override void OnOkCommand()
        {
            // base.OnOkCommand is reached only from inside save, after a successful commit.
            save();
        }

        /// <summary>
        /// Сохранение
        /// </summary>
        private void save()
        {
            List<IObject> savedObjects = new List<IObject>();
            // The deletes and the adds are all written through this one provider inside a single
            // transaction.
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                prov.BeginTransaction(ScriptState);

                Dictionary<IObject, RObjectAccessRight> deleteddAccRights = new Dictionary<IObject, RObjectAccessRight>();
                Dictionary<IObject, RObjectAccessRight> addedAccRights = new Dictionary<IObject, RObjectAccessRight>();

                // Deleted rights are collected and written first. The same dictionaries are then
                // passed to the true pass, whose added entries are written next; the deleted
                // entries are not written again.
                FindAllAccessRightsByFlagForSaveWithSubjectOwner(deleteddAccRights, addedAccRights
                    , false
                    );

                foreach (KeyValuePair<IObject, RObjectAccessRight> pair in deleteddAccRights)
                {
                    IObject owner = pair.Key;
                    RObjectAccessRight right = pair.Value;
                    // The row is found by the right's owner ID and type, which for role rows is
                    // the employee type the right was built with.
                    RVisualPotentialAccessRight accRight = AllAccessRights.ObservableCollection.FirstOrDefault(cur => cur.AccessRight.MainOwnerID == pair.Value.OwnerID && cur.AccessRight.MainOwnerTypeID == pair.Value.OwnerTypeID);

                    saveOneAccessRightForSubject(owner, right, accRight, prov, savedObjects);
                }

                FindAllAccessRightsByFlagForSaveWithSubjectOwner(deleteddAccRights, addedAccRights, true);

                foreach (KeyValuePair<IObject, RObjectAccessRight> pair in addedAccRights)
                {
                    IObject owner = pair.Key;
                    RObjectAccessRight right = pair.Value;
                    RVisualPotentialAccessRight accRight = AllAccessRights.ObservableCollection.FirstOrDefault(cur => cur.AccessRight.MainOwnerID == pair.Value.OwnerID && cur.AccessRight.MainOwnerTypeID == pair.Value.OwnerTypeID);
                    saveOneAccessRightForSubject(owner, right, accRight, prov, savedObjects);
                }

                // base.OnOkCommand runs only after a successful commit.
                prov.Commit();

                base.OnOkCommand();
            }
            catch (Exception exc)
            {
                // Clearing the list means the refresh steps below do nothing after a failure. The
                // message names the subject last passed to saveOneAccessRightForSubject, or
                // nothing if none was reached.
                savedObjects.Clear();
                prov.Rollback();
                ShowErrors(new RGeneralException("Ошибка сохранения прав доступа. Субъект прав доступа:  " + ((m_CurrentSavedObject != null) ? m_CurrentSavedObject.Name : string.Empty), exc).ErrorCollection);
            }
            // Runs after the try block. Each saved owner gets a rights refresh, and then all of
            // them are reloaded in the business factory.
            foreach (IObject owner in savedObjects)
            {
                reloadNewAccessRights(owner);
            }
            reloadRoleAndUsersObjectsInBusinessFactory(savedObjects);
        }

        private void reloadRoleAndUsersObjectsInBusinessFactory(List<IObject> savedObjects)
        {
            // A separate transaction. Failures are rolled back and not shown.
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                prov.BeginTransaction(ScriptState);

                //перезагружаем объекты, так как права доступа в фабрике объектов нужны для работы
                foreach (IObject owner in savedObjects)
                {
                    // Only users and roles raise modify events; owners of other types are skipped.
                    if (owner is RUser)
                    {
                        (owner as RUser).RaiseModifyEvent(prov);
                    }
                    else if (owner is RUserRole)
                    {
                        (owner as RUserRole).RaiseModifyEvent(prov);
                    }
                }
                prov.Commit();
            }
            catch (Exception)
            {
                prov.Rollback();
            }
        }

        /// <summary>
        /// Only rows whose owner type ID is the employee type are audited, saved and added to the
        /// history; that includes role rows, which carry that ID. Every owner is added to
        /// savedObjects, so all of them get the refresh after commit.
        /// </summary>
        private void saveOneAccessRightForSubject(IObject owner, RObjectAccessRight right, RVisualPotentialAccessRight accessRight, IRSaveProvider prov, List<IObject> savedObjects)
        {
            m_CurrentSavedObject = owner;
            RUser user = owner as RUser;
            RUserRole role = owner as RUserRole;

            if ((long)accessRight.AccessRight.MainOwnerTypeID == (long)RObjectStandardTypes.Employee)
            {
                auditAccessRights(accessRight, right);

                if (user != null)
                {
                    user.Save(prov);
                }
                else
                {
                    role.Save(prov);
                }
                
                prov.HistoryObjects.Add(owner);
            }
            savedObjects.Add(owner);
        }

        /// <summary>
        /// Аудит смены прав доступа
        /// </summary>
        private void auditAccessRights(RVisualPotentialAccessRight vpar, RObjectAccessRight saveRight)
        {
            // The owner is fetched again from the factory, with the role type used when the row's
            // type name is the role label.
            IObject owner = RBusinessObjectFactory.Current.GetObject(vpar.AccessRight.MainOwnerID, vpar.AccessRight.MainOwnerTypeName != "Роль (набор прав доступа)" ? vpar.AccessRight.MainOwnerTypeID : (long)QUARATOR.Core.RObjectStandardTypes.EmployeeRole);
            RUser user = owner as RUser;
            RUserRole role = owner as RUserRole;
            //добавление сообщения в аудит
            //создание документа
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // Builds the audit text as XML: a UsersAccessRights root with Description, Owner,
            // Header and an Objects element that holds one Object with the linked item's TypeName
            // and Name.
            System.Xml.XmlElement root = doc.CreateElement("UsersAccessRights");
            doc.AppendChild(root);

            System.Xml.XmlElement descriptionElement = doc.CreateElement("Description");
            descriptionElement.InnerText = "Аудит смены прав доступа.";

            System.Xml.XmlElement ownerElement = doc.CreateElement("Owner");
            // The owner is concatenated through its string conversion.
            ownerElement.InnerText = "Пользователь - " + owner;

            System.Xml.XmlElement headerElement = doc.CreateElement("Header");
            headerElement.InnerText = " Объекты:";

            System.Xml.XmlElement objectsElement = doc.CreateElement("Objects");

            root.AppendChild(descriptionElement);
            root.AppendChild(ownerElement);
            root.AppendChild(headerElement);
            root.AppendChild(objectsElement);

            // Besides auditing, this applies the change to the owner's rights. With no existing
            // right for this object, saveRight is added whether it is new or deleted. An existing
            // right is marked deleted only when saveRight is a deletion; an existing right plus a
            // new right leaves the list unchanged.
            if (user != null)
            {
                RUserAccessRights userAccesRights = user.AccessRights;
                RObjectAccessRight right = userAccesRights.FirstOrDefault(cur => cur.LinkedObjectID == m_ObjectID && cur.LinkedObjectTypeID == m_ObjectTypeID);
                if (right == null)
                {
                    user.Rights.Add(saveRight);
                }
                else if (saveRight.Deleted)
                {
                    right.Deleted = true;
                }
            }
            else
            {
                RUserAccessRights roleAccesRights = role.AccessRights;
                RObjectAccessRight right = roleAccesRights.FirstOrDefault(cur => cur.LinkedObjectID == m_ObjectID && cur.LinkedObjectTypeID == m_ObjectTypeID);
                if (right == null)
                {
                    role.Rights.Add(saveRight);
                }
                else if (saveRight.Deleted)
                {
                    right.Deleted = true;
                }
            }

            {
                System.Xml.XmlElement objectElement = doc.CreateElement("Object");

                System.Xml.XmlElement typeElement = doc.CreateElement("TypeName");
                typeElement.InnerText = vpar.TypeName;

                objectElement.AppendChild(typeElement);

                System.Xml.XmlElement nameElement = doc.CreateElement("Name");
                nameElement.InnerText = vpar.Name;

                objectElement.AppendChild(nameElement);

                objectsElement.AppendChild(objectElement);
            }

            RAuditManager auditManager = new RAuditManager();
            // The whole XML document is stored as the audit comment and written without attached
            // objects.
            auditManager.SetAuditComment(doc.InnerXml);
            auditManager.AuditWithoutObjects(ScriptState);
        }

        /// <summary>
        /// Runs two independent transactions, the rights-changed service and then the
        /// roles-inclusion service. A failure in the first is shown and does not stop the second.
        /// </summary>
        private void reloadNewAccessRights(IObject ownerAccessRights)
        {
            RUser user = ownerAccessRights as RUser;
            RUserRole role = ownerAccessRights as RUserRole;
            RWorkstation workStation = ownerAccessRights as RWorkstation;

            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                prov.BeginTransaction(ScriptState);

                UserRightsChangedService rightsChangedService;

                // The owner is dispatched as user, then role; any other owner goes to the
                // workstation overload.
                if (user != null)
                {
                    rightsChangedService = new UserRightsChangedService(user);
                }
                else if (role != null)
                {
                    rightsChangedService = new UserRightsChangedService(role);
                }
                else //workStation != null
                {
                    rightsChangedService = new UserRightsChangedService(workStation);
                }
                rightsChangedService.Execute(prov);
                prov.Commit();
            }
            catch (Exception exc)
            {
                prov.Rollback();
                ShowErrors(exc);
            }

            IRSaveProvider inclusionProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                inclusionProvider.BeginTransaction(ScriptState);

                InitRolesInclusionTableService include;

                if (user != null)
                {
                    include = new InitRolesInclusionTableService(user);
                }
                else if (role != null)
                {
                    include = new InitRolesInclusionTableService(role);
                }
                else //workStation != null
                {
                    include = new InitRolesInclusionTableService(workStation);
                }
                include.Execute(inclusionProvider);
                inclusionProvider.Commit();
            }
            catch (Exception exc)
            {
                inclusionProvider.Rollback();
                ShowErrors(exc);
            }
        }

        private void removeCycleRolesDependency(object obj)
        {
            IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider();

            try
            {
                // The delete commits in its own transaction before the refresh steps. Those steps
                // open their own providers.
                prov.BeginTransaction(ScriptState);

                RVisualPotentialAccessRight currentVpar = obj as RVisualPotentialAccessRight;
                // The right is built from the row's owner to the row's own item (currentVpar.ID
                // and TypeID), not to the edited object.
                RObjectAccessRight rol = new RObjectAccessRight(currentVpar.AccessRight.MainOwnerID, currentVpar.AccessRight.MainOwnerTypeID, currentVpar.ID, currentVpar.TypeID)
                {
                    Deleted = true
                };
                rol.Delete(prov);

                prov.Commit();

                List<IObject> objInBankFactory = new List<IObject>();

                // A new RUserRole carrying only the owner ID and role type is enough for the
                // refresh services and the factory reload.
                RUserRole roleInAccessRight = new RUserRole();
                roleInAccessRight.ID = currentVpar.AccessRight.MainOwnerID;
                roleInAccessRight.TypeID = (long)RObjectStandardTypes.EmployeeRole;
                objInBankFactory.Add(roleInAccessRight);

                reloadNewAccessRights(roleInAccessRight);
                reloadRoleAndUsersObjectsInBusinessFactory(objInBankFactory);

                // Local row state is cleared to match the deleted right before the view is
                // rebuilt.
                currentVpar.IsAccessEnabled = false;
                currentVpar.IsObjectDirectAccessEnabled = false;
                currentVpar.OwnerRoles.Clear();

                reloadVisualRightsCollection();
            }
            catch (Exception exc)
            {
                prov.Rollback();
                // The error message text refers to resolving a cyclic role dependency.
                ShowErrors(new RGeneralException("Ошибка разрешения ситуации зацикливания ролей.", exc).ErrorCollection);
            }
        }

        private void reloadOwnersOfAccessRights()
        {
            foreach (RVisualPotentialAccessRight currentVpar in VisualRightsCollection)
            {
                var owners = currentVpar.OwnerRolesForOwners;
            }
        }
        #endregion
    }
}
