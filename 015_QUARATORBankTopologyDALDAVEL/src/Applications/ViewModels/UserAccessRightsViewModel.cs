/*
 * Lets a user view and edit the access rights of one owner, either a user or a role, whose IDs
 * come from the activity. AllAccessRights holds every potential right, and VisualRightsCollection
 * is a filtered copy of it, chosen by right type and by the enabled-state filter. Toggles are
 * recorded in three dictionaries. Toggling a role also cascades to the roles it contains. Saving
 * runs an add/delete pass in one order, then the matching pass in the other, then the
 * rights-changed and role-inclusion services, then modify events for the changed roles and the
 * owner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.TypeManager.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления
    /// </summary>
    public class UserAccessRightsViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Бизнес </param>
        public UserAccessRightsViewModel(IActivity activity)
            : base(activity)
        {
            // A missing UserID or UserTypeID wrapper, or a missing inner value, becomes -1.
            UserAccessRightsActivity act = (UserAccessRightsActivity)Activity;
            m_UserID = act.UserID == null || act.UserID.Value == null ? -1 : act.UserID.Value.Value;
            m_UserTypeID = act.UserTypeID == null || act.UserTypeID.Value == null ? -1 : act.UserTypeID.Value.Value;
            // Sets the field rather than the property, because the EARightFlag setter would reform
            // and reload the list before the owner and rights exist.
            m_EARightFlag = EnableAccessRight.All;
            // The first read of VisualRightsCollection here builds AllAccessRights and loads the
            // owner. It also sets the initial choose/unchoose direction.
            resetEthalonFlag();
            // Reading OwnerAccessRightsName loads the owner, if it is not already loaded, to build
            // the window title.
            Title = ScriptState.BankOperation.TypicalOperation.Name + " " + OwnerAccessRightsName;
        }

        /// <summary>
        /// Direction for the choose/unchoose-all action. True means the next bulk action checks
        /// rights, and false means it unchecks them. resetEthalonFlag recomputes it after each list
        /// change.
        /// </summary>
        private bool m_EthalonUserAccessFlag = true;
        private RUserAccessRightTypesCollection m_AccessRightsTypes;
        private RObject m_OwnerAccessRights;
        private RVisualPotentialUserAccessRightsCollection m_AllAccessRights;
        /// <summary>
        /// Коллекция видимых прав доступа
        /// </summary>
        private ObservableCollection<RVisualPotentialAccessRight> m_VisualRightsCollection;
        private RUserAccessRightType m_CurrentType;
        private EnableAccessRight m_EARightFlag;
        private string m_ChooseAllButtonCaption = "Отметить всё";
        private string m_UnchooseAllButtonCaption = "Снять всё";
        
        /// <summary>
        /// Read from the activity; -1 when the activity supplies no value.
        /// </summary>
        private decimal m_UserID;
        /// <summary>
        /// When this equals 110, the owner is loaded as an RUser; otherwise it is loaded as an
        /// RUserRole.
        /// </summary>
        private decimal m_UserTypeID;
        private RVisualPotentialAccessRight m_SelectedVisualRight;

        /// <summary>
        /// Latest requested state of every role touched, including contained roles reached by the
        /// cascade. It is shared with AllAccessRights and drives the modify events raised after
        /// saving.
        /// </summary>
        private Dictionary<RUserRole, bool> m_RolesAccessRightsChangesDictionary = new Dictionary<RUserRole, bool>();
        /// <summary>
        /// Latest requested state of only the roles toggled directly. The save passes select its
        /// entries by value to build the role part of the save request.
        /// </summary>
        private Dictionary<RUserRole, bool> m_RolesAccessRightsForSaveDictionary = new Dictionary<RUserRole, bool>();

        /// <summary>
        /// Latest requested state of each toggled right that is not a role. An entry is replaced on
        /// every toggle, so only the last state is saved.
        /// </summary>
        private Dictionary<RVisualPotentialAccessRight, bool> m_NotRolesAccessRightsForSaveDictionary = new Dictionary<RVisualPotentialAccessRight, bool>();

        /// <summary>
        /// Type IDs whose role-ID data has already been loaded. Later list rebuilds for those types
        /// skip the load and keep the OwnerRolesIDs already assigned.
        /// </summary>
        private List<decimal> m_LoadedTypes = new List<decimal>();

        public RUserAccessRightTypesCollection AccessRightsTypes
        {
            get
            {
                // Built once. The loaded entry with ID 110 is removed and then reinserted at index
                // 1 under a fixed caption, after a pseudo-type with ID 0 for all types at index 0.
                if (m_AccessRightsTypes == null)
                {
                    m_AccessRightsTypes = new RUserAccessRightTypesCollection();
                    m_AccessRightsTypes.Load();
                    m_AccessRightsTypes.Remove(m_AccessRightsTypes.FirstOrDefault(cur => cur.ID == 110));
                    m_AccessRightsTypes.Insert(0, new RUserAccessRightType(0, "Все типы"));
                    m_AccessRightsTypes.Insert(1, new RUserAccessRightType(110, "Роль (набор прав доступа)"));
                }
                return m_AccessRightsTypes;
            }
            set
            {
                m_AccessRightsTypes = value;
                RaisePropertyChanged(() => AccessRightsTypes);
            }
        }

        public RUserAccessRightType CurrentType
        {
            get
            {
                // Defaults to the entry at index 0, the "all types" entry with ID 0. With this
                // type, the filters apply no type restriction.
                if (m_CurrentType == null)
                {
                    m_CurrentType = AccessRightsTypes[0];
                }
                return m_CurrentType;
            }
            set
            {
                m_CurrentType = value;
                RaisePropertyChanged(() => CurrentType);
                // IsNotRoleTypeSelected depends on CurrentType, so its change is raised here as
                // well.
                RaisePropertyChanged(() => IsNotRoleTypeSelected);
            }
        }

        public RObject OwnerAccessRights
        {
            get
            {
                // Loaded lazily. The ID must be assigned before Load, and the concrete class
                // depends on m_UserTypeID.
                if (m_OwnerAccessRights == null)
                {
                    if (m_UserTypeID == 110)
                    {
                        m_OwnerAccessRights = new RUser();

                    }
                    else
                    {
                        m_OwnerAccessRights = new RUserRole();
                    }

                    m_OwnerAccessRights.ID = m_UserID;

                    m_OwnerAccessRights.Load();
                }
                
                return m_OwnerAccessRights;
            }
            set
            {
                m_OwnerAccessRights = value;
                RaisePropertyChanged(() => OwnerAccessRights);
            }
        }

        public string OwnerAccessRightsName
        {
            get
            {
                return OwnerAccessRights.MetadataObject.Name + "  <" + OwnerAccessRights.Name + ">";
            }
        }

        public RVisualPotentialUserAccessRightsCollection AllAccessRights
        {
            get
            {
                if (m_AllAccessRights == null)
                {
                    // Receives CheckUncheckCommand and the shared role-changes dictionary. The
                    // last argument is false here; the recovery path in resetEthalonFlag rebuilds
                    // the collection with true.
                    m_AllAccessRights = new RVisualPotentialUserAccessRightsCollection(OwnerAccessRights, CheckUncheckCommand, m_RolesAccessRightsChangesDictionary, false);
                }
                return m_AllAccessRights;
            }
            set
            {
                m_AllAccessRights = value;
                RaisePropertyChanged(() => AllAccessRights);
            }
        }

        public ObservableCollection<RVisualPotentialAccessRight> VisualRightsCollection
        {
            get
            {
                // Until the first reform, this is the same instance as
                // AllAccessRights.ObservableCollection. The reform methods later replace it with a
                // filtered copy.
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

        public EnableAccessRight EARightFlag
        {
            get
            {
                return m_EARightFlag;
            }
            // Changing the enabled-state filter rebuilds the visible list, and reloads role data
            // when needed, before the change is announced.
            set
            {
                m_EARightFlag = value;
                reformAccRightsCollectionWithReloadIsEnableFlag();
                RaisePropertyChanged(() => EARightFlag);
            }
        }

        /// <summary>
        /// Выделенный элемент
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
                RaisePropertyChanged(() => SelectedVisualRight);
                // The cycle-removal condition depends on the selection, so it is re-announced with
                // it.
                RaisePropertyChanged(() => IsAccessRightNeedToRemoveForRemoveCycleDependency);
            }
        }

        public Boolean IsNotRoleTypeSelected
        {
            get
            {
                // ID 110 is the role entry inserted at index 1 of AccessRightsTypes.
                return CurrentType.ID != 110;
            }
        }

        public Boolean EthalonUserAccessFlag
        {
            get
            {
                return m_EthalonUserAccessFlag;
            }
            set
            {
                m_EthalonUserAccessFlag = value;
                RaisePropertyChanged(() => EthalonUserAccessFlag);
            }
        }
        
        /// <summary>
        /// Отметить всё
        /// </summary>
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

        /// <summary>
        /// Снять всё
        /// </summary>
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
        /// Не нужно ли удалить право доступа для разрешения цикл. зависимости с ролью
        /// </summary>
        public Boolean IsAccessRightNeedToRemoveForRemoveCycleDependency
        {
            get
            {
                // True only when all of these hold: a right is selected, its main owner type name
                // equals the caption given to type 110, its type is 220 or 110, and the owner
                // being edited is one of its OwnerRoles.
                Boolean flag = SelectedVisualRight != null && SelectedVisualRight.AccessRight.MainOwnerTypeName == "Роль (набор прав доступа)" &&
                            (SelectedVisualRight.TypeID == 220 || SelectedVisualRight.TypeID == 110) &&
                            SelectedVisualRight.OwnerRoles.FirstOrDefault(cur => cur.ID == OwnerAccessRights.ID) != null;
                return flag;
            }
        }

        /// <summary>
        /// Переформировать коллекцию прав доступа
        /// </summary>
        public ICommand ReformAccRightsCollectionCommand
        {
            get
            {
                // Each read of these command properties creates a new RDelegateCommand instance.
                return new RDelegateCommand(()=>
                {
                    reformAccRightsCollectionWithReloadIsEnableFlag();
                });
            }
        }

        public ICommand ChooseAllCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    chooseAll();
                });
            }
        }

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

        public ICommand CheckUncheckCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    checkUncheck();
                });
            }
        }

        public ICommand RemoveCycleRolesDependencyCommand
        {
            get
            {
                // The command parameter is passed through to removeCycleRolesDependency.
                return new RDelegateCommand((obj) =>
                {
                    removeCycleRolesDependency(obj);
                });
            }
        }

        /// <summary>
        /// Sets EthalonUserAccessFlag from the visible list. For a mixed list, it becomes true when
        /// at most half the rights are enabled. Example: with 1 of 3 enabled, 1 &lt;= 2 gives true.
        /// For a uniform list, it becomes the opposite of the shared value. Example: with 3 of 3
        /// enabled, it gives false. For an empty list, 0 &lt;= 0 gives true.
        /// </summary>
        private void resetEthalonFlag()
        {
            Boolean flag = false;
            try
            {
                // Reading Count forces the lazy creation of AllAccessRights and the visible list.
                // A failure there is reported as cyclic role dependencies.
                Int32 cnt = VisualRightsCollection.Count;
            }
            catch (Exception ex)
            {
                this.ShowErrors(new RGeneralException("Внимание, в списке подключенных ролей есть роли с циклическими зависимостями.\nДля корректной работы прав доступа выберите режим работы с ролями\nи удалите циклическую зависимость").ErrorCollection);
                // Rebuilds the collection with the final argument true. Setting
                // VisualRightsCollection to null makes the next read take the rebuilt collection's
                // list.
                m_AllAccessRights = new RVisualPotentialUserAccessRightsCollection(OwnerAccessRights, CheckUncheckCommand, m_RolesAccessRightsChangesDictionary, true);
                VisualRightsCollection = null;
            }
            if (VisualRightsCollection.Count > 0)
            {
                flag = VisualRightsCollection[0].IsAccessEnabled;
            }
            // Stops at the first right whose state differs from the first right's. So flag equals
            // the first right's state only when every right shares that state.
            foreach (RVisualPotentialAccessRight cur in VisualRightsCollection)
            {
                if (cur.IsAccessEnabled != flag)
                {
                    flag = cur.IsAccessEnabled;
                    break;
                }
            }
            {
                int count = VisualRightsCollection.Where(cur => cur.IsAccessEnabled).Count();
                EthalonUserAccessFlag = count <= VisualRightsCollection.Count - count;
                // Overrides the majority rule only for a uniform list; a mixed list keeps the
                // count-based result.
                if (VisualRightsCollection.Count > 0 && flag == VisualRightsCollection[0].IsAccessEnabled)
                {
                    EthalonUserAccessFlag = !flag;
                }
            }
        }

        /// <summary>
        /// Rebuilds the visible list from AllAccessRights using the current type and enabled-state
        /// filter, without loading role data, then recomputes the bulk-action direction.
        /// </summary>
        private void reformAccRightsCollection()
        {
            ObservableCollection<RVisualPotentialAccessRight> visualRightsCollection = new ObservableCollection<RVisualPotentialAccessRight>();

            IEnumerable<RVisualPotentialAccessRight> enumerable = null;
            // Type 0, or no type, filters by enabled state only. EnableAccessRight.All lets every
            // right through, and any other value must equal IsAccessEnabledDec.
            if (CurrentType == null || CurrentType.ID == 0)
            {
                enumerable = AllAccessRights.ObservableCollection
                                            .Where(cur => (cur.IsAccessEnabledDec == (decimal)EARightFlag) || EARightFlag == EnableAccessRight.All);
            }
            else if (CurrentType != null)
            {
                enumerable = AllAccessRights.ObservableCollection
                                            .Where(cur => cur.TypeID == CurrentType.ID && ((cur.IsAccessEnabledDec == (decimal)EARightFlag) || EARightFlag == EnableAccessRight.All));
            }
            foreach (RVisualPotentialAccessRight cur in enumerable)
            {
                visualRightsCollection.Add(cur);
            }
            VisualRightsCollection = visualRightsCollection;
            resetEthalonFlag();
        }

        /// <summary>
        /// Does the same as reformAccRightsCollection, but first loads, once per type ID, the role
        /// IDs that grant each right to the user. It also keeps the current selection across the
        /// list replacement.
        /// </summary>
        private void reformAccRightsCollectionWithReloadIsEnableFlag()
        {
            RVisualPotentialAccessRight prvSelectedRightValue = SelectedVisualRight;
            ObservableCollection<RVisualPotentialAccessRight> visualRightsCollection = new ObservableCollection<RVisualPotentialAccessRight>();

            IEnumerable<RVisualPotentialAccessRight> enumerable = null;

            RPotentialUserAccessRightsCollectionWithRolesIDs collForRoles = null;

            if (CurrentType == null || CurrentType.ID == 0)
            {
                // The first visit to "all types" loads role data for type 0 and assigns it to
                // every right. On later visits collForRoles stays null, and the assignments are
                // skipped.
                if (!m_LoadedTypes.Contains(0))
                {
                    collForRoles = new RPotentialUserAccessRightsCollectionWithRolesIDs(m_UserID, 0);
                    collForRoles.Load();

                    m_LoadedTypes.Add(0);
                }
                
                foreach (var vpar in AllAccessRights.ObservableCollection)
                {
                    if (collForRoles != null)
                    {
                        RUserAccessRightWithRoles rights = collForRoles.FirstOrDefault(cur => cur.ObjectID == vpar.ID && cur.ObjectType == vpar.TypeID);
                        // A right with no matching row for its ID and type gets an empty role-ID
                        // string.
                        vpar.OwnerRolesIDs = rights == null ? string.Empty : rights.RolesIDsString;
                    }

                    var pptccf = vpar.OwnerRoles;
                }
                
                enumerable = AllAccessRights.ObservableCollection
                                            .Where(cur => (cur.IsAccessEnabledDec == (decimal)EARightFlag) || EARightFlag == EnableAccessRight.All);
            }
            else if (CurrentType != null)
            {   if (!m_LoadedTypes.Contains(CurrentType.ID))
                {
                    collForRoles = new RPotentialUserAccessRightsCollectionWithRolesIDs(m_UserID, CurrentType.ID);
                    collForRoles.Load();

                    m_LoadedTypes.Add(CurrentType.ID);
                }
                
                foreach (var vpar in AllAccessRights.ObservableCollection)
                {
                    if (vpar.TypeID == CurrentType.ID)
                    {
                        if (collForRoles != null)
                        {
                            RUserAccessRightWithRoles rights = collForRoles.FirstOrDefault(cur => cur.ObjectID == vpar.ID && cur.ObjectType == vpar.TypeID);
                            vpar.OwnerRolesIDs = rights == null ? string.Empty : rights.RolesIDsString;
                        }
                        
                        var pptccf = vpar.OwnerRoles;
                    }
                }

                enumerable = AllAccessRights.ObservableCollection
                                            .Where(cur => cur.TypeID == CurrentType.ID && ((cur.IsAccessEnabledDec == (decimal)EARightFlag) || EARightFlag == EnableAccessRight.All));
            }

            foreach (RVisualPotentialAccessRight cur in enumerable)
            {
                visualRightsCollection.Add(cur);
            }
            VisualRightsCollection = visualRightsCollection;
            // Replacing VisualRightsCollection comes first, so the saved selection is put back
            // afterwards.
            SelectedVisualRight = prvSelectedRightValue;
            resetEthalonFlag();
        }
      
        /// <summary>
        /// Перезагрузка видимой коллекции
        /// </summary>
        private void reloadVisualRightsCollection()
        {
            decimal saveCurrentTypeID = CurrentType.ID;
            CurrentType.ID = CurrentType.ID == 0 ? 110 : 0;
            reformAccRightsCollection();
            CurrentType.ID = saveCurrentTypeID;
            reformAccRightsCollection();
        }

        /// <summary>
        /// Handles a checkbox click on the selected right. A right inherited from no role gets its
        /// direct flag synced to the checkbox, so saveAccessRigths can pick up the change.
        /// </summary>
        private void checkUncheck()
        {
            RVisualPotentialAccessRight prvSelectedRightValue = SelectedVisualRight;

            if(SelectedVisualRight!=null)
            checkUncheck2(SelectedVisualRight);

            // checkUncheck2 may reform the list for role rights, so the selection is restored
            // afterwards.
            SelectedVisualRight = prvSelectedRightValue;

            if (SelectedVisualRight != null && SelectedVisualRight.OwnerRoles.Count == 0)
            {
                SelectedVisualRight.IsDirectAccessEnabled = SelectedVisualRight.IsAccessEnabled;
            }
        }

        /// <summary>
        /// Records a toggled right. Types 220 and 110 are treated as roles. Their stored state is
        /// replaced, the new state is recorded only when IsAccessRightContainOwner is false, and
        /// the change is cascaded to contained roles before the list reloads. Any other right only
        /// has its state recorded for saving.
        /// </summary>
        private void checkUncheck2(RVisualPotentialAccessRight right)
        {
            if (right.TypeID == 220 || right.TypeID == 110)
            {
                // The role is looked up in the business object factory by the right's ID, as an
                // employee role.
                RUserRole role = RBusinessObjectFactory.Current.GetObject(right.ID, RObjectStandardTypes.EmployeeRole) as RUserRole;

                m_RolesAccessRightsChangesDictionary.Remove(role);
                m_RolesAccessRightsForSaveDictionary.Remove(role);

                if (!right.IsAccessRightContainOwner)
                {
                    m_RolesAccessRightsChangesDictionary.Add(role, right.IsAccessEnabled);
                    m_RolesAccessRightsForSaveDictionary.Add(role, right.IsAccessEnabled);
                }

                checkUncheckOneRoleAccessRight(right);
                reloadVisualRightsCollection();
            }
            else
            {
                Boolean isAccessEnabled = right.IsAccessEnabled;
                m_NotRolesAccessRightsForSaveDictionary.Remove(right);
                m_NotRolesAccessRightsForSaveDictionary.Add(right, isAccessEnabled);
            }
        }

        /// <summary>
        /// Walks role.Roles recursively. Each contained role's right of type 110 becomes enabled
        /// when the parent is enabled or the child has a direct grant. Example: unchecking a parent
        /// leaves a child with DirectAccessEnabledFlag checked. A contained role without a matching
        /// right in AllAccessRights is skipped, together with its own sub-roles.
        /// </summary>
        private void checkUncheckOneRoleAccessRight(RVisualPotentialAccessRight accRight)
        {
            RUserRole role = RBusinessObjectFactory.Current.GetObject(accRight.ID, RObjectStandardTypes.EmployeeRole) as RUserRole;

            foreach (RUserRole chRole in role.Roles)
            {
                RVisualPotentialAccessRight right = AllAccessRights.ObservableCollection.FirstOrDefault(cur => cur.TypeID == 110 && cur.ID == chRole.ID);
                if (right != null)
                {
                    right.IsAccessEnabled = accRight.IsAccessEnabled || right.AccessRight.DirectAccessEnabledFlag;

                    m_RolesAccessRightsChangesDictionary.Remove(chRole);

                    // The cascaded state is recorded only when the parent right does not contain
                    // the owner. The previous entry is removed in either case.
                    if (!accRight.IsAccessRightContainOwner)
                    {
                        m_RolesAccessRightsChangesDictionary.Add(chRole, accRight.IsAccessEnabled);
                    }

                    checkUncheckOneRoleAccessRight(right);
                }
            }
        }

        /// <summary>
        /// The next two methods fix the direction for chooseUnchooseAll through the field, without
        /// raising a property change.
        /// </summary>
        private void chooseAll()
        {
            m_EthalonUserAccessFlag = true;
            chooseUnchooseAll();
        }

        private void resetAll()
        {
            m_EthalonUserAccessFlag = false;
            chooseUnchooseAll();
        }

        /// <summary>
        /// Sets every visible right to the chosen state. It first repeats passes over the visible
        /// role rights (type 110), because toggling one role changes contained ones, until none
        /// with IsAccessRightContainOwner false differs from the target. It then sets the remaining
        /// rights one by one, and finally reloads the list and recomputes the direction.
        /// </summary>
        private void chooseUnchooseAll()
        {
            Boolean innerEthalonUserAccessFlag = m_EthalonUserAccessFlag;
            IEnumerable<RVisualPotentialAccessRight> roleRights = VisualRightsCollection.Where(cur => cur.TypeID == 110);
            IEnumerable<RVisualPotentialAccessRight> pendingRoleRights = roleRights;
            decimal prvCount = 0;
            decimal caccess = 0;
            Boolean isflag = false;
            while (pendingRoleRights.FirstOrDefault(cur => cur.IsAccessEnabled != innerEthalonUserAccessFlag && !cur.IsAccessRightContainOwner)!=null)
            {
                // The query is lazy, so Count() and the loop see states as they change during the
                // pass.
                pendingRoleRights = roleRights.Where(cur => cur.IsAccessEnabled != innerEthalonUserAccessFlag && !cur.IsAccessRightContainOwner);
                foreach (RVisualPotentialAccessRight cur in pendingRoleRights)
                {
                    // Rights with IsRoleAccesRight set are not toggled here and can keep the loop
                    // condition true.
                    if (!cur.IsRoleAccesRight)
                    {
                        SelectedVisualRight = cur;
                        if (cur.IsAccessEnabled != innerEthalonUserAccessFlag)
                        {

                            // Sets the state without raising a change, so the checkbox command
                            // does not run; checkUncheck2 records the change instead.
                            cur.IsAccessEnabledWithoutRaise = innerEthalonUserAccessFlag;
                            checkUncheck2(cur);
                        }
                    }
                    
                    // Counts the times the pending count matches the previous pass. When the
                    // counter has already reached 100, isflag ends the while loop after the
                    // current pass.
                    if (prvCount == pendingRoleRights.Count())
                    {
                        if (caccess++ == 100)
                        {
                            isflag = true;
                        }
                    }
                }
                
                prvCount = pendingRoleRights.Count();
                if (isflag) break;
            }

            foreach (RVisualPotentialAccessRight cur in VisualRightsCollection)
            {
                if (cur.TypeID != 110)
                {
                    cur.IsAccessEnabledWithoutRaise = innerEthalonUserAccessFlag;
                    checkUncheck2(cur);
                }
            }

            reloadVisualRightsCollection();
            resetEthalonFlag();
        }

        /// <summary>
        /// Saving replaces the base OK handling. base.OnOkCommand is called from saveAccessRigths
        /// only after a successful commit.
        /// </summary>
        protected override void OnOkCommand()
        {
            save();
        }

        /// <summary>
        /// The first pass asks the server for rows for the roles and rights recorded as false,
        /// marks them Deleted, and adds New rows for changed direct rights now enabled. The second
        /// pass asks for the rows recorded as true, marks them New, and adds Deleted rows for
        /// changed direct rights now disabled. After both passes, the services rebuild rights and
        /// role inclusion, and modify events are raised.
        /// </summary>
        private void save()
        { 
            //сохранение признаков добавления
            List<RVisualPotentialAccessRight> visualSaveColl = new List<RVisualPotentialAccessRight>();

            List<RObjectAccessRight> saveColl = new List<RObjectAccessRight>();

            prepareAllCollectionForProcedureSaveBySavedCollection(false, visualSaveColl, saveColl);
            
            saveAccessRigths(saveColl, visualSaveColl, true);

            //сохранение признаков удаления
            saveColl = new List<RObjectAccessRight>();
            visualSaveColl = new List<RVisualPotentialAccessRight>();
            
            prepareAllCollectionForProcedureSaveBySavedCollection(true, visualSaveColl, saveColl);
            
            saveAccessRigths(saveColl, visualSaveColl, false);
            
            reloadNewAccessRights();

            reloadRoleAndUsersObjectsInBusinessFactory();
        }

        /// <summary>
        /// Raises modify events, in one transaction, for every role in the changes dictionary,
        /// including cascaded ones, and then for the owner. On any exception the transaction is
        /// rolled back.
        /// </summary>
        private void reloadRoleAndUsersObjectsInBusinessFactory()
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            
            try
            {
                provider.BeginTransaction(ScriptState);

                foreach (KeyValuePair<RUserRole, bool> cur in m_RolesAccessRightsChangesDictionary)
                {
                    cur.Key.RaiseModifyEvent(provider);
                }

                if (m_OwnerAccessRights is RUser)
                {
                    (m_OwnerAccessRights as RUser).RaiseModifyEvent(provider);
                }
                else
                {
                    (m_OwnerAccessRights as RUserRole).RaiseModifyEvent(provider);
                }

                provider.Commit();
            }
            catch (Exception exc)
            {
                provider.Rollback();
            }
        }

        /// <summary>
        /// Marks each row returned for flag as New when flag is true and as Deleted otherwise. Each
        /// row is paired with the first right in AllAccessRights that matches its linked ID and
        /// type. The row is added to savedColl even when no visual right matches.
        /// </summary>
        private void prepareAllCollectionForProcedureSaveBySavedCollection(Boolean flag, List<RVisualPotentialAccessRight> visColl, List<RObjectAccessRight> savedColl)
        {
            RUserAccessRights prepareAcRightsSavedColl = prepareAccessRightsSavedCollection(flag);

            foreach (RObjectAccessRight cur in prepareAcRightsSavedColl)
            {
                if (flag)
                {
                    cur.New = true;
                }
                else
                {
                    cur.Deleted = true;
                }

                foreach (RVisualPotentialAccessRight curVis in AllAccessRights.ObservableCollection)
                {
                    if (curVis.ID == cur.LinkedObjectID && curVis.TypeID == cur.LinkedObjectTypeID)
                    {
                        visColl.Add(curVis);
                        break;
                    }
                }

                savedColl.Add(cur);
            }
        }

        /// <summary>
        /// Builds the adapter query from the dictionary entries whose value equals flag. Roles are
        /// encoded as "ID|110" and other rights as "ID|TypeID", each joined with ';'. Example:
        /// roles 5 and 7 give "5|110;7|110". The flag itself is sent as 1 or 0.
        /// </summary>
        private RUserAccessRights prepareAccessRightsSavedCollection(Boolean flag)
        {
            IEnumerable<KeyValuePair<RUserRole, bool>> rolesPrimeColl = m_RolesAccessRightsForSaveDictionary.Where(cur => cur.Value == flag);
            IEnumerable<KeyValuePair<RVisualPotentialAccessRight, bool>> prmColl = m_NotRolesAccessRightsForSaveDictionary.Where(cur => cur.Value == flag);

            List<string> dirActRolesList = new List<string>();
            List<string> dirActRightsList = new List<string>();

            foreach (KeyValuePair<RUserRole, bool> cur in rolesPrimeColl)
            {
                 dirActRolesList.Add( cur.Key.ID.ToString() + "|" + 110);
            }
            
            foreach (KeyValuePair<RVisualPotentialAccessRight, bool> cur in prmColl)
            {
                dirActRightsList.Add( cur.Key.ID.ToString() + "|" + cur.Key.TypeID.ToString());
            }

            RGetAccessRightsForSaveAdapter ar = new RGetAccessRightsForSaveAdapter(m_OwnerAccessRights.ID, flag ? 1 : 0, string.Join(";", dirActRolesList), string.Join(";", dirActRightsList));

            RUserAccessRights userAccessRights = new RUserAccessRights(m_OwnerAccessRights);
            userAccessRights.Adapter = ar;
            
            userAccessRights.Load();

            return userAccessRights;
        }

        /// <summary>
        /// Adds a row for each right whose direct flag was changed and now equals flag: New when
        /// enabled, Deleted when disabled. It then audits, attaches the rows to the owner's Rights,
        /// saves the owner and records it in history. The commit and base OK handling happen only
        /// if nothing throws; a failure rolls back and shows an error.
        /// </summary>
        private void saveAccessRigths(List<RObjectAccessRight> saveCollection, List<RVisualPotentialAccessRight> visualSavedCollection, Boolean flag)
        {
            RUser user = m_OwnerAccessRights as RUser;
            RUserRole role = m_OwnerAccessRights as RUserRole;

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                foreach (RVisualPotentialAccessRight cur in AllAccessRights.ObservableCollection)
                {
                    if (cur.IsDirectAccessRigthChanged && cur.IsDirectAccessEnabled == flag)
                    {
                        visualSavedCollection.Add(cur);

                        RObjectAccessRight right = cur.IsDirectAccessEnabled ? new RObjectAccessRight(cur.AccessRight.MainOwnerID, cur.AccessRight.MainOwnerTypeID, cur.ID, cur.TypeID) { New = true } : new RObjectAccessRight(cur.AccessRight.MainOwnerID, cur.AccessRight.MainOwnerTypeID, cur.ID, cur.TypeID) { Deleted = true };

                        saveCollection.Add(right);
                    }
                }

                // Also opens the transaction on this provider and adds the rows to the owner, so
                // it must run before the owner's Save.
                auditAccessRights(provider, saveCollection, visualSavedCollection);

                if (user != null)
                {
                    user.Save(provider);
                }
                else
                {
                    role.Save(provider);
                }
                provider.HistoryObjects.Add(m_OwnerAccessRights);
                provider.Commit();
                base.OnOkCommand();
            }
            catch (Exception exc)
            {
                provider.Rollback();
                this.ShowErrors(new RGeneralException("Ошибка сохранения прав доступа.", exc).ErrorCollection);
            }
        }

        /// <summary>
        /// Begins the provider's transaction, which the caller commits. It attaches each row to the
        /// owner's Rights and writes an audit comment in XML: a UsersAccessRights root holding a
        /// description, the owner name, a header, and one Object element with TypeName and Name per
        /// row.
        /// </summary>
        private void auditAccessRights(IRSaveProvider prov, List<RObjectAccessRight> saveCollection, List<RVisualPotentialAccessRight> visualSavedCollection)
        {
            RUser user = m_OwnerAccessRights as RUser;
            RUserRole role = m_OwnerAccessRights as RUserRole;

            prov.BeginTransaction(ScriptState);

            XmlDocument doc = new XmlDocument();
            XmlElement rootEl = doc.CreateElement("UsersAccessRights");
            doc.AppendChild(rootEl);

            XmlElement descriptionEl = doc.CreateElement("Description");
            descriptionEl.InnerText = "Аудит смены прав доступа.";
            rootEl.AppendChild(descriptionEl);

            XmlElement ownerEl = doc.CreateElement("Owner");
            ownerEl.InnerText = "Пользователь - " + m_OwnerAccessRights.Name;
            rootEl.AppendChild(ownerEl);

            XmlElement headerEl = doc.CreateElement("Header");
            headerEl.InnerText = " Объекты:";
            rootEl.AppendChild(headerEl);

            XmlElement objsEl = doc.CreateElement("Objects");
            rootEl.AppendChild(objsEl);

            foreach (RObjectAccessRight saveRight in saveCollection)
            {
                if (user != null)
                {
                    user.Rights.Add(saveRight);
                }
                else
                {
                    role.Rights.Add(saveRight);
                }
                // The type name and name for the audit are taken from the visual right with the
                // same type and ID.
                RVisualPotentialAccessRight visRight = visualSavedCollection.FirstOrDefault(cur => cur.TypeID == saveRight.LinkedObjectTypeID && cur.ID == saveRight.LinkedObjectID);
                
                XmlElement objEl = doc.CreateElement("Object");
                XmlElement typeNameEl = doc.CreateElement("TypeName");
                typeNameEl.InnerText = visRight.TypeName;
                objEl.AppendChild(typeNameEl);
                XmlElement objNameEl = doc.CreateElement("Name");
                objNameEl.InnerText = visRight.Name;
                objEl.AppendChild(objNameEl);
                objsEl.AppendChild(objEl);
            }
            
            RAuditManager auditMng = new RAuditManager();
            auditMng.SetAuditComment(doc.InnerXml);
            auditMng.AuditWithoutObjects(ScriptState);
        }

        /// <summary>
        /// Runs the rights-changed service and then the role-inclusion service, each in its own
        /// provider and transaction. The second runs even when the first fails, and each failure is
        /// shown separately.
        /// </summary>
        private void reloadNewAccessRights()
        {
            RUser user = m_OwnerAccessRights as RUser;
            RUserRole role = m_OwnerAccessRights as RUserRole;

            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);

                UserRightsChangedService userRightsChangedService = user != null ? new UserRightsChangedService(user) : new UserRightsChangedService(role);

                userRightsChangedService.Execute(provider);
                provider.Commit();
            }
            catch (Exception exc)
            {
                provider.Rollback();
                this.ShowErrors(exc);
            }

            IRSaveProvider inclusionProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                inclusionProvider.BeginTransaction(ScriptState);

                InitRolesInclusionTableService service = user != null ? new InitRolesInclusionTableService(user) : new InitRolesInclusionTableService(role);
                service.Execute(inclusionProvider);
                inclusionProvider.Commit();
            }
            catch (Exception exc)
            {
                inclusionProvider.Rollback();
                this.ShowErrors(exc);
            }
        }

        /// <summary>
        /// Deletes the selected right's link between its main owner and the right in its own
        /// transaction. It then refreshes rights, inclusion and modify events, and resets the right
        /// locally: unchecked, with no direct grant and no owner roles. Finally it reloads the
        /// visible list.
        /// </summary>
        private void removeCycleRolesDependency(Object obj)
        {
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);

                RVisualPotentialAccessRight visRight = SelectedVisualRight; 
                RObjectAccessRight right = new RObjectAccessRight(visRight.AccessRight.MainOwnerID, visRight.AccessRight.MainOwnerTypeID, visRight.ID, visRight.TypeID) { Deleted = true };
                right.Delete(provider);

                provider.Commit();
                // Runs after the commit, so the services see the deleted link.
                reloadNewAccessRights();
                
                reloadRoleAndUsersObjectsInBusinessFactory();
                // Local state is cleared only after the server-side refresh, so the reloaded list
                // shows the right as no longer granted.
                visRight.IsAccessEnabled = false;
                visRight.IsDirectAccessEnabled = false;
                visRight.OwnerRoles.Clear();

                reloadVisualRightsCollection();
            }
            catch (Exception exc)
            {
                provider.Rollback();
                this.ShowErrors(new RGeneralException("Ошибка разрешения ситуации зацикливания ролей.", exc).ErrorCollection);
            }
        }
    }
}
