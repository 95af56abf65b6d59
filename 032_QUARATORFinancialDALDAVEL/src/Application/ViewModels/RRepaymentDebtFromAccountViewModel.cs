/*
 * Drives the form for repaying debts from an account. The constructor reads the activity's
 * multi-select flag and its allowed source-account kinds, and stores the base type of the first
 * operation document in dctp. Initial then sorts the selected documents into a mode (TestAgree
 * sets rejim) and fills the source-account list, the repayment-type list and the header labels.
 * The WPF view binds to the properties, and their setters announce the read-only properties that
 * depend on them. The search command starts a separate bank operation whose callback fills
 * AccountId and acnc. On OK, CreateParamsForOperation writes HP_DEBTS, the per-document source
 * data and the secondary objects in one save-provider transaction, and the base command runs only
 * after a commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Money;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.TypeManager;
using QUARATOR.Financial.DALDAVEL.Application.Activities;
using System.Collections;
using QUARATOR.Business.Client;
using System.Windows;
using QUARATOR.Financial.DALDAVEL.Views;
using System.Diagnostics;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Legal;
using QUARATOR.Metadata.EntityFramework;

namespace QUARATOR.Financial.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Модель представления для работы с операциями досрочного погашения задолженности / задолженности по кредитной линии / задолженности по договору с клиентом со счета клиента
    /// 
    /// Редактируемая модель представления с поддержкой этапов
    /// </summary>
    public class RRepaymentDebtFromAccountViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        #region Fields

        /// <summary>
        /// Set by TestAgree only in modes 1 and 3, from the first product. isCredit comes from
        /// IsCredit, and isCreditLine from the credit part only when isCredit is true.
        /// InitListSettingUpRepayments adds sub-agreement repayment types only when both are true.
        /// </summary>
        private Nullable<bool> isCredit = false;
        private Nullable<bool> isCreditLine = false;

        /// <summary>
        /// Allowed source-account kind numbers, checked by TestListSourAcc against 1 to 9. The
        /// getter of AvailableAccounts creates the list on first read. An empty list means every
        /// kind is allowed.
        /// </summary>
        private List<Int32> _availableAccounts;

        /// <summary>
        /// Agreements and their distinct bank products, collected by TestAgree from the operation
        /// documents. Later steps read listAgree.First() in modes 1 to 3, so they depend on
        /// TestAgree having added at least one agreement in those modes.
        /// </summary>
        private List<RCreditAgreeBase> listAgree = new List<RCreditAgreeBase>();
        private List<RProductBase> listProduct = new List<RProductBase>();
        /// <summary>
        /// Copied from the activity's CanMultiSelect parameter, and false when the parameter or its
        /// value is null. It sets the list box selection mode. It also changes how repayment types
        /// are listed and how they are encoded into HP_DEBTS.
        /// </summary>
        private readonly bool canMultiSelect;
        /// <summary>
        /// Primary-object base type id of the first operation document. Only the values 101, 109
        /// and 8 select branches in this class. It stays 0 when there are no documents.
        /// </summary>
        private Int64 dctp;
        /// <summary>
        /// Mode returned by TestAgree: 0 means no usable agreements, 1 means agreements of one
        /// product without an individual repayment order, 2 means agreements that cannot share one
        /// ordered list, and 3 means a single agreement document. It stays 0 unless dctp is 101 or
        /// 109.
        /// </summary>
        private Int32 rejim;
        /// <summary>
        /// Id of the registered account chosen in OtherACNC mode. It is set by the search callback
        /// or by the AccountId check, and cleared whenever SourceAccount changes. It is written as
        /// the secondary object id, with 0 used when it is null.
        /// </summary>
        private Decimal? acnc = default(Decimal?);

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса RRepaymentDebtFromAccountViewModel с заданными параметрами
        /// </summary>
        /// <param name="activity">Деятельность, для которой инициализируется модель</param>
        public RRepaymentDebtFromAccountViewModel(IActivity activity) : base(activity)
        {
            // The cast throws InvalidCastException if the view model is created for any other
            // activity type.
            RRepaymentDebtFromAccountActivity act = (RRepaymentDebtFromAccountActivity)activity;
            if (act.CanMultiSelect != null)
                canMultiSelect = act.CanMultiSelect.Value ?? false;
            else
                canMultiSelect = false;

            // A value that contains '*' is skipped, which leaves AvailableAccounts empty and so
            // allows every source-account kind.
            if (act.SourceAccounts != null && !String.IsNullOrEmpty(act.SourceAccounts.Value))
                if(!act.SourceAccounts.Value.Contains("*"))
                    InitAvailableAccounts(act.SourceAccounts.Value);

            // dctp must be set before Initial runs, because TestAgree, both lists and ListCurrency
            // branch on it.
            if (this.ScriptState.OperDocCount > 0)
                this.dctp = this.ScriptState.OperationDocuments.First().PrimaryObjectBaseTypeID;
            else
            {
                // USER_CANCEL is removed before terminating, as in the confirmed-stop branches of
                // InitListSettingUpRepayments. Initial still runs afterwards, with dctp left at 0.
                if (this.ErrorCollection.Contains(RError.USER_CANCEL))
                    this.ErrorCollection.Remove(RError.USER_CANCEL);
                this.Activity.Terminate();
            }
            this.Initial();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Получает список идентификаторов видов счетов, с которых возможно произвести погашение задолженности
        /// </summary>
        public List<int> AvailableAccounts
        {
            get
            {
                // Created lazily, so the getter never returns null. InitAvailableAccounts and
                // TestListSourAcc both go through this property.
                if(this._availableAccounts == null)
                    this._availableAccounts = new List<int>();

                return this._availableAccounts;
            }
        }

        /// <summary>
        /// Возвращает режим множественного выбора задолженностей
        /// </summary>
        public System.Windows.Controls.SelectionMode SelModeTypeLoanListBox
        {
            get 
            {
                // Multiple lets the user pick any set of repayment types. Single allows one pick,
                // and CreateParamsForOperation then encodes a prefix of the ordered list instead
                // of the picked set.
                if (!this.canMultiSelect)
                    return System.Windows.Controls.SelectionMode.Single;
                else
                    return System.Windows.Controls.SelectionMode.Multiple;
            }
        }

        /// <summary>
        /// Возвращает типовую операцию вызова формы ввода документа N67
        /// </summary>
        public ITypicalOperation ReportN67
        {
            get
            {
                // Looked up once by system name and cached for every later OnSearchAccount call.
                if (this._reportN67 == null)
                    this._reportN67 = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(TypicalOperationSystemName.RBMReport_N67);
                return this._reportN67;
            }
        }

        /// <summary>
        /// Backing fields for the bindable properties below. _listCurrency, _listSourceAccount and
        /// _listSettingUpRepayment are created lazily by their getters.
        /// </summary>
        private ITypicalOperation _reportN67;
        private String _accountId;
        private System.Collections.IList _selSetRep;
        private Decimal _currencyId;
        private Decimal? _sumLimit;
        private String _agreementsName;
        private String _titleCurrencysName;
        private String _currencysName;
        private String _titleClientsName;
        private String _clientsName;
        private RObjectCollection<ICurrency> _listCurrency;
        private Dictionary<String, String> _listSourceAccount;
        private Dictionary<Decimal, String> _listSettingUpRepayment;

        /// <summary>
        /// Получает или задает вид счета, с которого будет осуществляться операция погашения
        /// </summary>
        public String SourceAccount
        {
            get
            {
                return this._sourceAccount;
            }
            set
            {
                // Changing the kind makes the typed account number and the resolved account id
                // meaningless, so both are cleared here. Every property whose value is computed
                // from SourceAccount is announced again to the view.
                this._sourceAccount = value;
                this.NotifyPropertyChanged(() => this.SourceAccount);
                this.NotifyPropertyChanged(() => this.NameAccountId);
                this.AccountId = String.Empty;
                this.acnc = default(Decimal?);
                this.NotifyPropertyChanged(() => this.VisibilityNameAccountId);
                this.NotifyPropertyChanged(() => this.VisibilityAccountId);
                this.NotifyPropertyChanged(() => this.VisibilityButtonSearchAccount);
                this.NotifyPropertyChanged(() => this.IsEnabledCurrency);
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, because the getters of NameAccountId and
        /// IsEnabledCurrency call Contains on it without a null check.
        /// </summary>
        private String _sourceAccount = String.Empty;

        /// <summary>
        /// Получает описание действия с заполняемым полем вида счета
        /// </summary>
        public String NameAccountId
        {
            get 
            {
                // Uses Contains on the key string rather than equality, so any key that includes
                // the ClAgrAcc name selects the second text.
                if (!this.SourceAccount.Contains(SourceAccounts.ClAgrAcc.ToString()))
                    return "Введите номер счета:";
                else
                    return "Выбор номера другого договора будет на следующем этапе...";
            }
        }

        /// <summary>
        /// Получает или задает номер вида счета, с которого будет осуществляться погашение
        /// </summary>
        [RValidateProperty]
        public String AccountId
        {
            get
            {
                // Null is turned into an empty string, so validation and the saved Account or Accn
                // field never receive null.
                if (this._accountId == null)
                    this._accountId = String.Empty;
                    
                return this._accountId;
            }
            set
            {
                this._accountId = value;
                this.NotifyPropertyChanged(() => this.AccountId);
            }
        }

        /// <summary>
        /// Получает или задает выбранный набор типов погашаемых задолженностей
        /// </summary>
        public System.Collections.IList SelSetRep
        {
            get
            {
                return this._selSetRep;
            }
            set
            {
                // The list box hands its selected items in here. Each item is cast to Decimal, so
                // items must be boxed Decimal keys or the cast throws. The existing list is
                // cleared and refilled in place. A null value leaves the previous selection
                // unchanged.
                this._selSetRep = value;
                if (this._selSetRep != null)
                {
                    this.SelectedSettingUpRepayments.Clear();
                    foreach (var item in value)
                    {
                        this.SelectedSettingUpRepayments.Add((Decimal)item);
                    }
                }
                // Both properties are announced even when nothing was copied, so the view and
                // validation refresh on every assignment.
                this.NotifyPropertyChanged(() => this.SelectedSettingUpRepayments);
                this.NotifyPropertyChanged(() => this.SelSetRep);
            }
        }

        /// <summary>
        /// Получает или задает выбранный набор типов погашаемых задолженностей
        /// </summary>
        [RValidateProperty]
        public List<decimal> SelectedSettingUpRepayments
        {
            get
            {
                return this._selectedSettingUpRepayments;
            }
            set
            {
                this._selectedSettingUpRepayments = value;
                this.NotifyPropertyChanged(() => this.SelectedSettingUpRepayments);
            }
        }
        /// <summary>
        /// Chosen repayment type ids. CreateParamsForOperation builds HP_DEBTS from them, and
        /// VirtCheckValue requires at least one whenever any type is offered.
        /// </summary>
        private List<Decimal> _selectedSettingUpRepayments = new List<decimal>();

        /// <summary>
        /// Получает или задает идентификатор выбранной валюты
        /// </summary>
        [RValidateProperty]
        public Decimal CurrencyId
        {
            get
            {
                return this._currencyId;
            }
            set
            {
                // -1 is a valid value: it selects the ID -1 entry that ListCurrency appends. For
                // agreements that entry means each agreement's own currency. 0 and values below -1
                // fail validation.
                this._currencyId = value;
                this.NotifyPropertyChanged(() => this.CurrencyId);
            }
        }

        /// <summary>
        /// Получает или задает ограничение суммы погашения задолженности
        /// </summary>
        public Decimal? SumLimit
        {
            get
            {
                return this._sumLimit;
            }
            set
            {
                // Only a positive limit restricts the repayment. CreateParamsForOperation ignores
                // a null or non-positive value and leaves the amount of the RSum unset.
                this._sumLimit = value;
                this.NotifyPropertyChanged(() => this.SumLimit);
            }
        }

        /// <summary>
        /// Получает или задает наименование договоров
        /// </summary>
        public String AgreementsName
        {
            get
            {
                return this._agreementsName;
            }
            set
            {
                this._agreementsName = value;
                this.NotifyPropertyChanged(() => this.AgreementsName);
            }
        }

        /// <summary>
        /// Получает или задает заголовок наименования валюты договоров
        /// </summary>
        public String TitleCurrencysName
        {
            get
            {
                return this._titleCurrencysName;
            }
            set
            {
                this._titleCurrencysName = value;
                this.NotifyPropertyChanged(() => this.TitleCurrencysName);
            }
        }

        /// <summary>
        /// Получает или задает наименование валюты договоров
        /// </summary>
        public String CurrencysName
        {
            get
            {
                return this._currencysName;
            }
            set
            {
                this._currencysName = value;
                this.NotifyPropertyChanged(() => this.CurrencysName);
            }
        }

        /// <summary>
        /// Получает или задает заголовок наименования клиента
        /// </summary>
        public String TitleClientsName
        {
            get
            {
                return this._titleClientsName;
            }
            set
            {
                this._titleClientsName = value;
                this.NotifyPropertyChanged(() => this.TitleClientsName);
            }
        }

        /// <summary>
        /// Получает или задает наименование клиента
        /// </summary>
        public String ClientsName
        {
            get
            {
                return this._clientsName;
            }
            set
            {
                this._clientsName = value;
                this.NotifyPropertyChanged(() => this.ClientsName);
            }
        }

        /// <summary>
        /// Получает коллекцию валют для задания суммы погашения
        /// </summary>
        public RObjectCollection<ICurrency> ListCurrency
        {
            get
            {
                if (this._listCurrency == null)
                {
                    // Built once on first read, so dctp must already be set. Later reads return
                    // the cached collection, including the extra entry.
                    this._listCurrency = new RCurrencyCollection(RCurrencyCollection.CurrencyServicingCollection);
                    // For 101 and 109 an entry with ID -1 is appended so the user can keep each
                    // agreement's own currency. For 8 the same id gets a 'not set' label, and
                    // CreateParamsForOperation then builds no sum for clients.
                    if (this.dctp == 101 || this.dctp == 109)
                    {
                        this._listCurrency.Add(new RCurrency() { New = true, ID = -1, ShortName = "<в валюте договора>" });
                    }
                    else if (this.dctp == 8)
                    {
                        this._listCurrency.Add(new RCurrency() { New = true, ID = -1, ShortName = "<не задано>" });
                    }
                }

                return this._listCurrency;
            }
        }

        /// <summary>
        /// Получает или задает список видов счетов, которые будут отображены для выбора с которых производить погашение
        /// </summary>
        public Dictionary<String, String> ListSourceAccount
        {
            get
            {
                // Created lazily. InitListSourceAccounts clears and refills this instance through
                // the getter, which raises no change notification.
                if (this._listSourceAccount == null)
                    this._listSourceAccount = new Dictionary<String, String>();

                return this._listSourceAccount;
            }
            set
            {
                this._listSourceAccount = value;
                this.NotifyPropertyChanged(() => this.ListSourceAccount);
            }
        }

        /// <summary>
        /// Получает или задает список типов погашаемых задолженностей
        /// </summary>
        public Dictionary<Decimal, String> ListSettingUpRepayment
        {
            get
            {
                // Created lazily and refilled in place by InitListSettingUpRepayments, with keys
                // that are repayment type ids.
                if (this._listSettingUpRepayment == null)
                    this._listSettingUpRepayment = new Dictionary<Decimal, String>();

                return this._listSettingUpRepayment;
            }
            set
            {
                this._listSettingUpRepayment = value;
                this.NotifyPropertyChanged(() => this.ListSettingUpRepayment);
            }
        }

        /// <summary>
        /// Возвращает или задает признак отображения строки для выбора договора, по которому будет осуществляться погашение
        /// </summary>
        public Boolean VisibilityAgreement 
        { 
            // Plain auto-properties without change notification. Only InitParams assigns them,
            // during construction.
            get; 
            set; 
        }

        /// <summary>
        /// Возвращает или задает признак отображения строки выбора валюты, в которой будет осуществляться погашение
        /// </summary>
        public Boolean VisibilityCurrency 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Возвращает или задает признак отображения строки для выбора клиента
        /// </summary>
        public Boolean VisibilityClient 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Возвращает признак отображения заполняемого описания на форме действия с заполняемым полем для вида счета
        /// </summary>
        public Boolean VisibilityNameAccountId 
        {
            get 
            {
                // True for ClAgrAcc, OtherACNC and ExternalACNC. With ClAgrAcc only the
                // explanatory text appears, because VisibilityAccountId leaves that kind out.
                return !String.IsNullOrEmpty(this.SourceAccount) && (this.SourceAccount.Contains(SourceAccounts.ClAgrAcc.ToString()) || this.SourceAccount.Contains(SourceAccounts.OtherACNC.ToString()) || this.SourceAccount.Contains(SourceAccounts.ExternalACNC.ToString()));
            }
        }

        /// <summary>
        /// Возвращает признак отображения заполняемого поля для вида счета
        /// </summary>
        public Boolean VisibilityAccountId 
        {
            get 
            {
                // The number field appears only for the two kinds that VirtCheckValue checks:
                // OtherACNC, looked up among registered accounts, and ExternalACNC, checked
                // against the bank's BIK.
                return !String.IsNullOrEmpty(this.SourceAccount) && (this.SourceAccount.Contains(SourceAccounts.OtherACNC.ToString()) || this.SourceAccount.Contains(SourceAccounts.ExternalACNC.ToString()));
            }
        }

        /// <summary>
        /// Возвращает признак отображения кнопки вызова формы поиска счета
        /// </summary>
        public Boolean VisibilityButtonSearchAccount 
        {
            get 
            {
                // Search is offered only for OtherACNC, whose callback also fills acnc.
                return !String.IsNullOrEmpty(this.SourceAccount) && this.SourceAccount.Contains(SourceAccounts.OtherACNC.ToString());
            }
        }

        /// <summary>
        /// Возвращает признак разрешения задавать валюту погашения 
        /// </summary>
        public Boolean IsEnabledCurrency
        {
            get
            {
                // The currency is locked when the source is a registered account chosen through
                // OtherACNC. An empty SourceAccount leaves it enabled.
                return !this.SourceAccount.Contains(SourceAccounts.OtherACNC.ToString());
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Инициализирует значимые данные модели представления
        /// </summary>
        private void Initial()
        {
            // Starts at -1, a value that passes validation, before InitParams may replace it with
            // an agreement currency. TestAgree must run first, because the lists and labels built
            // below read rejim and listAgree.
            this.CurrencyId = -1;
            if (this.dctp == 101 || this.dctp == 109)
                this.rejim = this.TestAgree();

            this.InitListSourceAccounts();
            this.InitListSettingUpRepayments();
            this.InitParams();
        }

        /// <summary>
        /// Инициализирует список доступных видов счетов для осуществления операции
        /// </summary>
        /// <param name="sourceAcc">Строка входного параметра деятельности "Список видов счетов"</param>
        private void InitAvailableAccounts(String sourceAcc)
        {
            // Each comma-separated item is trimmed and parsed as Int32. Items that raise
            // FormatException, empty ones included, are collected into one quoted list for a
            // single message. Example: "1, x,8" gives AvailableAccounts {1, 8} and reports " x"
            // with its original spacing.
            if (!String.IsNullOrEmpty(sourceAcc))
            {
                String[] list = sourceAcc.Split(',');
                String invalidString = String.Empty;

                foreach (String role in list)
                {
                    try
                    {
                        this.AvailableAccounts.Add(Convert.ToInt32(role.Trim()));
                    }
                    catch (FormatException)
                    {
                        invalidString += String.IsNullOrEmpty(invalidString) ? String.Concat("\"", role, "\"") : String.Concat(",\"", role, "\"");
                    }
                }

                if (!String.IsNullOrEmpty(invalidString))
                {
                    string message = String.Concat("Недопустимые значения входного параметра \"Список видов счетов\": ", invalidString, ".");
                    // If no item parsed, the list stays empty and TestListSourAcc allows every
                    // kind, which is what the added sentence tells the user.
                    if (!this.AvailableAccounts.Any())
                    {
                        message += "\nПараметр \"Список видов счетов\" будет игнорироваться.";
                    }
                    MessageBox.Show(message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                }
            }
            // Raised even when sourceAcc is empty, after all additions to the lazily created list.
            base.NotifyPropertyChanged(() => this.AvailableAccounts);
        }

        /// <summary>
        /// Инициализирует список видов счетов, с которых возможно произвести погашение задолженности
        /// </summary>
        private void InitListSourceAccounts()
        {
            // Each option is added only when TestListSourAcc allows its number: 1 is the main
            // account, 2 the client organisation, 3 another agreement of the client, 4 to 7 the
            // department levels, 8 a registered account and 9 an external account.
            this.ListSourceAccount.Clear();

            // The main account is offered for 101 and 109; the client organisation only for 101.
            if (this.dctp == 101 || this.dctp == 109)
            {
                if (this.TestListSourAcc(1))
                    this.ListSourceAccount.Add(SourceAccounts.MainAcc.ToString(), "Основного счета договора");
            }
            if (this.dctp == 101)
            {
                if (this.TestListSourAcc(2))
                    this.ListSourceAccount.Add(SourceAccounts.JurAcc.ToString(), "Счета клиенской организации");
            }
            // For 8 this option is added without consulting TestListSourAcc. For agreements it
            // needs mode 3, a single agreement document, and number 3 allowed.
            if (this.dctp == 8 || (this.rejim == 3 && this.TestListSourAcc(3)))
                this.ListSourceAccount.Add(SourceAccounts.ClAgrAcc.ToString(), "Со счета другого договора клиента");


            // Only the department levels 130 to 133 that exist in the object types' list are offered, in
            // ascending id order; each one has its own number in the allowed-kinds parameter, from
            // 4 to 7.
            IOrderedEnumerable<IStandardCollectionItem> aso = ((IEnumerable<IStandardCollectionItem>)RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypes)).Where((IStandardCollectionItem it) =>
            {
                return it.ID == 130 || it.ID == 131 || it.ID == 132 || it.ID == 133;
            }
            ).OrderBy(it => (it.ID));
            foreach (IStandardCollectionItem item in aso)
            {
                switch (item.ID)
                {
                    case 130:
                        {
                            if (TestListSourAcc(4))
                                this.ListSourceAccount.Add(SourceAccounts.OWID130.ToString(), String.Format("С внутреннего счета подр. банка - {0}", item.Name));
                            break;
                        }
                    case 131:
                        {
                            if (TestListSourAcc(5))
                                this.ListSourceAccount.Add(SourceAccounts.OWID131.ToString(), String.Format("С внутреннего счета подр. банка - {0}", item.Name));
                            break;
                        }
                    case 132:
                        {
                            if (TestListSourAcc(6))
                                this.ListSourceAccount.Add(SourceAccounts.OWID132.ToString(), String.Format("С внутреннего счета подр. банка - {0}", item.Name));
                            break;
                        }
                    case 133:
                        {
                            if (TestListSourAcc(7))
                                this.ListSourceAccount.Add(SourceAccounts.OWID133.ToString(), String.Format("С внутреннего счета подр. банка - {0}", item.Name));
                            break;
                        }
                }
            }
            if (this.TestListSourAcc(8))
                this.ListSourceAccount.Add(SourceAccounts.OtherACNC.ToString(), "С зарегистрированного в системе счета банка");

            if (this.TestListSourAcc(9))
                this.ListSourceAccount.Add(SourceAccounts.ExternalACNC.ToString(), "Со счета из внешней системы");

            // MainAcc is always selected at the end. Going through the setter clears AccountId and
            // acnc and announces the dependent properties.
            this.SourceAccount = SourceAccounts.MainAcc.ToString();
        }

        /// <summary>
        /// Инициализирует список видов погашения, которые будут отображены для выбора, если это применимо для выбора
        /// </summary>
        private void InitListSettingUpRepayments()
        {
            // Builds the selectable repayment types, keyed by repayment type id. The branch taken
            // depends on dctp and on the mode that TestAgree set.
            this.ListSettingUpRepayment.Clear();

            if (this.dctp == 101 || this.dctp == 109)
            {
                // Mode 0 means no usable agreements, so the activity is terminated without a list,
                // after USER_CANCEL is cleared.
                if (this.rejim == 0)
                {
                    if (this.ErrorCollection.Contains(RError.USER_CANCEL))
                        this.ErrorCollection.Remove(RError.USER_CANCEL);
                    this.Activity.Terminate();
                    return;
                }
                else if (this.rejim == 3)
                {
                    // A single agreement lists its own repayment collection in its stored order,
                    // without the merging and sorting used for several agreements.
                    foreach (RRepaymentTypeOrder rt in this.listAgree.First().RepaymentCollection)
                        this.ListSettingUpRepayment.Add((Decimal)rt.RepaymentType.ID, rt.RepaymentType.Name);
                }
                else if (this.rejim == 1)
                {
                    // For agreements of one product the repayment types are merged, keeping the
                    // first entry for each RepaymentTypeID, then sorted by OrderNumber and then by
                    // name. Example: types A (order 2), B (order 1) and B again (order 1) give B,
                    // A.
                    List<RRepaymentTypeOrder> listSett = new List<RRepaymentTypeOrder>();

                    foreach (RCreditAgreeBase item in this.listAgree)
                    {
                        foreach (RRepaymentTypeOrder t in item.RepaymentCollection.Where(it => listSett.All(i => i.RepaymentTypeID != it.RepaymentTypeID)))
                            listSett.Add(t);

                        // For a credit line, usage-credit sub-agreements with an empty
                        // RepaymentOrder also add their types, under the same first-wins rule.
                        if (this.isCredit == true && this.isCreditLine == true)
                        {
                            foreach (RBaseAgree subAgr in ((RCreditAgreeBase)item).SubAgreeCollection)
                            {
                                if (subAgr.BankProduct.IsCredit && subAgr.BankProduct.TypicalAgreeCategoryID == (decimal)TypicalAgreeCategorySystemNameEnum.UsageCredit)
                                {
                                    RCreditAgreeBase act = (RCreditAgreeBase)subAgr;
                                    if (String.IsNullOrEmpty(act.RepaymentOrder))
                                    {
                                        foreach (RRepaymentTypeOrder t in act.RepaymentCollection.Where(it => listSett.All(i => i.RepaymentTypeID != it.RepaymentTypeID)))
                                            listSett.Add(t);
                                    }
                                }
                            }
                        }
                    }

                    listSett = listSett.OrderBy(i => (Decimal?)i.OrderNumber).ThenBy(i => (i.RepaymentType.Name)).ToList();

                    foreach (RRepaymentTypeOrder t in listSett)
                    {
                        this.ListSettingUpRepayment.Add((Decimal)t.RepaymentType.ID, t.RepaymentType.Name);
                    }
                }
                else if (this.rejim == 2)
                {
                    // With multi-select, agreements of different products still give one merged,
                    // sorted list, since any subset may be picked. Without it no single ordered
                    // prefix can be built, so the user is warned instead.
                    if (this.canMultiSelect)
                    {
                        List<RRepaymentTypeOrder> listSett = new List<RRepaymentTypeOrder>();

                        foreach (RCreditAgreeBase item in this.listAgree)
                        {
                            foreach (RRepaymentTypeOrder t in item.RepaymentCollection.Where(it => listSett.All(i => i.RepaymentTypeID != it.RepaymentTypeID)))
                                listSett.Add(t);
                        }

                        listSett = listSett.OrderBy(i => (Decimal?)i.OrderNumber).ThenBy(i => (i.RepaymentType.Name)).ToList();

                        foreach (RRepaymentTypeOrder t in listSett)
                        {
                            this.ListSettingUpRepayment.Add((Decimal)t.RepaymentType.ID, t.RepaymentType.Name);
                        }
                    }
                    else
                    {
                        // Both answers terminate the activity. Only Yes removes USER_CANCEL from
                        // the error collection first.
                        if (MessageBox.Show("Для договоров разного типа невозможно сформировать последовательность видов погашения. \nПродолжить?", "",
                            MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            if (this.ErrorCollection.Contains(RError.USER_CANCEL))
                                this.ErrorCollection.Remove(RError.USER_CANCEL);
                            this.Activity.Terminate();
                            return;
                        }
                        else
                        {
                            this.Activity.Terminate();
                            return;
                        }
                    }
                }
            }
            else if (this.dctp == 8)
            {
                // For clients, each RClient document's agreements are loaded. Only agreements with
                // a credit product add repayment types, which are merged and sorted as for
                // agreements.
                if (this.canMultiSelect)
                {
                    List<RRepaymentTypeOrder> listSett = new List<RRepaymentTypeOrder>();
                    foreach (IOperationDocument opdoc in this.ScriptState.OperationDocuments.Where(op => op.PrimaryObjectBaseTypeID == this.dctp))
                    {
                        if (opdoc.PrimaryObject is RClient)
                        {
                            ClientAgreementCollection list = new ClientAgreementCollection((RClient)opdoc.PrimaryObject);
                            list.Load();
                            foreach (RBaseAgree ag in list.Where(a => ((RProductBase)a.BankProduct).IsCredit))
                            {
                                RCreditAgreeBase agree = (RCreditAgreeBase)ag;
                                foreach (RRepaymentTypeOrder t in agree.RepaymentCollection.Where(it => listSett.All(i => i.RepaymentTypeID != it.RepaymentTypeID)))
                                    listSett.Add(t);

                            }
                        }
                    }

                    listSett = listSett.OrderBy(i => (Decimal?)i.OrderNumber).ThenBy(i => (i.RepaymentType.Name)).ToList();
                    foreach (RRepaymentTypeOrder t in listSett)
                    {
                        this.ListSettingUpRepayment.Add((Decimal)t.RepaymentType.ID, t.RepaymentType.Name);
                    }
                    
                }
                else
                {
                    // As with mixed agreements, both answers terminate the activity. Only Yes
                    // clears USER_CANCEL.
                    if (MessageBox.Show("Для клиента невозможно сформировать последовательность видов погашения. \nПродолжить?", "",
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        if (this.ErrorCollection.Contains(RError.USER_CANCEL))
                            this.ErrorCollection.Remove(RError.USER_CANCEL);
                        this.Activity.Terminate();
                        return;
                    }
                    else
                    {
                        this.Activity.Terminate();
                    }
                }
            }
        }

        /// <summary>
        /// Инициализирует значимые параметры визуального отображения
        /// </summary>
        private void InitParams()
        {
            // Sets the header labels, the preselected currency and the visibility flags from the
            // mode. Mode 2 without multi-select sets nothing here, because
            // InitListSettingUpRepayments has already terminated the activity.
            if (this.dctp == 101 || this.dctp == 109)
            {
                if (this.rejim == 3)
                {
                    // Mode 3 shows the single agreement's name, currency and owner, and preselects
                    // its currency.
                    this.TitleCurrencysName = "Валюта договора:";
                    this.TitleClientsName = "Клиент:";
                    this.AgreementsName = this.listAgree.First().Name;
                    this.CurrencysName = this.listAgree.First().AgreeCurrency.ShortName;
                    this.ClientsName = this.listAgree.First().Owner.FullName;
                    this.VisibilityAgreement = true;
                    this.VisibilityCurrency = true;
                    this.VisibilityClient = true;
                    this.CurrencyId = this.listAgree.First().AgreeCurrency.ID;
                }
                else if (this.rejim == 1)
                {
                    // Mode 1 shows the first agreement's currency as the currency of every
                    // agreement. The agreement and client rows stay hidden.
                    this.TitleCurrencysName = "Валюта договоров:";
                    this.CurrencysName = this.listAgree.First().AgreeCurrency.ShortName;
                    this.CurrencyId = this.listAgree.First().AgreeCurrency.ID;
                    this.VisibilityAgreement = false;
                    this.VisibilityCurrency = true;
                    this.VisibilityClient = false;
                }
                else if (this.rejim == 2 && this.canMultiSelect)
                {
                    // Collects the distinct agreement currencies. A single currency is
                    // preselected. Several are listed comma-separated, and CurrencyId goes back to
                    // -1 so each agreement is repaid in its own currency. Example: currencies X,
                    // Y, X give "X,Y".
                    List<ICurrency> listCurr = new List<ICurrency>();
                    foreach (RCreditAgreeBase item in this.listAgree)
                    {
                        if (!listCurr.Contains(item.AgreeCurrency))
                            listCurr.Add(item.AgreeCurrency);
                    }

                    if (listCurr.Count == 1)
                    {
                        this.TitleCurrencysName = "Валюта договоров:";
                        this.CurrencysName = this.listAgree.First().AgreeCurrency.ShortName;
                        this.CurrencyId = this.listAgree.First().AgreeCurrency.ID;
                    }
                    else
                    {
                        this.TitleCurrencysName = "Валюты договоров:";
                        foreach (ICurrency item in listCurr)
                            this.CurrencysName = this.CurrencysName + (String.IsNullOrEmpty(this.CurrencysName) ? item.ShortName : "," + item.ShortName);
                        this.CurrencyId = -1;
                    }
                    this.VisibilityAgreement = false;
                    this.VisibilityCurrency = true;
                    this.VisibilityClient = false;
                }
            }
            else if (this.dctp == 8)
            { 
                // The client row appears only when exactly one client document is selected. For
                // clients the currency and agreement rows are always hidden.
                if(this.ScriptState.OperationDocuments.Count(o => o.PrimaryObjectBaseTypeID == this.dctp) == 1)
                {
                    RClient client = (RClient)this.ScriptState.OperationDocuments.First(o => o.PrimaryObjectBaseTypeID == this.dctp).PrimaryObject;
                    this.ClientsName = client.FullName;
                    this.TitleClientsName = "Клиент:";
                    this.VisibilityClient = true;
                }
                else
                {
                    this.VisibilityClient = false;
                }
                this.VisibilityAgreement = false;
                this.VisibilityCurrency = false;
            }
        }

        /// <summary>
        /// Проверяет выбранные операции на возможность выполнения погашения и выбор видов погашаемых задолженностей
        /// </summary>
        /// <returns>Число, определяющее, можно ли выполнить специальную работу</returns>
        private Int32 TestAgree()
        {
            // rez stays 0 unless a branch below assigns 1, 2 or 3. The lists are cleared so that
            // the result reflects only the current documents.
            Int32 rez = 0;
            this.listAgree.Clear();
            this.listProduct.Clear();
            // Exactly one document of this base type that holds an agreement gives mode 3. That
            // agreement is loaded in full before its product is read.
            if (this.ScriptState.OperationDocuments.Count(od => od.PrimaryObjectBaseTypeID == this.dctp) == 1 && this.ScriptState.OperationDocuments.First(od => od.PrimaryObjectBaseTypeID == this.dctp).PrimaryObject is RBaseAgree)
            {
                RCreditAgreeBase agree = new RCreditAgreeBase(this.ScriptState.OperationDocuments.First(od => od.PrimaryObjectBaseTypeID == this.dctp).PrimaryObjectID);
                agree.Load();
                this.listAgree.Add(agree);
                this.listProduct.Add(this.listAgree.First().BankProduct);
                rez = 3;
            }
            else
            {
                // Otherwise every agreement document is collected, and products are kept distinct
                // with Contains.
                foreach (IOperationDocument opdoc in this.ScriptState.OperationDocuments.Where(od => od.PrimaryObjectBaseTypeID == this.dctp))
                {
                    if (opdoc.PrimaryObject is RBaseAgree)
                    {
                        RCreditAgreeBase agree = new RCreditAgreeBase(opdoc.PrimaryObjectID);
                        this.listAgree.Add(agree);
                        if (!this.listProduct.Contains(agree.BankProduct))
                            this.listProduct.Add(agree.BankProduct);                        
                    }
                }
                if (!this.listAgree.Any())
                    MessageBox.Show("Не выбрано ни одного договора.", "", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);                    
                else
                {
                    // Worked cases: several agreements of one product with no RepaymentOrder give
                    // 1. Two or more products give 2 if the user answers Yes, and 0 otherwise. One
                    // product with some RepaymentOrder set gives 2 after an error message when
                    // multi-select is off, and stays 0 when it is on.
                    if (this.listProduct.Count == 1 && this.listAgree.All(it => String.IsNullOrEmpty(it.RepaymentOrder)))
                    {
                        rez = 1;
                    }
                    else if (this.listProduct.Count > 1)
                    {
                        if (MessageBox.Show("Вы выбрали договора разного типа. В этом случае вы можете погашать только все группы задолженностей (без выбора).\nПродолжить?", "",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                        {
                            rez = 2;
                        }
                    }
                    else
                    {
                        if (!this.canMultiSelect)
                        {
                            if (!this.listAgree.All(it => String.IsNullOrEmpty(it.RepaymentOrder)))
                            {
                                MessageBox.Show("Некоторые выбранные договора содержат индивидуальную настройку последовательности погашения" 
                                                + " задолженности по счетам кредитного банковского продукта. В этом случае невозможно однозначно сформировать порядок погашения, что обязательно" 
                                                + " при выборе непроизвольного набора видов погашения.", "", 
                                                MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);     
                                rez = 2;
                            }
                        }
                    }
                }
                
            }
            if (rez == 1 || rez == 3)
            {
                if (this.listProduct.Any())
                {
                    // Only the first product is inspected; in modes 1 and 3 there is exactly one.
                    this.isCredit = this.listProduct.First().IsCredit;
                    if ((Boolean)this.isCredit)
                        this.isCreditLine = this.listProduct.First().CreditProductPart.IsCreditLine;
                }
            }
            return rez;
        }

        /// <summary>
        /// Проверяет присутствует ли вид счета, с которого будет осуществляться погашение с доступных для погашения, если входные параметры были заданы
        /// </summary>
        /// <param name="i">Номер проверяемого на доступность вида определенного счета</param>
        /// <returns>Признак доступности вида определенного счета для погашения</returns>
        private Boolean TestListSourAcc(Int32 i)
        {
            // An empty AvailableAccounts list allows every number; otherwise only the listed
            // numbers pass. Example: {1, 8} allows 1 and 8 and rejects 9.
            return !this.AvailableAccounts.Any() || this.AvailableAccounts.Contains(i);
        }

        /// <summary>
        /// Выполняет запуск формы регистрации документа N67 для дальнейшего получения информации о выбранном счете
        /// </summary>
        private void OnSearchAccount()
        {
            // Starts the N67 typical operation with no draft documents and one named parameter set
            // to 1. Control comes back in OnTerminateSearchAccount, and the view model shows as
            // busy until then.
            INamedNullableValueList list = new RNamedNullableValueList();
            list.Add("ВыбиратьОбъект", 1);
            base.OperationEngineHelper.StartBankOperation(base.ScriptState.BankOperation, base.ScriptState.OPDT, this.ReportN67, new List<IDraftOperationDocument>(), list, new TerminateEventHandler(OnTerminateSearchAccount), null, StartBankOperationOptions.None);
            base.IsLongAction = true;
            base.LongActionText = "Выбор счета...";
        }

        /// <summary>
        /// Устанавливает вид счета, по которому будет осуществляться операция (вызывается при закрытии запущенной специальной работы)
        /// </summary>
        /// <param name="sender">Объект, генерирующий событие</param>
        private void OnTerminateSearchAccount(IActivity sender)
        {
            IActivity act = sender;

            // Only an Ok result that carries an IBankOperationResult changes the account. Its
            // Value is read as a nullable decimal account id. The account's name goes to AccountId
            // and its id to acnc.
            if (act.Result != null && act.Result.ResultObject != null && act.Result.Status == ActivityResultStatus.Ok)
            {
                if (act.Result.ResultObject is IBankOperationResult)
                {
                    RAccount account = RAccount.GetAccount((Decimal?)((IBankOperationResult)act.Result.ResultObject).Value);
                    this.AccountId = account.Name;
                    this.acnc = account.ID;
                }
            }
            // The busy flag is cleared on every outcome, including cancel and failure.
            base.IsLongAction = false;
        }

        /// <summary>
        /// Обработчик команды нажатия кнопки "Ок"
        /// </summary>
        protected override void OnOkCommand()
        {
            // The base OK handling runs only when the transaction was committed. A rollback or an
            // exception returns false and skips it.
            if (this.CreateParamsForOperation())
            {
                base.OnOkCommand();
            }
        }

        /// <summary>
        /// Создает необходимые параметры и выполняет операции для ввода отражений операции
        /// </summary>
        /// <returns>Признак необходимосиы вызова метода подтверждения выполнения операции</returns>
        private Boolean CreateParamsForOperation()
        {
            // Historical client records are gathered before the transaction: for 101 from each
            // matching agreement's owner, and for 8 from each client. For 109 none are collected,
            // because the owner is read from the agreement itself.
            Boolean retVal = true;
            
            List<RHistoricalClient> hcls = new List<RHistoricalClient>();

            foreach (IOperationDocument opdoc in ScriptState.OperationDocuments.Where(op => op.PrimaryObjectBaseTypeID == this.dctp))
            {
                if (this.dctp == 101)
                {
                    IBaseAgree agr = this.listAgree.FirstOrDefault(a => a.ID == opdoc.PrimaryObjectID);
                    if (agr != null)
                        hcls.Add(RHistoricalClient.GetHistoricalClient(agr.Owner.ID));
                }
                else if (this.dctp == 8)
                {
                    RClient client = opdoc.PrimaryObject as RClient;
                    if (client != null)
                        hcls.Add(RHistoricalClient.GetHistoricalClient(client.ID));
                }
            }


            // Every write shares one pooled save provider and one transaction. The provider is
            // locked for the whole block and disposed when it ends.
            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            lock (sp)
            {
                try
                {
                    sp.BeginTransaction(ScriptState);

                    String pr = String.Empty;
                    // HP_DEBTS holds repayment type ids as text. With multi-select the chosen ids
                    // are sorted ascending, so {7, 2} becomes "2, 7". Without it, every key of
                    // ListSettingUpRepayment up to and including the chosen one is taken in
                    // enumeration order, so keys 5, 2, 7 with 2 chosen give "5, 2". With nothing
                    // selected an empty string is saved.
                    if (this.SelectedSettingUpRepayments.Count > 0)
                    {
                        if (this.canMultiSelect)
                        {
                            foreach (Decimal item in this.SelectedSettingUpRepayments.OrderBy(r => r))
                            {
                                pr = String.IsNullOrEmpty(pr) ? item.ToString() : String.Concat(pr, ", ", item);
                            }
                        }
                        else
                        {
                            foreach (var item in this.ListSettingUpRepayment)
                            {
                                pr = String.IsNullOrEmpty(pr) ? item.Key.ToString() : String.Concat(pr, ", ", item.Key);
                                if (this.SelectedSettingUpRepayments.First() == item.Key)
                                    break;
                            }
                        }
                    }
                    IBankOperationParameter bop = ScriptState.BankOperation.CreateOperationParameter("HP_DEBTS", TypeOfParameter.String, pr);
                    bop.Save(sp);

                    // Each operation document of the current base type gets its source data
                    // written according to dctp. Its secondary object is then set from
                    // SourceAccount.
                    foreach (IOperationDocument opdoc in ScriptState.OperationDocuments.Where(op => op.PrimaryObjectBaseTypeID == this.dctp))
                    {
                        RCreditAgreeBase agree = null;
                        if (this.dctp == 101)
                        {
                            agree = this.listAgree.FirstOrDefault(a => a.ID == opdoc.PrimaryObjectID);
                            if (agree != null)
                            {
                                // hcls was filled from the same agreements above, so First finds
                                // the owner's record. The identity document is the active one
                                // whose id equals the agreement's document type id.
                                RHistoricalClient client = hcls.First(c => c.ClientId == agree.Owner.ID);
                                RHistoricalClientIdentDoc identdoc = client.ActiveIdentDocs.FirstOrDefault(d => d.ID == agree.DocumentType.ID);
                                RSum cur = null;
                                // -1 takes the agreement's own currency, and a positive id takes
                                // that entry of ListCurrency. Any other value leaves the sum null.
                                if (this.CurrencyId == -1)
                                    cur = new RSum(agree.AgreeCurrency);
                                else if (this.CurrencyId > 0)
                                    cur = new RSum(this.ListCurrency.First(c => c.ID == this.CurrencyId));
                              
                                // The limit is applied only when it is positive and a sum exists;
                                // otherwise the sum carries no amount.
                                if (this.SumLimit > 0 && this.SumLimit != null && cur != null)
                                    cur.Amount = this.SumLimit;

                                // Uses the operation document's id, SumType 1 and State 1, is
                                // dated by the operation day, and carries the typed account
                                // number.
                                RBaseClientSourceDoc doc = new RBaseClientSourceDoc(true)
                                {
                                    ID = opdoc.ID,
                                    Client = client,
                                    SelectedClientIdentDoc = identdoc,
                                    TypicalOperationDocument = opdoc.TypicalOperationDocument,
                                    Sum = cur,
                                    SumType = 1,
                                    State = 1,
                                    AccountingTransactionDate = ScriptState.ODDT,
                                    Account = this.AccountId
                                };

                                doc.Save(sp);
                            }
                        }
                        else if (this.dctp == 8)
                        {
                            RClient client = opdoc.PrimaryObject as RClient;
                            if (client != null)
                            {
                                RHistoricalClient hcli = hcls.First(c => c.ClientId == client.ID);
                                RSum cur = null;

                                // For clients only a positive currency id builds a sum; the -1
                                // entry leaves it null.
                                if (this.CurrencyId > 0)
                                    cur = new RSum(this.ListCurrency.First(c => c.ID == this.CurrencyId));

                                if (this.SumLimit > 0 && this.SumLimit != null && cur != null)
                                    cur.Amount = this.SumLimit;

                                RBaseClientSourceDoc doc = new RBaseClientSourceDoc(true)
                                {
                                    ID = opdoc.ID,
                                    Client = hcli,
                                    SelectedClientIdentDoc = null,
                                    TypicalOperationDocument = opdoc.TypicalOperationDocument,
                                    Sum = cur,
                                    SumType = 1,
                                    State = 1,
                                    AccountingTransactionDate = ScriptState.ODDT,
                                    Account = this.AccountId
                                };

                                doc.Save(sp);
                            }
                        }
                        else if (this.dctp == 109)
                        {
                            agree = this.listAgree.FirstOrDefault(a => a.ID == opdoc.PrimaryObjectID);
                            if (agree != null)
                            {
                                // For 109 the owner is cast to ILegal. A different owner type
                                // throws here, and the catch below rolls the transaction back.
                                ILegal owner = (ILegal)agree.Owner;
                                RSum cur = null;
                                if (this.CurrencyId == -1)
                                    cur = new RSum(agree.AgreeCurrency);
                                else if (this.CurrencyId > 0)
                                    cur = new RSum(this.ListCurrency.First(c => c.ID == this.CurrencyId));

                                if (this.SumLimit > 0 && this.SumLimit != null && cur != null)
                                    cur.Amount = this.SumLimit;

                                // The adapter receives the amount in minimal currency units, a
                                // null currency and amount when no sum was built, and Isrs 1 for a
                                // resident owner and 0 otherwise.
                                CreateN03Adapter exec = new CreateN03Adapter(opdoc.ID)
                                    {
                                        Namf = agree.Owner.FullName,
                                        Nami = String.Empty,
                                        Namo = String.Empty,
                                        Dctp = agree.DocumentType.ID,
                                        Phid = this.ScriptState.PHID,
                                        Fhtp = opdoc.TypicalOperationDocumentID,
                                        Smtp = 1,
                                        Curc = cur != null ? (Decimal?)cur.Currency.ID : null,
                                        Summ = cur != null ? cur.AmountInMinimalUnit : null,
                                        Scde = 1,
                                        Vald = this.ScriptState.ODDT,
                                        Isrs = owner.Resident ? 1 : 0,
                                        Clid = owner.ID,
                                        Accn = this.AccountId
                                    };
                                exec.Execute(sp);
                            }
                        }
                        // Удаление временных параметров:
                        INamedNullableValue agreeParam = opdoc.Parameters.FirstOrDefault(p => p.Name.Contains("agreelist"));
                        // Earlier agreelist and clientlist entries are removed before the ClAgrAcc
                        // branch may add them again, so a repeated OK does not leave duplicates.
                        // Matching is by Contains on the parameter name.
                        if (agreeParam != null)
                            opdoc.Parameters.Remove(agreeParam);

                        INamedNullableValue clientParam = opdoc.Parameters.FirstOrDefault(p => p.Name.Contains("clientlist"));
                        if (clientParam != null)
                            opdoc.Parameters.Remove(clientParam);
                        // Конец удаления временных параметров

                        // Заполнение договора-источника счета
                        if (this.SourceAccount == SourceAccounts.MainAcc.ToString() && agree != null)
                        {
                            // Loads the agreement's accounts valid on the operation day. The main
                            // account type depends on whether this is a client agreement, and a
                            // match on the type or on its parent type both count.
                            RAccountCollection list = new RAccountCollection(agree);
                            list.ActualDate = this.ScriptState.ODDT;
                            list.Load();
                            decimal mainAccountACGN = agree.IsClientAgreement ? (decimal)ClientAccountTypeRefSort.MainAccount : (decimal)AccountTypeRefSort.MainLoadAccount;
                            IEnumerable<IAccount> listAc = list.Where(account => account.AccountType.ID == mainAccountACGN || account.AccountType.ParentAccountType.ID == mainAccountACGN);
                            // The first match in the agreement's currency becomes the secondary
                            // object. If there is none, an error is recorded, which stops further
                            // document saves and prevents the commit.
                            IAccount acc = listAc.FirstOrDefault(a => a.Currency.ID == agree.AgreeCurrency.ID);

                            if (acc != null)
                            {
                                opdoc.SecondaryObjectID = acc.ID;
                                opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Account;
                                opdoc.SecondaryObjectDivisionID = 0;
                            }
                            else
                            {
                                sp.ErrorCollection.Add(new RError("Text", String.Format("Не найден открытый основной счет договора {0} на дату ({1:d})", agree.ID, this.ScriptState.ODDT)));
                            }
                        }
                        else if (this.SourceAccount == SourceAccounts.JurAcc.ToString())
                        {
                            // Uses the agreement's client organisation, with the department that
                            // created it as the division.
                            if (agree.JuridicalAgreement != null)
                            {
                                opdoc.SecondaryObjectID = agree.JuridicalAgreement.ID;
                                opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.JuridicalAgreement;
                                opdoc.SecondaryObjectDivisionID = agree.JuridicalAgreement.CreateDepartment.ID;
                            }
                            else
                            {
                                sp.ErrorCollection.Add(new RError("Text", String.Format("Не найдена клиентская организация договора {0}", agree.ID)));
                            }
                        }
                        else if (this.SourceAccount == SourceAccounts.ClAgrAcc.ToString())
                        {
                            // The other agreement is picked at the next stage, so the id stays 0
                            // and the agreement and client ids are passed on in the agreelist and
                            // clientlist parameters. The base type is JuridicalAgreement for 109
                            // and ClientAgreement otherwise.
                            opdoc.SecondaryObjectID = 0;
                            if (this.dctp == 109)
                                opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.JuridicalAgreement;
                            else
                                opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.ClientAgreement;
                            opdoc.SecondaryObjectDivisionID = 0;

                            if (agree != null)
                            {
                                opdoc.Parameters.Add("agreelist", agree.ID);
                                opdoc.Parameters.Add("clientlist", agree.Owner.ID);
                            }
                            else if (opdoc.PrimaryObject is RClient)
                                opdoc.Parameters.Add("clientlist", ((RClient)opdoc.PrimaryObject).ID);
                        }
                        else if (this.SourceAccount == SourceAccounts.OWID130.ToString())
                        {
                            // OWID130 to OWID133 map to successive levels of the current
                            // department's hierarchy: ParentOwnerId as Bank, ParentOwner1Id as
                            // Branch, ParentOwner2Id as Department and OWID as Division. Each id
                            // serves as both object and division.
                            opdoc.SecondaryObjectID = this.ScriptState.Department.ParentOwnerId;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Bank;
                            opdoc.SecondaryObjectDivisionID = this.ScriptState.Department.ParentOwnerId;
                        }
                        else if (this.SourceAccount == SourceAccounts.OWID131.ToString())
                        {
                            opdoc.SecondaryObjectID = this.ScriptState.Department.ParentOwner1Id;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Branch;
                            opdoc.SecondaryObjectDivisionID = this.ScriptState.Department.ParentOwner1Id;
                        }
                        else if (this.SourceAccount == SourceAccounts.OWID132.ToString())
                        {
                            opdoc.SecondaryObjectID = this.ScriptState.Department.ParentOwner2Id;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Department;
                            opdoc.SecondaryObjectDivisionID = this.ScriptState.Department.ParentOwner2Id;
                        }
                        else if (this.SourceAccount == SourceAccounts.OWID133.ToString())
                        {
                            opdoc.SecondaryObjectID = this.ScriptState.OWID;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Division;
                            opdoc.SecondaryObjectDivisionID = this.ScriptState.OWID;
                        }
                        else if (this.SourceAccount == SourceAccounts.OtherACNC.ToString())
                        {
                            // acnc comes from the search callback or from the AccountId check. 0
                            // is written when neither resolved an account.
                            opdoc.SecondaryObjectID = this.acnc != null ? (Decimal)this.acnc : 0;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Account;
                            opdoc.SecondaryObjectDivisionID = 0;
                        }
                        else if (this.SourceAccount == SourceAccounts.ExternalACNC.ToString())
                        {
                            // An external account is represented by the department's bank. The
                            // typed number travels in the Account or Accn field set earlier.
                            opdoc.SecondaryObjectID = this.ScriptState.Department.Bank.ID;
                            opdoc.SecondaryObjectBaseTypeID = (Int64)RObjectStandardTypes.Bank;
                            opdoc.SecondaryObjectDivisionID = 0;
                        }
                        // Конец заполнения договора-источника счета

                        if (sp.ErrorCollection.ContainsOnlyWarnings)
                            opdoc.Save(sp);
                    }

                    // Documents were saved only while the collection held nothing worse than
                    // warnings; after an error, later documents are still checked but not saved.
                    // With no errors the transaction commits. With only warnings it commits if
                    // ShowErrors returns true. Any error is shown and rolls back.
                    if (sp.ErrorCollection.ContainsOnlyWarnings)
                    {
                        if (!sp.ErrorCollection.Any() || (sp.ErrorCollection.Any() && base.ShowErrors(sp.ErrorCollection)))
                        {
                            sp.Commit();
                            return retVal;
                        }
                        else
                        {
                            retVal = false;
                            sp.Rollback();
                            return retVal;
                        }
                    }
                    else
                    {
                        retVal = false;
                        base.ShowErrors(sp.ErrorCollection);
                        sp.Rollback();
                        return retVal;
                    }
                }
                catch
                {
                    // Any exception rolls the transaction back and returns false without showing
                    // the exception, so the base OK command does not run.
                    retVal = false;
                    sp.Rollback();
                    return retVal;
                }
            }
        }

        /// <summary>
        /// Определяет наличие ошибки для заданного свойства
        /// </summary>
        /// <param name="propName">Имя заданного свойства</param>
        /// <param name="propValue">Значение заданного свойства</param>
        /// <returns>Коллекция, содержащая все найденные в процессе проверки ошибки</returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Adds checks for three properties on top of the base errors. Any other name returns
            // the base result unchanged.
            var errCol = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "AccountId":
                    {
                        // For OtherACNC, a typed number is looked up among registered accounts
                        // only when the text box is not focused, so no lookup runs while the user
                        // types. A found id replaces acnc; no match adds an error.
                        if (this.SourceAccount.Contains(SourceAccounts.OtherACNC.ToString()))
                        {
                            if (String.IsNullOrEmpty(this.AccountId))
                            {
                                IError newError = new RError("Text", "Не задан номер счета");
                                errCol.Add(newError);
                            }
                            else
                            {
                                // The activity's view is cast to RepaymentDebtFromAccountView so
                                // that the focus of its account text box can be read.
                                RRepaymentDebtFromAccountActivity act = (RRepaymentDebtFromAccountActivity)this.Activity;
                                RepaymentDebtFromAccountView view = (RepaymentDebtFromAccountView)act.View;
                                if (!view.AccountTextBox.IsFocused)
                                {
                                    RGetAccountByNameAdapter exec = new RGetAccountByNameAdapter(_accountId, AccountState.Register);
                                    exec.Execute();

                                    if (exec.Id.GetValueOrDefault() == 0)
                                    {
                                        IError newError = new RError("Не найдена регистрация счета");
                                        errCol.Add(newError);
                                    }
                                    else
                                    {
                                        acnc = exec.Id;
                                    }
                                }
                            }
                        }
                        else if (this.SourceAccount.Contains(SourceAccounts.ExternalACNC.ToString()))
                        {
                            if (String.IsNullOrEmpty(this.AccountId))
                            {
                                IError newError = new RError("Text", "Не задан номер счета");
                                errCol.Add(newError);
                            }
                            else
                            {
                                // A failed key check against the department bank's BIK adds only a
                                // warning. CreateParamsForOperation can still commit if ShowErrors
                                // returns true.
                                if (!RAccount.CheckAccountKey(this.AccountId, this.ScriptState.Department.Bank.BIK, true))
                                {
                                    IError newRError = new RWarning("Text", String.Format("Номер счета {0} не прошел контроль по БИКу подразделения банка, в котором запущена операция", this.AccountId));
                                    errCol.Add(newRError);
                                }
                            }
                        }
                        break;
                    }
                case "CurrencyId":
                    {
                        // -1 and positive ids pass; 0 and anything below -1 are rejected.
                        if (this.CurrencyId == 0 || this.CurrencyId < -1)
                        {
                            IError newError = new RError("Text", "Не задана валюта погашения");
                            errCol.Add(newError);
                        }
                        break;
                    }
                case "SelectedSettingUpRepayments":
                    {
                        // An empty selection is an error only when at least one repayment type was
                        // offered.
                        if (this.ListSettingUpRepayment.Count > 0 && this.SelectedSettingUpRepayments.Count == 0)
                        {
                            IError newError = new RError("Text", "Не выбрана ни одна погашаемая задолженность");
                            errCol.Add(newError);
                        }
                        break;
                    }
            }
            return errCol;

        }
        #endregion

        #region Commands

        /// <summary>
        /// Запускает регистрацию документа N67 для получения информации о выбранном счете
        /// </summary>
        public ICommand SearchAccount
        {
            get
            {
                // Each read of the property creates a new RDelegateCommand, which only calls
                // OnSearchAccount.
                return new RDelegateCommand(() =>
                    {
                        this.OnSearchAccount();
                    }
                    );
            }
        }
        #endregion

    }
}
