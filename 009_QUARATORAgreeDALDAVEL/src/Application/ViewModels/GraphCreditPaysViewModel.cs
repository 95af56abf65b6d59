/*
 * Holds the state behind the screen that builds a repayment schedule for a credit agreement: the
 * debt, percent and commission tabs, the result figures, the postponement options, and many
 * visibility and enabled flags. The constructor reads the activity's parameters, sets the edit
 * mode, takes the agreement id and type from the first operation document, stores the POSTPONE and
 * STATUS values, and then calls Initial. Most of the agreement data is read lazily by getters.
 * These getters cache their result in a backing field, report Z0106 and terminate the activity
 * when the data is missing or ambiguous. Row collections and selections are created empty on first
 * read. Replacing them through a setter raises a property change, so bindings pick up the new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Agree.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.BankProduct.Product;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Agree.DALDAVEL.Activity;
using QUARATOR.Agree.DALDAVEL.Activities;
using System.Windows;
using QUARATOR.Controls;
using System.Windows.Resources;
using QUARATOR.Agree.DALDAVEL.UserControls;
using QUARATOR.XamlControls.UserControls.FinancialOperations.GraphCreditPaysReport;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Set only when the activity's STATUS or POSTPONE parameter is not null, so null here
        /// means the parameter was absent. Each is also passed to the matching Permission call for
        /// non-overdraft products.
        /// </summary>
        protected readonly decimal? FcnStatus;
        protected readonly decimal? FcnPostpone;

        /// <summary>
        /// Copied from the first operation document in the constructor, and both stay 0 when there
        /// is none. _typeIdAgree decides which metadata attribute supplies
        /// ListMethodDistributePerc: 101 and 109 each use their own attribute, and any other value
        /// gives an empty list.
        /// </summary>
        private readonly decimal _idAgree;
        private readonly decimal _typeIdAgree;
        /// <summary>
        /// Идентификатор истории построения графика
        /// </summary>
        private readonly decimal _historyId;

        /// <summary>
        /// Caches for the BankProduct and CreditProduct getters. Once one is non-null, its getter
        /// returns it without asking the agreement again.
        /// </summary>
        private RCreditAgreeBase _creditAgree;
        private RProductBase _bankProduct;
        private RCreditProductPart _creditProduct;

        /// <summary>
        /// Ids and objects of the percent and commission accrual schemas. The schema objects are
        /// exposed through SchemaPercent and SchemaCommission, whose setters notify bindings.
        /// </summary>
        private decimal? _idSchemaPercent = null;
        private IShema _schemaPercent = null;

        private decimal? _idSchemaCommission = null;
        private IShema _schemaCommission = null;
        private bool _isExistScheduleCommission;

        /// <summary>
        /// Filled by the Currency getter only when the agreement has a currency. While it stays
        /// null, CRRM and CRCF both return 0.
        /// </summary>
        private ICurrency _currency;

        /// <summary>
        /// Cache for LoanDebtAccount. It stays null when no single suitable account is found, so
        /// every read repeats the search.
        /// </summary>
        private IAccount _loanDebtAccount;

        /// <summary>
        /// Backs ArrearSum. Its setter also notifies ArrearString, so anything bound to the text
        /// form refreshes together with the sum.
        /// </summary>
        private decimal _arrearSum;

        /// <summary>
        /// Backs IsMaxIter, which flags that schedule building went past its iteration limit.
        /// </summary>
        private bool _isMaxIter;

        /// <summary>
        /// Selected method of distributing percent onto the discount, and the cached list of
        /// choices. The list is built once from the agreement type.
        /// </summary>
        private INamedValue _methodDistributePerc;
        private ICollection<INamedValue> _listMethodDistributePerc;

        /// <summary>
        /// Actual repayment streams, loaded on first read in non-history mode, and the rows of the
        /// main result table.
        /// </summary>
        private IList<StreamRepayment> _realRepayCollection;
        private IList<ResultTableRow> _resultTableData;

        /// <summary>
        /// Row and selection collections for the debt, percent and commission tabs. The percent and
        /// commission tabs share the PercentTableRow type. Selections are object collections
        /// because they hold whatever rows the grid selected.
        /// </summary>
        private ObservableCollection<DebtTableRow> _repayDebtTableRows;
        private ObservableCollectionAdv<object> _selectedDebtRows;
        /// <summary>
        /// Backing field of the backup copy of the debt schedule. It stays null until BackUpN46 is
        /// first read or assigned.
        /// </summary>
        private List<DebtTableRow> _backUpN46 = null;
        private ObservableCollection<PercentTableRow> _repayPercTableRows;
        private ObservableCollectionAdv<object> _selectedPercRows;
        private ObservableCollection<PercentTableRow> _repayCommTableRows;
        private ObservableCollectionAdv<object> _selectedCommRows;

        /// <summary>
        /// Status lists offered in each tab's status column. Only the debt list is built in this
        /// part, by AvailStatusSsud.
        /// </summary>
        private Dictionary<int, string> _availStatusSsud;
        private Dictionary<int, string> _availStatusPerc;
        private Dictionary<int, string> _availStatusComm;


        /// <summary>
        /// Flags for which tab is active: the first tab or the result tab.
        /// </summary>
        private bool _isFirstTab;
        private bool _isResultTab;

        /// <summary>
        /// Input and display values of the schedule form: rates, constant payment sums, calculation
        /// algorithms, terms, dates and sums. Each name... field is paired with the value it
        /// labels.
        /// </summary>
        private StringBuilder _nameTypAgrCategory;
        private decimal? _epsRate;
        private decimal? _percentRate; //ставка по %
        private decimal? _percentConstSum; //постоянная с/у (%)
        private decimal? _commissionRate; //ставка по комиссии
        private decimal? _commissionConstSum; //постоянная с/у (комиссия)
        private string _algCalcDebt;
        private string _algCalcPercent;
        private string _algCalcCommission;
        private string _termAgreement; //срок действия договора
        private string _termActiveCredit; //срок действия предоставленного кредита
        private DateTime? _dateStartingCredit; //дата начала кредита
        private string _nameDateStartCred;
        private ISum _sumCredit; //Сумма кредита
        private string _nameSumCredit;
        private ISum _sumUnpaidDebt; //Сумма непогашенной задолженности
        private DateTime? _dateStartCalcSchd;
        private string _nameDateStartCalcSchd;
        private DateTime? _expitationDate;
        private string _nameExpirationDate;
        private decimal? _numberPeriodsRepay;
        private string _nameNumPeriodsRepay;
        private decimal? _sumPeriodPaying;
        private string _nameSumPeriodPaying;
        private string _statusCredit;
        /// <summary>
        /// Figures produced by a calculation, shown separately from the requested expiration date,
        /// number of periods and period payment.
        /// </summary>
        private DateTime? _resultExpirationDate;
        private decimal? _resNumPeriodRepay;
        private decimal? _resultSumPaying;
        private ISum _partRepaymentByProduct;
        private string _paymentDay;
        private string _postponementInfo;
        private string _promiseInfo;
        private decimal _sumUndistDebt;
        private decimal? _resultSumDebt;
        private decimal? _resultSumPerc;
        private decimal? _resultSumComm;

        private decimal? _totaltSum;
        private decimal? _totalSumToPay;

        /// <summary>
        /// Three-state, so null is distinct from an explicit yes or no.
        /// </summary>
        private bool? _isNoAutoRecount;

        /// <summary>
        /// Each postponement option is a pair: a check flag telling whether the option is used, and
        /// the nullable value that applies when it is.
        /// </summary>
        private bool _isGeneralPostpone;
        private decimal? _generalPostpone;
        private bool _isSsudPostpone;
        private decimal? _ssudPostpone;
        private bool _isPercPostpone;
        private decimal? _percPostpone;
        private bool _isSumFirstPer;
        private decimal? _sumFirstPer;
        private bool _isNewPaymentDay;
        private decimal? _newPaymentDay;

        /// <summary>
        /// Activities for the percent and commission accrual schemas. Both use the same activity
        /// type and differ only in which schema they handle.
        /// </summary>
        private SchemaAccrualsPercentActivity _schemaPercentActivity;
        private SchemaAccrualsPercentActivity _schemaCommissionActivity;

        /// <summary>
        /// Активность "Определения даты.."
        /// </summary>
        private HistoryPostponeActivity _histPostponeActivity;
        


        /// <summary>
        /// Editing of the debt, percent and commission schedules is allowed unless something clears
        /// these flags.
        /// </summary>
        private bool _isCanEditSsudGraf = true;
        private bool _isCanEditPercGraf = true;
        private bool _isCanEditCommGraf = true;

        private bool _isVisibleSumUnpaidDebt;

        /// <summary>
        /// Visibility flags default to shown, so a control is hidden only when code sets its flag
        /// to false.
        /// </summary>
        private bool _isVisiblePostponeGroupBox = true;
        private bool _isVisibleMethodDistrPerc = true;
        private bool _isVisiblePaymentDayCheckBox = true;
        private bool _isVisiblePaymentDayTextBox = true;
        private bool _isVisiblePaymentDayTextBlock = true;
        private bool _isVisibleEditStatusSsud = true;

        private bool _isVisibleCalcBut = true;
        private bool _isVisibleHistoryPostpone = true;
        private bool _isVisibleRecalcProcCommBut = true;
        private bool _isVisibleRecalcSumProcCommBut = true;

        private bool _isVisibleForFirstPerGroupBox = true;
        private bool _isVisiblePostponementInfo = true;
        private bool _isVisibleAnnuityPaymentBut = true;
        private bool _isVisibleResultsInfoGroupBox = true;
        private bool _isVisibleMaxIter = true;
        

        private bool _isEnabledMaxIter = true;


        /// <summary>
        /// Enabled flags without an initializer start as false. The OK, calculate and recalculate
        /// buttons and the schema buttons are therefore disabled until something enables them.
        /// </summary>
        private bool _isEnabledDateStartCredit;
        private bool _isEnabledSumCredit;

        private bool _isEnabledDateStartCalcSchd = true;

        private bool _isEnabledButSchemaPerc;
        private bool _isEnabledButSchemaComm;

        private bool _isEnabledSumFirstPerCheckBox = true;

        private bool _isEnabledOkButton;

        private bool _isEnabledCalcBut;
        private bool _isEnabledRecalcProcCommBut;
        private bool _isEnabledRecalcSumProcCommBut;
        private bool _isEnabledRecalcProcBut;
        private bool _isEnabledRecalcCommBut;

        private bool _isEnabledExpirationDate = true;
        private bool _isEnabledNumPeriodsRepay = true;
        private bool _isEnabledSumPeriodPaying = true;

        private bool _isEnabledSsudAddBut = true;
        private bool _isEnabledSsudDelBut = true;
        private bool _isEnabledSsudDelAllBut = true;
        private bool _isEnabledSsudDistrBut = true;

        private bool _isEnabledPercDelBut = true;
        private bool _isEnabledCommDelBut = true;

        /// <summary>
        /// Starts disabled, unlike the history visibility flag, which starts as true.
        /// </summary>
        private bool _isEnabledHistoryPostpone;

        /// <summary>
        /// Данные, переданные для формирования графика погашения ссудной задолженности
        /// </summary>
        private GetPostponeAdapter _postponeData;

        /// <summary>
        /// Runs the setup in a fixed order: edit mode from ReadOnly, then the ids, then the
        /// optional parameters, then Initial, then the permission checks and the title.
        /// </summary>
        public GraphCreditPaysViewModel(IActivity activity)
            : base(activity)
        {
            // This is a direct cast, so any activity other than GraphCreditPaysActivity throws
            // InvalidCastException here.
            GraphCreditPaysActivity activityGrps = (GraphCreditPaysActivity)activity;

            // Both the parameter and its value may be null. In either case the mode is 0, which
            // selects EditObject; a ReadOnly of 3 gives 3.
            decimal readOnly = activityGrps.ReadOnly != null && activityGrps.ReadOnly.Value.HasValue
                ? activityGrps.ReadOnly.Value.Value
                : 0;

            // Matching is done on the text of the decimal. The value must format exactly as "1" or
            // "3" to select read-only; every other value, including 0 and 2, edits the object.
            switch (readOnly.ToString())
            {
                case "1":
                case "3":
                    SetEditMode(ViewModelEditMode.ReadOnly);
                    break;
                default:
                    SetEditMode(ViewModelEditMode.EditObject);
                    break;
            }

            UseStandardUserConfirmFramework = true;
            
            // Mode 3 is the history view: the history id names the saved schedule, and the
            // agreement comes from the operation's document as in the other modes. A missing
            // CLID_param gives 0, so IsHistory stays false.
            if (readOnly == 3)
                _historyId = activityGrps.CLID_param.Value != null ? activityGrps.CLID_param.Value.Value : 0;
            // The agreement is always the primary object of the first operation document. If there
            // is none, a message is shown and Terminate is called, but the constructor goes on
            // with _idAgree and _typeIdAgree left at 0.
            if (activityGrps.ScriptState.OperationDocuments.Count > 0)
            {
                _idAgree = activityGrps.ScriptState.OperationDocuments[0].PrimaryObjectID;
                _typeIdAgree = activityGrps.ScriptState.OperationDocuments[0].PrimaryObjectBaseTypeID;
            }
            else
            {
                System.Windows.MessageBox.Show("Договор не был найден.\nНевозможно определить параметры для построения графика погашения.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, System.Windows.MessageBoxResult.OK);
                Activity.Terminate();
            }

            // IsNull is checked before Value is read, so FcnPostpone and FcnStatus keep null
            // instead of a default number.
            if (!activityGrps.POSTPONE.IsNull)
                FcnPostpone = activityGrps.POSTPONE.Value;

            if (!activityGrps.STATUS.IsNull)
                FcnStatus = activityGrps.STATUS.Value;
            
            
            // Called after the ids, history id and parameters are in place, and before
            // CreditProduct and the title read CreditAgree.
            Initial();
            

            // Reading CreditProduct here runs its lazy load, which may report an error and
            // terminate the activity. Overdraft products skip both permission checks.
            if (CreditProduct != null && !CreditProduct.IsOverdraft)
            {
                PermissionPostpone(activityGrps.POSTPONE);
                PermissionStatus(activityGrps.STATUS);
            }
                

            // Reads CreditAgree.ID, so CreditAgree must be set by this point.
            this.Title = "Формирование графика погашения ссудной задолженности для договора " + CreditAgree.ID;
        }

        /// <summary>
        /// True only in mode 3 with a positive CLID_param; 0 means a normal, non-history run. In
        /// history mode RealRepayCollection is not loaded from the agreement.
        /// </summary>
        public bool IsHistory
        {
            get
            {
                return _historyId>0;
            }
        }

        public RCreditAgreeBase CreditAgree
        {
            get { return _creditAgree; }
        }

        /// <summary>
        /// Cached once it is non-null. If the agreement has no product, each read asks the
        /// agreement again.
        /// </summary>
        public RProductBase BankProduct
        {
            get
            {
                if (_bankProduct == null)
                {
                    _bankProduct = CreditAgree.BankProduct;
                }
                return _bankProduct;
            }
        }

        /// <summary>
        /// On the first read with a product, takes the product's credit part. A credit line keeps
        /// the part, but still reports Z0106 and terminates. A missing part reports Z0106 and
        /// returns null. Because the field stays null in that case, each later read repeats the
        /// error and the termination.
        /// </summary>
        public RCreditProductPart CreditProduct
        {
            get
            {
                if (_creditProduct == null && BankProduct != null)
                {
                    if (BankProduct.CreditProductPart != null)
                    {
                        _creditProduct = BankProduct.CreditProductPart;
                        if (_creditProduct.IsCreditLine)
                        {
                            // The error text gets the agreement id twice: once at the start of the
                            // argument and once inside the sentence.
                            SetError("Z0106", CreditAgree.ID + ".\nДоговор " + CreditAgree.ID + " является договором кредитной линии не требующим построения графика погашения!");
                            ShowErrors(ErrorCollection);
                            Activity.Terminate();
                        }
                    }
                    else
                    {
                        SetError("Z0106", CreditAgree.ID.ToString());
                        ShowErrors(ErrorCollection);
                        Activity.Terminate();
                    }

                }
                return _creditProduct;
            }
        }

        public IShema SchemaPercent
        {
            get { return _schemaPercent; }
            set
            {
                _schemaPercent = value;
                NotifyPropertyChanged(() => SchemaPercent);
            }
        }

        public IShema SchemaCommission
        {
            get { return _schemaCommission; }
            set
            {
                _schemaCommission = value;
                NotifyPropertyChanged(() => SchemaCommission);
            }
        }

        public bool IsExistScheduleCommission
        {
            get { return _isExistScheduleCommission; }
            set
            {
                _isExistScheduleCommission = value;
                NotifyPropertyChanged<bool>(() => IsExistScheduleCommission);
            }
        }

        /// <summary>
        /// Валюта договора
        /// </summary>
        public ICurrency Currency
        {
            // Cached only when the agreement has a currency, so a missing currency is looked up
            // again on each read.
            get
            {
                if (_currency == null && CreditAgree != null)
                {
                    if (CreditAgree.AgreeCurrency != null)
                    {
                        _currency = CreditAgree.AgreeCurrency;
                    }
                }
                return _currency;
            }
        }

        /// <summary>
        /// Микромодуль округления суммы договора
        /// </summary>
        public int CRRM
        {
            // Returns 0 when there is no currency, as CRCF below does.
            get { return Currency == null ? 0 : Currency.CRRM; }
        }

        /// <summary>
        /// Учетный курс договора
        /// </summary>
        public decimal CRCF
        {
            get { return Currency == null ? 0 : Currency.CRCF; }
        }

        /// <summary>
        /// Ссудный счет договора
        /// </summary>
        public IAccount LoanDebtAccount
        {
            // Read-only mode takes the loan debt account with the latest CloseDate, whatever its
            // state. Edit mode needs exactly one loan debt account in state Opened or New. For
            // example, one opened and one closed account gives a count of 1 and picks the opened
            // one, while two opened accounts give 2 and an error. No match in either mode reports
            // Z0106, terminates, and leaves the cache null.
            get
            {
                if (_loanDebtAccount == null && CreditAgree != null)
                {
                    if (IsReadOnlyMode)
                    {
                        if (CreditAgree.Accounts.Count(a => a.IsLoanDebtAccount) > 0)
                        {
                            // The Count check above makes sure First finds a match after the
                            // accounts are sorted by CloseDate, newest first.
                            _loanDebtAccount = CreditAgree.Accounts.OrderByDescending(a => a.CloseDate).First(a => a.IsLoanDebtAccount);
                        }
                        else
                        {
                            SetError("Z0106", CreditAgree.ID.ToString());
                            ShowErrors(ErrorCollection);
                            Activity.Terminate();
                        }

                    }
                    else
                    {
                        // The same filter runs up to three times: in this count, then in First or
                        // in the count of the next branch.
                        if (CreditAgree.Accounts.Count(a => a.IsLoanDebtAccount && (a.ApplicationState == AccountState.Opened || a.ApplicationState == AccountState.New)) == 1)
                        {
                            _loanDebtAccount =
                                CreditAgree.Accounts.First(a => a.IsLoanDebtAccount && (a.ApplicationState == AccountState.Opened || a.ApplicationState == AccountState.New));
                        }
                        else if (CreditAgree.Accounts.Count(a => a.IsLoanDebtAccount && (a.ApplicationState == AccountState.Opened || a.ApplicationState == AccountState.New)) > 1)
                        {
                            SetError("Z0106", CreditAgree.ID.ToString());
                            ShowErrors(ErrorCollection);
                            Activity.Terminate();
                        }
                        else
                        {
                            SetError("Z0106", CreditAgree.ID.ToString());
                            ShowErrors(ErrorCollection);
                            Activity.Terminate();
                        }
                    }
                    
                }
                return _loanDebtAccount;
            }
        }

        /// <summary>
        /// Сумма просроченной задолженности
        /// </summary>
        public decimal ArrearSum
        {
            get { return _arrearSum; }
            // Notifies both ArrearSum and ArrearString, even when the new value equals the old
            // one.
            set
            {
                _arrearSum = value;
                NotifyPropertyChanged(() => ArrearSum);
                NotifyPropertyChanged(() => ArrearString);
            }
        }

        /// <summary>
        /// Превышен максимальное кол-во итераций при построении графика
        /// </summary>
        public bool IsMaxIter
        {
            get { return _isMaxIter; }
            set
            {
                _isMaxIter = value;
                NotifyPropertyChanged<bool>(() => IsMaxIter);
            }
        }

        /// <summary>
        /// Способ распределения части процентов на дисконт
        /// </summary>
        public INamedValue MethodDistributePerc
        {
            get { return _methodDistributePerc; }
            set 
            {
                _methodDistributePerc = value;
                NotifyPropertyChanged(() => MethodDistributePerc);
            }
        }

        /// <summary>
        /// использованный метод распределения % при формировании исходного графика
        /// </summary>
        private INamedValue OrigMethodDistributePerc { get; set; }

        /// <summary>
        /// Перечень альтернативных вариантов - "способ распределения % на дисконт"
        /// </summary>
        public ICollection<INamedValue> ListMethodDistributePerc
        {
            // Built once, on the first read. Type 101 and type 109 each take the possible values
            // of their own metadata attribute. Any other agreement type gets an empty list, so no
            // distribution method can be offered.
            get 
            {
                if (_listMethodDistributePerc == null)
                {
                    if (_typeIdAgree == 101) //РазмещенныеДенежныеВклады
                        _listMethodDistributePerc = 
                            CreditAgree.MetadataObject.Attributes.FindByINCD(25).PossibleValues;
                    else if (_typeIdAgree == 109) //КредитныйДоговор
                        _listMethodDistributePerc =
                            CreditAgree.MetadataObject.Attributes.FindByINCD(11).PossibleValues;
                    else  //другие договора - конвертированные
                        _listMethodDistributePerc = new List<INamedValue>();
                }
                return _listMethodDistributePerc;
            }
        }

        /// <summary>
        /// Фактическое погашение задолженности по договору
        /// </summary>
        public IList<StreamRepayment> RealRepayCollection
        {
            // Built once from the agreement's repayment streams, in non-history mode only. In
            // history mode it stays null until something assigns it through the setter. The empty
            // list made first is replaced at once by the loaded streams.
            get
            {
                if (_realRepayCollection == null && !IsHistory)
                {
                    _realRepayCollection = new List<StreamRepayment>();
                    ListStreamsRepayment streamRepayments = new ListStreamsRepayment(CreditAgree.ID);
                    streamRepayments.Load();
                    _realRepayCollection = streamRepayments;
                }
                return _realRepayCollection;
            }
            set
            {
                _realRepayCollection = value;
                NotifyPropertyChanged(() => RealRepayCollection);
            }
        }

        /// <summary>
        /// Основная часть плановых потоков графика
        /// </summary>
        private IList<StreamRepayment> MainScheduleCollection { get; set; }

        /// <summary>
        /// Основные данные графика
        /// </summary>
        public IList<ResultTableRow> ResultTableData
        {
            // The getter creates an empty list without raising a notification. Only assigning a
            // new list through the setter tells bindings to refresh.
            get
            {
                if (_resultTableData == null)
                {
                    _resultTableData = new List<ResultTableRow>();
                }
                return _resultTableData;
            }
            set
            {
                _resultTableData = value;
                NotifyPropertyChanged(() => ResultTableData);
            }
        }

        /// <summary>
        /// Данные графика погашения ссудной задолженности
        /// </summary>
        public IList<StreamRepaymentDebt> ScheduleDebts { get; set; }

        /// <summary>
        /// Данные для вкладки Погашение ссудной задолженности
        /// </summary>
        public ObservableCollection<DebtTableRow> RepayDebtTableData
        {
            // Same pattern as ResultTableData: created empty on first read, and the setter
            // replaces the whole collection and notifies. Rows added to the existing collection
            // notify through ObservableCollection itself.
            get
            {
                if (_repayDebtTableRows == null)
                {
                    _repayDebtTableRows = new ObservableCollection<DebtTableRow>();
                }
                return _repayDebtTableRows;
            }
            set
            {
                _repayDebtTableRows = value;
                NotifyPropertyChanged(() => RepayDebtTableData);
            }
        }

        /// <summary>
        /// Исходные данные для вкладки Погашение ссудной задолженности
        /// </summary>
        private IList<DebtTableRow> RepayDebtTableDataOriginal { get; set; }

        /// <summary>
        /// Список выделенных строк в таблице вкладке Погашение ссудной задолженности
        /// </summary>
        public ObservableCollectionAdv<object> SelectedDebtRows
        {
            // Never null when read. Assigning a different instance notifies SelectedDebtRows, so
            // the grid's selection binding is rebound.
            get
            {
                if (_selectedDebtRows == null)
                {
                    _selectedDebtRows = new ObservableCollectionAdv<object>();
                }
                return _selectedDebtRows;
            }
            set
            {
                _selectedDebtRows = value;
                NotifyPropertyChanged(() => SelectedDebtRows);
            }
        }

        /// <summary>
        /// Резервная копия исходного графика погашения ссудной задолженности
        /// </summary>
        public List<DebtTableRow> BackUpN46
        {
            // Empty until a backup is assigned, so an empty list means no backup of the debt
            // schedule has been taken.
            get
            {
                if (_backUpN46 == null)
                {
                    _backUpN46 = new List<DebtTableRow>();
                }
                return _backUpN46;
            }
            set
            {
                _backUpN46 = value;
                NotifyPropertyChanged(() => BackUpN46);
            }
        }

        /// <summary>
        /// Данные плановых потоков по начислению и погашению процентов
        /// </summary>
        public IList<StreamRepayment> SchedulePerc { get; set; }

        /// <summary>
        /// Данные для вкладки Погашение процентов
        /// </summary>
        public ObservableCollection<PercentTableRow> RepayPercTableData
        {
            // Shares the row type with the commission tab, but keeps its own instance, so the two
            // tabs never share rows.
            get
            {
                if (_repayPercTableRows == null)
                {
                    _repayPercTableRows = new ObservableCollection<PercentTableRow>();
                }
                return _repayPercTableRows;
            }
            set
            {
                _repayPercTableRows = value;
                NotifyPropertyChanged(() => RepayPercTableData);
            }
        }

        /// <summary>
        /// Список выделенных строк в таблице вкладке Погашение процентов
        /// </summary>
        public ObservableCollectionAdv<object> SelectedPercRows
        {
            // Lazily created like the debt selection, and separate from it, so selecting rows in
            // one tab does not change the selection in another.
            get
            {
                if (_selectedPercRows == null)
                {
                    _selectedPercRows = new ObservableCollectionAdv<object>();
                }
                return _selectedPercRows;
            }
            set
            {
                _selectedPercRows = value;
                NotifyPropertyChanged(() => SelectedPercRows);
            }
        }

        /// <summary>
        /// Данные плановых потоков по начислению и погашению комиссия банка
        /// </summary>
        public IList<StreamRepayment> ScheduleComm { get; set; }

        /// <summary>
        /// Данные для вкладки Погашение комиссия банка
        /// </summary>
        public ObservableCollection<PercentTableRow> RepayCommTableData
        {
            // Created empty on the first read, like the percent tab's collection. It stays empty
            // when the agreement has no commission schedule to show.
            get
            {
                if (_repayCommTableRows == null)
                {
                    _repayCommTableRows = new ObservableCollection<PercentTableRow>();
                }
                return _repayCommTableRows;
            }
            set
            {
                _repayCommTableRows = value;
                NotifyPropertyChanged(() => RepayCommTableData);
            }
        }

        /// <summary>
        /// Список выделенных строк в таблице вкладке Погашение комиссии банка
        /// </summary>
        public ObservableCollectionAdv<object> SelectedCommRows
        {
            // Selection for the commission tab, created on first read. The setter notifies only
            // when a new collection instance is assigned.
            get
            {
                if (_selectedCommRows == null)
                {
                    _selectedCommRows = new ObservableCollectionAdv<object>();
                }
                return _selectedCommRows;
            }
            set
            {
                _selectedCommRows = value;
                NotifyPropertyChanged(() => SelectedCommRows);
            }
        }

        /// <summary>
        /// Доступные статусы потока в таблице ссудной задолженности
        /// </summary>
        public Dictionary<int, string> AvailStatusSsud
        {
            // Built once and then reused. Keys run from -1 to 2, and -1 marks a preliminary
            // stream. The rest are unpaid, paid and overdue, in that order.
            get
            {
                if (_availStatusSsud == null)
                {
                    _availStatusSsud = new Dictionary<int, string>
                    {
                        {-1, "предварит."},
                        {0, "не погашена"}, 
                        {1, "погашена"},
                        {2, "просрочена"}
                    };
                }
                return _availStatusSsud;
            }
        }
    }
}
