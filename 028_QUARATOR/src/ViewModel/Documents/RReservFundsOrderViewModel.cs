/*
 * Backs the edit form for a reserve funds order: it creates or loads the order, shows its
 * non-deleted account restrictions, and lets the user attach or detach accounts. The
 * ReservFundsOrder getter lazily builds the order on first access, and every other lazy property
 * reads it from there. Adding an account disables the window and starts an engine activity with
 * the selection operation and a parameter list. When that activity terminates, AddAccount turns
 * the chosen agreement's single account into a new restriction. Changes to the order's Sum or
 * Client drop both cached parameter lists so that they are rebuilt with the new client and
 * currency. Removing an account only sets its Deleted flag, and item change handlers keep the
 * visible list in step with that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Documents;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Agree;
using QUARATOR.Controls;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Client;
using QUARATOR.BankProduct.Product;
using QUARATOR.BusinessFactory;

namespace QUARATOR.ViewModel.Documents
{
    /// <summary>
    /// ViewModel резервного платежного поручения
    /// </summary>
    public class RReservFundsOrderViewModel : RBaseEditablePhaseViewModel
    {
        #region Private fields
        private ICommand objAddAccountCommand;
        private ICommand objDelAccountCommand;
        private RObjectRestriction objSelectedAccount;
        private ObservableCollectionWithViewFactory<RObjectRestriction> objAccountsViewModel;
        private ObservableCollection<object> objAccountsSelectToolbarItems;
        /// <summary>
        /// Null until IsEditable is first read; after that the computed edit flag is kept for the
        /// life of the view model.
        /// </summary>
        private Boolean? bIsEditable;
        private RReservFundsOrder objReservFundsOrder;
        /// <summary>
        /// Backing value for Enabled; it is false from the moment account selection starts until
        /// AddAccount finishes.
        /// </summary>
        private Boolean bEnabled;
        /// <summary>
        /// Product instance built lazily by ProductDummy; both parameter lists read the possible
        /// values of its attributes.
        /// </summary>
        private RProductBase objProductDummy;
        // параметры типовой операции выбора владельца
        private RNamedNullableValueListBase objSelectOwnerTypicalOperationParameterList;
        // тиловая операция выбора владельца
        private ITypicalOperation objSelectOwnerTypicalOperation;
        // параметры типовой операции выбора типового ограничения
        private RNamedNullableValueListBase objSelectTypicalRestrictionTypicalOperationParameterList;
        // тиловая операция выбора типового ограничения
        private ITypicalOperation objSelectTypicalRestrictionTypicalOperation;
        // список источников документа
        private List<IStandardCollectionItem> objSourceTypeList;
        // список валют
        private List<ICurrency> objCurrencies;
        // задача на присоединение счета
        private IOperationEngineActivity objAddAccountActivity;
        // параметры типовой операции выбора счета
        private RNamedNullableValueListBase objAddAccountOperationParameterList;
        #endregion

        #region Public command methods
        /// <summary>
        /// Добавить счет в залог
        /// </summary>
        public ICommand AddAccountCommand
        {
            get
            {
                // The command is created once and reused; its CanExecute is delegated to
                // AddAccountCommand_CanClick, which depends on edit mode and the order's
                // IsManualControl.
                if (objAddAccountCommand == null)
                {
                    objAddAccountCommand = new RDelegateCommand(AddAccountCommand_Click, AddAccountCommand_CanClick);
                }
                return objAddAccountCommand;
            }
        }

        /// <summary>
        /// Удалить счет из залога
        /// </summary>
        public ICommand DelAccountCommand
        {
            get
            {
                // Created once, like AddAccountCommand; DelAccountCommand_CanClick also requires a
                // selected restriction.
                if (objDelAccountCommand == null)
                {
                    objDelAccountCommand = new RDelegateCommand(DelAccountCommand_Click, DelAccountCommand_CanClick);
                }
                return objDelAccountCommand;
            }
        }
        #endregion

        /// <summary>
        /// Конструктор ViewModel резервного платежного поручения
        /// </summary>
        public RReservFundsOrderViewModel(IActivity activity)
            : base(activity)
        {
            // Turns on the base class's standard confirmation framework and asks for confirmation
            // when Ok is pressed.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
            // Set through the property so bindings on the window's availability get a change
            // notification from the start.
            Enabled = true;
        }

        #region Public property methods
        /// <summary>
        /// Выбранное ограничение
        /// </summary>
        public RObjectRestriction SelectedAccount
        {
            get
            {
                return objSelectedAccount;
            }
            set
            {
                objSelectedAccount = value;
                // Setting the selection raises the notification that bindings need in order to
                // re-query whether Delete can run.
                NotifyPropertyChanged(() => SelectedAccount);
            }
        }


        /// <summary>
        /// Вьюмодель списка ограничений
        /// </summary>
        public ObservableCollectionWithViewFactory<RObjectRestriction> AccountsViewModel
        {
            get
            {
                if (objAccountsViewModel == null)
                {
                    // The visible list starts with only the order's restrictions that are not
                    // marked Deleted, and it also loads the order through ReservFundsOrder if that
                    // has not happened yet.
                    objAccountsViewModel = new ObservableCollectionWithViewFactory<RObjectRestriction>(ReservFundsOrder.Restrictions.Where(entry => !entry.Deleted));
                    // From here on, additions and removals in the order's Restrictions collection
                    // are mirrored into the visible list by AccountList_CollectionChanged.
                    ReservFundsOrder.Restrictions.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AccountList_CollectionChanged);
                    // Only the items visible now are subscribed; restrictions that were already
                    // Deleted when the list was built get no handler, so later changes to them do
                    // not reach this list.
                    foreach (RObjectRestriction restriction in objAccountsViewModel)
                    {
                        restriction.PropertyChanged += new PropertyChangedEventHandler(AccountListItem_Changed);
                    }
                }
                return objAccountsViewModel;
            }
        }

        /// <summary>
        /// Элементы панели инструментов оглавления
        /// </summary>
        public ObservableCollection<object> AccountsSelectToolbarItems
        {
            get
            {
                if (objAccountsSelectToolbarItems == null)
                {
                    // Built once; the two menu items reuse the same command instances, so their
                    // enabled state follows the commands' CanClick methods.
                    objAccountsSelectToolbarItems = new ObservableCollection<object>
                    {
                        new RViewModelMenuItem
                        {
                            Icon = Images.Plus32X32BitmapImage,
                            Header = "Добавить",
                            ToolTip = "Добавить",
                            ItemCommand = AddAccountCommand
                        },
                        new RViewModelMenuItem
                        {
                            Icon = Images.Delete32X32BitmapImage,
                            Header = "Удалить",
                            ToolTip = "Удалить",
                            ItemCommand = DelAccountCommand
                        }
                    };
                }
                return objAccountsSelectToolbarItems;
            }
        }

        /// <summary>
        /// Доступны ли элементы управления для редактирования
        /// </summary>
        public Boolean IsEditable
        {
            get
            {
                if (bIsEditable == null)
                {
                    // True for both edit and create modes. The value is cached, so a mode change
                    // after the first read is not reflected.
                    bIsEditable = IsEditObject || IsNewObject;
                }
                return (Boolean)bIsEditable;
            }
        }

        /// <summary>
        /// Объкт "Резервное платежное поручение"
        /// </summary>
        public RReservFundsOrder ReservFundsOrder
        {
            get
            {
                // The order is built once, on first read; the private setter is the only other way
                // to replace it.
                if (objReservFundsOrder == null)
                {
                    // The direct cast throws InvalidCastException if the activity is not an
                    // RReservFundsOrderActivity.
                    RReservFundsOrderActivity currentActivity = (RReservFundsOrderActivity)Activity;
                    if (IsNewObject) // инициализация нового объекта                     
                    {
                        // A new order starts as new, under manual control, dated the operation
                        // date held by ScriptState, and owned by the current user.
                        objReservFundsOrder = new RReservFundsOrder();
                        objReservFundsOrder.New = true;
                        objReservFundsOrder.IsManualControl = true;
                        objReservFundsOrder.StartDate = ScriptState.ODDT;
                        objReservFundsOrder.CreationUser = ScriptState.User;
                        // objReservFundsOrder is already assigned at this point, so reading
                        // ReservFundsOrder returns the new object instead of building another one.
                        objReservFundsOrder.State = ReservFundsOrder.MetadataObject.ApplicationStates
                            .FindBySystemName(StateSystemName.Actual);
                        objReservFundsOrder.SourceID = ScriptState.EMID;
                        // The source type is the item with ID 0 in the same standard collection
                        // that SourceTypeList exposes.
                        objReservFundsOrder.SourceType = RStandardCollectionPull.GetStandardCollection(
                            RStandardCollectionTypes.SourceTypeStatementGARP).FindByID(0);

                        // The name is taken from the object's document-name attribute only when it
                        // holds a non-empty string; otherwise Name keeps its default.
                        IAttributeValue name = this.objReservFundsOrder[AttributeSystemName.NameDocumentDALDAVEL];
                        if (name != null)
                        {
                            String sName = name.Value as String;
                            if (!String.IsNullOrEmpty(sName))
                            {
                                objReservFundsOrder.Name = sName;
                            }
                        }
                        // A typical restriction passed in by the activity is kept only if its
                        // category is Deposit and its state is Active; any other combination
                        // clears it.
                        if (currentActivity.TypicalRestrictionID.Value != null)
                        {
                            objReservFundsOrder.TypicalRestriction = RBusinessObjectFactory
                                .Current.GetObject<RTypicalRestrict>((Decimal)currentActivity.TypicalRestrictionID.Value);
                            if (objReservFundsOrder.TypicalRestriction.LimitCategory != TypicalRestricitonCategory.Deposit ||
                                objReservFundsOrder.TypicalRestriction.State != TypicalRestrictionState.Active)
                            {
                                objReservFundsOrder.TypicalRestriction = null;
                            }
                        }
                        // If the activity gave no usable restriction, the object's own
                        // TypicalRestrictionID attribute is tried, but only when it holds a
                        // Decimal.
                        if (objReservFundsOrder.TypicalRestriction == null)
                        {
                            name = this.objReservFundsOrder["TypicalRestrictionID"];
                            if (name != null)
                            {
                                Decimal? iTypicalRestrictID = name.Value as Decimal?;
                                if (iTypicalRestrictID != null)
                                {
                                    objReservFundsOrder.TypicalRestriction = RBusinessObjectFactory
                                        .Current.GetObject<RTypicalRestrict>((Decimal)iTypicalRestrictID);
                                }
                            }
                        }
                        // This last check covers the attribute path, which checks only the Active
                        // state and not the category. For example, an Active restriction of
                        // another category read from the attribute is kept.
                        if (objReservFundsOrder.TypicalRestriction != null &&
                            objReservFundsOrder.TypicalRestriction.State != TypicalRestrictionState.Active)
                        {
                            objReservFundsOrder.TypicalRestriction = null;
                        }
                    }
                    else // инициализация редактируемого объекта
                    {
                        // An existing order is loaded from the PrimaryObjectID of the first
                        // operation document, which must be an IDraftOperationDocument.
                        objReservFundsOrder = new RReservFundsOrder(((IDraftOperationDocument)ScriptState.OperationDocuments[0])
                                                        .PrimaryObjectID);
                        // Only edit mode forces manual control. In view mode IsManualControl keeps
                        // the loaded value, but IsEditable is false there, so the commands and Ok
                        // stay disabled anyway.
                        if (IsEditObject)
                        {
                            objReservFundsOrder.IsManualControl = true;
                        }
                    }

                    // Subscribed for both new and loaded orders, so later Sum or Client changes
                    // reset the cached parameter lists.
                    objReservFundsOrder.PropertyChanged += new PropertyChangedEventHandler(ReservFundsOrder_PropertyChanged);
                }
                return objReservFundsOrder;
            }
            private set
            {
                // The handler is moved from the old order to the new one, so only the current
                // order can reset the parameter lists.
                if (objReservFundsOrder != null)
                {
                    objReservFundsOrder.PropertyChanged -= new PropertyChangedEventHandler(ReservFundsOrder_PropertyChanged);
                }
                objReservFundsOrder = value;
                if (objReservFundsOrder != null)
                {
                    objReservFundsOrder.PropertyChanged += new PropertyChangedEventHandler(ReservFundsOrder_PropertyChanged);
                }
                objReservFundsOrder = value;
                NotifyPropertyChanged(() => ReservFundsOrder);
            }
        }

        private void ReservFundsOrder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both parameter lists embed the client ID and the Sum's currency ID. Setting them to
            // null makes their next read rebuild them, and the setters raise change notifications
            // for bindings.
            if (e.PropertyName == "Sum" || e.PropertyName == "Client")
            {
                SelectOwnerTypicalOperationParameterList = null;
                AddAccountOperationParameterList = null;
            }
        }

        /// <summary>
        /// Доступность окна
        /// </summary>
        public Boolean Enabled
        {
            get
            {
                return bEnabled;
            }
            set
            {
                bEnabled = value;
                // Uses RaisePropertyChanged, while SelectedAccount and ReservFundsOrder use
                // NotifyPropertyChanged; both take a property expression.
                RaisePropertyChanged(() => Enabled);
            }
        }

        /// <summary>
        /// Словарь продукта с ключом 170 (используется для задачи добавления залогового счета)
        /// </summary>
        private RProductBase ProductDummy
        {
            get
            {
                if (objProductDummy == null)
                {
                    // Created once and shared by both parameter lists that read its attribute
                    // possible values.
                    objProductDummy = new RProductBase(true, 170);
                }
                return objProductDummy;
            }
        }

        /// <summary>
        /// Параметры выбора владельца
        /// </summary>
        public RNamedNullableValueListBase SelectOwnerTypicalOperationParameterList
        {
            get
            {
                if (objSelectOwnerTypicalOperationParameterList == null)
                {
                    // The list is rebuilt only after ReservFundsOrder_PropertyChanged or the
                    // setter has cleared it.
                    objSelectOwnerTypicalOperationParameterList = new RNamedNullableValueList();
                    RNamedNullableValue nValue = new RNamedNullableValue("AgreeStatus", "1^R");
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);

                    // Possible values are joined with commas and "^R" is appended. For example,
                    // values A and B give "A,B^R". A missing attribute gives an empty string, and
                    // an attribute with no possible values gives "^R".
                    StringBuilder strCreditAcc = new StringBuilder();
                    IAttributeValue attributeValue = ProductDummy["IsCreditAttr"];
                    if (attributeValue != null)
                    {
                        ICollection<INamedValue> collection = attributeValue.PossibleValues;
                        foreach (INamedValue namedValue in collection)
                        {
                            if (strCreditAcc.Length > 0)
                            {
                                strCreditAcc.Append(",");
                            }
                            strCreditAcc.Append(namedValue.Value);
                        }
                        strCreditAcc.Append("^R");
                    }
                    nValue = new RNamedNullableValue("AgreeTypeCategory", strCreditAcc.ToString());
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);

                    nValue = new RNamedNullableValue("SelectObject", "1");
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);

                    // The owner ID is used only for a saved client of class RClient, meaning a
                    // non-null client with an ID above zero.
                    if (ReservFundsOrder.Client != null && ReservFundsOrder.Client.ID > 0 && ReservFundsOrder.Client.TypeID == ClassTypes.RClient)
                    {
                        nValue = new RNamedNullableValue("ИдВладельца", ReservFundsOrder.Client.ID);
                    }
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);
                    nValue = new RNamedNullableValue("ПоказыватьФильтр", 1);
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);
                    // Reads Sum.Currency.ID directly, so the order's Sum and its Currency must be
                    // set before this list is read.
                    nValue = new RNamedNullableValue("ВалютаДоговора", ReservFundsOrder.Sum.Currency.ID);
                    objSelectOwnerTypicalOperationParameterList.Add(nValue);
                }
                return objSelectOwnerTypicalOperationParameterList;
            }
            private set
            {
                objSelectOwnerTypicalOperationParameterList = value;
                RaisePropertyChanged(() => SelectOwnerTypicalOperationParameterList);
            }
        }

        /// <summary>
        /// Типовая операция выбора владельца
        /// </summary>
        public ITypicalOperation SelectOwnerTypicalOperation
        {
            get
            {
                if (objSelectOwnerTypicalOperation == null)
                {
                    // Fetched once and cached. AddAccountCommand_Click also starts this operation,
                    // paired with AddAccountOperationParameterList.
                    objSelectOwnerTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SelectAccountClient); // выбор вклада или кредита
                }
                return objSelectOwnerTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры выбора типового ограничения
        /// </summary>
        public RNamedNullableValueListBase SelectTypicalRestrictionTypicalOperationParameterList
        {
            get
            {
                if (objSelectTypicalRestrictionTypicalOperationParameterList == null)
                {
                    // Built once and never reset. The filter matches the rule in the
                    // ReservFundsOrder getter: Deposit category and Active state.
                    objSelectTypicalRestrictionTypicalOperationParameterList = new RNamedNullableValueList();

                    RNamedNullableValue nValue = new RNamedNullableValue("ПоказыватьФильтр", 1);
                    objSelectTypicalRestrictionTypicalOperationParameterList.Add(nValue);
                    nValue = new RNamedNullableValue("ИдКатегорииТиповогоОграничения", (Int32)TypicalRestricitonCategory.Deposit);
                    objSelectTypicalRestrictionTypicalOperationParameterList.Add(nValue);
                    nValue = new RNamedNullableValue("ИдСостояния", (Int32)TypicalRestrictionState.Active);
                    objSelectTypicalRestrictionTypicalOperationParameterList.Add(nValue);
                }
                return objSelectTypicalRestrictionTypicalOperationParameterList;
            }
        }

        /// <summary>
        /// Типовая операция добавления типового ограничения
        /// </summary>
        public ITypicalOperation SelectTypicalRestrictionTypicalOperation
        {
            get
            {
                if (objSelectTypicalRestrictionTypicalOperation == null)
                {
                    objSelectTypicalRestrictionTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.TYPICALRESTRICT_TABLE);
                }
                return objSelectTypicalRestrictionTypicalOperation;
            }
        }

        /// <summary>
        /// Список источников документа
        /// </summary>
        public List<IStandardCollectionItem> SourceTypeList
        {
            get
            {
                if (objSourceTypeList == null)
                {
                    // Fetched once from the same standard collection used to set a new order's
                    // SourceType.
                    objSourceTypeList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SourceTypeStatementGARP);
                }
                return objSourceTypeList;
            }
        }

        /// <summary>
        /// Список валют
        /// </summary>
        public List<ICurrency> Currencies
        {
            get
            {
                if (objCurrencies == null)
                {
                    // New orders offer the currency servicing collection, while existing orders
                    // get the full currency collection, so a saved currency outside the servicing
                    // set can still be shown.
                    if (IsNewObject)
                    {
                        objCurrencies = RCurrencyCollection.CurrencyServicingCollection.ToList();
                    }
                    else
                    {
                        objCurrencies = RCurrencyCollection.CurrencyCollection.ToList();
                    }
                }
                return objCurrencies;
            }
        }

        /// <summary>
        /// Задача связи с ядром (присоединение счета)
        /// </summary>
        private IOperationEngineActivity AddAccountActivity
        {
            get
            {
                if (objAddAccountActivity == null)
                {
                    // A fresh activity is resolved through the service locator whenever the field
                    // is null; its Terminated event is wired to AddAccount, which finishes the
                    // attach flow.
                    objAddAccountActivity = Unity.Core.ServiceLocator.Instance.Resolve<IOperationEngineActivity>();

                    objAddAccountActivity.Terminated += new TerminateEventHandler(AddAccount);
                }
                return objAddAccountActivity;
            }
            set
            {
                // Detaches AddAccount from the old activity so that a finished activity cannot
                // call it again. AddAccount sets this to null, so the next Add starts with a new
                // activity.
                if (objAddAccountActivity != null)
                {
                    objAddAccountActivity.Terminated -= new TerminateEventHandler(AddAccount);
                }
                objAddAccountActivity = value;
                if (objAddAccountActivity != null)
                {
                    objAddAccountActivity.Terminated += new TerminateEventHandler(AddAccount);
                }
                RaisePropertyChanged(() => AddAccountActivity);
            }
        }

        /// <summary>
        /// Заполняет параметры типовой операции выбора счета
        /// </summary>
        public RNamedNullableValueListBase AddAccountOperationParameterList
        {
            get
            {
                if (objAddAccountOperationParameterList == null)
                {
                    // Built the same way as SelectOwnerTypicalOperationParameterList, except that
                    // it reads the "DepositBACPs" attribute and passes the client under
                    // "PersonID".
                    objAddAccountOperationParameterList = new RNamedNullableValueList();
                  
                    RNamedNullableValue nValue;
                    StringBuilder strDepoAcc = new StringBuilder();
                    nValue = new RNamedNullableValue("AgreeStatus", "1^R");
                    objAddAccountOperationParameterList.Add(nValue);
                    IAttributeValue attributeValue = ProductDummy["DepositBACPs"];
                    if (attributeValue != null)
                    {
                        ICollection<INamedValue> collection = attributeValue.PossibleValues;
                        foreach (INamedValue namedValue in collection)
                        {
                            if (strDepoAcc.Length > 0)
                            {
                                strDepoAcc.Append(",");
                            }
                            strDepoAcc.Append(namedValue.Value);

                        }
                        strDepoAcc.Append("^R");
                    }
                    nValue = new RNamedNullableValue("AgreeTypeCategory", strDepoAcc.ToString());
                    objAddAccountOperationParameterList.Add(nValue);

                    nValue = new RNamedNullableValue("SelectObject", "1");
                    objAddAccountOperationParameterList.Add(nValue);
                    // As in the owner list, the client ID is used only for a saved RClient.
                    if (ReservFundsOrder.Client != null && ReservFundsOrder.Client.ID > 0 && ReservFundsOrder.Client.TypeID == ClassTypes.RClient)
                    {
                        nValue = new RNamedNullableValue("PersonID", ReservFundsOrder.Client.ID);
                    }
                    objAddAccountOperationParameterList.Add(nValue);
                    nValue = new RNamedNullableValue("ПоказыватьФильтр", 1);
                    objAddAccountOperationParameterList.Add(nValue);
                    // Needs a non-null Sum.Currency, like the owner list.
                    nValue = new RNamedNullableValue("ВалютаДоговора", ReservFundsOrder.Sum.Currency.ID);
                    objAddAccountOperationParameterList.Add(nValue);
                }
                return objAddAccountOperationParameterList;
            }
            private set
            {
                objAddAccountOperationParameterList = value;
                RaisePropertyChanged(() => AddAccountOperationParameterList);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// При изменениях в коллекции ограничений
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccountList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // New restrictions are shown and subscribed only if they are not marked Deleted.
            // AddAccount relies on this to make a new restriction appear.
            if (e.NewItems != null)
            {
                foreach (RObjectRestriction entry in e.NewItems)
                {
                    if (!entry.Deleted)
                    {
                        AccountsViewModel.Add(entry);
                        entry.PropertyChanged += new PropertyChangedEventHandler(AccountListItem_Changed);
                    }
                }
            }
            // Removed restrictions leave the visible list and lose their handler, whatever their
            // Deleted flag is.
            if (e.OldItems != null)
            {
                foreach (RObjectRestriction entry in e.OldItems)
                {
                    AccountsViewModel.Remove(entry);
                    entry.PropertyChanged -= new PropertyChangedEventHandler(AccountListItem_Changed);
                }
            }
        }

        /// <summary>
        /// При изменении свойства "Удалка" у элемента коллекции ограничений
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccountListItem_Changed(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Deleted matter: setting it hides the item and clearing it shows the
            // item again. DelAccountCommand_Click sets the flag.
            if (e.PropertyName == "Deleted")
            {
                RObjectRestriction program = sender as RObjectRestriction;
                if (program != null)
                {
                    if (program.Deleted)
                    {
                        AccountsViewModel.Remove(program);
                    }
                    else
                    {
                        AccountsViewModel.Add(program);
                    }
                }
            }
        }

        /// <summary>
        /// Присоединение счета
        /// </summary>
        private void AddAccount(IActivity sender)
        {
            // Called when AddAccountActivity terminates. The result object must be an
            // IBankOperationResult, and its Value is converted to a Decimal ID.
            IBankOperationResult objPrimResult = (IBankOperationResult)sender.Result.ResultObject;
            Decimal nRetValue = Convert.ToDecimal(objPrimResult.Value);

            // A zero ID adds nothing but still resets the activity and re-enables the window
            // below.
            if (nRetValue != 0)
            {
                IBaseAgree objPartner = RBusinessObjectFactory.Current.GetObject<IBaseAgree>(nRetValue);
                objPartner.TypeID = ClassTypes.RDepoAgree;
                // Only the agreement's accounts whose AccountType ID is 1 are considered.
                List<IAccount> objAccs = objPartner.Accounts.Where(entry => entry.AccountType.ID == 1/*счет*/).ToList();
                // A restriction is created only when exactly one such account exists; zero or
                // several matching accounts add nothing.
                if (objAccs.Count() == 1)
                {
                    IAccount objMainAccount = objAccs[0];

                    List<RObjectRestriction> objExisitingRstr = ReservFundsOrder.Restrictions
                        .Where(entry => entry.RestrictedAccount.ID == objMainAccount.ID && !entry.Deleted).ToList();
                    // An account that already has a non-deleted restriction in this order is not
                    // added again. A deleted restriction on the same account does not block a new
                    // one.
                    if (objExisitingRstr.Count() == 0)
                    {
                        // The new restriction copies the order's dates, sum, typical restriction
                        // and client at the moment it is added; later edits to the order are not
                        // passed on by this code.
                        RObjectRestriction objNewItem = new RObjectRestriction(true);
                        objNewItem.AddAccount(objMainAccount);
                        objNewItem.EndDate = ReservFundsOrder.FinishDate;
                        objNewItem.Owner = ReservFundsOrder;
                        objNewItem.RestrictionType = (ITypicalRestriction)ReservFundsOrder.TypicalRestriction;
                        objNewItem.SourceSum = ReservFundsOrder.Sum;
                        objNewItem.BeginDate = ReservFundsOrder.StartDate;
                        objNewItem.ClientInitiator = (IClient)ReservFundsOrder.Client;
                        objNewItem.State = objNewItem.MetadataObject.ApplicationStates
                            .FindBySystemName(StateSystemName.Actual);
                        // Adding to Restrictions raises CollectionChanged, and
                        // AccountList_CollectionChanged then shows the item and subscribes to it.
                        ReservFundsOrder.Restrictions.Add(objNewItem);
                    }
                }
            }
            // Clearing the activity detaches AddAccount, and Enabled is restored on every path,
            // including a zero result.
            AddAccountActivity = null;
            Enabled = true;
        }

        private void AddAccountCommand_Click()
        {
            // The window stays disabled until the activity's Terminated event runs AddAccount.
            Enabled = false;
            // Starts the owner-selection operation with the account parameter list, which is built
            // or rebuilt here if it was cleared.
            AddAccountActivity.Start(SelectOwnerTypicalOperation, AddAccountOperationParameterList);
        }

        private void DelAccountCommand_Click()
        {
            // Removal only marks the restriction Deleted; AccountListItem_Changed then takes it
            // out of the visible list while it stays in Restrictions. Needs a non-null
            // SelectedAccount, which DelAccountCommand_CanClick checks.
            SelectedAccount.Deleted = true;
        }

        private Boolean AddAccountCommand_CanClick()
        {
            // Adding is allowed only in edit or create mode on an order under manual control.
            if (IsEditable && ReservFundsOrder.IsManualControl)
            {
                return true;
            }
            return false;
        }

        private Boolean DelAccountCommand_CanClick()
        {
            // Same rule as adding, plus a restriction must be selected.
            if (IsEditable && ReservFundsOrder.IsManualControl && SelectedAccount != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Действие по кнопки "Ок" (сохранение)
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="okCommandParam"></param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The order is saved through the provider first; after that, in create mode, its ID is
            // available to pass on.
            ReservFundsOrder.Save(provider);
            if (EditMode == ViewModelEditMode.Create)
            {
                ((RReservFundsOrderActivity)Activity).NewReservFundsID = new NumberWrapper(ReservFundsOrder.ID);
            }
        }

        /// <summary>
        /// Обработчик доступности кнопки "Сохранить"
        /// </summary>
        protected override Boolean OnCanOkCommand()
        {
            // Ok is enabled only in edit or create mode, under manual control, and when the order
            // reports that it needs saving.
            return IsEditable && ReservFundsOrder.IsManualControl && ReservFundsOrder.NeedToSave;
        }
        #endregion
    }
}
