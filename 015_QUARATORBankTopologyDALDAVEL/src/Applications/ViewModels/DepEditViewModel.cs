/*
 * Edits one department of the bank topology in one of six work modes: create, view, edit, delete,
 * block or unblock. The department is loaded lazily on the first read of Department, either built
 * new under the parent named by the operation document or loaded from that document itself, and a
 * failed load terminates the activity. The work mode picks the captions, whether OK is shown and
 * enabled, which check runs in VirtOnSave and which save action follows. WorkMode and, for
 * creation, CreateDepartmentStatusCode must be set before Department is first read, because the
 * lazy getter uses both.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Presentation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Address;
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.PresentationCore;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The mode set by the caller; Readed is the default and the only mode without an OK button.
    /// </summary>
    public enum WorkModes
    {
        Created,
        Readed,
        Edited,
        Deleted,
        Blocked,
        Unblocked
    }

    internal class DepEditViewModel : RBaseEditablePhaseViewModel
    {
        public DepEditViewModel(IActivity activity)
            : base(activity)
        {
            // The title comes from the current typical operation, and the view model's error
            // collection starts empty.
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            ErrorCollection.Clear();
            RResourceDictionary.Init();
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        /// <summary>
        /// Defaults to Readed, so a form whose mode is never set is view-only.
        /// </summary>
        private WorkModes _workMode = WorkModes.Readed;
        public WorkModes WorkMode { get { return _workMode; } set { _workMode = value; } }

        public Boolean IsCanDeleteAccount { get; set; }

        /// <summary>
        /// Only Edited and Created allow edits; Deleted, Blocked and Unblocked show the data
        /// read-only too.
        /// </summary>
        public Boolean IsReadOnly
        {
            get { return (WorkMode != WorkModes.Edited && WorkMode != WorkModes.Created); }
        }

        public Boolean IsDelete
        {
            get
            {
                return (WorkMode == WorkModes.Deleted);
            }
        }

        public Boolean IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        private Decimal _CreateDepartmentStatusCode;

        /// <summary>
        /// The setter does more than store: for codes 130 or 131 it checks that at least one entry
        /// loads into RFreeLegalCollection, and with none it records error Z0213 for this
        /// operation, shows the errors and terminates the activity. Set it before Department is
        /// first read, since _InitNewDepartment copies it into the new department's status.
        /// </summary>
        public Decimal CreateDepartmentStatusCode
        {
            get { return _CreateDepartmentStatusCode; }
            set
            {
                _CreateDepartmentStatusCode = value;
                if (_CreateDepartmentStatusCode == 130 ||
                    _CreateDepartmentStatusCode == 131)
                {
                    RFreeLegalCollection legalCollection = new RFreeLegalCollection();
                    legalCollection.Load();
                    if (legalCollection.Count < 1)
                    {
                        ScriptState.AddError("Z0213", ScriptState.OPID.ToString());
                        ShowErrors(ScriptState.ErrorCollection, "Создание нового подразделения.");
                        Activity.Terminate();
                    }
                }
            }
        }

        private RDepartment _department;
        /// <summary>
        /// Lazy: the first read builds a new department in Created mode or loads the document's
        /// department otherwise. A failed load terminates the activity and leaves the field null,
        /// so the next read tries again and callers must allow for null.
        /// </summary>
        public RDepartment Department
        {
            get
            {
                if (_department == null)
                {
                    if (WorkMode == WorkModes.Created)
                    {
                        _department = _InitNewDepartment();
                    }
                    else
                    {
                        _department = _LoadDepFromSS();
                        if (_department == null)
                        {
                            Activity.Terminate();
                        }
                    }
                }
                return _department;
            }
            // Only a different instance raises notifications; Caption is notified too because it
            // is built from the department's status and name.
            set
            {
                if (_department != value)
                {
                    _department = value;

                    RaisePropertyChanged(() => Department);
                    RaisePropertyChanged(() => Caption);
                }
            }
        }

        public String Caption
        {
            get
            {
                // With no department the status falls back to the enum value 0.
                RDepartmentStatus status = (Department != null ? Department.Status : 0);
                StringBuilder sb = new StringBuilder();
                // Builds mode verb, then department kind, then the quoted name. Example: Edited
                // for a branch named Центральный gives Редактирование Филиала "Центральный".
                switch (WorkMode)
                {
                    case WorkModes.Blocked:
                        sb.Append("Блокировка ");
                        break;
                    case WorkModes.Created:
                        sb.Append("Создание ");
                        break;
                    case WorkModes.Deleted:
                        sb.Append("Удаление ");
                        break;
                    case WorkModes.Edited:
                        sb.Append("Редактирование ");
                        break;
                    case WorkModes.Readed:
                        sb.Append("Просмотр ");
                        break;
                    case WorkModes.Unblocked:
                        sb.Append("Разблокировка ");
                        break;
                    default:
                        break;
                }

                switch (status)
                {
                    case RDepartmentStatus.Bank:
                        sb.Append("Кредитной организации ");
                        break;
                    case RDepartmentStatus.Branch:
                        sb.Append("Филиала ");
                        break;
                    case RDepartmentStatus.Department:
                        sb.Append("Отделения ");
                        break;
                    case RDepartmentStatus.Division:
                        sb.Append("Отдела ");
                        break;
                    default:
                        break;
                }

                // In Created mode the name is never appended, even after one is typed in.
                if (Department != null && WorkMode != WorkModes.Created)
                {
                    sb.Append(String.Format("\"{0}\"", Department.Name));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Readed falls to the default and returns an empty caption; IsOkVisible hides the button
        /// in that mode.
        /// </summary>
        public String OkCaption
        {
            get
            {
                String caption = "";
                switch (WorkMode)
                {
                    case WorkModes.Created:
                        caption = "Создать";
                        break;
                    case WorkModes.Edited:
                        caption = "Сохранить";
                        break;
                    case WorkModes.Deleted:
                        caption = "Удалить";
                        break;
                    case WorkModes.Blocked:
                        caption = "Заблокировать";
                        break;
                    case WorkModes.Unblocked:
                        caption = "Разблокировать";
                        break;
                    default:
                        break;
                }
                return caption;
            }
        }

        /// <summary>
        /// Only Readed keeps Закрыть; every mode that can change data shows Отмена.
        /// </summary>
        public String CloseCaption
        {
            get
            {
                String caption = "Закрыть";
                switch (WorkMode)
                {
                    case WorkModes.Created:
                    case WorkModes.Edited:
                    case WorkModes.Deleted:
                    case WorkModes.Blocked:
                    case WorkModes.Unblocked:
                        caption = "Отмена";
                        break;
                    default:
                        break;
                }
                return caption;
            }
        }

        public Boolean IsOkVisible
        {
            get
            {
                return !(WorkMode == WorkModes.Readed);
            }
        }

        /// <summary>
        /// Asks before discarding unsaved changes only in Edited or Created; answering No, also the
        /// default, keeps the form open. Reading Department here can run the lazy load if it has
        /// not happened yet.
        /// </summary>
        protected override void OnCloseCommand()
        {
            Boolean isCloseConfirm = true;

            if (WorkMode == WorkModes.Edited || (WorkMode == WorkModes.Created))
            {
                if (Department != null && Department.NeedToSave)
                {
                    MessageBoxResult result = MessageBox.Show("Есть не сохраненные изменения. Вы действительно хотите прервать редактирование?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (result == MessageBoxResult.No)
                    {
                        isCloseConfirm = false;
                    }
                }
            }

            if (isCloseConfirm)
            {
                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// A bank or branch with pending changes in Edited or Created mode must have a legal
        /// person; otherwise an error box is shown and the base OK handling is skipped.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (Department.NeedToSave)
            {
                if (WorkMode == WorkModes.Edited || (WorkMode == WorkModes.Created))
                {
                    if ((Department.Status == RDepartmentStatus.Bank) ||
                        (Department.Status == RDepartmentStatus.Branch))
                    {
                        if (Department.LegalPerson == null)
                        {
                            String str = "Необходимо задать Юридическое лицо.";
                            MessageBox.Show(str, "Ошибка сохранения.", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                }
            }
            base.OnOkCommand();
        }


        /// <summary>
        /// Starts from the base rule and narrows it: Edited needs pending changes, Created also
        /// needs a non-empty name; Deleted, Blocked, Unblocked and Readed keep the base result.
        /// </summary>
        protected override Boolean OnCanOkCommand()
        {
            Boolean canOkCommand = base.OnCanOkCommand();

            switch (WorkMode)
            {
                case WorkModes.Edited:
                    canOkCommand = canOkCommand && Department.NeedToSave;
                    break;
                case WorkModes.Created:
                    Boolean isCorrectNameDep = (Department != null && !String.IsNullOrEmpty(Department.Name));
                    canOkCommand = canOkCommand && isCorrectNameDep && Department.NeedToSave;
                    break;
                case WorkModes.Deleted:
                case WorkModes.Blocked:
                case WorkModes.Unblocked:
                    canOkCommand = canOkCommand;
                    break;
                default:
                    break;
            }

            return canOkCommand;
        }

        /// <summary>
        /// The check for the current mode decides whether the mode's action runs; a failed check
        /// shows its own message box and skips the action, while the base save still runs
        /// afterwards.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            if (_ValidateSave())
            {
                switch (WorkMode)
                {
                    case WorkModes.Edited:
                        _SaveDepartment(provider);
                        break;
                    case WorkModes.Created:
                        _SaveDepartment(provider);
                        break;
                    case WorkModes.Blocked:
                        Department.BlockedDepartment(provider);
                        break;
                    case WorkModes.Unblocked:
                        Department.UnblockedDepartment(provider);
                        break;
                    case WorkModes.Deleted:
                        Department.DeletededDepartment(provider);
                        break;
                    default:
                        break;
                }
            }

            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Reads the department identified by the first operation document's primary object ID and
        /// type. Any exception becomes an error box and a null result, leaving callers to terminate
        /// the activity.
        /// </summary>
        private RDepartment _LoadDepFromSS()
        {
            RDepartment department = null;

            try
            {
                department = new RDepartment();
                department.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                department.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                department.Load();
            }
            catch (Exception)
            {
                String str = String.Format("Ошибка чтения подразделения ИД = {0}, Тип = {1}", ScriptState.OperationDocuments[0].PrimaryObjectID, ScriptState.OperationDocuments[0].PrimaryObjectTypeID);
                MessageBox.Show(str, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                department = null;
            }

            return department;
        }

        /// <summary>
        /// Builds an unsaved, active department with the status taken from
        /// CreateDepartmentStatusCode. A bank gets no parent; any other kind takes the operation
        /// document's department as parent and copies its operation-date flag and time zone. If the
        /// parent can't be loaded, the activity is terminated and null returned.
        /// </summary>
        private RDepartment _InitNewDepartment()
        {
            RDepartment parent = null;

            RDepartment department = new RDepartment();
            department.New = true;
            department.IntDepartmentStatus = CreateDepartmentStatusCode;
            department.State = RDepartmentState.Active;

            if (department.Status == RDepartmentStatus.Bank)
            {
                department.Parent = null;
            }
            else
            {
                parent = _LoadDepFromSS();
                if (parent == null)
                {
                    Activity.Terminate();
                    return null;
                }

                department.Parent = parent;
                department.IsOperationDateSeparately = parent.IsOperationDateSeparately;
                department.TimeZone = parent.TimeZone;
            }

            return department;
        }

        /// <summary>
        /// Dispatches to the check for the current mode; Readed and unlisted modes pass.
        /// </summary>
        private Boolean _ValidateSave()
        {
            Boolean isValid = true;
            switch (WorkMode)
            {
                case WorkModes.Edited:
                    isValid = _ValidateEdited();
                    break;
                case WorkModes.Created:
                    isValid = _ValidateCreated();
                    break;
                case WorkModes.Blocked:
                    isValid = _ValidateBlocked();
                    break;
                case WorkModes.Unblocked:
                    isValid = _ValidateUnblocked();
                    break;
                case WorkModes.Deleted:
                    isValid = _ValidateDeleted();
                    break;
                default:
                    break;
            }
            return isValid;
        }

        private Boolean _ValidateEdited()
        {
            Boolean isValid = true;

            return isValid;
        }

        private Boolean _ValidateCreated()
        {
            Boolean isValid = true;

            return isValid;
        }

        /// <summary>
        /// Blocking is refused while any child department is still Active. Example: one Active
        /// child and one Deleted child give count 1, and the save action is skipped.
        /// </summary>
        private Boolean _ValidateBlocked()
        {
            Boolean isValid = true;
            RDepartment department = Department;

            if (department == null)
            {
                ShowMessageWindow("Не указанно подразделение для блокировки.", "Блокировка подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                isValid = false;
            }
            else
            {
                if (department.Departments != null && department.Departments.Count > 0)
                {
                    int count = department.Departments.Count(itm => { return itm.State == RDepartmentState.Active; });
                    if (count > 0)
                    {
                        ShowMessageWindow("Ошибка блокировки подразделения.\nНельзя заблокировать подразделение, если имеются действующие дочерние подразделения.", "Блокировка подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Unblocking is refused when a parent exists and is not Active; a department without a
        /// parent passes this check.
        /// </summary>
        private Boolean _ValidateUnblocked()
        {
            Boolean isValid = true;
            RDepartment department = Department;

            if (department == null)
            {
                ShowMessageWindow("Не указано подразделение для разблокировки.", "Разблокировка подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                isValid = false;
            }
            else
            {
                if (department.Parent != null && department.Parent.State != RDepartmentState.Active)
                {
                    ShowMessageWindow("Ошибка разблокировки подразделения.\nНельзя разблокировать подразделение, если вышестоящее подразделение не действующее.", "Разблокировка подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Deletion is refused while any child is in a state other than Deleted. Example: two
        /// Deleted children pass; adding one Active child gives count 1 and fails.
        /// </summary>
        private Boolean _ValidateDeleted()
        {
            Boolean isValid = true;
            RDepartment department = Department;

            if (department == null)
            {
                ShowMessageWindow("Не указанно подразделение для удаления.", "Удаление подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                isValid = false;
            }
            else
            {
                if (department.Departments != null && department.Departments.Count > 0)
                {
                    int count = department.Departments.Count(itm => { return itm.State != RDepartmentState.Deleted; });
                    if (count > 0)
                    {
                        ShowMessageWindow("Ошибка удаления подразделения.\nНельзя удалить подразделение, если имеются не удаленые дочерние подразделения.", "Удаление подразделения", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Before closing, the entry with the same ID in RSimpleDepCollection.AllDepartments
        /// refreshes its accounts, and the script's error collection is cleared. Reading Department
        /// here may run the lazy load.
        /// </summary>
        protected override void OnClose()
        {
            if (Department != null)
            {
                RSimpleDep item = RSimpleDepCollection.AllDepartments.FirstOrDefault(itm => { return itm.ID == Department.ID; });
                if (item != null)
                    item.RefreshAccounts();
            }

            ScriptState.ErrorCollection.Clear();

            base.OnClose();
        }

        /// <summary>
        /// The department record is saved first, then only the address, contact and account
        /// collections flagged as needing a save.
        /// </summary>
        private void _SaveDepartment(IRSaveProvider provider)
        {
            Department.Save(provider);
            if (Department.NeedToSaveAddressCollection)
                Department.AddressCollection.Save(provider);
            if (Department.NeedToSaveContactCollection)
                Department.ContactInfoCollection.Save(provider);
            if (Department.NeedToSaveAccountCollection)
                Department.Accounts.Save(provider);
        }
    }
}
