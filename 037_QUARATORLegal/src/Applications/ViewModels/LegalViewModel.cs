/*
 * Drives the form that registers, views, edits or deletes one legal person. The constructor either
 * creates a new RLegal or loads an existing one, chosen by the LegalActivity's LegalId, and keeps
 * it in _objCurrentLegal for the whole life of the form. Each tab's properties read and write that
 * one object directly. Payment templates, signing persons and object links are edited in memory by
 * adding items flagged New or by flagging saved ones Deleted. Child operations (the OKVED
 * dictionary, group search and capital member search) report back through their *_Terminated
 * callbacks, which add to those lists. The activity's working mode sets ReadOnly, which gates most
 * commands, and _objCurrentLegal_PropertyChanged relays changes on the legal object to the view
 * properties that depend on them. Saving runs OnValidate and then _saveForm with the provider that
 * VirtOnSave receives, while DeleteLegal opens its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Identification;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Legal.Applications.Activities;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Address.Services;
using QUARATOR.Business.TypeManager.TopologyObjectAdapters;
using QUARATOR.CoreActivities;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.XamlControls.Editors;
using QUARATOR.XamlControls;

namespace QUARATOR.Legal.Applications.ViewModels
{
    /// <summary>
    /// ViewModel
    /// Юридическое лицо
    /// </summary>
    public partial class LegalViewModel : ContextMenuViewModel
    {
        #region Свойства

        #region Доступные действия

        /// <summary>
        /// Copied once from the activity in the constructor. Delete and View make the form
        /// read-only, and Insert also opens bank selection when the bank department has no
        /// children.
        /// </summary>
        private readonly ViewModelEditMode _workMode; // Режим работы формы
        /// <summary>
        /// Typical link 199. Its member collection builds the capital "Add" submenu, one entry per
        /// member.
        /// </summary>
        private readonly RTypicalLink _capitalMemberTypeLink;
        /// <summary>
        /// Member of typical link 147 found for the LegalClient and GroupObjectTypeID pair. Both
        /// searching for a group and creating a group link go through it.
        /// </summary>
        private readonly ITypicalLinkMember _groupMember;
        private readonly LegalActivity _objActivity;
        private readonly RLegal _objCurrentLegal;
        /// <summary>
        /// Template selected in the payment templates grid. It is null until a row is selected or
        /// added, and IsTemplateEditable and the delete command depend on it.
        /// </summary>
        private RRetailPaymentTemplate _objCurrentPaymentTemplate;
        /// <summary>
        /// Resolved on first use by BankSelector and cached afterwards.
        /// </summary>
        private ITypicalOperation _bankSelector;
        private ITypicalOperation _clientSelector;
        /// <summary>
        /// Date for which the signing persons are loaded. Set it only through DateEffect, so that
        /// DateEffectChanged is raised and the list is reloaded.
        /// </summary>
        private DateTime _dateEffect;
        private RLegalPostPerson _objCurrentPost;
        /// <summary>
        /// Created on the first history display and reused afterwards; only its client id is
        /// swapped on later displays.
        /// </summary>
        private RLegalSignHistoryCollection _historyColl;
        private RClient _historyClient;
        /// <summary>
        /// Whether the history popup is open. While it is true the history command cannot execute.
        /// </summary>
        private bool _viewHistoryPersonPopup;
        private ICommand _viewHistoryPersonCan;
        private RObjectLink _selectedGroupLink;
        private RObjectLink _selectedCapitalMember;
        /// <summary>
        /// Link member picked from the capital "Add" submenu. It is kept between AddLinkCapital and
        /// Client_Terminated because the callback only receives the finished activity.
        /// </summary>
        private RTypicalLinkMember _tempMember;

        /// <summary>Конструктор.</summary>
        /// <param name="activity"></param>
        public LegalViewModel(IActivity activity)
            : base(activity)
        {
            // A hard cast: any activity that is not a LegalActivity throws InvalidCastException
            // here.
            _objActivity = (LegalActivity)activity;

            // A null LegalId means a new registration; otherwise the existing record is created by
            // id and loaded.
            if (_objActivity.LegalId == null)
            {
                // The "as" cast yields null if the factory returns another type, and the null
                // check then skips all the defaults.
                _objCurrentLegal = RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.LegalClient) as RLegal;
                if (_objCurrentLegal != null)
                {
                    _objCurrentLegal.New = true;
                    _objCurrentLegal.Department = REnvironment.Current.Department; // По умолчанию 
                    _objCurrentLegal.Country = RCountry.ResidentCountry; // По умолчанию 
                    Title = "Регистрация нового Юридического лица";
                    _objCurrentLegal.ApplicationState = RLegalPersonStates.Created;
                    _objCurrentLegal.Creator = REnvironment.Current.User;
                    _objCurrentLegal.CreateDate = REnvironment.Current.OperDate;
                    // The access tag defaults to the first entry of the LegalAccessTag user
                    // collection.
                    _objCurrentLegal.AccessTag = AccessTags.First();
                }
            }
            else
            {
                // The id is passed together with the LegalClient type code. Load fills the fields
                // before the title is built, e.g. Name "Alpha" and ID 42 give "Alpha (42)".
                _objCurrentLegal = RBusinessObjectFactory.Current.CreateObject(_objActivity.LegalId.Value, (long)RObjectStandardTypes.LegalClient) as RLegal;
                if (_objCurrentLegal != null)
                {
                    _objCurrentLegal.Load();
                    Title = string.Concat(_objCurrentLegal.Name, " (", _objCurrentLegal.ID, ")");
                }
            }

            // Lets the form react to edits of the legal object; the handler is detached in
            // OnClose.
            if (_objCurrentLegal != null) _objCurrentLegal.PropertyChanged += _objCurrentLegal_PropertyChanged;

            _workMode = _objActivity.WorkingMode;

            // Goes through the property, so DateEffectChanged becomes true whenever the trimmed
            // operational date differs from DateTime.MinValue, and SignPersons is raised.
            DateEffect = OperDateTrim;
            // tp serves only to look up _groupMember. Link 199 is kept because the capital menu
            // enumerates its members on every read.
            var tp = new RTypicalLink((decimal)147);
            _capitalMemberTypeLink = new RTypicalLink((decimal)199);
            _groupMember = tp.MemberCollection.FindLinkMember((long)RObjectStandardTypes.LegalClient, (long)RObjectStandardTypes.GroupObjectTypeID, null, null);

            // The form starts with an empty error collection, whatever the base constructor or the
            // setters above may have added.
            ErrorCollection.Clear();
        }
        #endregion

        #region Вкладка Основные реквизиты

        #region Основные реквизиты

        public DateTime OperDateTrim
        {
            // Operational date from the script state passed through Trunc. It is the default begin
            // date for new signing persons and the start or end date for links.
            get { return ScriptState.OPDT.Trunc(); }
        }

        /// <summary>
        /// Получить/установить признак доступности для редактирования формы.
        /// </summary>
        public bool ReadOnly
        {
            // True only in Delete and View modes; Insert and every other mode are editable.
            get { return _workMode == ViewModelEditMode.Delete || _workMode == ViewModelEditMode.View; }
        }

        public bool CategoryEnabled
        {
            get { return !ReadOnly; }
        }

        /// <summary>
        /// Получить/установить проксю-объект для Юридического лица.
        /// </summary>
        public RLegal CurrentLegal
        {
            get { return _objCurrentLegal; }
        }

        /// <summary>
        /// Количество активных договоров
        /// </summary>
        public decimal AgreesCount
        {
            get
            {
                // A missing or unsaved legal person (ID 0) reports zero without running the query.
                if ((CurrentLegal == null) || (CurrentLegal.ID == 0)) return 0;

                // Runs GetActivAgrees on every read. Nothing is cached, so each binding refresh
                // repeats the call.
                var res = new GetActivAgrees(CurrentLegal.ID);
                res.Execute();
                return res.Result;
            }
        }

        private string JuridicalPersonActivityWayName(JuridicalPersonActivityWay bit)
        {
            string ret;
            // Looks up the display text for one enum value. TryGetValue leaves ret null when the
            // value has no entry, so the label binds to null.
            IDictionary<JuridicalPersonActivityWay, string> dic = EnumUtility.GetDictionary<JuridicalPersonActivityWay>();
            dic.TryGetValue(bit, out ret);
            return ret;
        }

        /// <summary>
        /// This and the following properties each return the label of one
        /// JuridicalPersonActivityWay value for a checkbox caption.
        /// </summary>
        public string CashServicesName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.CASH_SERVICES); }
        }
        public string ClientOrganizationName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.CLIENT_ORGANIZATION); }
        }
        public string RecipientUtilityBillsName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.RECIPIENT_UTILITY_BILLS); }
        }
        public string PurchaseOrSaleLoansName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.PURCHASE_OR_SALE_LOANS); }
        }
        public string InsuranceCompanyName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.INSURANCE_COMPANY); }
        }
        public string CalculationAgentName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.CALCULATION_AGENT); }
        }
        public string MoneyTransferSystemName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.MONEY_TRANSFER_SYSTEM); }
        }
        public string PaymentSystemMemberName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.PAYMENT_SYSTEM_MEMBER); }
        }
        public string ВankCounterpartyName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.ВANK_COUNTERPARTY); }
        }
        public string CorrespondentBankName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.CORRESPONDENT_BANK); }
        }
        public string MerchantInPaymentSystemName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.MERCHANT_IN_PAYMENT_SYSTEM); }
        }
        public string ProcessorName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.PROCESSOR); }
        }
        public string MemberName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.MEMBER); }
        }
        public string ContractorName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.CONTRACTOR); }
        }
        public string IndName
        {
            get { return this.JuridicalPersonActivityWayName(JuridicalPersonActivityWay.INDIVIDUAL_ENTREPRENEUR); }
        }

        #region Коды

        /// <summary>
        /// Получить коды ОКОПФ.
        /// </summary>
        public static List<IStandardCollectionItem> OkopfCodes
        {
            get
            {
                // Static; re-reads the classifier and sorts it by Name on every read. The two
                // lists below follow the same pattern.
                return (from o in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ClassifierOfOrganizationalForm)
                        orderby o.Name
                        select o).ToList();
            }
        }

        /// <summary>
        /// Получить коды ОКФС.
        /// </summary>
        public static List<IStandardCollectionItem> OkfsCodes
        {
            get
            {
                return (from o in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ClassifierPatternOfOwnership)
                        orderby o.Name
                        select o).ToList();
            }
        }

        /// <summary>
        /// Список Сфер экономической деятельности
        /// </summary>
        public static List<IStandardCollectionItem> FinancialEconomicActivities
        {
            get
            {
                return (from o in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ClassificationOfFinancialEconomicActivity)
                        orderby o.Name
                        select o).ToList();
            }
        }

        /// <summary>
        /// Получить/установить признак доступности для редактирования формы (для Список Сфер экономической деятельности).
        /// </summary>
        public bool FinancialEconomicActivitiesReadOnly
        {
            get
            {
                // Activity IDs 15 and 16 lock the selector even when the form is editable. Any
                // other value, or no activity, falls back to ReadOnly.
                if (CurrentLegal.FinancialEconomicActivity != null)
                    if (((int)CurrentLegal.FinancialEconomicActivity.ID) == 15
                        || ((int)CurrentLegal.FinancialEconomicActivity.ID) == 16)
                        return true;
                return ReadOnly;
            }
        }

        #endregion        
        /// <summary>
        /// Получить/установить признак отсутствия/или присутствия выбранного ОКВЭД.
        /// </summary>
        public bool NullOkved
        {
            get
            {
                // True when no OKVED code is selected; the select button and clear state bind to
                // it.
                return string.IsNullOrEmpty(CurrentLegal.OKVED);
            }
        }

        private void SelectEconomicalActivity()
        {
            // The current OKVED is sent to the dictionary operation as the GridItems parameter,
            // and the result comes back in EconomicalActivityDictionary_Terminated.
            var list = new RNamedNullableValueList();
            var val = new RNamedNullableValue("GridItems", new StringWrapper(CurrentLegal.OKVED));
            list.Add(val);
            StartChildOperation(TypicalOperationSystemName.ECONOMICAL_ACTIVITY_DICTIONARY, EconomicalActivityDictionary_Terminated, list);
        }

        private void EconomicalActivityDictionary_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.ok)
            {
                // The result value is turned into a string, and "0" means no selection and is
                // stored as an empty string. For example, a result of 0 makes NullOkved true,
                // while "62.01" is stored as is.
                string okved = ((IBankOperationResult)sender.Result.ResultObject).Value.ToString();
                CurrentLegal.OKVED = okved == "0" ? string.Empty : okved;
                RaisePropertyChanged(() => NullOkved);
            }
        }

        public ICommand SelectEconomicalActivityCommand
        {
            // A new command is built on every read, with no can-execute predicate, so it is
            // enabled whatever the mode.
            get { return new RDelegateCommand(() => SelectEconomicalActivity()); }
        }

        public static IStandardCollection AccessTags
        {
            get { return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.LegalAccessTag); }
        }

        public static IStandardCollection ActivityBasises
        {
            get { return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.OrganizationActivityBasis); }
        }

        public static ICountryCollection CountryCollection
        {
            get { return RCountryCollection.CountryCollection; }
        }

        //        ОСНОВНЫЕ РЕКВИЗИТЫ

        public IList<INamedValue> WrapperStopLists
        {
            get
            {
                // Wraps each stop list name for display. When there are none, a single placeholder
                // row is returned so the grid is never empty.
                IList<INamedValue> res = CurrentLegal.Stoplists.Select(el => new NamedValue(null, el.Name)).Cast<INamedValue>().ToList();
                if (res.Count == 0)
                    res.Add(new NamedValue(null, "Отсутствует в стоп-листах"));
                return res;
            }
        }

        #endregion
        #region Платежные реквизиты по умолчанию

        public bool IsTemplateEditable
        {
            // Template fields are editable only with a selection in an editable form.
            get { return CurrentPaymentTemplate != null && !ReadOnly; }
        }

        /// <summary>
        /// Шаблоны внешних реквизитов по умолчанию
        /// </summary>
        public IEnumerable<IRetailPaymentTemplate> PaymentTemplates
        {
            // Templates flagged Deleted are hidden but stay in CurrentLegal.PaymentTemplates;
            // DeleteElement removes only new ones outright.
            get { return CurrentLegal.PaymentTemplates.Where(p => !p.Deleted); }
        }

        public RRetailPaymentTemplate CurrentPaymentTemplate
        {
            get { return _objCurrentPaymentTemplate; }
            set
            {
                // IsTemplateEditable depends on the selection, so it is raised together with it.
                _objCurrentPaymentTemplate = value;
                RaisePropertyChanged(() => CurrentPaymentTemplate);
                RaisePropertyChanged(() => IsTemplateEditable);
            }
        }

        public ObservableCollection<object> PaymentTepmlateGridToolBarItems
        {
            get
            {
                // A new collection and new command instances are built on every read.
                var items = new ObservableCollection<object>
                    {
                        RViewModelSeparator.Empty,
                        new RViewModelMenuItem
                            {
                                Header = "Добавить",
                                Icon = Images.Plus16X16BitmapImage,
                                ToolTip = "Добавить",
                                ItemCommand = AddElementCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "Удалить",
                                Icon = Images.Delete16X16BitmapImage,
                                ToolTip = "Удалить",
                                ItemCommand = DeleteElementCommand
                            }
                    };

                return items;
            }
        }

        #region Команды

        #region Добавить

        /// <summary>Команда - AddElement.</summary>
        public ICommand AddElementCommand
        {
            get
            {
                return new RDelegateCommand(
                    AddNewElement,
                    AddElementCommandCanExecute);
            }
        }

        /// <summary>
        /// A new template belongs to the legal person and is selected for editing in the grid; it is
        /// stored with the legal person.
        /// </summary>
        private void AddNewElement()
        {
            var template = new RRetailPaymentTemplate(true);
            template.Owner = CurrentLegal;
            CurrentLegal.PaymentTemplates.Add(template);
            // Selecting the new template through the property also raises IsTemplateEditable.
            CurrentPaymentTemplate = template;
            // PaymentTemplates is a filtered query, so the grid needs this notice to re-enumerate
            // it.
            RaisePropertyChanged(() => PaymentTemplates);
        }

        private bool AddElementCommandCanExecute()
        {
            return !ReadOnly;
        }

        #endregion
        #region Удалить

        /// <summary>Команда - DeleteElement.</summary>
        public ICommand DeleteElementCommand
        {
            get
            {
                return new RDelegateCommand(
                    curItem => DeleteElement(),
                    curItem => DeleteElementCommandCanExecute());
            }
        }

        private void DeleteElement()
        {
            // A template that was never saved is removed from the owner's collection. A saved one
            // is only flagged Deleted, so it drops out of PaymentTemplates but stays with the
            // legal person.
            if (CurrentPaymentTemplate.New)
            {
                CurrentLegal.PaymentTemplates.Remove(CurrentPaymentTemplate);
            }
            else
            {
                CurrentPaymentTemplate.Deleted = true;
            }

            RaisePropertyChanged(() => PaymentTemplates);
        }

        private bool DeleteElementCommandCanExecute()
        {
            return (CurrentPaymentTemplate != null) && !ReadOnly;
        }

        /// <summary>
        /// Passes only when the account has exactly 20 characters, the recipient name is not empty,
        /// and a bank with a 9-character BIK is set. For example, a 19-character account fails
        /// whatever the other fields hold. RecipientAccount and RecipientName must be non-null.
        /// </summary>
        private bool checkTemplate(RRetailPaymentTemplate templ)
        {
            if (templ.RecipientAccount.Length == 20
                && templ.RecipientName.Length > 0
                && templ.RecipientBank != null && templ.RecipientBank.BIK.Length == 9)
                return true;
            return false;
        }

        #endregion
        #endregion
        #endregion
        #region Вкладка Капитал

        public static RCurrencyCollection CurrencyServicingCollection
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        public ICurrency CurrentCurrency
        {
            get
            {
                // Null when there is no declared fund or no currency on it.
                if (CurrentLegal.DeclaredStatutoryFund == null || CurrentLegal.DeclaredStatutoryFund.Currency == null)
                    return null;

                // Matches by ID so the combo box gets the list's own instance. A currency outside
                // the serviced list yields null.
                return CurrencyServicingCollection.FirstOrDefault(p => p.ID == CurrentLegal.DeclaredStatutoryFund.Currency.ID);
            }
            set
            {
                // The same currency is written to both the declared and the actual statutory fund,
                // so both funds must exist.
                CurrentLegal.DeclaredStatutoryFund.Currency = value;
                CurrentLegal.StatutoryFund.Currency = value;
                RaisePropertyChanged(() => CurrentCurrency);
            }
        }

        #endregion
        #region Вкладка Банковские реквизиты

        // Выбор банка (не СПОД)
        public ITypicalOperation BankSelector
        {
            // Resolved once and cached in _bankSelector.
            get { return _bankSelector ?? (_bankSelector = GetTypicalOperationByTypicalOperationSystemName(TypicalOperationSystemName.SERV_BANK)); }
        }

        public INamedNullableValueList BankSelectorParam
        {
            get
            {
                var param = new RNamedNullableValueList();
                // T70BNCD carries the current bank's ID, or null when no bank is set; BANK_TYPE is
                // always 1.
                var val = new RNamedNullableValue("T70BNCD", new NumberWrapper(CurrentLegal.Bank == null ? (decimal?)null : CurrentLegal.Bank.ID));
                param.Add(val);
                val = new RNamedNullableValue("BANK_TYPE", new NumberWrapper(1m));
                param.Add(val);
                return param;
            }
        }

        public bool BankEnabled
        {
            // Enabled for a new legal person, or in Insert mode while the bank department has no
            // child departments.
            get { return (_workMode == ViewModelEditMode.Insert && CurrentLegal.BankDepartment.Children.Count == 0) || CurrentLegal.New; }
        }

        // Выбор клиента расчетного агента
        public ITypicalOperation ClientSelector
        {
            get { return _clientSelector ?? (_clientSelector = GetTypicalOperationByTypicalOperationSystemName(TypicalOperationSystemName.SERV_GET_CLIENT)); }
        }

        public INamedNullableValueList ClientSelectorParam
        {
            get
            {
                var res = new RNamedNullableValueList();
                // READ_ONLY=1 is always sent. GL_CLID is added only when a client with a non-zero
                // ID is set.
                var readOnlyParameter = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1m));
                res.Add(readOnlyParameter);
                if (CurrentLegal.Client != null && CurrentLegal.Client.ID != 0)
                {
                    var clientParameter = new RNamedNullableValue("GL_CLID", new NumberWrapper(CurrentLegal.Client.ID));
                    res.Add(clientParameter);
                }
                return res;
            }
        }

        /// <summary>
        /// Получить/установить Филиал, в котором находится РЦ с типом расчетного агента
        /// </summary>
        public IDepartment CurrentDepartment
        {
            get
            {
                // Null when there is no bank department, no parent, or a parent ID of zero or
                // less.
                if (CurrentLegal.BankDepartment == null || CurrentLegal.BankDepartment.Parent == null || CurrentLegal.BankDepartment.Parent.ID <= 0)
                    return null;

                // Looked up among Bank-status departments only, so a parent of any other status
                // also yields null.
                return BankDepartments.FirstOrDefault(p => p.ID == CurrentLegal.BankDepartment.Parent.ID);
            }
            set
            {
                ((RDepartment)CurrentLegal.BankDepartment).ParentOwner = value;
                // The setter re-parents through a cast to RDepartment; any other IDepartment
                // implementation throws InvalidCastException.
                RaisePropertyChanged(() => CurrentDepartment);
            }
        }

        /// <summary>
        /// Получить/установить признак отсутствия/или присутствия, что юр. лицо является кредитной организацией
        /// </summary>
        public bool IsCreditOrg
        {
            get
            {
                if (CurrentLegal.BankDepartment != null)
                {
                    // Side effect of the getter: when exactly one Bank-status department exists,
                    // it is assigned as the parent on every read and CurrentDepartment is raised.
                    // With a single bank the branch is chosen automatically.
                    if (BankDepartments.Count() == 1)
                    {
                        ((RDepartment)CurrentLegal.BankDepartment).ParentOwner = BankDepartments.First();
                        RaisePropertyChanged(() => CurrentDepartment);
                    }

                    // The checkbox reflects whether the bank department itself has Bank status.
                    return CurrentLegal.BankDepartment.Status == RDepartmentStatus.Bank;
                }
                return false;
            }
            set
            {
                if (CurrentLegal.BankDepartment != null)
                {
                    if (value) //если организация является кредитной
                    {
                        // Setting true asks for confirmation only when some Bank department
                        // already exists: Yes sets Bank, No sets Branch. When none exists the
                        // status is left unchanged.
                        if (BankDepartments.Any())
                        {
                            MessageBoxServiceResult mesResult = MessageBox.Show("Будет создан новый расчетный агент - банк",
                                                                                "Предупреждение",
                                                                                MessageBoxServiceButton.YesNo,
                                                                                MessageBoxServiceImage.Warning);
                            CurrentLegal.BankDepartment.Status = mesResult == MessageBoxServiceResult.Yes ? RDepartmentStatus.Bank : RDepartmentStatus.Branch;
                        }
                    }
                    else
                    {
                        // Не кредитная организация
                        CurrentLegal.BankDepartment.Status = RDepartmentStatus.Branch;
                    }
                    // Raised even when nothing changed, so the checkbox re-reads the real status,
                    // e.g. false again after the user answers No.
                    RaisePropertyChanged(() => IsCreditOrg);
                }
            }
        }

        public IEnumerable<IDepartment> BankDepartments
        {
            get
            {
                // Filters the global department collection by Bank status; the query runs again on
                // each enumeration.
                return RDepartmentCollection.DepartmentsCollection.Where(p => p.Status == RDepartmentStatus.Bank);
            }
        }

        public bool IsCalculationAgentEnabled
        {
            // The calculation agent section can be edited only while the legal person is unsaved.
            get { return CurrentLegal.New; }
        }

        #endregion
        #region Вкладка Лица с правом подписи

        //        ЛИЦА С ПРАВОМ ПОДПИСИ

        public DateTime DateEffect
        {
            get { return _dateEffect; }
            set
            {
                // The flag tells SignPersons to reload for the new date; setting the same date
                // leaves the flag alone. Raising SignPersons makes the grid read the getter, which
                // uses up the flag.
                if (value != _dateEffect) DateEffectChanged = true;
                _dateEffect = value;
                RaisePropertyChanged(() => SignPersons);
            }
        }

        public bool DateEffectChanged { get; set; }

        public RLegalPostPersonCollection SignPersons
        {
            get
            {
                // The first read creates the collection for this legal ID and date, and loads it
                // from storage only for an existing legal person.
                if (CurrentLegal.PostPersons == null)
                {
                    CurrentLegal.PostPersons = new RLegalPostPersonCollection(CurrentLegal.ID, DateEffect);
                    if (!CurrentLegal.New) CurrentLegal.PostPersons.Load();
                }
                else
                {
                    // Later reads reload only after a date change on a saved legal person. For
                    // example, moving DateEffect one day forward reloads once on the next read,
                    // and a second read returns the same collection unchanged.
                    if (DateEffectChanged && !CurrentLegal.New)
                    {
                        CurrentLegal.PostPersons.DateEffective = DateEffect;
                        CurrentLegal.PostPersons.Load();
                    }
                }
                // Cleared on every read, including for new legal persons, so a change is used up
                // by the first read after it.
                DateEffectChanged = false;
                return CurrentLegal.PostPersons;
            }
        }

        public RLegalPostPerson CurrentSignPerson
        {
            get { return _objCurrentPost; }
            set
            {
                _objCurrentPost = value;
                RaisePropertyChanged(() => CurrentSignPerson);
                // The edit state depends on the selection, so it is refreshed with it.
                RaisePropertyChanged(() => IsSignPersonEnabled);
            }
        }

        /// <summary>
        /// Параметры фильтрации клиентов для лиц с право подписи договора.
        /// </summary>
        public INamedNullableValueList ClientPostSelectorParam
        {
            get
            {
                var res = new RNamedNullableValueList();
                var readOnlyParameter = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1m));
                res.Add(readOnlyParameter);
                // Same pattern as ClientSelectorParam, applied to the selected signing person's
                // client.
                if (CurrentSignPerson != null && CurrentSignPerson.Client != null && CurrentSignPerson.Client.ID != 0)
                {
                    var clientParameter = new RNamedNullableValue("GL_CLID", new NumberWrapper(CurrentSignPerson.Client.ID));
                    res.Add(clientParameter);
                }
                return res;
            }
        }

        public static IUserCollection SignPosts
        {
            get { return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.JuricalPostPersons); }
        }

        public static IStandardCollection SignLevels
        {
            get { return SignLevelCollectionPull.SignLevelCollection; }
        }

        /// <summary>
        /// доступность редактирования полей лица имеющего право подписи.
        /// </summary>
        public bool IsSignPersonEnabled
        {
            // Editable only with a selection, in an editable form, and while the person's STAT is
            // 0. The delete command uses the same test.
            get { return CurrentSignPerson != null && !ReadOnly && CurrentSignPerson.STAT == 0; }
        }

        public ObservableCollection<object> SignPersonsGridToolBarItems
        {
            get
            {
                var items = new ObservableCollection<object>
                    {
                        new RViewModelMenuItem
                            {
                                Header = "Добавить",
                                Icon = Images.Plus16X16BitmapImage,
                                ToolTip = "Добавить",
                                ItemCommand = AddSignPersonCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "Удалить",
                                Icon = Images.Delete16X16BitmapImage,
                                ToolTip = "Удалить",
                                ItemCommand = DeleteSignPersonCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "История",
                                Icon = Images.View16X16BitmapImage,
                                ToolTip = "История",
                                ItemCommand = ViewHistorySignPersonCommand
                            }
                    };

                return items;
            }
        }

        #region Команды

        #region Добавить

        /// <summary>Команда - AddSignPerson.</summary>
        public ICommand AddSignPersonCommand
        {
            get
            {
                return new RDelegateCommand(
                    AddNewSignPerson,
                    AddSignPersonCommandCanExecute);
            }
        }

        private void AddNewSignPerson()
        {
            // The new person starts on the trimmed operational date. PostPersons must already
            // exist, which the SignPersons getter ensures once the grid has read it.
            var item = new RLegalPostPerson(CurrentLegal)
            {
                New = true,
                DateBegin = OperDateTrim
            };

            CurrentLegal.PostPersons.Add(item);
            // The new person is selected through the property, which also refreshes
            // IsSignPersonEnabled.
            CurrentSignPerson = CurrentLegal.PostPersons.First(p => p.New);
            RaisePropertyChanged(() => SignPersons);
        }

        private bool AddSignPersonCommandCanExecute()
        {
            return !ReadOnly;
        }

        #endregion
        #region Удалить

        /// <summary>Команда -DeleteSignPersonCommand.</summary>
        public ICommand DeleteSignPersonCommand
        {
            get
            {
                return new RDelegateCommand(
                    DeleteSignPerson,
                    curItem => DeleteSignPersonCommandCanExecute());
            }
        }

        /// <summary>
        /// Удаление Лица имеющие право подписи.
        /// </summary>
        /// <param name="curItem"></param>
        private void DeleteSignPerson(object curItem)
        {
            {
                // A person who was never saved is removed. For a saved person the Deleted flag is
                // toggled: a person already flagged is restored, and otherwise flagged.
                if (CurrentSignPerson.New)
                {
                    CurrentLegal.PostPersons.Remove(CurrentSignPerson);
                }
                else
                {
                    if (CurrentSignPerson.Deleted)
                    {
                        CurrentSignPerson.Deleted = false;
                    }
                    else
                    {
                        // A person whose begin date is earlier than the operational date needs
                        // confirmation, and answering No leaves the record untouched. A person
                        // starting on or after that date is flagged at once.
                        if (OperDateTrim > CurrentSignPerson.DateBegin)
                        {
                            var result = MessageBox.Show("Дата начала действия удаляемой записи меньше текущей даты! Удалить запись о праве?",
                                                         "Предупреждение",
                                                         MessageBoxServiceButton.YesNo,
                                                         MessageBoxServiceImage.Question);
                            if (result == MessageBoxServiceResult.Yes)
                            {
                                CurrentSignPerson.Deleted = true;
                            }
                        }
                        else
                        {
                            CurrentSignPerson.Deleted = true;
                        }
                    }
                }
            }
            // Refreshes the grid whichever branch ran.
            RaisePropertyChanged(() => SignPersons);
        }

        private bool DeleteSignPersonCommandCanExecute()
        {
            return IsSignPersonEnabled;
        }

        #endregion
        #region История

        /// <summary>Команда - ViewHistorySignPerson.</summary>
        public ICommand ViewHistorySignPersonCommand
        {
            get
            {
                return new RDelegateCommand(
                    ViewHistoryPerson,
                    curItem => ViewHistoryPersonCommandCanExecute());
            }
        }

        public RLegalSignHistoryCollection HistoryColl
        {
            get
            {
                // Reloads on every read while a person with a client is selected. With no such
                // selection it returns whatever collection exists, or null.
                if (CurrentSignPerson != null && CurrentSignPerson.Client != null)
                {
                    if (_historyColl == null)
                    {
                        // Built the first time from the person's owner ID and client ID.
                        _historyColl = new RLegalSignHistoryCollection(CurrentSignPerson.Owner.ID, CurrentSignPerson.Client.ID);
                    }
                    else
                    {
                        // Later reads use HistoryClient, which ViewHistoryPerson sets before it
                        // raises HistoryColl.
                        _historyColl.ClientId = HistoryClient.ID;
                    }
                    _historyColl.Load();
                }
                return _historyColl;
            }
        }

        public RClient HistoryClient
        {
            get { return _historyClient; }
            set
            {
                _historyClient = value;
                RaisePropertyChanged(() => HistoryClient);
            }
        }

        private void ViewHistoryPerson(object curItem)
        {
            // Opens the popup, copies the selected person's client, then raises HistoryColl so the
            // binding loads that client's history.
            ViewHistoryPersonPopup = true;
            HistoryClient = CurrentSignPerson.Client;
            RaisePropertyChanged(() => HistoryColl);
        }

        private bool ViewHistoryPersonCommandCanExecute()
        {
            // Disabled while the popup is open, so history cannot be reopened until
            // ViewHistoryPersonCancel closes it.
            return CurrentSignPerson != null && CurrentSignPerson.Client != null && !ViewHistoryPersonPopup;
        }

        public bool ViewHistoryPersonPopup
        {
            get { return _viewHistoryPersonPopup; }
            set
            {
                _viewHistoryPersonPopup = value;
                RaisePropertyChanged("ViewHistoryPersonPopup");
            }
        }

        #region Команда закрытия окна просмотра порт. данных
        /// <summary>
        /// Команда закрытия просмотра порт. данных.
        /// </summary>
        public ICommand ViewHistoryPersonCancel
        {
            // Created once and cached; it only closes the popup.
            get { return _viewHistoryPersonCan ?? (_viewHistoryPersonCan = new RDelegateCommand(ViewHistoryPersonCanCommand)); }
        }

        /// <summary>
        /// Закрывает просмотр порт. данных.
        /// </summary>
        public void ViewHistoryPersonCanCommand()
        {
            ViewHistoryPersonPopup = false;
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #region Вкладка реквизиты

        #region Основные реквизиты

        public bool IsKioReadOnly
        {
            // For residents the KIO field is locked; IsInnReadOnly is its inverse, so residents
            // edit INN and non-residents edit KIO.
            get { return CurrentLegal.Resident || ReadOnly; }
        }

        public bool IsInnReadOnly
        {
            get { return !IsKioReadOnly; }
        }

        // Вкладка реквизиты, поле ИНН
        public string InnMask
        {
            get
            {
                // Mask length 12 for individual entrepreneurs and 10 otherwise. string.Format just
                // returns the literal text.
                return CurrentLegal.IsCategoryInd
                           ? string.Format("{0}", "12")
                           : string.Format("{0}", "10");
            }
        }

        public bool IndVisibility
        {
            get { return CurrentLegal.IsCategoryInd; }
        }

        // Вкладка реквизиты, поле ОГРН
        public string OgrnMask
        {
            get
            {
                // Same switch as InnMask: 15 for individual entrepreneurs, 13 otherwise.
                return CurrentLegal.IsCategoryInd
                           ? string.Format("{0}", "15")
                           : string.Format("{0}", "13");
            }
        }

        #endregion
        #region Группа
        public RObjectLinkCollection GroupCollection
        {
            get
            {
                // A new collection of the links that belong to typical link 147 is built on every
                // read. Links flagged Deleted are not filtered out.
                return new RObjectLinkCollection(CurrentLegal.ObjectLinkCollection.Where((o => o.TypicalLink.ID == 147)));
            }
        }

        public RObjectLink SelectedGroupLink
        {
            get { return _selectedGroupLink; }
            set
            {
                _selectedGroupLink = value;
                RaisePropertyChanged(() => SelectedGroupLink);
            }
        }

        public ObservableCollection<object> GroupCollectionGridToolBarItems
        {
            get
            {
                var items = new ObservableCollection<object>
                    {
                        new RViewModelMenuItem
                            {
                                Header = "Добавить",
                                Icon = Images.Plus16X16BitmapImage,
                                ToolTip = "Добавить в новую группу",
                                ItemCommand = AddLinkCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "Закрыть",
                                Icon = Images.Block16X16BitmapImage,
                                ToolTip = "Закрыть участие в группе",
                                ItemCommand = CloseLinkCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "Открыть",
                                Icon = Images.Ok16X16BitmapImage,
                                ToolTip = "Открыть участие в группе",
                                ItemCommand = OpenLinkCommand
                            },
                        new RViewModelMenuItem
                            {
                                Header = "Удалить",
                                Icon = Images.Delete16X16BitmapImage,
                                ToolTip = "Удалить из группы",
                                ItemCommand = DeleteLinkCommand
                            }
                    };

                return items;
            }
        }
        #region Команды
        #region Открыть

        /// <summary>Команда - OpenLink.</summary>
        public ICommand OpenLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    OpenLink,
                    curItem => OpenLinkCommandCanExecute());
            }
        }

        /// <summary>
        /// Активация связи
        /// </summary>
        /// <param name="curItem"></param>
        private void OpenLink(object curItem)
        {
            // The selected link is reopened unless another active link already joins the same
            // member under the same link member. In that case the user is warned and that link is
            // selected instead.
            RObjectLink link = _selectedGroupLink;
            var findedLink = CurrentLegal.ObjectLinkCollection.FindActiveLink(link.TypicalLinkMember.ID, link.Member);
            if (findedLink != null)
            {
                MessageBox.Show("Объект есть в группе!", "Предупреждение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Exclamation);
                SelectedGroupLink = (RObjectLink)findedLink;
                return;
            }
            // Reactivation also clears the end date that CloseLink set.
            link.ApplicationState = RTypicalLinkMemberState.Active;
            link.EndDate = null;
            SelectedGroupLink = link;
        }

        private bool OpenLinkCommandCanExecute()
        {
            // Only a link that is not deleted and is currently NotActive can be opened.
            return !ReadOnly && (_selectedGroupLink != null) && !(_selectedGroupLink.Deleted) && _selectedGroupLink.ApplicationState == RTypicalLinkMemberState.NotActive;
        }

        #endregion
        #region Добавить

        /// <summary>Команда - AddLink.</summary>
        public ICommand AddLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    AddLink,
                    o => AddLinkCommandCanExecute());
            }
        }

        private void AddLink(object o)
        {
            var list = new RNamedNullableValueList();
            // The group member supplies the search operation ID and may fill the parameter list.
            // When no ID is returned, nothing happens.
            var operID = _groupMember.GetMemberFindOperationID(CurrentLegal.TypeID, list);

            if (operID.HasValue)
            {
                // Заполняем параметры
                list.Add("MemberID", CurrentLegal.ID);
                list.Add("MemberType", (decimal)CurrentLegal.TypeID);

                StartChildOperation(operID.Value, FindGroup_Terminated, list);
            }
        }

        private void FindGroup_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.ok)
            {
                try
                {
                    // The chosen group ID arrives as the result value, and zero or less means
                    // nothing was chosen. Conversion and lookup failures are caught and added to
                    // ErrorCollection as a TEXT error.
                    var ID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (ID > 0)
                    {
                        IObject link = RBusinessObjectFactory.Current.GetObject(ID, RObjectStandardTypes.GroupObjectTypeID);
                        IObjectLink finded = CurrentLegal.ObjectLinkCollection.FindActiveLink(_groupMember.ID, link);
                        // An active link to the same group is not duplicated; the existing one is
                        // selected instead.
                        if (finded != null)
                        {
                            MessageBox.Show("Объект уже есть в группе!", "Предупреждение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Exclamation);
                            SelectedGroupLink = (RObjectLink)finded;
                        }
                        else
                        {
                            // The new link starts on the operational date with no end date and
                            // records the script state's user.
                            IObjectLink liObjectLink = _groupMember.GetLink(CurrentLegal, link, OperDateTrim, null, _objActivity.ScriptState.User, string.Empty);

                            CurrentLegal.ObjectLinkCollection.Add(liObjectLink);
                            RaisePropertyChanged(() => GroupCollection);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var err = new RError("TEXT", ex.Message);
                    ErrorCollection.Add(err);
                }
            }

        }

        private bool AddLinkCommandCanExecute()
        {
            return !ReadOnly;
        }
        #endregion
        #region Удалить

        /// <summary>Команда - DeleteLink.</summary>
        public ICommand DeleteLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    DeleteLink,
                    curItem => DeleteLinkCommandCanExecute());
            }
        }

        /// <summary>
        /// Удаление связи
        /// </summary>
        /// <param name="curItem"></param>
        private void DeleteLink(object curItem)
        {
            RObjectLink link = _selectedGroupLink;
            // A link that was never saved is removed. A saved one is flagged Deleted and stays
            // visible in GroupCollection; there is no undelete here, unlike DeleteLinkCapital.
            if (link.New)
            {
                CurrentLegal.ObjectLinkCollection.Remove(link);
            }
            else
            {
                link.Deleted = true;
            }
            RaisePropertyChanged(() => GroupCollection);
        }

        private bool DeleteLinkCommandCanExecute()
        {
            return !ReadOnly && _selectedGroupLink != null;
        }
        #endregion
        #region Закрыть

        /// <summary>Команда - CloseLink.</summary>
        public ICommand CloseLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    CloseLink,
                    curItem => CloseLinkCommandCanExecute());
            }
        }

        /// <summary>
        /// Закрытие связи
        /// </summary>
        /// <param name="curItem"></param>
        private void CloseLink(object curItem)
        {
            RObjectLink link = _selectedGroupLink;
            // Closing marks the link NotActive and ends it on the operational date; OpenLink
            // reverses both.
            link.ApplicationState = RTypicalLinkMemberState.NotActive;
            link.EndDate = OperDateTrim;
            SelectedGroupLink = link;
        }

        private bool CloseLinkCommandCanExecute()
        {
            // Only a link that is not deleted and not already closed can be closed.
            return !ReadOnly && _selectedGroupLink != null && !_selectedGroupLink.Deleted && !(_selectedGroupLink.ApplicationState == RTypicalLinkMemberState.NotActive);
        }
        #endregion
        #endregion
        #endregion
        #region Капитал

        /// <summary>
        /// Role IDs compared against OwnerTypicalRole.ID. CapitalMemberCollection filters on 320
        /// and CapitalOwnerCollection on 321.
        /// </summary>
        private decimal CapitalOwnerRole => 320;

        private decimal CapitalMemberRole => 321;

        public RObjectLinkCollection CapitalMemberCollection
        {
            get
            {
                // A new collection of link 199 entries whose owner role is 320 is built on every
                // read.
                return new RObjectLinkCollection(CurrentLegal.ObjectLinkCollection.Where(o => o.TypicalLink.ID == 199 && o.OwnerTypicalRole.ID == CapitalOwnerRole));
            }
        }

        public RObjectLink SelectedCapitalMember
        {
            get { return _selectedCapitalMember; }
            set
            {
                _selectedCapitalMember = value;
                RaisePropertyChanged(() => SelectedCapitalMember);
            }
        }

        public ObservableCollection<object> CapitalMemberCollectionGridToolBarItems
        {
            get
            {
                var items = new ObservableCollection<object>();
                var itemsadd = new ObservableCollection<IViewModelMenuItem>();
                // One submenu entry per member of link 199. The header is the member type for this
                // legal's TypeID, and the member itself goes to AddLinkCapital as the command
                // parameter.
                foreach (RTypicalLinkMember item in _capitalMemberTypeLink.MemberCollection)
                {
                    itemsadd.Add(new RViewModelMenuItem
                                     {
                                         Header = item.GetMemberType(CurrentLegal.TypeID).Name,
                                         ItemCommand = AddLinkCapitalCommand,
                                         ItemCommandParameter = item
                                     });
                }
                // ItemCommand is null, so the button only opens its child entries.
                var miItem = new RAdvansedMenuItemViewModel { ItemTemplateName = "ButtonWithMenuItems", Header = "Добавить", Icon = Images.Plus16X16BitmapImage, ToolTip = "Добавить", ItemCommand = null };
                miItem.ChildrenItems.AddRange(itemsadd);
                items.Add(miItem);


                items.Add(new RViewModelMenuItem
                                {
                                    Header = "Удалить",
                                    Icon = Images.Delete16X16BitmapImage,
                                    ToolTip = "Удалить из группы",
                                    ItemCommand = DeleteLinkCapitalCommand
                                });

                return items;
            }
        }
        #region Команды

        #region Добавить

        /// <summary>Команда - AddLink.</summary>
        public ICommand AddLinkCapitalCommand
        {
            get
            {
                return new RDelegateCommand(
                    AddLinkCapital,
                    o => AddLinkCapitalCommandCanExecute());
            }
        }

        private void AddLinkCapital(object o)
        {
            // The command parameter must be an RTypicalLinkMember; it is stored for
            // Client_Terminated.
            _tempMember = (RTypicalLinkMember)o;
            var list = new RNamedNullableValueList();
            var operID = _tempMember.GetMemberFindOperationID(CurrentLegal.TypeID, list);

            if (operID.HasValue)
            {
                // Unlike AddLink, no MemberID or MemberType parameters are added before the search
                // starts.
                StartChildOperation(operID.Value, Client_Terminated, list);
            }
        }

        private void Client_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.ok)
            {
                try
                {
                    var id = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (id > 0)
                    {
                        // The object is loaded with the type that the chosen member gives for this
                        // legal's TypeID.
                        IObject clientLink = RBusinessObjectFactory.Current.GetObject(id, (long)_tempMember.GetMemberType(CurrentLegal.TypeID).ID);

                        // The duplicate check is limited to role 321, so the same object under
                        // another role does not count as a duplicate.
                        var finded = CurrentLegal.ObjectLinkCollection.FindActiveLink(_tempMember.ID, clientLink, CapitalMemberRole);
                        if (finded != null)
                        {
                            MessageBox.Show("Объект уже есть в группе акционеров!", "Предупреждение", MessageBoxServiceButton.Ok, MessageBoxServiceImage.Exclamation);
                            SelectedCapitalMember = (RObjectLink)finded;
                        }
                        else
                        {
                            IObjectLink liObjectLink = _tempMember.GetLink(CurrentLegal, clientLink, OperDateTrim, null, _objActivity.ScriptState.User, string.Empty);

                            CurrentLegal.ObjectLinkCollection.Add(liObjectLink);
                            RaisePropertyChanged(() => CapitalMemberCollection);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var err = new RError("TEXT", ex.Message);
                    ErrorCollection.Add(err);
                }
            }

        }

        private bool AddLinkCapitalCommandCanExecute()
        {
            return !ReadOnly;
        }
        #endregion
        #region Удалить

        /// <summary>Команда - DeleteLink.</summary>
        public ICommand DeleteLinkCapitalCommand
        {
            get
            {
                return new RDelegateCommand(
                    DeleteLinkCapital,
                    curItem => DeleteLinkCapitalCommandCanExecute());
            }
        }

        private void DeleteLinkCapital(object curItem)
        {
            RObjectLink link = _selectedCapitalMember;
            if (link.New)
            {
                CurrentLegal.ObjectLinkCollection.Remove(link);
            }
            else
            {
                // The Deleted flag is toggled, so deleting a saved member a second time restores
                // it.
                link.Deleted = !(link.Deleted);
            }
            RaisePropertyChanged(() => CapitalMemberCollection);
        }

        private bool DeleteLinkCapitalCommandCanExecute()
        {
            return !ReadOnly && (_selectedCapitalMember != null);
        }
        #endregion
        #endregion

        /// <summary>
        /// Counterpart of CapitalMemberCollection: link 199 entries whose owner role is 321.
        /// </summary>
        public RObjectLinkCollection CapitalOwnerCollection
        {
            get
            {
                return new RObjectLinkCollection(CurrentLegal.ObjectLinkCollection.Where(o => o.TypicalLink.ID == 199 && o.OwnerTypicalRole.ID == CapitalMemberRole));
            }
        }

        #endregion
        #endregion
        #region Команды в режиме удалить

        protected IMessageBoxService MessageBox
        {
            // Resolved from the service locator on first use and cached in _messageBox.
            get { return _messageBox ?? (_messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>()); }
        }

        /// <summary>Команда - TransliterateName.</summary>
        public ICommand TransliterateNameCommand
        {
            get
            {
                // No can-execute predicate, so the command is available in every mode.
                return new RDelegateCommand(
                    TransliterateName);
            }
        }

        public ICommand DeleteLegalCommand
        {
            get
            {
                return new RDelegateCommand(
                    DeleteLegal,
                    CanDeleteLegal);
            }
        }

        private void DeleteLegal()
        {
            // The deletion uses its own provider from the pool, locked for the duration, in a
            // transaction. On success it commits and terminates the activity; on failure it rolls
            // back, shows the errors and leaves the form open.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);

                    try
                    {
                        _objCurrentLegal.Delete(provider);

                        provider.Commit();

                        _objActivity.Terminate();
                    }
                    catch (Exception exc)
                    {
                        provider.Rollback();
                        ShowErrors(exc);
                    }
                }
            }
        }

        private bool CanDeleteLegal()
        {
            // Available only when the form was opened in Delete mode, which also shows the delete
            // button.
            return _workMode == ViewModelEditMode.Delete;
        }

        public bool ButtonDeleteVisible
        {
            get { return _workMode == ViewModelEditMode.Delete; }
        }
        private IMessageBoxService _messageBox;
        protected override void OnClose()
        {
            // Detaches the handler attached in the constructor before the base class closes.
            _objCurrentLegal.PropertyChanged -= _objCurrentLegal_PropertyChanged;
            base.OnClose();
        }
        #endregion
        #endregion
        #endregion

        protected override void OnValidate(object param)
        {
            // Errors are cleared first so each validation starts fresh, then the base checks run.
            ClearErrors();

            base.OnValidate();

            // Only one error is added, however many templates fail checkTemplate. Every item must
            // be an RRetailPaymentTemplate or the Cast throws.
            if (PaymentTemplates.Cast<RRetailPaymentTemplate>().Any(temp => !temp.Deleted && !checkTemplate(temp)))
            {
                AddError("PaymentTemplates", "Некорректные реквизиты для внешних платежей!");
            }

            // Reading SignPersons here may reload the list if DateEffect changed. The first
            // non-deleted person with errors has them shown and adds one form error, and the loop
            // stops there.
            foreach (var person in SignPersons)
            {
                if (!person.Deleted)
                {
                    IErrorCollection errors = person.Validate();

                    if (errors.Count > 0)
                    {
                        ShowErrors(errors);
                        AddError("SignPersons", "Некорректные данные по лицам с правом подписи!");
                        break;
                    }
                }
            }
        }

        private void _saveForm(IRSaveProvider provider)
        {
            // A new legal person without cash services gets application state 1 before saving; all
            // others keep their state.
            if (CurrentLegal.New && !CurrentLegal.IsCashServices)
            {
                CurrentLegal.State = CurrentLegal.MetadataObject.ApplicationStates.FindByApplicationStateID(1);
            }

            CurrentLegal.Save(provider);
            // The ID, assigned by Save for a new record, is handed back to the calling activity.
            _objActivity.OutLegalOrganizationID = new NumberWrapper(_objCurrentLegal.ID);
        }

        /// <summary>
        /// Сохранить изменения.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // In read-only modes validation and saving are skipped, but the base save still runs.
            // Validation runs before _saveForm in the same call.
            if (!ReadOnly)
            {
                OnValidate();
                _saveForm(provider);
            }

            base.VirtOnSave(provider, commandParam);
        }

        protected override bool OnCanOkCommand(object param)
        {
            // OK is offered only in editable modes.
            return !ReadOnly;
        }

        private void _objCurrentLegal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The case labels must match the property names RLegal raises; an unmatched name is
            // ignored.
            switch (e.PropertyName)
            {
                case "Client":
                    RaisePropertyChanged(() => ClientSelectorParam);
                    break;
                case "Bank":
                    RaisePropertyChanged(() => BankSelectorParam);
                    break;
                case "IsCategoryInd":
                    // The individual entrepreneur flag changes both selector parameter lists, both
                    // masks and the visibility of the entrepreneur fields.
                    RaisePropertyChanged(() => BankSelectorParam);
                    RaisePropertyChanged(() => ClientSelectorParam);
                    RaisePropertyChanged(() => InnMask);
                    RaisePropertyChanged(() => OgrnMask);
                    RaisePropertyChanged(() => IndVisibility);
                    break;
                case "INN":
                    RaisePropertyChanged(() => IsKioReadOnly);
                    RaisePropertyChanged(() => IsInnReadOnly);
                    break;
                case "CodeOfForeignOrganization":
                    RaisePropertyChanged(() => IsKioReadOnly);
                    RaisePropertyChanged(() => IsInnReadOnly);
                    break;
                case "DeclaredStatutoryFund":
                    // A missing fund, a missing currency or currency ID 0 marks CurrentCurrency as
                    // required; otherwise its error is cleared.
                    if (CurrentLegal.DeclaredStatutoryFund == null || CurrentLegal.DeclaredStatutoryFund.Currency == null ||
                        CurrentLegal.DeclaredStatutoryFund.Currency.ID == 0)
                    {
                        ControlNullComboBox("CurrentCurrency", true);
                    }
                    else
                    {
                        ControlNullComboBox("CurrentCurrency", false);
                    }
                    break;
            }
        }

        /// <summary>Команда - Transliterate name in to english.</summary>
        private void TransliterateName()
        {
            // The Russian name goes through the transliteration service, and the result overwrites
            // InternationalName.
            var service = new RGetTransliteratedTextAdapter { TextRus = CurrentLegal.Name };
            service.Execute();
            CurrentLegal.InternationalName = service.TextEng;
        }

        protected override void OnInitialize()
        {
            // Set before base initialization.
            UseStandardUserConfirmFramework = true;

            try
            {
                base.OnInitialize();
            }
            catch (RGeneralException exc)
            {
                // On failure the errors are shown, copied into the script state and the activity
                // is terminated, so the form does not open.
                ShowErrors(exc.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void OnOkCommand()
        {
            // Установка существенных ошибок для операции
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));
        }

        protected override void OnCloseCommand()
        {
            // Clearing first leaves USER_CANCEL as the only error before the base close runs.
            ScriptState.ErrorCollection.Clear();
            ScriptState.ErrorCollection.Add(new RError("USER_CANCEL"));

            base.OnCloseCommand();
        }

        protected void ControlNullComboBox(string PropName, bool isnull)
        {
            // Adds or removes the required-field error under the given property name, then raises
            // that property so the bound control shows the change.
            if (isnull)
            {
                AddError(PropName, "Заполнение обязательно!");
            }
            else
            {
                RemoveError(PropName);
            }
            RaisePropertyChanged(PropName);
        }
    }
}
