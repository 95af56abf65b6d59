/*
 * Backs the form for viewing, editing, creating or copying a bank workstation. The constructor
 * reads the workstation id and open mode from the activity, maps the mode to the base EditMode and
 * builds the title. Workstation loads or creates the RWorkstation on first read, and most other
 * properties read through it. Department, terminal and workstation lists are built on first read
 * and cached; the WorkstationDepartment and WorkstationSelectedByBank setters null them so they
 * rebuild. SaveItem validates, then saves accounts, the workstation and its allowed departments in
 * one transaction, rolling back if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Financial;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The activity passed in must be a WorkPlaceActivity, because the constructor casts it
    /// directly and throws InvalidCastException for any other type.
    /// </summary>
    class WorkPlaceViewModel : RBaseEditablePhaseViewModel 
    {
        /// <summary>
        /// Режим в котором открыто рабочее место
        /// </summary>
        public enum WorkMode 
        { 
            /// <summary>
            /// The numeric values 0 to 3 are matched against the decimal mode stored in the
            /// activity, so reordering these members changes how a stored mode is read.
            /// </summary>
            View, 
            Edit, 
            Created,
            CreatedAsCopy
        }

        public WorkPlaceViewModel(IActivity activity)
            : base(activity)
        {
            // A direct cast rather than "as": a wrong activity type fails here instead of later
            // with a null reference.
            var workplaceActivity = (WorkPlaceActivity)base.Activity;

            // With no operation documents the id is 0, and the Workstation getter then builds a
            // new object whatever the mode.
            _workstationId = workplaceActivity.ScriptState.OperationDocuments.Count > 0 
                            ? workplaceActivity.ScriptState.OperationDocuments[0].PrimaryObjectID 
                            : 0;

            // When the activity carries no mode, the form opens as Created. For example, no
            // documents and no mode give id 0, Created, EditMode New and the title "Новое рабочее
            // место".
            _modeWorkstation = workplaceActivity.WorkMode != null && workplaceActivity.WorkMode.Value.HasValue
                                ? workplaceActivity.WorkMode.Value.Value
                                : (decimal)WorkMode.Created;

            _viewMode = (_modeWorkstation == (decimal)WorkMode.View);

            // Must run before TitleInitialise, which switches on the base EditMode that this call
            // sets.
            SelectEditMode(_modeWorkstation);

            base.Title = TitleInitialise();
        }
        
        /// <summary>
        /// Текущее рабочее место
        /// </summary>
        public RWorkstation Workstation
        {
            get
            {
                // The workstation is built once, on first read, and then cached in _workstation.
                if (_workstation == null)
                {
                    // An existing record is loaded only for a nonzero id in a mode other than
                    // Created. Edit or View with id 0 also fall through to a new workstation.
                    if (_workstationId != 0 && _modeWorkstation != (decimal)WorkMode.Created)
                    {
                        _workstation = RWorkstation.GetWorkstation(_workstationId);
                        _workstation.Load();

                        // A copy keeps the loaded names, department and other data, but is reset
                        // to New with ID 0, an empty terminal, today's registration date and
                        // Active status, so saving inserts a new record.
                        if (_modeWorkstation == (decimal)WorkMode.CreatedAsCopy)
                        {
                            _workstation.New = true;
                            _workstation.ID = 0;
                            _workstation.Terminal = RTerminal.EmptyTerminal;
                            _workstation.RegistrationDate = System.DateTime.Now;
                            _workstation.Status = StatusWorkstation.Active;
                        }
                    }
                    else
                    {
                        _workstation = new RWorkstation(true);
                    }
                    // Both checks read ComputerName and WorkplaceName, which go back through
                    // Workstation. This does not recurse, because _workstation is already assigned
                    // at this point.
                    CheckWorkplaceName();
                    CheckComputerName();
                }
                return _workstation;
            }
            set
            {
                // Assigning here raises no change notification and runs no name checks.
                _workstation = value;
            }
        }

        public string ComputerName
        {
            get
            {
                return Workstation.ComputerName;
            }
            set
            {
                Workstation.ComputerName = value;
                // Every edit of the name runs CheckExistWorkstation again, so the error shown
                // always matches the current value.
                CheckComputerName();
                RaisePropertyChanged("ComputerName");
            }
        }

        public string WorkplaceName
        {
            get 
            { 
                return Workstation.WorkPlaceName; 
            }
            set 
            {
                Workstation.WorkPlaceName = value;
                CheckWorkplaceName();
                RaisePropertyChanged("WorkplaceName");
            }
        }

        public string RegDateWorkstation
        {
            get
            {
                // ToLongDateString formats the date with the current culture.
                return Workstation.RegistrationDate.ToLongDateString();
            }
        }

        public bool AccessWorkstation
        {
            get
            {
                // The flag is inverted: the getter returns true only when Workstation.Access
                // equals false, and the setter stores the negation.
                if (Workstation.Access != false)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                Workstation.Access = !value;
            }
        }

        public string WorkstationStatus
        {
            get
            {
                string status = string.Empty;

                // The status is cast to int and mapped as 1 to active, 0 to blocked and -1 to
                // deleted. Any other value yields an empty string.
                switch ((int)Workstation.Status)
                {
                    case 1:
                        status = "Действующее";
                        break;
                    case 0:
                        status = "Заблокированно";
                        break;
                    case -1:
                        status = "Удалено";
                        break;
                    default:
                        break;
                }

                return status;
            }
        }

        /// <summary>
        /// Подразделение в котором находится рабочее место
        /// </summary>
        public IDepartment WorkstationDepartment
        {
            get 
            {
                return Workstation.OwnerDepartment; 
            }
            set
            {
                Workstation.OwnerDepartment = value;

                // The available departments and the workstations of the bank both depend on the
                // owner department's bank, so they are dropped here and rebuilt on next read.
                AvailableDepartmentCollection = null;

                WorkstationByBankCollection = null;

                NotifyPropertyChanged("WorkstationDepartment");
            }
        }

        /// <summary>
        /// Коллекция подразделений филиала, в котором находится рабочее место 
        /// </summary>
        public RDepartmentCollection DepartmentCollection
        {
            get
            {
                if (_departmentCollection == null)
                {
                    // The department list is loaded once and sorted by name with string CompareTo.
                    _departmentCollection = new RDepartmentCollection();
                    _departmentCollection.Load();

                    _departmentCollection.Sort((a, b) => a.Name.CompareTo(b.Name));

                    // For an existing workstation whose owner department is not among the loaded
                    // ones, that department is appended after sorting, so it ends up last but can
                    // still be selected.
                    if (!_departmentCollection.Any(elem => Workstation.OwnerDepartment.ID == elem.ID) 
                    &&  !Workstation.New)
                    {
                        _departmentCollection.Add(Workstation.OwnerDepartment);
                    }
                }

                return _departmentCollection;
            }
            set
            {
                _departmentCollection = value;
            }
        }

        /// <summary>
        /// Коллекция не закрепленных терминалов
        /// </summary>
        public TerminalsByTypeCollection ListTerminals
        {
            get
            {
                if (_listTerminals == null)
                {
                    // The constructor argument 8500m is passed as it stands to the collection's
                    // constructor.
                    _listTerminals = new TerminalsByTypeCollection(8500m);
                    _listTerminals.Load();

                    RTerminal terminal;

                    // Each pass removes at most one terminal that is bound to a workplace other
                    // than this workstation. The loop ends once none remain, leaving free
                    // terminals and terminals bound to this workstation.
                    while (true)
                    {
                        terminal = _listTerminals.FirstOrDefault(p => p.Workplace != null && p.Workplace.ID != Workstation.ID);

                        if (terminal != null)
                        {
                            _listTerminals.Remove(terminal);
                        }

                        if (!_listTerminals.Any(p => p.Workplace != null && p.Workplace.ID != Workstation.ID))
                        {
                            break;
                        } 
                    }
                    // The empty terminal is appended as a selectable entry. A copied workstation's
                    // Terminal is set to RTerminal.EmptyTerminal, so that value can be found in
                    // this list.
                    _listTerminals.Add(RTerminal.EmptyTerminal);
                }
                return _listTerminals;
            }
            set
            {
                _listTerminals = value;
            }
        }

        /// <summary>
        /// Текущие доступные рабочие подразделения
        /// </summary>
        public IList<IDepartment> CurrentAvailableDepartment
        {
            get
            {
                if (_currentAvailableDepartment == null)
                {
                    // When a workstation is picked from the bank list, its allowed departments are
                    // loaded and used as the checked set. Otherwise the current workstation's own
                    // list is used.
                    if (WorkstationSelectedByBank != null)
                    {
                        RAvailableDepartments workingdepratment = new RAvailableDepartments(WorkstationSelectedByBank);
                        workingdepratment.Load();
                        _currentAvailableDepartment = new List<IDepartment>(workingdepratment.Select(ad => ad.Department));
                    }
                    else
                    {
                        _currentAvailableDepartment = Workstation.AvailableWorkingDepartments;
                    }
                }
                return _currentAvailableDepartment;
            }
            set
            {
                _currentAvailableDepartment = value;
                NotifyPropertyChanged("CurrentAvailableDepartment");
            }
        }

        /// <summary>
        /// Коллекция всех подразеделений филиала доступных текущему рабочему месту
        /// </summary>
        public AvailableDepartmentShellCollection AvailableDepartmentCollection
        {
            get
            {
                // Rebuilt only after a setter has nulled it, so the checked marks follow the
                // current owner bank and the current template selection.
                if (_availableDepartmentCollection == null)
                {
                    bool check;

                    _availableDepartmentCollection = new AvailableDepartmentShellCollection();

                    // Only departments of the owner department's bank are offered.
                    var awdl = DepartmentCollection.Where(n => n.Bank.ID == Workstation.OwnerDepartment.Bank.ID);

                    foreach (var elem in awdl)
                    {
                        // Each shell is built with a flag telling whether its department is
                        // already in CurrentAvailableDepartment. For example, bank departments A,
                        // B and C with current {B} give A unchecked, B checked and C unchecked.
                        check = CurrentAvailableDepartment.Any(p => p.ID == elem.ID); 

                        _availableDepartmentCollection.Add(new AvailableDepartmentShell(elem, check));
                    }
                }

                return _availableDepartmentCollection;
            }
            set
            {
                _availableDepartmentCollection = value;
                NotifyPropertyChanged("AvailableDepartmentCollection");
            }
        }

        public WorkstationGroupedByBankIdCollection WorkstationByBankCollection
        {
            get
            {
                if (_workstationByBankCollection == null)
                {
                    // Holds the workstations of the owner department's bank. It is reloaded after
                    // WorkstationDepartment changes, because that setter nulls this cache.
                    _workstationByBankCollection = new WorkstationGroupedByBankIdCollection(Workstation.OwnerDepartment.Bank.ID);
                    _workstationByBankCollection.Load();
                }
                return _workstationByBankCollection;
            }
            set 
            { 
                _workstationByBankCollection = value;
                NotifyPropertyChanged("WorkstationByBankCollection");
            }
        }

        public RWorkstation WorkstationSelectedByBank
        {
            get
            {
                return _workstationSelectedByBank;
            }
            set
            {
                _workstationSelectedByBank = value;

                // CurrentAvailableDepartment is cleared before AvailableDepartmentCollection. Any
                // rebuild of the shells, including one triggered by its change notification, then
                // reads the new selection's departments.
                CurrentAvailableDepartment = null;

                AvailableDepartmentCollection = null;

                NotifyPropertyChanged("WorkstationSelectedByBank");
            }
        }

        public bool IsEnabledViewMode
        {
            get
            {
                // True in every mode except View.
                return !_viewMode;
            }
        }


        public bool IsVisibilityTabAccounts
        {
            get
            {
                return true; 
            }
        }

        public bool IsEnabled
        {
            get
            {
                return IsCanEditObject;
            }
        }

        public ObservableCollection<EditableAccountViewModel> WorkstationAccounts
        {
            get
            {
                if (_workstationAccounts == null)
                {
                    // A new or copied workstation starts with no accounts, so any accounts loaded
                    // from the copy source are removed from the workstation itself.
                    if (_modeWorkstation == (decimal)WorkMode.CreatedAsCopy 
                    ||  _modeWorkstation == (decimal)WorkMode.Created)
                    {
                        if (Workstation.Accounts.Count > 0)
                        {
                            Workstation.Accounts.Clear();
                        }
                        _workstationAccounts = new ObservableCollection<EditableAccountViewModel>();
                    }
                    else
                    {
                        // Existing accounts are each wrapped in a view model with edit mode None.
                        // Items that are not RAccount are passed in as null by the "as" cast.
                        _workstationAccounts = new ObservableCollection<EditableAccountViewModel>(
                        Workstation.Accounts.Select(acc => new EditableAccountViewModel(acc as RAccount, ViewModelEditMode.None))
                    );
                    }
                }
                return _workstationAccounts;
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                // Each read of the property creates a new command instance.
                return new RDelegateCommand(() =>
                    OnCloseCommand());
            }
        }

        public ICommand SaveCommand
        {
            get 
            {
                return new RDelegateCommand(() =>
                    OnOkCommand());
            } 
        }

        protected override void OnClose()
        {
            // Goes through the Workstation getter, so a workstation that was never read is loaded
            // or created before Refresh runs.
            Workstation.Refresh();
            base.OnClose();
        }

        protected override void OnOkCommand()
        {
            bool result = SaveItem();

            // The base OK handling runs only after a successful save. On failure, the errors shown
            // by SaveItem are the only outcome.
            if (result)
            {
                base.OnOkCommand();
            }
        }

        private bool SaveItem()
        {
            OnValidate();

            bool bResult = false;

            // Adds or clears the department error before the error count is read. It also reads
            // Workstation, which ensures _workstation is set before it is used directly below.
            CheckWorkstationDepartment();

            // Any pending temporary error blocks the whole save, and nothing is written.
            if (base.GetTemporaryErrors.Count > 0)
            {
                ShowErrors(GetTemporaryErrors);
            }
            else
            {
                // The provider is disposed by the using block whether the save commits or rolls
                // back.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState); // START.

                        // Only adjusts the in-memory Workstation.Accounts list, so it runs before
                        // the workstation save that writes it.
                        SaveAccount();

                        _workstation.Save(provider);

                        // Runs after the workstation save, since the link records are built from
                        // Workstation.ID and TypeID at that point.
                        SaveAvailableDepartment(provider);

                        provider.Commit(); // END.

                        bResult = true;
                    }
                    catch (RGeneralException ex)
                    {
                        // Both catch branches roll back the whole transaction. An
                        // RGeneralException also gets a "save failed" prefix in the message shown.
                        provider.Rollback();
                        ShowErrors(new RGeneralException("Ошибка при сохранении рабочего места!\n" + ex.ToString()).ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        provider.Rollback();
                        ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                    }
                }
            }
            return bResult;
        }

        private void SaveAvailableDepartment(IRSaveProvider pConnection)
        {
            {
                // The desired set: one link record for each department whose shell has IsOwned
                // set.
                List<RAvailableWorkingDepartment> ListAvailDepartaments = AvailableDepartmentCollection.Where(elem => elem.IsOwned).
                                                                                                         Select(elem => new RAvailableWorkingDepartment(Workstation.ID,
                                                                                                                                                      Workstation.TypeID,
                                                                                                                                                      elem.AvailableDepartment.ID)).ToList();

                // For new or copied workstations the existing link list is emptied, so nothing is
                // deleted. With Count zero, the else branch then inserts every checked department.
                if (_modeWorkstation == (decimal)WorkMode.Created 
                ||  _modeWorkstation == (decimal)WorkMode.CreatedAsCopy)
                {
                    Workstation.AvailableWorkingDepartments.Clear();
                }

                try
                {
                    // The difference path runs only when there are existing links and all of them
                    // belong to the owner's bank. All is true on an empty list, which is why Count
                    // is also checked.
                    if (Workstation.AvailableWorkingDepartments.All(elem => elem.Bank.ID == Workstation.OwnerDepartment.Bank.ID) 
                    &&  Workstation.AvailableWorkingDepartments.Count != 0)
                    {
                        // Existing links missing from the desired set are deleted. For example,
                        // existing {A, B} and checked {B, C} delete A here.
                        List<RAvailableWorkingDepartment> ListDelAvailDepartaments = Workstation.AvailableWorkingDepartments.
                                                                                     Where(p => ListAvailDepartaments.All(lad =>lad.Department.ID != p.ID)).
                                                                                     Select(p => new RAvailableWorkingDepartment(Workstation.ID,
                                                                                                                              Workstation.TypeID,
                                                                                                                              p.ID)).ToList();
                        foreach (RAvailableWorkingDepartment awd in ListDelAvailDepartaments)
                        {
                            awd.Delete(pConnection);
                        }

                        ListDelAvailDepartaments.Clear();

                        // Desired departments not yet linked are inserted; in the same example, C
                        // is saved as new.
                        List<RAvailableWorkingDepartment> ListSaveAvailDepartaments = ListAvailDepartaments.Where(p => Workstation.AvailableWorkingDepartments.All(awd => awd.ID != p.Department.ID)).
                                                                                        Select(p => new RAvailableWorkingDepartment(Workstation.ID,
                                                                                                                                 Workstation.TypeID,
                                                                                                                                 p.Department.ID)).ToList();
                        foreach (RAvailableWorkingDepartment awd in ListSaveAvailDepartaments)
                        {
                            awd.New = true;
                            awd.Save(pConnection);
                        }
                    }
                    else
                    {
                        // Fallback when the list is empty or holds departments of another bank,
                        // for example after the owner moved banks. Every existing link is deleted
                        // and every checked department is inserted.
                        foreach (var del in Workstation.AvailableWorkingDepartments)
                        {
                            new RAvailableWorkingDepartment(Workstation.ID, Workstation.TypeID, del.ID).Delete(pConnection); 
                        }

                        foreach (var in_data in ListAvailDepartaments)
                        {
                            in_data.New = true;
                            in_data.Save(pConnection); 
                        }
                    }

                    // Reloads the workstation's allowed departments after the writes, so later
                    // reads match what was saved.
                    Workstation.RefreshAvailableDepartment();
                }
                catch (RGeneralException exc)
                {
                    // Only RGeneralException is wrapped with a department-specific message. Other
                    // exceptions pass through to SaveItem's general catch, which rolls back.
                    RErrorCollection collection = new RErrorCollection(exc);
                    throw new RGeneralException("Не удалось сохранить список допустимых подразделений рабочего места!", collection);
                }
            }
        }

        private void SaveAccount()
        {
            // Accounts the user marked for deletion are flagged on the account itself rather than
            // removed from the list.
            foreach (EditableAccountViewModel accModel in WorkstationAccounts.Where(vm => vm.IsToDelete))
            {
                accModel.SetAccountDeleted(true);
            }

            foreach (EditableAccountViewModel accModel in WorkstationAccounts.Where(vm => vm.IsNew))
            {
                // New accounts from the view models are added to the workstation only if not
                // already present, so repeated saves do not add duplicates.
                if (Workstation.Accounts.Contains(accModel.GetAccount()) == false)
                {
                    Workstation.Accounts.Add(accModel.GetAccount());
                }
            }

            IList<RAccount> accountToDeleteInWorkstation = new List<RAccount>();

            // A new account left in Workstation.Accounts with no view model holding it, compared
            // with ==, is collected here. Removal is deferred to the next loop so the collection
            // is not changed while it is enumerated.
            foreach (RAccount acc in Workstation.Accounts)
            {
                if (acc.New)
                {
                    if (WorkstationAccounts.Where(accVm => accVm.GetAccount() == acc).Count() == 0)
                    {
                        accountToDeleteInWorkstation.Add(acc);
                    }
                }
            }

            foreach (RAccount acc in accountToDeleteInWorkstation)
            {
                Workstation.Accounts.Remove(acc);
            }
        }

        /// <summary>
        /// Проверка имени компьютера на корректность заполнения.
        /// </summary>
        private void CheckComputerName()
        {
            // An empty name sets the error and returns at once, skipping the existence query.
            if (String.IsNullOrEmpty(ComputerName))
            {
                AddError("ComputerName", "Имя компьютера не заполнено!");
                return;
            }
            else
            {
                CheckExistWorkstation exist = new CheckExistWorkstation(Workstation.ID, this.WorkplaceName, this.ComputerName);
                // The query is given the workstation ID and both current names. Only its
                // ExistComputerName count is read here.
                exist.Execute();

                if (exist.ExistComputerName > 0)
                {
                    AddError("ComputerName", "Введенное имя компьютера уже существует. Введите другое имя.");
                    return;
                }
            }
            // Reached only when the name is filled and not reported as existing.
            RemoveError("ComputerName");
        }

        /// <summary>
        /// Проверка названия рабочего места на корректность заполнения.
        /// </summary>
        private void CheckWorkplaceName()
        {
            // Same flow as CheckComputerName, but it reads ExistWorkstationName from the same
            // query.
            if (String.IsNullOrEmpty(WorkplaceName))
            {
                AddError("WorkplaceName", "Название рабочего места не заполнено!");
                return;
            }
            else
            {
                CheckExistWorkstation exist = new CheckExistWorkstation(Workstation.ID, this.WorkplaceName, this.ComputerName);
                exist.Execute();

                if (exist.ExistWorkstationName > 0)
                {
                    AddError("WorkplaceName", "Введенное название рабочего места уже существует. Введите другое название.");
                    return;
                }
                else
                {
                    RemoveError("WorkplaceName");
                }
            }
        }

        private void CheckWorkstationDepartment()
        {
            // A null department or an ID of -1 counts as no department set.
            if (WorkstationDepartment == null || WorkstationDepartment.ID == -1m)
            {
                AddError("WorkstationDepartment", "Не задано подразделение у рабочего места.");
                return;
            }
            else
            {
                RemoveError("WorkstationDepartment");
                return;
            }

        }

        private void SelectEditMode(decimal mode)
        {
            // The decimal mode is truncated to int. An unknown value leaves EditMode unchanged.
            switch ((int)mode)
            {
                case ((int)WorkMode.View):
                    base.EditMode = QUARATOR.ViewModel.Core.ViewModelEditMode.None;
                    break;

                case ((int)WorkMode.Edit):
                    base.EditMode = QUARATOR.ViewModel.Core.ViewModelEditMode.Edit;
                    break;

                case ((int)WorkMode.Created):
                case ((int)WorkMode.CreatedAsCopy):
                    base.EditMode = QUARATOR.ViewModel.Core.ViewModelEditMode.New;
                    break;

                default:
                    break;
            }
        }

        private string TitleInitialise()
        {
            string title = string.Empty;

            // A copy gets the New title, even though _workstationId holds the copy source's id. A
            // mode outside the switch gives an empty title.
            switch (base.EditMode)
            {
                case QUARATOR.ViewModel.Core.ViewModelEditMode.None:
                    title = "Просмотр рабочего места (Ид. " + _workstationId.ToString() + ")";
                    break;
                case QUARATOR.ViewModel.Core.ViewModelEditMode.Edit:
                    title = "Редактирование рабочего места (Ид. " + _workstationId.ToString() + ")";
                    break;
                case QUARATOR.ViewModel.Core.ViewModelEditMode.New:
                    title = "Новое рабочее место";
                    break;
                default:
                    break;
            }
            return title;
        }

        #region Переменные
       
        /// <summary>
        /// Режим в котором открыто рабочее место
        /// </summary>
        decimal _modeWorkstation;
        /// <summary>
        /// Идентификатор рабочего места
        /// </summary>
        decimal _workstationId;
        /// <summary>
        /// Текущее рабочее место
        /// </summary>
        RWorkstation _workstation;
        /// <summary>
        /// Рабочее место, выбранное любым филиалом
        /// </summary>
        RWorkstation _workstationSelectedByBank;
        /// <summary>
        /// Коллекция подразделений филиала, в котором находится рабочее место 
        /// </summary>
        RDepartmentCollection _departmentCollection;
        /// <summary>
        /// Коллекция не закрепленных терминалов
        /// </summary>
        TerminalsByTypeCollection _listTerminals;
        /// <summary>
        /// Включение/выключение режима просмотра
        /// </summary>
        bool _viewMode;
        /// <summary>
        /// Текущие доступные рабочие подразделения
        /// </summary>
        IList<IDepartment> _currentAvailableDepartment;
        /// <summary>
        /// Коллекция всех подразделений, доступных текущему рабочему месту
        /// </summary>
        AvailableDepartmentShellCollection _availableDepartmentCollection;

        /// <summary>
        /// Cached workstations of the owner department's bank. The WorkstationDepartment setter
        /// nulls it.
        /// </summary>
        WorkstationGroupedByBankIdCollection _workstationByBankCollection;

        /// <summary>
        /// Cached account view models. No shown code resets it, so it is built only once per form.
        /// </summary>
        ObservableCollection<EditableAccountViewModel> _workstationAccounts;

        #endregion

    }
}
