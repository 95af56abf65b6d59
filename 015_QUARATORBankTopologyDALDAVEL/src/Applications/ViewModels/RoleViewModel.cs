/*
 * Screen model for creating, editing or viewing a user role. The role is resolved lazily from the
 * single operation document or from the activity's stored object ID, depending on EditMode. The
 * model also offers lists of roles and users with check boxes that reflect current membership. On
 * OK, after confirmation, SaveRole matches the role's Roles and Users to the checked items inside
 * a transaction, with one retry if ShowErrors returns true. After a successful save, an inclusion
 * service and the base OK run. Closing writes the role's ID and type back to the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Collection;
using QUARATOR.Business.DictionaryManagement;
using System.ComponentModel;
using QUARATOR.Business.BankTopology.Services;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RoleViewModel : RBaseEditablePhaseViewModel
    {
        public RoleViewModel(IActivity activity)
            : base(activity)
        {
            // In New mode the role is created here, so the lazy Role getter returns it without
            // consulting documents or the factory.
            if ((Activity as UserActivity).WorkingMode == ViewModelEditMode.New)
            {
                var role = new RUserRole(true);
                Role = role;
            }
                
            // The Role getter branches on EditMode, so EditMode must be set before Role is first
            // read in Edit or View mode.
            EditMode = (Activity as UserActivity).WorkingMode;
            RefreshRoleParams();
        }

        private IMessageBoxService messageBox;
        /// <summary>
        /// Resolved from the service locator on first use and then cached.
        /// </summary>
        private IMessageBoxService MessageBox
        {
            get
            {
                if (messageBox == null)
                {
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                }
                return messageBox;
            }
        }

        public bool IsEnabled { get { return IsCanEditObject; } }

        public bool IsReadOnly { get { return !IsCanEditObject; } }

        RUserRole role;
        public RUserRole Role
        {
            // The role is resolved once and then cached. With exactly one operation document, that
            // document's primary object supplies the ID and type. Otherwise the activity's stored
            // ObjectId is used. In any mode other than Edit or ViewObject the field stays null,
            // and the next read tries again.
            get
            {
                if (role == null)
                {
                    
                    if (ScriptState.OperationDocuments.Count == 1)
                    {
                        decimal roleId = ScriptState
                            .OperationDocuments[0].PrimaryObjectID;
                        long roleTypeId = ScriptState
                            .OperationDocuments[0].PrimaryObjectTypeID;
                        
                        // Only type 220 is accepted; any other type throws, and the message names
                        // the type that was received.
                        if (roleTypeId != 220)
                        {
                            throw new RGeneralException(string.Concat(
                                "Неверный тип объекта в основном элементе (",
                                roleTypeId, ")"));
                        }

                        // Edit creates a fresh object and loads it by ID, while ViewObject takes
                        // the object the factory returns for that ID and type.
                        if (EditMode == ViewModelEditMode.Edit)
                        {
                            role =
                                RBusinessObjectFactory.Current
                                .CreateObject(typeof(IUserRole))
                                as RUserRole;
                            role.ID = roleId;
                            role.Load();
                        }
                        else if (EditMode ==
                            ViewModelEditMode.ViewObject)
                        {
                            role =
                                RBusinessObjectFactory.Current
                                .GetObject(roleId, roleTypeId) as RUserRole;
                        }

                        (Activity as UserActivity).ObjectId = roleId;
                        (Activity as UserActivity).ObjectTypeId
                            = roleTypeId;
                    }
                    else if (EditMode == ViewModelEditMode.Edit)
                    {
                        role =
                            RBusinessObjectFactory.Current
                            .CreateObject(typeof(IUserRole))
                            as RUserRole;

                        // ObjectId.Value throws InvalidOperationException if no object ID was
                        // stored in the activity.
                        role.ID = (Activity as
                            UserActivity).ObjectId.Value;
                        role.Load();
                    }
                    else if (EditMode ==
                        ViewModelEditMode.ViewObject)
                    {
                        role =
                            RBusinessObjectFactory.Current
                            .GetObject( (Activity as
                                UserActivity).ObjectId.Value,
                            (long)(Activity as
                                UserActivity).ObjectTypeId.Value) as RUserRole;
                    }
                }
                
                return role;
            }
            protected set
            {
                role = value;
            }
        }

        #region Свойства для связок
        ObservableCollectionWithViewFactory<IDepartment> allDepartments;
        public ObservableCollectionWithViewFactory<IDepartment> AllDepartments
        {
            get
            {
                if (allDepartments == null)
                {
                    // Limited to the current department's subtree, including the department
                    // itself. The list is built once, so later environment changes are not
                    // reflected.
                    allDepartments = new ObservableCollectionWithViewFactory<IDepartment>(RDepartmentCollection.DepartmentsCollection
                    .Where((depatment) => REnvironment.Current.Department.AllChildrenAndSelf.Contains(depatment)));
                }
                return allDepartments;
            }
        }

        ObservableCollectionWithViewFactory<RSimpleUserRoleWithCheckBox> allRoles;
        public ObservableCollectionWithViewFactory<RSimpleUserRoleWithCheckBox> AllRoles
        {
            get
            {
                if (allRoles == null)
                {
                    // Loads roles from the current department downward and leaves out the edited
                    // role itself. A role is checked when it already appears in Role.Roles.
                    // Example: editing B, whose Roles hold C, with A, B and C loaded, gives A
                    // unchecked and C checked.
                    RUsersRoles allRolesTemp = new RUsersRoles();
                    allRolesTemp.Department = REnvironment.Current.Department;
                    allRolesTemp.HierarchyDirection = DepartmentHierarchyDirection.ListDown;
                    allRolesTemp.Load();

                    allRoles = new ObservableCollectionWithViewFactory<RSimpleUserRoleWithCheckBox>(
                    allRolesTemp.Where(role => this.Role.ID != role.ID).
                    Select(u => new RSimpleUserRoleWithCheckBox
                    {
                        ID = u.ID,
                        TypeID = u.TypeID,
                        Name = u.Name,
                        IsChecked = Role.Roles.Where(owner => owner.ID == u.ID).Count() > 0
                    }));
                }
                return allRoles;
            }
        }

        public RSimpleUserRoleWithCheckBox SelectedRoleToSetRolesListAs { get; set; }

        ObservableCollectionWithViewFactory<RSimpleUserWithCheckBox> allUsers;
        public ObservableCollectionWithViewFactory<RSimpleUserWithCheckBox> AllUsers
        {
            get
            {
                if (allUsers == null)
                {
                    // Built only from the role's own users, so every entry starts checked.
                    // Unchecking an entry removes that user on save; no users outside the role are
                    // offered here.
                    IList<IUser> users = Role.Users;
                    allUsers = new ObservableCollectionWithViewFactory<RSimpleUserWithCheckBox>(users.
                    Select(u => new RSimpleUserWithCheckBox
                    {
                        ID = u.ID,
                        TypeID = u.TypeID,
                        Name = u.Name,
                        IsChecked = Role.Users.Where(owner => owner.ID == u.ID).Count() > 0
                    }));
                }
                return allUsers;
            }
        }
        #endregion

        #region Поля
        private string roleName;
        public string RoleName
        {
            get
            {
                // Filled from Role.Name on first read; later changes to Role.Name made elsewhere
                // do not show here.
                if (roleName == null)
                {
                    roleName = Role.Name;
                }
                return roleName;
            }
            set
            {
                // Input of 200 characters or more is cut to its first 200, and a change is raised
                // so the view shows the trimmed text. For example, 250 characters keep only the
                // first 200. The value must not be null, because Length is read.
                if (value.Length >= 200)
                {
                    roleName = Role.Name = value.Substring(0, 200);
                    RaisePropertyChanged(() => RoleName);
                }
                else
                {
                    Role.Name = value;
                    roleName = value;
                }
            }
        }
        #endregion

        #region Команды
        /// <summary>
        /// Replaces the check marks with another role's inclusion list: each AllRoles entry becomes
        /// checked exactly when the selected role includes it. Roles that are not in AllRoles are
        /// ignored, and nothing is saved until OK.
        /// </summary>
        private void SetRolesListAsCommandExecute()
        {
            RSimpleUserRoleWithCheckBox simpleRole = SelectedRoleToSetRolesListAs;
            IUserRole role = RUserRole.GetUserRole(simpleRole.ID);

            foreach (RSimpleUserRoleWithCheckBox item in AllRoles)
            {
                item.IsChecked = role.Roles.Where(r => r.ID == item.ID).Count() > 0;
            }
            RaisePropertyChanged(() => AllRoles);
        }

        private bool SetRolesListAsCommandCanExecute()
        {
            return SelectedRoleToSetRolesListAs != null;
        }

        private ICommand setRolesListAsCommand;
        public ICommand SetRolesListAsCommand
        {
            get
            {
                if (setRolesListAsCommand == null)
                {
                    // Created once. It stays disabled until a role is selected, which keeps the
                    // execute path from reading a null selection.
                    setRolesListAsCommand = new RDelegateCommand
                    (() =>
                    {
                        SetRolesListAsCommandExecute();
                    },
                    () =>
                    {
                        return SetRolesListAsCommandCanExecute();
                    });
                }
                return setRolesListAsCommand;
            }
        }
        #endregion

        /// <summary>
        /// After the base close, the activity is left holding the role's ID and type, and the
        /// pending errors in ScriptState are cleared.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            (Activity as UserActivity).ObjectId = Role.ID;
            (Activity as UserActivity).ObjectTypeId = Role.TypeID;
            ScriptState.ErrorCollection.Clear();
        }

        void RefreshRoleParams()
        {
        }

        protected override bool OnCanOkCommand(object param)
        {
            // This base result is replaced on the next line. OK is allowed only in Edit or New
            // mode, and only when the IDataErrorInfo error text is null or empty.
            bool result = base.OnCanOkCommand(param);

            result = (EditMode == ViewModelEditMode.Edit || EditMode == ViewModelEditMode.New);

            result = result && string.IsNullOrEmpty(((IDataErrorInfo)this).Error);
            
            return result;
        }

        protected override void OnOkCommand()
        {
            IRSaveProvider connection = null;
            bool isException = true;
            var confirmResult = MessageBox.Show("Сохранить?",
            "Подтверждение операции", MessageBoxServiceButton.YesNo,
            MessageBoxServiceImage.Question);
            // Answering No returns without touching the provider. On Yes, the save runs on a
            // pooled provider, under a lock held on that provider, and the provider is disposed at
            // the end of the using block.
            if (confirmResult == MessageBoxServiceResult.Yes)
            {

                using (
                    var pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (connection = pConnection)
                    {

                            try
                            {
                                pConnection.BeginTransaction(ScriptState);
                                SaveRole(pConnection);
                                pConnection.Commit();

                            }
                            catch (RGeneralException ex)
                            {
                                // A business error from the first save is rolled back before its
                                // errors are shown, so a retry starts a new transaction.
                                if (pConnection.IsTransactionActive)
                                {
                                    pConnection.Rollback();
                                }

                                bool result = ShowErrors(ex.ErrorCollection);
                                // If ShowErrors returns true, the save is repeated. If it returns
                                // false, the attempt ends without the after-commit services.
                                if (result)
                                {
                                    //повторный вызов Save с Force-ом
                                    try
                                    {
                                        pConnection.BeginTransaction(ScriptState);
                                        SaveRole(pConnection);
                                        pConnection.Commit();
                                    }
                                    catch (RGeneralException retryException)
                                    {
                                        // On retry, a collection that holds real errors rolls back
                                        // and is reported. A collection with only informational
                                        // entries keeps the open transaction, adds Role to
                                        // HistoryObjects and commits.
                                        if (retryException.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                        {
                                            //ошибка посерьезней
                                            if (pConnection.IsTransactionActive)
                                            {
                                                pConnection.Rollback();
                                            }
                                            ScriptState.ErrorCollection.Add(retryException);
                                            ShowErrors(retryException.ErrorCollection);
                                            isException = false;
                                        }
                                        else
                                        {
                                            //информационные ошибки типа " справочник уже был обновлен"
                                            if (pConnection.IsTransactionActive)
                                            {
                                                // If the transaction is no longer active, this
                                                // branch does nothing and isException stays true.
                                                pConnection.HistoryObjects.Add(Role);
                                                pConnection.Commit();
                                            }
                                        }
                                    }



                                    catch (Exception retryException)
                                    {
                                        if (pConnection.IsTransactionActive)
                                        {
                                            pConnection.Rollback();
                                        }
                                        ScriptState.ErrorCollection.Add(retryException);
                                        ShowErrors(retryException);
                                        isException = false;
                                    }

                                }
                                else
                                {
                                    isException = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception other than RGeneralException from the first save
                                // is rolled back, recorded in ScriptState and shown, with no retry
                                // offered.
                                if (pConnection.IsTransactionActive)
                                {
                                    pConnection.Rollback();
                                }
                                ScriptState.ErrorCollection.Add(ex);
                                ShowErrors(ex);
                                isException = false;
                            }

                            // isException stays true when the save committed, and also when the
                            // retry raised no exception, in which case the retry was committed
                            // above. Every failure path clears it.
                            if (isException)
                            {
                            try
                            {
                                // AfterCommitServices runs before base.OnOkCommand. If it throws,
                                // base.OnOkCommand is skipped, and the committed save stays in
                                // place while the errors are shown.
                                AfterCommitServices(pConnection);
                                base.OnOkCommand();
                            }
                            catch (Exception ex)
                            {
                                // These errors come after the commit, so they are reported with a
                                // leading general message but do not undo the save.
                                IErrorCollection errorsColl = new RErrorCollection();
                                errorsColl.Add(new RGeneralException
                                    ("Вызов сервисов редактирования схемы БД Oracle завершился с ошибкой"));
                                errorsColl.Add(ex);
                                ScriptState.ErrorCollection.AddRange(errorsColl);
                                ShowErrors(errorsColl);



                            }

                        }
                    }
                }

            }
        }

        /// <summary>
        /// Matches Role.Roles and Role.Users to the checked lists in two passes each: first
        /// unchecked items are removed, then checked items not yet present are added by ID.
        /// Example: Roles A and B with B and C checked lose A and gain C. Role.Save then writes
        /// inside the caller's transaction, and OnOkCommand decides commit or rollback.
        /// </summary>
        void SaveRole(IRSaveProvider pConnection)
        {
            if (IsNewObject)
            {
                // Only a new role gets a registration date, taken from the local clock.
                Role.RegistrationDate = DateTime.Now;
            }
            // Removals are collected first because removing from Role.Roles while it is being
            // enumerated would break the foreach.
            IList<IUserRole> rolesToRemove = new List<IUserRole>();

            foreach (IUserRole role in Role.Roles)
            {
                if (AllRoles.Where(u => u.IsChecked &&
                    u.ID == role.ID).Count() == 0)
                {
                    rolesToRemove.Add(role);
                }
            }

            foreach (IUserRole role in rolesToRemove)
            {
                Role.Roles.Remove(role);
            }

            foreach (RSimpleUserRoleWithCheckBox checkedRole in AllRoles.Where(u => u.IsChecked))
            {
                if (Role.Roles.Where(currentRole => currentRole.ID == checkedRole.ID).
                    Count() == 0)
                {
                    Role.Roles.Add(RUserRole.GetUserRole(checkedRole.ID));
                }
            }

            IList<IUser> usersToRemove = new List<IUser>();

            foreach (IUser user in Role.Users)
            {
                // AllUsers comes from the role's own users, so the add pass below can only bring
                // back users removed from Role.Users earlier.
                if (AllUsers.Where(u => u.IsChecked &&
                    u.ID == user.ID).Count() == 0)
                {
                    usersToRemove.Add(user);
                }
            }

            foreach (IUser user in usersToRemove)
            {
                Role.Users.Remove(user);
            }

            foreach (RSimpleUserWithCheckBox checkedUser in AllUsers.Where(u => u.IsChecked))
            {
                if (Role.Users.Where(currentUser => currentUser.ID == checkedUser.ID).
                    Count() == 0)
                {
                    Role.Users.Add(RUser.GetUser(checkedUser.ID));
                }
            }

            Role.Save(pConnection);
        }
        /// <summary>
        /// Сервисы, выполняемые после сохранения
        /// </summary>
        private void AfterCommitServices(IRSaveProvider pConnection)
        {
            //сервис, заполняющий таблицу INCLUDED_ROLES
            InitRolesInclusionTableService service
                = new InitRolesInclusionTableService(Role);
            // The service receives the saved Role; if it fails, OnOkCommand catches the exception
            // and reports it.
            service.Execute();

        }

        protected override void OnValidate()
        {
            base.OnValidate();
            // The collection added here is empty, so only base validation contributes errors.
            var collection = new RErrorCollection();
            ScriptState.ErrorCollection
                .AddRange(collection);
        }
    }
}
