/*
 * Code-behind for a WPF control that lists a department's accounts and edits the selected one.
 * Assigning the bound accounts collection drives the rest: the callback rewires change
 * notifications, rebuilds the group lists from the owner department's statuses, resets and
 * reapplies the filter, and selects the first visible account. Selecting an account subscribes to
 * its property changes, restores its remembered income-expense symbol and republishes the derived
 * enable and visibility flags. Commands add, delete and number accounts, and the number commands
 * borrow a save provider from the environment pool. Filter inputs are copied into private snapshot
 * fields only by the filter-start command, and the account list predicate reads those snapshots
 * whenever Accounts is evaluated.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Types.Metadata;
using IObject = QUARATOR.Business.Core.IObject;
using QUARATOR.TypeManager.Common;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using IAccount = QUARATOR.Business.Financial.IAccount;
using IAccountType = QUARATOR.Business.Financial.IAccountType;
using IDepartment = QUARATOR.Business.BankTopology.IDepartment;
using QUARATOR.XamlControls.Controls;
namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для RDepartmentAccountsView.xaml
    /// </summary>
    public partial class RDepartmentAccountsView : RObservableContentControl, IDataErrorInfo
    {
        /// <summary>
        /// The field initializer for the income-expense symbol runs before this body, so the symbol
        /// collection is already fetched by the time the XAML is loaded and its bindings start
        /// reading these properties.
        /// </summary>
        public RDepartmentAccountsView()
        {
            InitializeComponent();
        }

        // Счет по умолчанию
        private static RAccount _emptyAccount;
        /// <summary>
        /// Placeholder shown when there is nothing to select. It is held in a static field, so
        /// every instance of this view shares one object, and changes made to it through one view
        /// are seen by all of them.
        /// </summary>
        private static RAccount _EmptyAccount
        {
            get
            {
                // Built on first access from RAccount.Empty, then given the default name, the
                // resident currency and empty type and consolidated account, so bindings on the
                // placeholder have values to show.
                if (_emptyAccount == null)
                {
                    _emptyAccount = RAccount.Empty;
                    _emptyAccount.Name = DefaultAccountNum;
                    _emptyAccount.Currency = RCurrency.ResidentCurrency;
                    _emptyAccount.AccountType = RAccountType.Empty;
                    _emptyAccount.ConsolidatedAccount = RConsolidatedAccount.Empty;
                }
                return _emptyAccount;
            }
        }

        IMessageBoxService messageBox;
        /// <summary>
        /// Resolved from the service locator on first use and then reused, so the lookup happens
        /// only when an error message must actually be shown.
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

        private static RStandardCollection _ObjectTypeCollection;
        /// <summary>
        /// Object-type list from the standard collection pool, cached statically after the first
        /// read and shared by all instances.
        /// </summary>
        public static RStandardCollection ObjectTypeCollection
        {
            get
            {
                if (_ObjectTypeCollection == null)
                {
                    _ObjectTypeCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ObjectType);
                }
                return _ObjectTypeCollection;
            }
        }

        #region Свойства для фильтрации счетов

        private static readonly RStandardCollectionItem _GroupNameTypeEmpty = new RStandardCollectionItem(-1, "-1", "<Не выбран>", "<Все>");

        private ObservableCollection<IStandardCollectionItem> _GroupNameTypeCollection;
        /// <summary>
        /// Built on first read; the assignment callback rebuilds it and raises its change when the
        /// accounts collection is replaced.
        /// </summary>
        public ObservableCollection<IStandardCollectionItem> GroupNameTypeCollection
        {
            get
            {
                if (_GroupNameTypeCollection == null)
                {
                    _RefreshGroupNameTypeCollection();
                }
                return _GroupNameTypeCollection;
            }
        }

        /// <summary>
        /// Replaces the list with a new instance rather than clearing it, so bound controls see the
        /// change only after the caller raises the property change. With no collection or no owner
        /// the list stays empty.
        /// </summary>
        private void _RefreshGroupNameTypeCollection()
        {
            _GroupNameTypeCollection = new ObservableCollection<IStandardCollectionItem>();
            if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Owner != null)
            {
                // Both statuses are cast to int so they can be compared with object-type IDs in
                // SelectAvialableObjectType.
                int curDepIDStatus = (int)DepartmentAccountsCollection.Owner.Status;
                int curDepIDDepositoryStatus = (int)DepartmentAccountsCollection.Owner.DepositoryStatus;
                var availableObjectsTypes =
                    ObjectTypeCollection.Where(
                        item => SelectAvialableObjectType(item.ID, curDepIDStatus, curDepIDDepositoryStatus));
                _GroupNameTypeCollection.AddRange(availableObjectsTypes);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the test reads (id from DepartStatus up to 133) or
        /// (DepoStatus is not -1 and id equals DepoStatus or 120). Example: DepartStatus 110 and
        /// DepoStatus -1 accept id 115 and reject 140 and 120. With DepoStatus 125, id 125 and id
        /// 120 are also accepted.
        /// </summary>
        private bool SelectAvialableObjectType(int id, int DepartStatus, int DepoStatus)
        {
            bool selectedAvialableObjectType = id >= DepartStatus && id <= 133 || DepoStatus != -1 && (id == DepoStatus || id == 120);
            return selectedAvialableObjectType;
        }

        private static RAccountTypeCollection _AllGroupNameCollection;
        /// <summary>
        /// Every account type, loaded once per process on first access and shared by all views;
        /// each view narrows it in _RefreshGroupNameCollection.
        /// </summary>
        private static RAccountTypeCollection AllGroupNameCollection
        {
            get
            {
                if (_AllGroupNameCollection == null)
                {
                    _AllGroupNameCollection = new RAccountTypeCollection();
                    _AllGroupNameCollection.Load();
                }
                return _AllGroupNameCollection;
            }
        }

        private List<IAccountType> _GroupNameCollection;
        /// <summary>
        /// Account types allowed for the owner department, further narrowed by the object types
        /// ticked in the type filter. Its change is raised whenever that selection changes, so the
        /// list narrows at once without running the filter command.
        /// </summary>
        public List<IAccountType> GroupNameCollection
        {
            get
            {
                if (_GroupNameCollection == null)
                {
                    _RefreshGroupNameCollection();
                }

                List<IAccountType> result = _GroupNameCollection;
                // With nothing ticked, the cached list itself is returned. Otherwise a new list is
                // built that holds only the types whose MemberType equals the ID of a ticked item.
                if (FilterGroupNameTypeSelectedList.Count > 0)
                {
                    result = _GroupNameCollection.Where(acgn =>
                    {
                        bool flag = false;
                        foreach (IStandardCollectionItem i in FilterGroupNameTypeSelectedList)
                        {
                            if (i.ID == acgn.MemberType)
                            {
                                flag = true;
                                break;
                            }
                        }
                        return flag;
                    }).ToList();
                }
                return result;
            }
        }

        private void _RefreshGroupNameCollection()
        {
            _GroupNameCollection = new List<IAccountType>();
            if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Owner != null)
            {
                int curDepIDStatus = (int)DepartmentAccountsCollection.Owner.Status;
                int curDepIDDepositoryStatus = (int)DepartmentAccountsCollection.Owner.DepositoryStatus;

                // Applies the same status rule as the object-type list, using each account type's
                // MemberType as the id, so both lists stay consistent for the same department.
                _GroupNameCollection = AllGroupNameCollection.Where(acgn => SelectAvialableObjectType((int)acgn.MemberType, curDepIDStatus, curDepIDDepositoryStatus)).ToList();
            }
        }

        #endregion //Свойства для фильтрации счетов

        /// <summary>
        /// Name given to the placeholder and to every new row until a number is generated.
        /// </summary>
        public static string DefaultAccountNum { get { return String.Empty; } }

        #region Свойства
        /// <summary>
        /// Returns the selected account type's mask, or an empty string when there is no account,
        /// no type or no mask, so a bound mask editor never receives null.
        /// </summary>
        public string AccountMask
        {
            get
            {
                string mask = "";
                if (SelectedDepartmentAccount != null)
                    if (SelectedDepartmentAccount.AccountType != null)
                        if (SelectedDepartmentAccount.AccountType is IAccountType)
                            if ((SelectedDepartmentAccount.AccountType as IAccountType).Mask != null)
                                mask = (SelectedDepartmentAccount.AccountType as IAccountType).Mask;
                return mask;
            }
        }

        /// <summary>
        /// Backed by a dependency property so the hosting view can bind the department's account
        /// collection into this control.
        /// </summary>
        public RDepartmentAccountsCollection DepartmentAccountsCollection
        {
            get { return (RDepartmentAccountsCollection)GetValue(DepartmentAccountsCollectionProperty); }
            set {  SetValue(DepartmentAccountsCollectionProperty, value); }
        }

        public static readonly DependencyProperty DepartmentAccountsCollectionProperty =
            DependencyProperty.Register("DepartmentAccountsCollection", typeof(RDepartmentAccountsCollection), typeof(RDepartmentAccountsView),
                                        new UIPropertyMetadata(new PropertyChangedCallback(DepartmentAccountsCollectionChangedCallback)));

        /// <summary>
        /// Runs only when the instance really changes. The order matters: handlers move from the
        /// old collection to the new one, the group lists are rebuilt for the new owner, the filter
        /// is cleared and then reapplied, and only after that is the first visible account
        /// selected.
        /// </summary>
        private static void DepartmentAccountsCollectionChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                RDepartmentAccountsView depAccView = d as RDepartmentAccountsView;
                var oldValue = e.OldValue as RDepartmentAccountsCollection;
                if (oldValue != null)
                {
                    // Detaching from the old collection keeps it from refreshing this view and
                    // keeps it from holding a reference to the view after being replaced.
                    oldValue.CollectionChanged -= depAccView.DepartmentAccountsCollectionOnCollectionChanged;
                }

                var newValue = e.NewValue as RDepartmentAccountsCollection;
                if (newValue != null)
                {
                    newValue.CollectionChanged += depAccView.DepartmentAccountsCollectionOnCollectionChanged;
                }

                if (depAccView.DepartmentAccountsCollection != null)
                {
                    if (depAccView.DepartmentAccountsCollection.Owner != null)
                    {
                        // The group lists depend on the owner's statuses, so they are rebuilt only
                        // when an owner exists. Without an owner the lists from the previous
                        // collection stay in place.
                        depAccView._RefreshGroupNameTypeCollection();
                        depAccView.RaisePropertyChanged(() => depAccView.GroupNameTypeCollection);

                        depAccView._RefreshGroupNameCollection();
                        depAccView.RaisePropertyChanged(() => depAccView.GroupNameCollection);
                    }
                    depAccView.RaisePropertyChanged(() => depAccView.Accounts);
                    // Clearing alone only resets the input properties. The following start call
                    // copies those empty inputs into the snapshot fields, so no filter left from
                    // the previous department hides the new accounts.
                    depAccView.FilterClearCommandExecute();
                    depAccView.Filter2StartCommandExecute();
                    // Selects the first account that passes the filter, not simply the first
                    // element of the collection. If nothing passes, the lazy getter later falls
                    // back to the collection's first element or the placeholder.
                    if (depAccView.DepartmentAccountsCollection.Count > 0 && (depAccView.Accounts != null && depAccView.Accounts.Count > 0))
                        depAccView.SelectedDepartmentAccount = depAccView.Accounts[0] as RAccount;
                }
            }
        }

        /// <summary>
        /// Any add or remove in the collection re-evaluates the filtered list; the filter snapshots
        /// are reused as they are.
        /// </summary>
        private void DepartmentAccountsCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            RaisePropertyChanged(() => Accounts);
        }

        /// <summary>
        /// Returns a new filtered list on every read, and null rather than an empty list when the
        /// collection is missing or empty, so callers must check for null.
        /// </summary>
        public List<IAccount> Accounts
        {
            get
            {
                if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Count > 0)
                {                    
                    return DepartmentAccountsCollection.Where(FilterPredicate2).ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// Null when no collection is bound or when its owner is not an RDepartment.
        /// AddAccountRowExecute reads Bank from it, so adding needs a real department owner.
        /// </summary>
        public RDepartment DepartmentOwner
        {
            get
            {
                if (DepartmentAccountsCollection == null)
                    return null;
                return DepartmentAccountsCollection.Owner as RDepartment;
            }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// Defaults to true, so editing commands and inputs stay disabled until the host grants
        /// rights.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RDepartmentAccountsView),
                                        new UIPropertyMetadata(true/* На начальном этапе не известно какие права у пользователя, по умолчанию - только для чтения */, IsReadOnlyPropertyChangedCallback));
        /// <summary>
        /// On a real change, republishes every enable and visibility flag, since all of them depend
        /// on IsReadOnly.
        /// </summary>
        private static void IsReadOnlyPropertyChangedCallback(DependencyObject dObj, DependencyPropertyChangedEventArgs Args)
        {
            RDepartmentAccountsView accountCollView = dObj as RDepartmentAccountsView;
            if (accountCollView != null && Args.OldValue != Args.NewValue)
            {
                accountCollView._RaiseIsProperty();
            }
        }

        private RAccount _selectedDepartmentAccount;
        /// <summary>
        /// Lazy default: the collection's first element when there is one, otherwise the shared
        /// placeholder. Later reads return the cached value until the setter replaces it.
        /// </summary>
        public RAccount SelectedDepartmentAccount
        {
            get
            {
                if (_selectedDepartmentAccount == null)
                {
                    if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Count > 0)
                    {
                        _selectedDepartmentAccount = DepartmentAccountsCollection[0] as RAccount;                     
                    }
                    else
                    {
                        _selectedDepartmentAccount = _EmptyAccount;
                    }
                }
                return _selectedDepartmentAccount;
            }
            // Assigning null means "reset": it picks the collection's first element or the
            // placeholder. This is how DeleteAccountRowExecute moves the selection after a delete.
            set
            {
                if (_selectedDepartmentAccount != value)
                {
                    if (value == null)
                    {
                        if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Count > 0)
                        {
                            value = DepartmentAccountsCollection[0] as RAccount;                           
                        }
                        else
                        {
                            value = _EmptyAccount;                            
                        }
                    }

                    // The handler is moved from the old account to the new one, and the
                    // placeholder is never subscribed. This keeps only one account at a time able
                    // to push changes into this view.
                    if (_selectedDepartmentAccount!= null && _selectedDepartmentAccount != _EmptyAccount)
                    {
                        _selectedDepartmentAccount.PropertyChanged -= SelectedDepartmentAccountOnPropertyChanged;
                    }
                    _selectedDepartmentAccount = value;
                    if (_selectedDepartmentAccount != null && _selectedDepartmentAccount != _EmptyAccount)
                    {
                        _selectedDepartmentAccount.PropertyChanged += SelectedDepartmentAccountOnPropertyChanged;
                    }

                    // Restores the symbol last chosen for this account. Accounts never edited get
                    // the item with ID 0, which the symbol setter treats as "not set": it records
                    // a validation error and writes an empty symbol to the account. First throws
                    // if the collection has no item with ID 0.
                    if (_selectedDepartmentAccount != null && _iesbDictionary.ContainsKey(_selectedDepartmentAccount))
                    {
                        IncomeExpenseSymbol = _iesbDictionary[_selectedDepartmentAccount];
                    }
                    else
                    {
                        IncomeExpenseSymbol = IncomeExpenseSymbolCollection.First(s => s.ID == 0);
                    }

                    // Raised after the symbol is restored, so that bindings for the
                    // typical-operation parameters and the enable flags read the new account.
                    RaisePropertyChanged(() => SelectedDepartmentAccount);
                    RaisePropertyChanged(() => AccountMetric);
                    RaisePropertyChanged(() => GetGroupNameTypicalOperation);
                    RaisePropertyChanged(() => GetGroupNameTypicalOperationParameters);
                    _RaiseIsProperty();
                }
            }
        }

        private Dictionary<RAccount, ObservableCollectionWithViewFactory<IConsolidatedAccount>> _AvailableConsolidateAccountsDict =
            new Dictionary<RAccount, ObservableCollectionWithViewFactory<IConsolidatedAccount>>();

        /// <summary>
        /// Reacts to edits of the selected account and refreshes only the values that depend on the
        /// changed property. Property names are matched as literal strings.
        /// </summary>
        private void SelectedDepartmentAccountOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            RAccount acc = sender as RAccount;
            if (acc == null) return;

            switch (args.PropertyName)
            {
                // A new type can change the available consolidated accounts, the metric, whether
                // the symbol is shown and whether a number can be generated. When the symbol is
                // visible it is reset to the ID 0 item, which forces the user to pick it again for
                // the new type.
                case "AccountType":
                    acc.RaisePropertyChanged(() => acc.AvailableConsolidatedAccounts);
                    RaisePropertyChanged(() => SelectAccountType);
                    RaisePropertyChanged(() => AccountMetric);
                    RaisePropertyChanged(() => IsMetricEnable);
                    RaisePropertyChanged(() => IsVisibleIncomeExpensesSymbol);
                    (GenerateAccountNumber as RDelegateCommand).RaiseCanExecuteChanged();
                    if (SelectedDepartmentAccount != null && IsVisibleIncomeExpensesSymbol)
                        IncomeExpenseSymbol = IncomeExpenseSymbolCollection.First(s => s.ID == 0);
                    break;
                // The currency affects the consolidated-account candidates and the
                // number-generation rule, so both are refreshed.
                case "Currency":
                    acc.RaisePropertyChanged(() => acc.AvailableConsolidatedAccounts);
                    (GenerateAccountNumber as RDelegateCommand).RaiseCanExecuteChanged();
                    break;
                case "SettlementBank":
                    acc.RaisePropertyChanged(() => acc.AvailableConsolidatedAccounts);
                    break;
                // Raised as a result of the cases above through the account's own notification,
                // and reflected here in the consolidated-account enable flag.
                case "AvailableConsolidatedAccounts":
                    RaisePropertyChanged(() => IsConsolidatedAccountAvailable);
                    break;
            }
        }

        /// <summary>
        /// Proxy that lets a combo box edit the selected account's type directly. Reading gives
        /// null when the type is not an RAccountType, and writing with no selection does nothing.
        /// </summary>
        public RAccountType SelectAccountType
        {
            get
            {
                return (SelectedDepartmentAccount != null) ? (SelectedDepartmentAccount.AccountType as RAccountType) : null;
            }
            set
            {
                if (SelectedDepartmentAccount != null)
                {
                    SelectedDepartmentAccount.AccountType = value;
                }
            }
        }

        private RAccountType _selectAccountType;

        /// <summary>
        /// The metric of the selected account's type, or null at any missing step or when the
        /// metric is not an RMetric.
        /// </summary>
        public RMetric AccountMetric
        {
            get
            {
                RMetric metric = null;
                if (SelectedDepartmentAccount != null)
                    if (SelectedDepartmentAccount.AccountType != null)
                        if (SelectedDepartmentAccount.AccountType is IAccountType)
                            if ((SelectedDepartmentAccount.AccountType as IAccountType).Metric != null)
                                metric = (SelectedDepartmentAccount.AccountType as IAccountType).Metric as RMetric;
                return metric;
            }
        }

        #endregion

        #region Символ доход/расход

        /// <summary>
        /// Starts on the ID 0 item, which means "no symbol". This initializer runs for every new
        /// instance.
        /// </summary>
        private IStandardCollectionItem _itm = IncomeExpenseSymbolCollection.First(s => s.ID == 0);

        /// <summary>
        /// Writing null or an ID 0 item stores the ID 0 item, clears the account's symbol and
        /// records an error under this property's name. Any other item is stored, written to the
        /// account as its StringID, and clears the error.
        /// </summary>
        public IStandardCollectionItem IncomeExpenseSymbol
        {
            get { return _itm; }
            set
            {
                if (value == null || value.ID == 0)
                {
                    _itm = IncomeExpenseSymbolCollection.First(s => s.ID == 0);
                    if (SelectedDepartmentAccount != null)
                        SelectedDepartmentAccount.SetIncomeExpenseSymbol(String.Empty);
                    AddError("IncomeExpenseSymbol", "Символ не задан или задан не корректный символ.");
                }
                else
                {
                    _itm = value;
                    if (SelectedDepartmentAccount != null)
                        SelectedDepartmentAccount.SetIncomeExpenseSymbol(_itm.StringID);
                    RemoveError("IncomeExpenseSymbol");
                }

                // Remembers the chosen item per account in _iesbDictionary, so switching the
                // selection away and back restores it; entries are keyed by the account object.
                if (SelectedDepartmentAccount != null)
                {
                    if (_iesbDictionary.ContainsKey(SelectedDepartmentAccount))
                    {
                        _iesbDictionary[SelectedDepartmentAccount] = _itm;
                    }
                    else
                    {
                        _iesbDictionary.Add(SelectedDepartmentAccount, _itm);
                    }
                }
            }
        }

        /// <summary>
        /// Shown only while editing a new account whose balance account number already has more
        /// than two characters. After that, the metadata attribute's dynamic visibility has the
        /// final say. If the type or the attribute is missing, the first result stands.
        /// </summary>
        public bool IsVisibleIncomeExpensesSymbol
        {
            get
            {
                var visible = !this.IsReadOnly && SelectedDepartmentAccount != null
                    && SelectedDepartmentAccount.New && SelectedDepartmentAccount.BalanceAccountNumber.Length > 2;
                // Скрываем "символ" до задания номера счета (если остались недозаполненными какие-то другие поля и т.п. при нажатии Далее, это поле будет жечь напоминая, что оно еще не заполнено)
                if (visible)
                {
                    // MetadataObject gives the account's metadata type, which is searched for the
                    // attribute by its short name.
                    IType accountType = SelectedDepartmentAccount.MetadataObject;
                    if (accountType != null)
                    {
                        IAttribute attr = accountType.AllAttributes.FindByShortName("IncomeExpensesSymbols");
                        if (attr != null)
                        {
                            visible = attr.GetDynamicVisibility(SelectedDepartmentAccount, null);
                        }
                    }
                }
                return visible;
            }
        }

        #endregion

        #region Control for currency

        private ObservableCollectionWithViewFactory<ICurrency> currencyList;
        /// <summary>
        ///  Коллекция валют, которые обслуживает банк, для комбобокса RCurrencyComboBoxControl
        ///  В сервисной банковской валюте 
        ///  </summary>
        public ObservableCollectionWithViewFactory<ICurrency> CurrencyList
        {
            // Built once per view from the servicing currencies into its own list, wrapped for the
            // currency combo box.
            get
            {
                if (currencyList == null)
                {
                    var curresncyCol = new List<ICurrency>();
                    curresncyCol.AddRange(RCurrencyCollection.CurrencyServicingCollection);
                    currencyList = new ObservableCollectionWithViewFactory<ICurrency>(curresncyCol);
                }
                return currencyList;
            }
        }
        #endregion

        /// <summary>
        /// Read from the standard collection pool on each access, with the flag asking for its
        /// items to be loaded.
        /// </summary>
        public static RStandardCollection IncomeExpenseSymbolCollection
        {
            get { return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.IncomeExpensesSymbols,/*bLoadItems*/true); }
        }

        #region Видимость контролов
        /// <summary>
        /// Shown for a stored account (non-zero ID) or a new one; the placeholder, with ID 0 and
        /// not new, hides the tab.
        /// </summary>
        public bool IsVisibleAccountTab
        {
            get { return SelectedDepartmentAccount != null && (SelectedDepartmentAccount.ID != 0 || SelectedDepartmentAccount.New); }
        }

        /// <summary>
        /// Type and currency are editable only on new accounts, and never in read-only mode.
        /// </summary>
        public bool IsAccountTypeTypeComboBoxEnabled
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount.New;
            }
        }

        public bool IsAccountTypeComboBoxEnabled
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount.New;
            }
        }

        public bool IsAccountCurrencyComboBoxEnabled
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount.New;
            }
        }

        /// <summary>
        /// The number can be typed only for a real, not deleted account whose type and currency are
        /// both set to non-empty values.
        /// </summary>
        public bool IsAccountNumberTextBoxEnabled
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount != _EmptyAccount
                    && !SelectedDepartmentAccount.Deleted && SelectedDepartmentAccount.AccountType != RAccountType.Empty
                    && SelectedDepartmentAccount.Currency != RCurrency.Empty;
            }
        }

        /// <summary>
        /// The comment stays editable for any real account that is not deleted, including accounts
        /// already stored.
        /// </summary>
        public bool IsAccountCommentTextBoxEnabled
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount != _EmptyAccount
                    && !SelectedDepartmentAccount.Deleted;
            }
        }

        /// <summary>
        /// More than one candidate is needed, because a single candidate leaves nothing to choose.
        /// </summary>
        public bool IsConsolidatedAccountAvailable
        {
            get
            {
                return !IsReadOnly && SelectedDepartmentAccount != null && SelectedDepartmentAccount.New
                    && SelectedDepartmentAccount.AvailableConsolidatedAccounts.Count > 1;
            }
        }

        /// <summary>
        /// Доступность метрики для счета
        /// </summary>
        public bool IsMetricEnable
        {
            // Same checks as AccountMetric, reduced to whether a metric exists; refreshed when the
            // account type changes.
            get
            {
                return SelectedDepartmentAccount != null 
                    && SelectedDepartmentAccount.AccountType != null 
                    && SelectedDepartmentAccount.AccountType is IAccountType 
                    && (SelectedDepartmentAccount.AccountType as IAccountType).Metric != null;
        }
        }

        #endregion

        #region AddAccountRow

        private ICommand m_AddAccountRow;
        /// <summary>
        /// Created on first read and reused, so every binding shares one command instance.
        /// </summary>
        public ICommand AddAccountRow
        {
            get
            {
                if (m_AddAccountRow == null)
                    m_AddAccountRow = new RDelegateCommand(() => AddAccountRowExecute(), () => AddAccountRowCanExecute());
                return m_AddAccountRow;
            }
        }

        /// <summary>
        /// Builds a new row with an empty type, the resident currency, the owner department and its
        /// bank, and the current operational date, then adds it to the collection. The collection's
        /// change event refreshes Accounts, and the selection then moves to the new row.
        /// </summary>
        private void AddAccountRowExecute()
        {
            RAccount acc = new RAccount() {New=true};
            acc.AccountType = RAccountType.Empty;
            acc.Currency = RCurrency.ResidentCurrency;
            acc.OwnerDepartment = DepartmentOwner;
            acc.Owner = DepartmentOwner;
            acc.SettlementBank = DepartmentOwner.Bank;

            acc.ApplicationState = AccountState.New;
            acc.StartDate = REnvironment.Current.OperDate;
            acc.Name = DefaultAccountNum;
            // Adding before selecting matters, because the selection setter resets to the first
            // element whenever it is given a value it cannot use.
            DepartmentAccountsCollection.Add(acc);
            
            RaisePropertyChanged(() => DepartmentAccountsCollection);
            // Selecting runs the setter, which subscribes to the row's changes and gives it the
            // "not set" symbol together with its validation error.
            SelectedDepartmentAccount = acc;
        }

        private bool AddAccountRowCanExecute()
        {
            return !IsReadOnly;
        }

        #endregion //AddAccountRow

        #region DeleteAccountRow

        private ICommand m_DeleteAccountRow;
        public ICommand DeleteAccountRow
        {
            get
            {
                if (m_DeleteAccountRow == null)
                    m_DeleteAccountRow = new RDelegateCommand(() => DeleteAccountRowExecute(), () => DeleteAccountRowCanExecute());
                return m_DeleteAccountRow;
            }
        }

        /// <summary>
        /// Reads SelectedDepartmentAccount, which can be the placeholder when the collection is
        /// empty.
        /// </summary>
        private void DeleteAccountRowExecute()
        {
            // Unsaved rows are simply removed from the collection. Stored accounts stay in the
            // collection, marked deleted and closed on the operational date, so the deletion can
            // be saved.
            if (SelectedDepartmentAccount.New)
            {
                DepartmentAccountsCollection.Remove(SelectedDepartmentAccount);
            }
            else
            {
                SelectedDepartmentAccount.Deleted = true;
                SelectedDepartmentAccount.CloseDate = REnvironment.Current.OperDate;
            }
            // Null makes the setter pick the collection's first element or the placeholder.
            SelectedDepartmentAccount = null;
        }

        /// <summary>
        /// Already deleted accounts cannot be deleted again; a deleted stored account stays visible
        /// but read-only in the comment and number fields.
        /// </summary>
        private bool DeleteAccountRowCanExecute()
        {
            return !IsReadOnly && SelectedDepartmentAccount != null && !SelectedDepartmentAccount.Deleted;
        }

        #endregion //DeleteAccountRow

        #region GenerateAccountNumber

        private ICommand m_GenerateAccountNumber;
        public ICommand GenerateAccountNumber
        {
            get
            {
                if (m_GenerateAccountNumber == null)
                    m_GenerateAccountNumber = new RDelegateCommand(() => GenerateAccountNumberExecute(), () => GenerateAccountNumberCanExecute());
                return m_GenerateAccountNumber;
            }
        }

        /// <summary>
        /// Asks the account for a number using a pooled save provider. A non-empty result becomes
        /// the account name; otherwise the collected errors are shown in a message box. The enable
        /// flags are raised in both cases.
        /// </summary>
        private void GenerateAccountNumberExecute()
        {
            if (SelectedDepartmentAccount != null)
            {
                RErrorCollection errorCollection = new RErrorCollection();
                
                bool success = false; 
                string accountNumber = string.Empty;

                // The using block returns the provider when done, including when generation
                // throws.
                using( IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                  accountNumber = SelectedDepartmentAccount.GenerateAccountNumber(provider, out errorCollection);
                }
                if (!string.IsNullOrEmpty(accountNumber))
                {
                    SelectedDepartmentAccount.Name = accountNumber;
                        success = true;
                }
                
                if (!success)
                    MessageBox.Show(errorCollection.Text, "Ошибка формирования номера счета");

                // The number field and other inputs depend on the account's state, so their flags
                // are refreshed after any attempt, successful or not.
                RaisePropertyChanged(() => IsAccountTypeTypeComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountTypeComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountCurrencyComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountNumberTextBoxEnabled);
            }
        }

        /// <summary>
        /// Only a new account with a real type and a real currency can get a number. Both the ID
        /// and the Empty object are checked for each, so ID 0 and the shared Empty instance are
        /// both rejected.
        /// </summary>
        private bool GenerateAccountNumberCanExecute()
        {
            return !IsReadOnly && SelectedDepartmentAccount != null
                && SelectedDepartmentAccount.New
                && SelectedDepartmentAccount.AccountType.ID != 0
                && SelectedDepartmentAccount.AccountType != RAccountType.Empty
                && SelectedDepartmentAccount.Currency.ID != 0
                && SelectedDepartmentAccount.Currency != RCurrency.Empty;
        }

        #endregion //GenerateAccountNumber

        #region GenerateAccountNumberNew

        private ICommand m_GenerateAccountNumberNew;
        public ICommand GenerateAccountNumberNew
        {
            get
            {
                if (m_GenerateAccountNumberNew == null)
                    m_GenerateAccountNumberNew = new RDelegateCommand(() => GenerateAccountNumberNewExecute(), () => GenerateAccountNumberNewCanExecute());
                return m_GenerateAccountNumberNew;
            }
        }

        /// <summary>
        /// Same flow as GenerateAccountNumberExecute, except that errors are read from the
        /// provider's own collection rather than from an out parameter.
        /// </summary>
        private void GenerateAccountNumberNewExecute()
        {
            if (SelectedDepartmentAccount != null)
            {
                RErrorCollection errorCollection = new RErrorCollection();
                
                bool success = false;
                string accountNumber = string.Empty;

                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    accountNumber = SelectedDepartmentAccount.GenerateAccountNumberNew(provider);
                    // Copied inside the using block, before the provider is released, so the
                    // errors are still available afterwards for the message.
                    errorCollection.AddRange(provider.ErrorCollection);
                }
                if (!string.IsNullOrEmpty(accountNumber))
                {
                    SelectedDepartmentAccount.Name = accountNumber;
                    success = true;
                }

                if (!success)
                    MessageBox.Show(errorCollection.Text, "Ошибка формирования номера счета");

                RaisePropertyChanged(() => IsAccountTypeTypeComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountTypeComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountCurrencyComboBoxEnabled);
                RaisePropertyChanged(() => IsAccountNumberTextBoxEnabled);
            }
        }

        /// <summary>
        /// Adds one rule to the older command: when the symbol field is visible, a symbol with a
        /// positive ID must be chosen before a number is generated.
        /// </summary>
        private bool GenerateAccountNumberNewCanExecute()
        {
            return !IsReadOnly && SelectedDepartmentAccount != null
                && SelectedDepartmentAccount.New
                && SelectedDepartmentAccount.AccountType.ID != 0
                && SelectedDepartmentAccount.AccountType != RAccountType.Empty
                && SelectedDepartmentAccount.Currency.ID != 0
                && SelectedDepartmentAccount.Currency != RCurrency.Empty
                && (!IsVisibleIncomeExpensesSymbol || IncomeExpenseSymbol.ID > 0);
        }

        #endregion //GenerateAccountNumberNew

        #region Код для редактирования типовой операции "Выбор группы счетов (ОперСчетХэлп)"

        #region GetGroupNameTypicalOperation

        private ITypicalOperation _getGroupNameTypicalOperation;

        /// <summary>
        /// Fetched by system name on first read and cached for the life of the view.
        /// </summary>
        public ITypicalOperation GetGroupNameTypicalOperation
        {
            get
            {
                if (_getGroupNameTypicalOperation == null)
                {
                    _getGroupNameTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.Account_Level1);
                }
                return _getGroupNameTypicalOperation;
            }
        }

        #endregion

        #region GetGroupNameTypicalOperationParameters
        private RNamedNullableValueListBase _getGroupNameTypicalOperationParameters;
        /// <summary>
        /// A new list is built on every read, so after SelectedDepartmentAccount is raised the
        /// typical operation receives parameters for the current department.
        /// </summary>
        public RNamedNullableValueListBase GetGroupNameTypicalOperationParameters
        {
            get
            {
                _getGroupNameTypicalOperationParameters = new RNamedNullableValueList();
                // The "ВыбиратьОбъект" flag is always true and is always sent first.
                RNamedNullableValue itm = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                _getGroupNameTypicalOperationParameters.Add(itm);
                // The object-type list is added only for a non-empty collection with a real
                // selection. Owner is read here without its own null check.
                if (DepartmentAccountsCollection != null && DepartmentAccountsCollection.Count > 0 && SelectedDepartmentAccount != _EmptyAccount)
                {
                    int curDepIDStatus = (int)DepartmentAccountsCollection.Owner.Status;
                    int curDepIDDepositoryStatus = (int)DepartmentAccountsCollection.Owner.DepositoryStatus;
                    var availableObjectsTypes =
                        ObjectTypeCollection.Where(
                            item => SelectAvialableObjectType(item.ID, curDepIDStatus, curDepIDDepositoryStatus));
                    // Joins the allowed object-type IDs with commas and no spaces, e.g. IDs 110,
                    // 111 and 120 give "110,111,120". When no type is allowed the value is an
                    // empty string.
                    string StringObjectsIDList = String.Empty;
                    foreach (var ss in availableObjectsTypes)
                    {
                        if (String.IsNullOrEmpty(StringObjectsIDList))
                            StringObjectsIDList = ss.ID.ToString();
                        else
                            StringObjectsIDList += "," + ss.ID.ToString();
                    }
                    itm = new RNamedNullableValue("LstMBST", new StringWrapper(StringObjectsIDList));
                    _getGroupNameTypicalOperationParameters.Add(itm);
                }
                return _getGroupNameTypicalOperationParameters;
            }
        }
        #endregion

        #endregion //Код для редактирования типовой операции "Выбор группы счетов (ОперСчетХэлп)"

        #region Логика работы с фильтрацией в начальной форме

        /// <summary>
        /// Symbol chosen per account, written by the IncomeExpenseSymbol setter and read by the
        /// selection setter.
        /// </summary>
        private Dictionary<RAccount, IStandardCollectionItem> _iesbDictionary = new Dictionary<RAccount, IStandardCollectionItem>();

        #region Свойства

        private bool _isFilterOpen;
        /// <summary>
        /// Raises its change on every assignment, even when the value is the same.
        /// </summary>
        public bool IsFilterOpen
        {
            get { return _isFilterOpen; }
            set { _isFilterOpen = value; RaisePropertyChanged(() => IsFilterOpen); }
        }

        private ObservableCollection<RAccountType> _FilterGroupNameSelectedList;
        public ObservableCollection<RAccountType> FilterGroupNameSelectedList
        {
            get
            {
                if (_FilterGroupNameSelectedList == null)
                {
                    _FilterGroupNameSelectedList = new ObservableCollection<RAccountType>();
                }
                return _FilterGroupNameSelectedList;
            }
        }

        private string _FilterNumber = String.Empty;
        public string FilterNumber
        {
            get { return _FilterNumber; }
            // Null is stored as an empty string, so Filter2StartCommandExecute can check Length
            // and index characters without a null check.
            set
            {
                if (value == null)
                    value = String.Empty;
                if (_FilterNumber != value)
                {
                    _FilterNumber = value;
                    RaisePropertyChanged(() => FilterNumber);
                }
            }
        }

        private ObservableCollection<RCurrency> _FilterCurrencySelectedList;
        public ObservableCollection<RCurrency> FilterCurrencySelectedList
        {
            get
            {
                if (_FilterCurrencySelectedList == null)
                {
                    _FilterCurrencySelectedList = new ObservableCollection<RCurrency>();
                }
                return _FilterCurrencySelectedList;
            }
        }

        private ObservableCollection<IStandardCollectionItem> _FilterGroupNameTypeSelectedList;
        /// <summary>
        /// Created with its change handler attached, so ticking or unticking object types
        /// immediately narrows GroupNameCollection.
        /// </summary>
        public ObservableCollection<IStandardCollectionItem> FilterGroupNameTypeSelectedList
        {
            get
            {
                if (_FilterGroupNameTypeSelectedList == null)
                {
                    _FilterGroupNameTypeSelectedList = new ObservableCollection<IStandardCollectionItem>();
                    _FilterGroupNameTypeSelectedList.CollectionChanged += _FilterGroupNameTypeSelectedList_CollectionChanged;
                }
                return _FilterGroupNameTypeSelectedList;
            }
        }

        private void _FilterGroupNameTypeSelectedList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => GroupNameCollection);
        }

        private string _FilterComment = String.Empty;
        public string FilterComment
        {
            get { return _FilterComment; }
            set
            {
                if (value == null)
                    value = String.Empty;
                if (_FilterComment != value)
                {
                    _FilterComment = value;
                    RaisePropertyChanged(() => FilterComment);
                }
            }
        }

        #endregion //Свойства

        #region Команды

        #region Filter2Start

        /// <summary>
        /// Has no CanExecute predicate.
        /// </summary>
        private ICommand _Filter2StartCommand;
        public ICommand Filter2StartCommand
        {
            get { return _Filter2StartCommand ?? (_Filter2StartCommand = new RDelegateCommand(() => Filter2StartCommandExecute())); }
        }

        /// <summary>
        /// An account passes when all five tests pass. An empty selection list or an empty text
        /// passes its test. A type test fails when the account has no type unless that list is
        /// empty, and the currency test works the same way. Reads only the snapshot fields, never
        /// the live filter inputs.
        /// </summary>
        private bool FilterPredicate2(object o)
        {
            RAccount a = o as RAccount;
            if (a == null) return false;

            // f1 matches the type's MemberType against ticked object-type IDs, and f2 matches the
            // type's own ID against ticked account types.
            bool f1 = filterGroupNameTypeList.Count == 0;
            bool f2 = filterGroupNameList.Count == 0;
            if (a.AccountType != null)
            {
                foreach (int t in filterGroupNameTypeList)
                {
                    if (a.AccountType.MemberType == t)
                    {
                        f1 = true;
                        break;
                    }
                }



                foreach (decimal n in filterGroupNameList)
                {
                    if (a.AccountType.ID == n)
                    {
                        f2 = true;
                        break;
                    }

                }
            }

            bool f3 = filterCurrencyList.Count == 0;
            if (a.Currency != null)
            {
                foreach (decimal n in filterCurrencyList)
                {
                    if (a.Currency.ID == n)
                    {
                        f3 = true;
                        break;
                    }
                }
            }

            // Texts already have their anchors from Filter2StartCommandExecute. Matching is done
            // by RRegMask against the account name here and against the comment below.
            bool f4 = String.IsNullOrEmpty(filterNumber);
            if (!f4)
            {
                RRegMask acm = new RRegMask(filterNumber);
                f4 = acm.IsMatch(a.Name);
            }

            bool f5 = String.IsNullOrEmpty(filterComment);
            if (!f5)
            {
                RRegMask cm = new RRegMask(filterComment);
                f5 = cm.IsMatch(a.Comment);
            }

            if (f1 && f2 && f3 && f4 && f5) return true;

            return false;
        }

        /// <summary>
        /// Snapshots read by FilterPredicate2; they change only in Filter2StartCommandExecute, so
        /// editing the filter inputs has no effect on the list until the command runs.
        /// </summary>
        List<int> filterGroupNameTypeList = new List<int>();
        List<decimal> filterGroupNameList = new List<decimal>();
        List<decimal> filterCurrencyList = new List<decimal>();
        string filterNumber = String.Empty;
        string filterComment = String.Empty;
        /// <summary>
        /// Copies the ticked IDs and the texts into the snapshots, refreshes Accounts and closes
        /// the filter popup.
        /// </summary>
        private void Filter2StartCommandExecute()
        {
            filterGroupNameTypeList = FilterGroupNameTypeSelectedList.Select(itm => itm.ID).ToList();
            filterGroupNameList = FilterGroupNameSelectedList.Select(itm => itm.ID).ToList();
            filterCurrencyList = FilterCurrencySelectedList.Select(itm => itm.ID).ToList();

            filterNumber = FilterNumber;
            filterComment = FilterComment;
            // A text that does not start with '*' gets "^", and one that does not end with '*'
            // gets "$". Example: "4070" becomes "^4070$", "4070*" becomes "^4070*", and "*4070"
            // becomes "*4070$".
            if (filterNumber.Length > 0)
            {
                if (filterNumber[0] != '*') filterNumber = "^" + filterNumber;
                if (filterNumber[filterNumber.Length - 1] != '*') filterNumber += "$";
            }
            if (filterComment.Length > 0)
            {
                if (filterComment[0] != '*') filterComment = "^" + filterComment;
                if (filterComment[filterComment.Length - 1] != '*') filterComment += "$";
            }
            
            RaisePropertyChanged(() => Accounts);
            IsFilterOpen = false;
        }
        #endregion //Filter2Start

        #region FilterClear

        private ICommand _FilterClearCommand;
        public ICommand FilterClearCommand
        {
            get { return _FilterClearCommand ?? (_FilterClearCommand = new RDelegateCommand(() => FilterClearCommandExecute())); }
        }

        /// <summary>
        /// Resets only the inputs. The list stays filtered until Filter2StartCommandExecute copies
        /// the cleared inputs into the snapshots.
        /// </summary>
        private void FilterClearCommandExecute()
        {
            FilterGroupNameTypeSelectedList.Clear();
            RaisePropertyChanged(() => FilterGroupNameTypeSelectedList);

            FilterGroupNameSelectedList.Clear();
            RaisePropertyChanged(() => FilterGroupNameSelectedList);

            FilterCurrencySelectedList.Clear();
            RaisePropertyChanged(() => FilterCurrencySelectedList);

            FilterNumber = String.Empty;
            FilterComment = String.Empty;
        }
        #endregion //FilterClear

        #region FilterClose

        private ICommand _FilterCloseCommand;
        public ICommand FilterCloseCommand
        {
            get { return _FilterCloseCommand ?? (_FilterCloseCommand = new RDelegateCommand(() => FilterCloseCommandExecute())); }
        }

        /// <summary>
        /// Closes the popup without applying anything, so the edited inputs and the applied
        /// snapshots can differ afterwards.
        /// </summary>
        private void FilterCloseCommandExecute()
        {
            IsFilterOpen = false;
        }

        #endregion //FilterClose

        #endregion //Команды

        #endregion

        /// <summary>
        /// Raises every enable and visibility flag, because each depends on IsReadOnly or on the
        /// selected account; called when either of them changes.
        /// </summary>
        private void _RaiseIsProperty()
        {
            RaisePropertyChanged(() => IsAccountTypeTypeComboBoxEnabled);
            RaisePropertyChanged(() => IsAccountCommentTextBoxEnabled);
            RaisePropertyChanged(() => IsAccountCurrencyComboBoxEnabled);
            RaisePropertyChanged(() => IsAccountNumberTextBoxEnabled);
            RaisePropertyChanged(() => IsAccountTypeComboBoxEnabled);
            RaisePropertyChanged(() => IsConsolidatedAccountAvailable);
            RaisePropertyChanged(() => IsMetricEnable);
            RaisePropertyChanged(() => IsVisibleIncomeExpensesSymbol);
            RaisePropertyChanged(() => IsVisibleAccountTab);
        }
    }
}
