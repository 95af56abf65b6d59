/*
 * Backs an editing form for an early-repayment source document, exposing the document held in
 * _EarlyRepayment, its credit agreement, an optional deposit agreement and the source account as
 * bindable properties, plus flags that switch fields on and off by mode. The mode flags and the
 * inputs IDClient, IDClientIdentDoc, RecalScheduleTypeDefault and AccountingTransactionDate only
 * take effect if they are set before EarlyRepayment is first read, because that first read creates
 * or loads the document once and fills its defaults. Choosing a credit agreement, directly or
 * through IDCreditAgree in create mode, clears the deposit agreement, sets the client and raises
 * the properties derived from the agreement. Choosing a deposit agreement picks the source
 * account. Changes made inside the document come back through EarlyRepayment_PropertyChanged. On
 * OK, OnValidate and the IDataErrorInfo indexer report missing data, and VirtOnSave writes the
 * document before the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Business.AgreeCredit.Agree;
using QUARATOR.Business.AgreeCredit.Client;
using QUARATOR.Common;
using QUARATOR.Core.TypeUtility;
using QUARATOR.Business.Agree;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;

using System.ComponentModel;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Business.AgreeCredit;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.AgreeDeposit;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core.DataOption;

namespace QUARATOR.Business.Repayment.DALDAVEL.ViewModels
{
    /// <summary>
    /// Документ - источник - Досрочное погашение
    /// </summary>
    internal class EarlyRepaymentSourceDocViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel, System.ComponentModel.IDataErrorInfo
    {

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public EarlyRepaymentSourceDocViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        private bool bIsEditMode;

        /// <summary>
        /// Setting this raises a change notification for IsEditMode only; IsEnabled, IsReadOnly and
        /// the other mode-derived flags are getters that recompute from it when they are read.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return bIsEditMode;
            }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        private bool bIsCreateMode;
        /// <summary>
        /// Chooses between creating a new document and loading an existing one in EarlyRepayment,
        /// and gates _fillCreditAgree in the IDCreditAgree setter, so it has to be set before
        /// either of those runs.
        /// </summary>
        public bool IsCreateMode
        {
            get
            {
                return bIsCreateMode;
            }
            set
            {
                bIsCreateMode = value;
            }
        }
        private bool bIsCancelatioMode;

        public bool IsCancelationMode
        {
            get
            {
                return bIsCancelatioMode;
            }
            set
            {
                bIsCancelatioMode = value;
            }
        }
        /// <summary>
        /// Документ - источник виден
        /// </summary>
        private bool bIsSourceVisibly;
        /// <summary>
        /// Документ - источник виден
        /// </summary>
        public bool IsSourceVisibly
        {
            get
            {
                return bIsSourceVisibly;
            }
            set
            {
                bIsSourceVisibly = value;
            }
        }

        

        /// <summary>
        /// Passed unchanged to GetDebtFromDate when CreditAgreePercentDebtFromDate is computed.
        /// </summary>
        private string sCodeDebtList;
        public string CodeDebtList
        {
            get
            {
                return sCodeDebtList;
            }
            set
            {
                sCodeDebtList = value;
            }
        }

        
        /// <summary>
        /// A date supplied from outside; when it has a value, _initEarlyRepayment copies it into a
        /// new document and IsEnableAccountingTransactionDate turns false so the user cannot change
        /// it.
        /// </summary>
        internal Nullable<DateTime> AccountingTransactionDate { get; set; }

        private Decimal _recalScheduleTypeDefault;
        /// <summary>
        /// Read once, when a new document is created, and mapped to a RecalcScheduleTypes value
        /// there; changing it afterwards has no effect on the document.
        /// </summary>
        public Decimal RecalScheduleTypeDefault
        {
            get {
                return _recalScheduleTypeDefault;
            }
            set {
                _recalScheduleTypeDefault = value;
            }
        }

        private Nullable<decimal> dIDCreditAgree;
        public decimal? IDCreditAgree
        {
            get { return dIDCreditAgree; }
            // The agreement is loaded only when create mode is already on and the id is not null;
            // in any other mode the id is only stored.
            set
            {
                dIDCreditAgree = value;
                if (IsCreateMode && dIDCreditAgree.HasValue)
                {
                    _fillCreditAgree();
                }
            }
        }

        private Nullable<decimal> _IDClient = null;
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        public decimal? IDClient
        {
            get { return _IDClient; }
            // Used for the client of a new document, as the fallback client when the credit
            // agreement is cleared, and as the PersonID filter for choosing credit agreements.
            set
            {
                _IDClient = value;
            }
        }

        private Nullable<decimal> _IDClientIdentDoc = null;
        /// <summary>
        /// Идентификатор документа клиента
        /// </summary>
        public decimal? IDClientIdentDoc
        {
            get { return _IDClientIdentDoc; }
            // Matched against the type id of each identity document of the client in
            // _SetClientIdentDoc.
            set
            {
                _IDClientIdentDoc = value;
            }
        }

        private string _ACGNList = String.Empty;
        /// <summary>
        /// Список ОПГС (через запятую)
        /// </summary>
        public string ACGNList {
            get
            { return _ACGNList; }
            // The text is parsed into _IdAcgnList and then RepaytmentAccounts is raised. An
            // unchanged value is skipped. A null or empty value returns early from _SetACGNList,
            // so the ids parsed from an earlier value stay in place.
            set
            {
                if (_ACGNList != value)
                {
                    _ACGNList = value;
                    _SetACGNList(_ACGNList, _IdAcgnList);
                    RaisePropertyChanged(() => RepaytmentAccounts);
                }
            }
        }

        private string _BACPList = "16";
        /// <summary>
        /// Список ОПДО (через запятую)
        /// </summary>
        public string BACPList {
            get
            { return _BACPList; }
            // Feeds the AgreeTypeCategory parameter of the deposit-agreement selection, so the
            // parameters property is raised when the text changes.
            set
            {
                if (_BACPList != value)
                {
                    _BACPList = value;
                    RaisePropertyChanged(() => GetDepositAgreeTypicalOperationParameters);
                }
            }
        }

        bool _isShowAttributeValueViewer = true;
        /// <summary>
        /// Признак апдейта атрибутов
        /// </summary>
        public bool IsShowAttributeValueViewer {
            get
            {
                return _isShowAttributeValueViewer;
            }
            set 
            {
                _isShowAttributeValueViewer = value;
            }
        }

        private bool _isShowAllAvailableMoney = true;
        /// <summary>
        /// Признак использовать все доступные средства
        /// </summary>
        public bool IsShowAllAvailableMoney
        {
            // Always false outside create mode, whatever value has been stored.
            get { return IsCreateMode && _isShowAllAvailableMoney; }
            set
            {
                _isShowAllAvailableMoney = value;
            }
        }

        private bool isClientExpanded;

        public bool IsClientExpanded
        {
            get { return isClientExpanded; }
            set
            {
                isClientExpanded = value;
                NotifyPropertyChanged(() => IsClientExpanded);
            }
        }

        #region Свойства доступности элементов интерфейса
       
        /// <summary>
        /// Элементы формы доступны только в режиме редактирования или отмены
        /// </summary>
        public bool IsEnabled
        {
            // True in edit mode or in cancellation mode, and false in plain view or create mode.
            get { return IsEditMode || IsCancelationMode; }
        }

        /// <summary>
        /// Элементы формы доступны только для чтения в режиме не редактирования
        /// </summary>
        public bool IsReadOnly
        {
            get { return !IsEditMode; }
        }

        /// <summary>
        /// Элементы формы доступны только для чтения в режиме отмены и режиме просмотра
        /// </summary>
        public bool IsReadOnlyCreditAgree
        {
            // Read-only outside edit mode, and also once an agreement is set, so an agreement that
            // has been chosen cannot be replaced through this field.
            get { return IsReadOnly || CreditAgree != null; }
        }

        /// <summary>
        /// Признак - включен режим отладки, то кнопка переключения источников документов видна.
        /// </summary>
        public bool IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        /// <summary>
        /// Надпись на кнопке Отмена: если виден только "Закрыть"
        /// В остальных случаях "Отменить"
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                // IsReadOnly is simply the inverse of edit mode, so the button reads "Закрыть" in
                // every mode except edit.
                if (IsReadOnly)
                {
                    return "Закрыть";
                }
                else
                {
                    return "Отменить";
                }
            }
        }

        /// <summary>
        /// Проверка на состояние отмененного досрочного погашения
        /// </summary>
        public bool IsCancellation
        {
            get
            {
                // Compares the state with 10, the same value _initEarlyRepayment writes into State
                // in cancellation mode.
                return EarlyRepayment.StateDoc != null && EarlyRepayment.StateDoc.ApplicationStateID == 10;
            }
        }
        /// <summary>
        /// Доступность риктора для клиента
        /// </summary>
        public bool IsClientReadOnly
        {
            get
            {
                // The client is locked only outside edit mode and only when the document already
                // carries a source client id.
                return IsReadOnly && EarlyRepayment.SourceDocClientId.HasValue;
            }
        }

        /// <summary>
        ///  Назначение досрочного погашения доступно, если кредитный  договор  выбран
        /// </summary>
        public bool IsCreditAgreeSelected
        {
            get
            {
                return EarlyRepayment.CreditAgree != null;
            }
        }

        /// <summary>
        /// Назначение (вложения) досрочного погашения доступно, если кредитный договор выбран
        /// </summary>
        public bool IsDepositAgreeSelected
        {
            get
            {
                // Requires the credit agreement first, because changing the credit agreement
                // always clears the deposit agreement.
                return IsCreditAgreeSelected && DepositAgree != null;
            }
        }
        
        /// <summary>
        /// Поле ввода суммы доступно, если не режим просмотра и не режим редактирования
        /// </summary>
        public bool IsSumEnabled
        {
            get
            {
                // True in any mode that is neither create nor edit; in create or edit mode it is
                // true only for a partial repayment that does not use all available money. For
                // example, a full repayment in edit mode gives false.
                return (!IsCreateMode && !IsEditMode) || ((IsPartialRepayment) && !EarlyRepayment.AllAvailableMoney);
            }
        }

        /// <summary>
        /// Поле ввода суммы видно при создании и если сумма <> 0 (сумма в счете оплаты может быть не задана)
        /// </summary>
        public bool IsSumVisible
        {
            get
            {
                // Outside create mode the field hides only for a stored amount of exactly 0. For
                // example, an amount of 0 gives false, while null or 500 gives true.
                if (IsCreateMode)
                {
                    return true;
                }
                decimal? sum = EarlyRepayment.Amount;
                return sum != 0 || !sum.HasValue;
            }
        }

        /// <summary>
        /// Поле признак использовать все доступные средства
        /// </summary>
        public bool IsTitleUseAllMoney
        {
            get
            {
                // True only when the sum field is hidden, which means an amount of 0 outside
                // create mode, and the repayment is partial, so that zero is shown as a
                // use-all-money title.
                if (IsSumVisible)
                {
                    return false;
                }
                if (IsPartialRepayment)
                {
                    decimal? sum = EarlyRepayment.Amount;
                    return sum != null && sum == 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Поле ввода суммы видно при создании и если сумма <> 0 (сумма в счете оплаты может быть не задана)
        /// </summary>
        public bool IsTitleSumm
        {
            get
            {
                // The sum title shows whenever either the amount field or the use-all-money title
                // is shown.
                return IsSumVisible || IsTitleUseAllMoney;
            }
        }

        /// <summary>
        /// Доступность выбора документа - источника: доступен в режиме документа и видим
        /// </summary>
        public bool IsSourceEditVisibly
        {
            // Editing the source needs the source to be visible and the form to be in edit or
            // create mode.
            get { return IsSourceVisibly && (IsEditMode || IsCreateMode); }
        }

        /// <summary>
        /// Видимость документа - источника
        /// </summary>
        public bool IsSourceReadVisibly
        {
            get
            {
                return IsSourceVisibly && IsReadOnly;
            }
        }

        /// <summary>
        /// Дата проводки доступна, если выбран кредитный договор и дата не задана извне
        /// </summary>
        public bool IsEnableAccountingTransactionDate
        {
            get
            {
                // With no credit agreement the date is always disabled; with one, it is disabled
                // only when the date was supplied from outside.
                if (IsCreditAgreeSelected)
                {
                    return !AccountingTransactionDate.HasValue;
                }
                return false;
            }
        }

        /// <summary>
        /// Счета после погашения видны, если задан список ОПГС
        /// </summary>
        public bool IsShowRepaytmentAccount
        {
            get
            {
                // Depends on the parsed ids rather than on the ACGNList text, so a list made only
                // of unparsable entries still hides the accounts.
                return _IdAcgnList.Count > 0;
            }
        }

        /// <summary>
        /// Документ досрочного погашения
        /// </summary>
        public REarlyRepaymentSourceDoc EarlyRepayment
        {
            get
            {
                // The document is created or loaded only once; every later read returns the cached
                // instance and goes through the guard in _initEarlyRepayment.
                if (_EarlyRepayment == null)
                {
                    if (IsCreateMode)
                    {
                        // A new document is created under the id of the first operation document
                        // in ScriptState, with the fixed type passed to CreateObject.
                        decimal documentId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).ID;
                        _EarlyRepayment = RBusinessObjectFactory.Current.CreateObject(documentId, 194L) as REarlyRepaymentSourceDoc;
                        // RecalScheduleTypeDefault maps 0 to NumberPayments and 1 to MonthlyPayment;
                        // any other value, including 2 or a fraction, gives None.
                        EarlyRepayment.RecalScheduleType = RecalScheduleTypeDefault == 0
                            ? RecalcScheduleTypes.NumberPayments
                            : (RecalScheduleTypeDefault == 1 ? RecalcScheduleTypes.MonthlyPayment : RecalcScheduleTypes.None);
                        // The lines above read the EarlyRepayment property again; at that point
                        // _EarlyRepayment is already set, so _initEarlyRepayment runs first, and
                        // the schedule type, client and identity document are applied after the
                        // defaults.
                        _SetClient(EarlyRepayment, IDClient);
                        _SetClientIdentDoc(EarlyRepayment, IDClientIdentDoc);
                    }
                    else
                    {
                        // In view, edit or cancellation mode the existing document is fetched by
                        // the primary object id and type of the first operation document.
                        decimal primaryObjectId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        decimal primaryObjectTypeId = (decimal)ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                        _EarlyRepayment = RBusinessObjectFactory.Current.GetObject(primaryObjectId, primaryObjectTypeId) as REarlyRepaymentSourceDoc;
                    }
                }
                // Runs on every read, but the _alreadyInitEarlyRepayment flag limits the work to
                // the first call.
                _initEarlyRepayment();
                return _EarlyRepayment;
            }
        }

        /// <summary>
        /// Set once _initEarlyRepayment has finished; it is never reset, so the defaults are
        /// written a single time per view model.
        /// </summary>
        private Boolean _alreadyInitEarlyRepayment;

        /// <summary>
        /// Подготовка документа досрочного погашения
        /// </summary>
        private void _initEarlyRepayment()
        {
            if (!_alreadyInitEarlyRepayment)
            {
                // The handler is removed before the fields are filled and attached again at the
                // end, so the default values below do not reach EarlyRepayment_PropertyChanged and
                // the handler is attached only once.
                _EarlyRepayment.PropertyChanged -= EarlyRepayment_PropertyChanged;
                if (!IsCreateMode && (_EarlyRepayment != null) && !_EarlyRepayment.IsLoad)
                {
                    // Existing documents are loaded lazily, and only if they are not loaded yet.
                    _EarlyRepayment.Load();
                }

                if (IsCreateMode)
                {
                    // Заполнение реквизитов
                    _EarlyRepayment.New = true;
                    // The document number comes from the document itself, based on
                    // ScriptState.ODDT.
                    _EarlyRepayment.Name = _EarlyRepayment.GetNumber(ScriptState.ODDT);
                    _EarlyRepayment.RepaymentType = RepaymentTypes.Partial;
                    _EarlyRepayment.RecipientType = 1; // "Физическое лицо"
                    _EarlyRepayment.Source = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.rctTransTableID).FindByID(0);
                    _EarlyRepayment.NonTradeOperation = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NonTradeOperations).FindByID("811");
                    _EarlyRepayment.SumType = 1;
                    _EarlyRepayment.TypicalOperationDocument = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).TypicalOperationDocument as RTypicalOperationDocument;
                    _EarlyRepayment.FRID = ScriptState.EMID;

                    // Left unset when no date was supplied, so the user can enter it.
                    if (AccountingTransactionDate.HasValue)
                    {
                        _EarlyRepayment.AccountingTransactionDate = AccountingTransactionDate;
                    }
                }
                if (IsCancelationMode)
                {
                    // Cancellation stamps ScriptState.ODDT as the cancellation date and sets state
                    // 10, which IsCancellation tests. State and StateDoc are raised by hand so
                    // bindings refresh.
                    _EarlyRepayment.CancellationDate = ScriptState.ODDT;
                    _EarlyRepayment.State = 10;
                    _EarlyRepayment.RaisePropertyChanged(() => EarlyRepayment.State);
                    _EarlyRepayment.RaisePropertyChanged(() => _EarlyRepayment.StateDoc);
                }
                _EarlyRepayment.PropertyChanged += EarlyRepayment_PropertyChanged;
                _alreadyInitEarlyRepayment = true;
            }            
        }

        private void EarlyRepayment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Maps changes inside the document to the view-model properties that derive from them;
            // a property that is not listed here refreshes nothing in this view model.
            switch (e.PropertyName)
            {
                case "AccountingTransactionDate":
                    // Both debt amounts are computed for the accounting transaction date, so they
                    // must be recomputed when it changes.
                    NotifyPropertyChanged(() => CreditAgreePercentDebtFromDate);
                    NotifyPropertyChanged(() => CreditAgreeFullDebtFromDate);
                    break;

                case "AllAvailableMoney":
                    RaisePropertyChanged(() => IsSumEnabled);
                    break;

                case "CreditAccount":
                   // This also covers source accounts set by DepositAgree and by the CreditAccount
                   // setter, which raise nothing themselves.
                   RaisePropertyChanged(() => CreditAccount);
                   RaisePropertyChanged(() => RestCreditAccount);
                    break;

            }
        }

        #endregion

        #region Свойства досрочного погашения

        private REarlyRepaymentSourceDoc _EarlyRepayment;

        public String ID
        {
            // The custom format prints the integer digits with no group separators and rounds away
            // any fraction. For example, 12345 gives "12345".
            get { return EarlyRepayment.ID.ToString("###########"); }
        }

        public string StateName
        {
            get
            {
                if (EarlyRepayment.StateDoc != null)
                {
                    return EarlyRepayment.StateDoc.Name;
                }
                else
                {
                    return "Не определено";
                }
            }
        }

        public bool IsPartialRepayment
        {
            // Together with IsFullRepayment this forms a radio-button pair.
            get { return EarlyRepayment.RepaymentType == RepaymentTypes.Partial; }
            set
            {
                // Setting false does not change the document, because the other button of the pair
                // writes the new type. Every dependent flag is raised either way.
                if (value)
                {
                    EarlyRepayment.RepaymentType = RepaymentTypes.Partial;
                }

                RaisePropertyChanged(() => IsPartialRepayment);
                RaisePropertyChanged(() => IsFullRepayment);
                RaisePropertyChanged(() => IsRecalcMontly);
                RaisePropertyChanged(() => IsRecalcNumber);
                RaisePropertyChanged(() => IsSumEnabled);
            }
        }

        public bool IsFullRepayment
        {
            get { return EarlyRepayment.RepaymentType == RepaymentTypes.Full; }
            set
            {
                // Setting false leaves the type unchanged; only setting true writes Full.
                if (value)
                {
                    EarlyRepayment.RepaymentType = RepaymentTypes.Full;
                }

                RaisePropertyChanged(() => IsFullRepayment);
                RaisePropertyChanged(() => IsPartialRepayment);
                RaisePropertyChanged(() => IsRecalcMontly);
                RaisePropertyChanged(() => IsRecalcNumber);
                RaisePropertyChanged(() => IsSumEnabled);
            }
        }

        public bool IsRecalcMontly
        {
            // Together with IsRecalcNumber this forms a radio-button pair over RecalScheduleType;
            // a value of None leaves both false.
            get { return EarlyRepayment.RecalScheduleType == RecalcScheduleTypes.MonthlyPayment; }
            set
            {
                // Setting false changes nothing, so that clearing one button of the pair does not
                // overwrite the value the other has just written.
                if (value)
                {
                    EarlyRepayment.RecalScheduleType = RecalcScheduleTypes.MonthlyPayment;
                }

                RaisePropertyChanged(() => IsRecalcMontly);
                RaisePropertyChanged(() => IsRecalcNumber);
            }
        }

        public bool IsRecalcNumber
        {
            get { return EarlyRepayment.RecalScheduleType == RecalcScheduleTypes.NumberPayments; }
            set
            {
                if (value)
                {
                    EarlyRepayment.RecalScheduleType = RecalcScheduleTypes.NumberPayments;
                }

                RaisePropertyChanged(() => IsRecalcNumber);
                RaisePropertyChanged(() => IsRecalcMontly);
            }
        }

        public RClientCreditAgree CreditAgree
        {
            // Reading EarlyRepayment here may itself create or load the document, so the null
            // checks only matter if creation fails.
            get { return (EarlyRepayment != null) ? EarlyRepayment.CreditAgree : null; }
            set
            {
                if (EarlyRepayment == null)
                {
                    return;
                }
                
                // Assigning the same agreement again is ignored, so none of the resets below run.
                if (EarlyRepayment.CreditAgree != value)
                {
                    EarlyRepayment.CreditAgree = value;
                    // A new credit agreement makes any earlier deposit agreement invalid, so it is
                    // cleared first.
                    DepositAgree = null;
                    IsLongAction = true;
                    if (EarlyRepayment.CreditAgree != null && EarlyRepayment.New)
                    {
                        // For a new document, the client becomes the owner of the agreement. The
                        // sum is rebuilt in the agreement currency, keeping its amount in minimal
                        // units or 0 when that amount is null, and the description uses
                        // CreditAgreeFullDescription, which already reads the new agreement.
                        IClient clientCA = EarlyRepayment.CreditAgree.Owner;
                        _SetClient(EarlyRepayment, clientCA.ID);
                        EarlyRepayment.Sum = new RSum(EarlyRepayment.CreditAgree.AgreeCurrency, EarlyRepayment.Sum.AmountInMinimalUnit.HasValue ? EarlyRepayment.Sum.AmountInMinimalUnit.Value : 0);
                        IsClientExpanded = true;
                        EarlyRepayment.Desc = String.Format("Досрочное погашение кредита {0}", CreditAgreeFullDescription);
                    }
                    else if (EarlyRepayment.CreditAgree == null && EarlyRepayment.New)
                    {
                        // Clearing the agreement on a new document clears the client data and
                        // description, then restores the client passed in through IDClient, if
                        // there is one.
                        EarlyRepayment.Client = null;
                        EarlyRepayment.TempClientInfo = null;
                        EarlyRepayment.SelectedClientIdentDoc = null;
                        EarlyRepayment.Desc = "";
                        _SetClient(EarlyRepayment, IDClient);
                    }

                    // The identity document is chosen again on every change, because the client
                    // may have changed above.
                    _SetClientIdentDoc(EarlyRepayment, IDClientIdentDoc);
                    NotifyPropertyChanged(() => CreditAgree);
                    NotifyPropertyChanged(() => CreditAgreeFullDescription);
                    NotifyPropertyChanged(() => RepaytmentAccounts);
                    NotifyPropertyChanged(() => IsCreditAgreeSelected);
                    NotifyPropertyChanged(() => IsDepositAgreeSelected);
                    NotifyPropertyChanged(() => IsEnableAccountingTransactionDate);
                    NotifyPropertyChanged(() => CreditAgreeDeactivateDate);
                    NotifyPropertyChanged(() => CreditAgreeDateArrear);
                    NotifyPropertyChanged(() => CreditAgreePercentDebtFromDate);
                    NotifyPropertyChanged(() => CreditAgreeFullDebtFromDate);
                    NotifyPropertyChanged(() => GetDepositAgreeTypicalOperation);
                    NotifyPropertyChanged(() => GetDepositAgreeTypicalOperationParameters);
                    // IsLongAction wraps the whole change, including the client lookup and all the
                    // notifications.
                    IsLongAction = false;
                }
            }
        }
        public string CreditAgreeFullDescription
        {
            get
            {
                if (EarlyRepayment == null || EarlyRepayment.CreditAgree == null)
                {
                    return "- Не задан - ";
                }

                // Formats the agreement name and its subscription date as day.month.year, for
                // example "№ 15 от 03.02.2020".
                return String.Format("№ {0} от {1:dd.MM.yyyy}", EarlyRepayment.CreditAgree.Name, EarlyRepayment.CreditAgree.AgreeSubscriptionDate);
            }
        }

        public RAccount CreditAccount
        {
            get {
                if (EarlyRepayment == null)
                {
                    return null;
                }
                
                return EarlyRepayment.CreditAccount;
            }
            set { 
                if (EarlyRepayment == null)
                {
                    return;
                }
                // Writes only on a real change; the refresh of CreditAccount and RestCreditAccount
                // comes from the document's PropertyChanged through
                // EarlyRepayment_PropertyChanged.
                if (EarlyRepayment.CreditAccount != value)
                {
                    EarlyRepayment.CreditAccount = value;
                   
                }
            }
        }

        /// <summary>
        /// Счета после погашанения
        /// </summary>
        private List<decimal> _IdAcgnList = new List<decimal>();

        public List<RAgreeAccount> RepaytmentAccounts
        {
            get
            {
                // Gives an empty list, never null, when there is no agreement or no parsed ids.
                if (CreditAgree == null || _IdAcgnList.Count < 1)
                    return new List<RAgreeAccount>();

                return CreditAgree.АgreeAccountCollection.Where(_checkRepaymentAccount).ToList();
            }
            
           
        }

        /// <summary>
        /// An account matches when its own type id or its parent type id equals any parsed id, and
        /// it must also have an account attached. For example, with ids [5, 7], an account of type
        /// 9 whose parent type is 7 is kept only if Account is set.
        /// </summary>
        private bool _checkRepaymentAccount(RAgreeAccount acc)
        {
            if (acc.AccountType == null) return false;
   
            foreach (decimal item in _IdAcgnList)
            {
                // The first matching id decides the result, so an account whose Account is null
                // returns false without trying the later ids.
                if (acc.AccountType.ID == item || (acc.AccountType.ParentAccountType != null && acc.AccountType.ParentAccountType.ID == item))
                    return acc.Account != null;
            }

            return false;
        }

        public DateTime? CreditAgreeDateArrear
        {
            get
            {
                if (EarlyRepayment.CreditAgree != null)
                {
                    // The arrear date is asked for relative to ScriptState.ODDT, with arrear type
                    // Any.
                    DateTime dateArrear = ScriptState.ODDT;
                    return EarlyRepayment.CreditAgree.GetDateAnyArrear(dateArrear, RCreditAgreeBase.TypeArrear.Any, true);
                }

                return null;
            }
        }

        public DateTime? CreditAgreeDeactivateDate
        {
            get
            {
                if (EarlyRepayment.CreditAgree == null)
                {
                    return null;
                }
                return EarlyRepayment.CreditAgree.AgreeDeActivateDate;
            }
        }

        public ISum CreditAgreePercentDebtFromDate
        {
            get
            {
                if (EarlyRepayment.CreditAgree == null)
                {
                    return new RSum(RCurrency.Empty, 0);
                }

                // Without an accounting transaction date the debt is a zero sum in the empty
                // currency, the same as with no agreement.
                if (EarlyRepayment.AccountingTransactionDate != null)
                {
                    DateTime date = EarlyRepayment.AccountingTransactionDate.Value;
                    return EarlyRepayment.CreditAgree.GetDebtFromDate(date, CodeDebtList);
                }

                return new RSum(RCurrency.Empty, 0);
            
            }
        }

        public ISum CreditAgreeFullDebtFromDate
        {
            get
            {
                // Zero in the empty currency when either the agreement or the date is missing;
                // otherwise the full debt on that date.
                if (EarlyRepayment.CreditAgree == null || EarlyRepayment.AccountingTransactionDate == null)
                {
                    return new RSum(RCurrency.Empty, 0);
                }

                DateTime date = EarlyRepayment.AccountingTransactionDate.Value;
                return EarlyRepayment.CreditAgree.GetFullDebtFromDate(date);
            
            }
        }

        public ISum RestCreditAccount
        {
            get
            {
                // Falls back to a zero sum in the resident currency when there is no document, no
                // account or no rest.
                if (EarlyRepayment != null && EarlyRepayment.CreditAccount != null && EarlyRepayment.CreditAccount.Rest != null)
                {
                    return EarlyRepayment.CreditAccount.Rest;
                }
                else
                {
                    return new RSum(RCurrency.ResidentCurrency, 0);
                }
            }
        }

        private RClientDepositAgree _depositAgree;
        public RClientDepositAgree DepositAgree
        {
            get { return _depositAgree; }
            set
            {
                // Assigning the same agreement again does nothing.
                if (_depositAgree != value)
                {
                    _depositAgree = value;
                    // Raised by name because AgreeAccountCollection returns the accounts of this
                    // agreement.
                    NotifyPropertyChanged("AgreeAccountCollection");
                    if (_depositAgree != null)
                    {
                        // здесь задаем счет оплаты
                        List<IAccount> deposits = _depositAgree.Accounts.Where(acc => acc.AccountType.ID == 27).ToList();
                        // The first account of type 27 becomes the source account. If the
                        // agreement has none, the current source account is kept and is not
                        // cleared.
                        if (deposits.Count > 0)
                        {
                            EarlyRepayment.CreditAccount = deposits[0] as RAccount;
                        }
                    }
                    NotifyPropertyChanged(() => DepositAgree);
                    NotifyPropertyChanged(() => DepositAgreeFullDescription);
                    NotifyPropertyChanged(() => IsDepositAgreeSelected);
                }
            }
        }
        public string DepositAgreeFullDescription
        {
            get
            {
                if (EarlyRepayment == null || DepositAgree == null)
                {
                    return "- Не задан - ";
                }

                return String.Format("№ {0} от {1:dd.MM.yyyy}", DepositAgree.Name, DepositAgree.AgreeSubscriptionDate);
            }
        }

        public IDictionary<RecalcScheduleTypes, String> RecalScheduleTypeList
        {
            get
            {
                // The pairs come from the RecalcScheduleTypes enumeration, for binding a list of
                // schedule recalculation types.
                return EnumUtility.GetDictionary<RecalcScheduleTypes>();
            }
        }

        public IAccountCollection AgreeAccountCollection
        {
            get
            {
                // Null, rather than an empty collection, when no deposit agreement is chosen.
                if (DepositAgree != null)
                {
                    return DepositAgree.Accounts;
                }
                else
                {
                    return null;
                }
                
            }
        }

        private ITypicalOperation _getCreditAgreeTypicalOperation;
        /// <summary>
        /// Типовая операция, выполняемая при нажатии на кнопку Выбрать
        /// </summary>
        public ITypicalOperation GetCreditAgreeTypicalOperation
        {
            get
            {
                // Looked up on the first read only and cached in the field afterwards.
                if (_getCreditAgreeTypicalOperation == null)
                {
                    _getCreditAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CreditAgree);
                }
                return _getCreditAgreeTypicalOperation;
            }
        }

        private RNamedNullableValueListBase _getCreditAgreeTypicalOperationParameters;
        /// <summary>
        /// Параметры типовой операции, выполняемой при нажатии на кнопку Выбрать
        /// </summary>
        public RNamedNullableValueListBase GetCreditAgreeTypicalOperationParameters
        {
            get
            {
                // до выбора клиента необходимо выбирать кредитные договоры без фильтрации по клиенту.
                _getCreditAgreeTypicalOperationParameters = new RNamedNullableValueList();

                RNamedNullableValue agreeTypeCategory = new RNamedNullableValue("AgreeTypeCategory", new NumberWrapper(12));
                _getCreditAgreeTypicalOperationParameters.Add(agreeTypeCategory);

                RNamedNullableValue agreeStatus = new RNamedNullableValue("AgreeStatus", new StringWrapper("1"));
                _getCreditAgreeTypicalOperationParameters.Add(agreeStatus);

                // The PersonID filter is added only when a client id was supplied; otherwise only
                // the category and status filters apply.
                if (IDClient.HasValue)
                {
                    RNamedNullableValue personID = new RNamedNullableValue("PersonID", new NumberWrapper(IDClient));
                    _getCreditAgreeTypicalOperationParameters.Add(personID);
                }

                return _getCreditAgreeTypicalOperationParameters;
            }
        }

        private ITypicalOperation _getDepositAgreeTypicalOperation;
        /// <summary>
        /// Типовая операция, выполняемая при нажатии на кнопку Выбрать
        /// </summary>
        public ITypicalOperation GetDepositAgreeTypicalOperation
        {
            get
            {
                // Looked up lazily and cached, the same way as GetCreditAgreeTypicalOperation.
                if (_getDepositAgreeTypicalOperation == null)
                {
                    _getDepositAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CreditAgree);
                }
                return _getDepositAgreeTypicalOperation;
            }
        }

        private RNamedNullableValueListBase _getDepositAgreeTypicalOperationParameters;
        /// <summary>
        /// Параметры типовой операции, выполняемой при нажатии на кнопку Выбрать
        /// </summary>
        public RNamedNullableValueListBase GetDepositAgreeTypicalOperationParameters
        {
            get
            {
                // Rebuilt on every read; the category filter takes the current BACPList text,
                // which is why changing BACPList raises this property.
                _getDepositAgreeTypicalOperationParameters = new RNamedNullableValueList();

                RNamedNullableValue agreeTypeCategory = new RNamedNullableValue("AgreeTypeCategory", new StringWrapper(BACPList));
                _getDepositAgreeTypicalOperationParameters.Add(agreeTypeCategory);

                RNamedNullableValue agreeStatus = new RNamedNullableValue("AgreeStatus", new StringWrapper("1"));
                _getDepositAgreeTypicalOperationParameters.Add(agreeStatus);

                // With a client on the document, PersonID is taken from the document client rather
                // than from IDClient, and a second named parameter with value 0 is added.
                if (EarlyRepayment.Client != null)
                {
                    RNamedNullableValue personID = new RNamedNullableValue("PersonID", new NumberWrapper(EarlyRepayment.Client.ClientId));
                    _getDepositAgreeTypicalOperationParameters.Add(personID);

                    personID = new RNamedNullableValue("НеМенятьУстановленныеПараметры", new NumberWrapper(0));
                    _getDepositAgreeTypicalOperationParameters.Add(personID);
                }
                return _getDepositAgreeTypicalOperationParameters;
            }
        }

        #endregion

        /// <summary>
        /// Сетирует список ОПГС
        /// </summary>
        private void _SetACGNList(string ACGNList, List<decimal> IdAcgnList)
        {
            // Null or empty text, or a null target list, returns before anything is cleared.
            if (string.IsNullOrEmpty(ACGNList) || IdAcgnList == null)
            {
                return;
            }

            IdAcgnList.Clear();

            // Entries are split on commas and trimmed. Entries that do not parse as decimals are
            // skipped and duplicates are kept. For example, "5, x,7" gives [5, 7].
            string[] arrACGN = ACGNList.Split(',');
            decimal decAcgn;
            foreach (string item in arrACGN)
            {
                if (Decimal.TryParse(item.Trim(), out decAcgn))
                {
                    IdAcgnList.Add(decAcgn);
                }
            }
        }

        /// <summary>
        /// Setter для клиента
        /// </summary>
        private void _SetClient(REarlyRepaymentSourceDoc doc, Nullable<decimal> IDClient)
        {
            // Without a document or a client id nothing is changed, so an existing client is kept.
            if (doc == null || !IDClient.HasValue)
            {
                return;
            }

            // Client and TempClientInfo are filled from two separate lookups with the same id.
            RHistoricalClient histClient = RHistoricalClient.GetHistoricalClient(IDClient.Value);
            RHistoricalClient histClientTemp = RHistoricalClient.GetHistoricalClient(IDClient.Value);

            doc.Client = histClient;
            doc.TempClientInfo = histClientTemp;
        }

        /// <summary>
        /// Setter для Документа
        /// </summary>
        private void _SetClientIdentDoc(REarlyRepaymentSourceDoc doc, Nullable<decimal> IDClientIdentDoc)
        {
            RHistoricalClientIdentDoc histClientIdentDoc = null;

            // Without a client or an id the selection stays as it is. Otherwise the first identity
            // document whose type id matches is selected, or null when none matches.
            if (doc != null && doc.Client != null && IDClientIdentDoc.HasValue)
            {
                foreach (var item in doc.Client.IdentDocs)
                {
                    if (item.Type.ID == IDClientIdentDoc)
                    {
                        histClientIdentDoc = item;
                        break;
                    }
                }

                doc.SelectedClientIdentDoc = histClientIdentDoc;
            }
        }

        /// <summary>
        /// Заполнение меню и визуалов кредитным договором
        /// </summary>
        private void _fillCreditAgree()
        {
            RClientCreditAgree repayAgr = null;

            try
            {
                // If the lookup gives no RClientCreditAgree, the cast yields null and Load throws,
                // so that case also takes the error path below.
                repayAgr = RBusinessObjectFactory.Current.GetObject(this.dIDCreditAgree, typeof(RClientCreditAgree)) as RClientCreditAgree;
                repayAgr.Load();
            }
            catch (Exception)
            {
                repayAgr = null;
                
                RErrorCollection errCol = new RErrorCollection();
                // The error text shows the id converted to Int64, which rounds any fraction to a
                // whole number.
                errCol.Add(new RError("RE131", string.Format("c идентификатором {0}", Convert.ToInt64(this.dIDCreditAgree).ToString())));
                this.ShowErrors(errCol);
            }

            // Runs after a failure as well, so the agreement is cleared; for a new document that
            // also resets the client in the CreditAgree setter.
            this.CreditAgree = repayAgr;
        }

        #region Команды

        /// <summary>
        /// При закрытии мы должны закрыть документ корретно
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Earlier errors are cleared so that only the cancel marker, or nothing, remains when
            // the form closes.
            if (ScriptState.ErrorCollection.Count > 0)
            {
                ScriptState.ErrorCollection.Clear();
            }
            if (IsCreateMode)
            {
                // In create mode, closing records USER_CANCEL in ScriptState so the caller can
                // tell that the new document was abandoned.
                ScriptState.ErrorCollection.Add(RError.USER_CANCEL);
            }

            base.OnCloseCommand();
        }


        /// <summary>
        /// Проверка данных при нажатии кнопки ОК
        /// </summary>
        protected override void OnValidate()
        {

            // The source-account rule is skipped in cancellation mode and applies only while the
            // source is visible.
            if (!IsCancelationMode && (IsSourceVisibly && CreditAccount == null))
            {
                ScriptState.AddError("Необходимо выбрать Счёт - источник погашения.", "");
            }

            base.OnValidate();
        }

        /// <summary>
        /// Переопределение сохранения документа
        /// </summary>
        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            if (EarlyRepayment != null)
            {
                // For a full repayment or when all available money is used, the amount is saved as
                // null rather than as the value entered.
                if (IsFullRepayment || EarlyRepayment.AllAvailableMoney)
                {
                    EarlyRepayment.Sum.Amount = null;
                }
                // The document is saved with the same provider before the base save runs.
                EarlyRepayment.Save(provider);
            }
            
            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion

        #region IDataErrorInfo Members

        string System.ComponentModel.IDataErrorInfo.Error
        {
            // No error is reported for the object as a whole; errors are given per property by the
            // indexer below.
            get { return null; }
        }

        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // The agreement is required in every mode, while the source account is required
                // only while the source is visible.
                if (propertyName == "CreditAgree" && CreditAgree == null)
                {
                    return "Необходимо указать кредитный договор.";
                }
                if (propertyName == "CreditAccount" && (IsSourceVisibly && CreditAccount == null))
                {
                    return "Необходимо выбрать Счёт - источник погашения.";
                }
                return null;

            }
        }

        #endregion
    }
}
