/*
 * Drives a retail phase form around one phase document that OnInitialize gets from the abstract
 * GetPhaseDocumentOnCreate; most bound properties read and write that document, so OnInitialize
 * must run before they are used. Initialization chooses the operation document and its state, then
 * presets participants, agreements, rate, number and any earlier accounting. Calculation saves the
 * form, rebuilds accounting transactions and sums, validates and commits, with a second pass when
 * ShowErrors returns true. OK runs child modal steps (token, template confirmation) that end in
 * completing the operation element, while closing backs the work off. Lookups run as operation
 * engine activities whose Terminated handlers write results back.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using QUARATOR.Activity.Core;
    using QUARATOR.Activity.OperationEngine;
    using QUARATOR.BankOperation;
    using QUARATOR.Business.Accounting;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.Agree.LegalAgree;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Document;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Legal;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment;
    using QUARATOR.Business.Payment.Service;
    using QUARATOR.Business.PaymentDirectories;
    using QUARATOR.Business.PaymentTemplate;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.GR3.Collection;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.DataExport.DALDAVEL.Service;
    using QUARATOR.FinancialMonitoring.Oes;
    using QUARATOR.Payment.DALDAVEL.Applications.Activities;
    using LANVOVO.Payment.DALDAVEL.Service;
    using QUARATOR.TypeManager;
    using QUARATOR.Unity.Core;
  
    /// <summary>
    /// Базовый класс для ViewModel этапов для операций ... в рознице касса/операционист.
    /// </summary>
    public abstract class RRetailOperPhaseViewModel : RBaseOperPhaseViewModel
    {
        #region Fields
        /// <summary>
        /// Cache for VopcCollection; filled on first read from the shared directory pull and kept
        /// for the life of the view model.
        /// </summary>
        private RCurrencyTransactionDirectoryCollection vopcCollection = null;

        /// <summary>
        /// Cache for NtocCollection, taken once from the user collection pull.
        /// </summary>
        private IStandardCollection ntocCollection = null;

        /// <summary>
        /// Cache for ExchangeRatesCollection; built once for the department and its sort order,
        /// then reused.
        /// </summary>
        private RDepartmentExchangeRatesCollection exchangeRatesCollection = null;

        /// <summary>
        /// Currently chosen exchange rate. OnInitialize fills it from the stored rate parameter or
        /// from the entry with ID 0, the rate group chooser may replace it, and every calculation
        /// with accounting writes its ID back through SetHP_TYPE_CURRRATE.
        /// </summary>
        private RExchangeRate exchangeRate = null;

        /// <summary>
        /// Rate group chooser, created on demand by its property and set back to null when it
        /// terminates, so the next run starts with a new instance.
        /// </summary>
        private SetExchangeRateByTreeActivity exchangeRateByTreeActivity = null;

        /// <summary>
        /// Token entry step of the OK chain; it has the same create-on-demand and
        /// reset-on-terminate lifetime as the rate chooser.
        /// </summary>
        private SetTokenActivity setTokenActivity = null;

        /// <summary>
        /// Template save confirmation step of the OK chain; reset to null when it terminates.
        /// </summary>
        private ConfirmSaveTemplateByOperationActivity confirmSaveTemplateByOperationActivity = null;

        /// <summary>
        /// Cache for OperationCode1481Collection, which includes EmptyOperationCode1481 sorted
        /// first.
        /// </summary>
        private IStandardCollection acodCollection = null;

        /// <summary>
        /// Amount and currency handed in by the activity; the second constructor sets zero in the
        /// resident currency instead.
        /// </summary>
        private RSum presetSumm = null;

        /// <summary>
        /// Set by the first constructor when the activity's source currency starts with a tilde.
        /// </summary>
        private bool fixPayCurrency = false;

        /// <summary>
        /// Client ID from the activity. OnInitialize loads it as payer or recipient only when no
        /// preset client object exists and the value is above zero; a null value fails that
        /// comparison and loads nothing.
        /// </summary>
        private decimal? presetClientID = null;

        /// <summary>
        /// Флаг об использовании видимости подразделения из шаблона
        /// </summary>
        private bool useTemplateDepartmentVisibility = false;

        /// <summary>
        /// Идентификатор группы вызываемых курсовых ставок из шаблона
        /// </summary>
        private decimal? presetExchangeRateChooseTreeID = null;

        /// <summary>
        /// Идентификатор источника
        /// </summary>
        private decimal? sourceTemplateID = null;

        /// <summary>
        /// Lazily loaded template behind SourceTemplate; stays null when sourceTemplateID is
        /// missing or not positive.
        /// </summary>
        private RRetailPaymentTemplate sourceTemplate = null;

        /// <summary>
        /// Copied into AssigmentIsReadOnly at the start of OnInitialize.
        /// </summary>
        private bool presetDisableEditDestination = false;

        /// <summary>
        /// Enables the template confirmation step in OnOk_SaveTemplate, together with the need for
        /// a registered payer client.
        /// </summary>
        private bool presetConfirmSaveTemplate = false;

        /// <summary>
        /// Состояние отдельного операционного документа в рамках этапа операционного обслуживания
        /// </summary>
        private OperPhaseDocumentStates phaseDocumentProcessState = OperPhaseDocumentStates.Unknown;

        /// <summary>
        /// Отдельный операционный документ в рамках этапа операционного обслуживания
        /// </summary>
        private IRetailOperPhaseDocument phaseDocument = null;

        /// <summary>
        /// Участник расчета
        /// </summary>
        private RClient payerRegisterClient = null;

        /// <summary>
        /// Участник расчета
        /// </summary>
        private RClient recipientRegisterClient = null;

        /// <summary>
        /// Имя выбранного таба
        /// </summary>
        private string tabItemSelectedName;

        /// <summary>
        /// Sorted cash symbol list with EmptyCashSymbol added; built once by CashSymbols.
        /// </summary>
        private RCashSymbolCollection cashSymbols = null;

        /// <summary>
        /// Single shared placeholder item; the OperationCode1481 setter compares against this exact
        /// instance to map the choice back to null.
        /// </summary>
        private IStandardCollectionItem emptyOperationCode1481 = null;

        /// <summary>
        /// Single shared placeholder symbol with an empty code, used when no symbol is resolved.
        /// </summary>
        private RCashSymbol emptyCashSymbol = null;

        /// <summary>
        /// Last resolved cash symbol; the CashSymbol getter recomputes it from the phase document
        /// on every read.
        /// </summary>
        private ICashSymbol cashSymbol = null;

        /// <summary>
        /// Вызов функции получения клиента
        /// </summary>
        private IOperationEngineActivity getClientActivity = null;

        /// <summary>
        /// Тип участника расчета, который возвращает функция получения клиента
        /// </summary>
        private OperPhaseContractorTypes contractorForGetClientActivity = OperPhaseContractorTypes.NotSet;

        /// <summary>
        /// Вызов функции получения юридического договора
        /// </summary>
        private IOperationEngineActivity getJuridicalAgreeActivity = null;

        /// <summary>
        /// Тип участника расчета, который возвращает функция получения юридического договора
        /// </summary>
        private OperPhaseContractorTypes contractorForGetJuridicalAgreeActivity = OperPhaseContractorTypes.NotSet;

        /// <summary>
        /// Вызов функции получения шаблона
        /// </summary>
        private IOperationEngineActivity getTemplateActivity = null;

        /// <summary>
        /// Вызов функции получения физического договора
        /// </summary>
        private IOperationEngineActivity getNaturalAgreeActivity = null;

        /// <summary>
        /// Тип участника расчета, который возвращает функция получения физического договора
        /// </summary>
        private OperPhaseContractorTypes contractorForGetNaturalAgreeActivity = OperPhaseContractorTypes.NotSet;

        /// <summary>
        /// Вызов функции полученя списка ГИС ГМП
        /// </summary>
        private IOperationEngineActivity getGISGMPActivity = null;

        /// <summary>
        /// Тип ДБО для подгрузки клиента
        /// </summary>
        private OperPhaseClientAgreeParticipatorTypes payerAgreeParticipatorType = OperPhaseClientAgreeParticipatorTypes.NotSet;

        /// <summary>
        /// Внешняя система 3CARD-R
        /// </summary>
        private RExternalSystem system3CardR = null;

        /// <summary>
        /// Read-only view flag, from the activity's IsReadOnly parameter or the second constructor;
        /// it also decides whether the third party forms are editable.
        /// </summary>
        private bool isReadOnly = false;

        /// <summary>
        /// Set in OnInitialize when a new document's payer is a registered client or has an
        /// agreement, or when a preset client came with an existing document on the payer side.
        /// </summary>
        private bool fixPayer = false;

        /// <summary>
        /// Recipient counterpart of fixPayer, set by the same rules in OnInitialize.
        /// </summary>
        private bool fixRecipient = false;

        /// <summary>
        /// Open state of the natural person third party panel; closing it refreshes
        /// IsFillThirdPartyRecipientClient.
        /// </summary>
        private bool isOpenThirdPartyRecipientClient = false;

        /// <summary>
        /// Open state of the legal entity third party panel; closing it refreshes
        /// IsFillThirdPartyRecipientLegal.
        /// </summary>
        private bool isOpenThirdPartyRecipientLegal = false;

        /// <summary>
        /// Валюта счёта договора блательщика.
        /// </summary>
        private ICurrency payerAgreeAccountCurrency = null;

        /// <summary>
        /// Валюта счёта договора получателя.
        /// </summary>
        private ICurrency recipientAgreeAccountCurrency = null;

        /// <summary>
        /// Признак того, что номер документа был автоматически
        /// создан для документа
        /// </summary>
        private bool documentNumberIsAutoCreated = false;
        
        /// <summary>
        /// Признак выполнения расчета учетных документов/возможности сохранения данных на форме
        /// </summary>
        private bool isCalculated = false;

        /// <summary>
        /// Признак того, что данные сохранены на форме при расчете
        /// </summary>
        private bool isSavedOnCalculating = false;

        /// <summary>
        /// Cache behind AccessableAccountingSums; set to null wherever the underlying sums may have
        /// changed, so the next read rebuilds it.
        /// </summary>
        private List<RAccountingSumOrFactor> accessableAccountingSums = null;

        /// <summary>
        /// Запись на форме из доступных для установки АЗП/БЗП
        /// </summary>
        private RAccountingSumOrFactor selectedAccountingSumsToSet = null;

        /// <summary>
        /// Set true when a calculation commits and set false again when the suspect operation check
        /// fails; gates the OK command through OnCanOkCommand.
        /// </summary>
        private bool calculateIsOk = false;

        /// <summary>
        /// Mirrors the activity's DisableEditDestination setting once OnInitialize has run.
        /// </summary>
        private bool assigmentIsReadOnly = false;

        /// <summary>
        /// True when a rate tree ID above zero was preset, in which case the rate comes from the
        /// rate group chooser.
        /// </summary>
        private bool exchangeRateIsReadOnly = false;

        /// <summary>
        /// When true, closing runs the back-off service and reports USER_CANCEL; when false,
        /// closing deletes transactions and rolls the element back directly, reports USER_BREAK,
        /// and completing the element also stores the partial rollback flag.
        /// </summary>
        private bool rollbackOnClose = false;

        private bool isBudgetPayment = false;

        private bool isIdentPayment = false;

        private bool isGKXPayment = false;

        /// <summary>
        /// Кэшированное значение "Состояние подключений внешней системы
        /// 3CARD-R для группы ШО".
        /// </summary>
        private bool? isTemplateSubscribedTo3CARDR = null;

        /// <summary>
        /// Cached result of CashierUseToken; null until the first read.
        /// </summary>
        private bool? useToken = null;

        /// <summary>
        /// Operation document from the second constructor; when set, OnInitialize uses it instead
        /// of loading the documents of the current operation.
        /// </summary>
        private ROperationDocument presetOperationDocument = null;

        /// <summary>
        /// Script state from the second constructor; takes precedence in the ScriptState property.
        /// </summary>
        private IScriptState presetScriptState = null;

        /// <summary>
        /// Client object handed in for the side named by the phase document's ClientType; on a new
        /// document it becomes that participant marked New, on an existing one it only locks that
        /// side.
        /// </summary>
        private RHistoricalClient presetClient = null;

        /// <summary>
        /// Identity document applied to the preset side once that side holds a natural person
        /// client.
        /// </summary>
        private RHistoricalClientIdentDoc presetClientSelectedDocument = null;

        /// <summary>
        /// Set only by the second constructor; OK and close then report an activity result instead
        /// of completing the operation element.
        /// </summary>
        private bool isNoPhaseMode = false;

        /// <summary>
        /// Mirrored into IsLongAction by its property setter.
        /// </summary>
        private bool externalDisableActivity = false;
  
        private RAdap additionalAnaliticalSign;

        private RAdapCollection additionalAnaliticalSignCollection = null;

        /// <summary>
        /// Created empty on first read by ForceCalculatedSumms.
        /// </summary>
        private Dictionary<string, RAccountingSumOrFactor> forceCalculatedSumms = null;

        /// <summary>
        /// Natural person third party form; created by its property on demand and set to null when
        /// it terminates.
        /// </summary>
        private ThirdPartyRecipientClientViewFormActivity showHistoricalClientFormActivity = null;

        /// <summary>
        /// Legal entity third party form; same lifetime as the natural person form.
        /// </summary>
        private ThirdPartyRecipientLegalViewFormActivity showHistoricalLegalFormActivity = null;

        /// <summary>
        /// Built from AdditionalInfo on first read, so trust edits land in the same object that
        /// SaveDocument saves.
        /// </summary>
        private ThirdPartyClientTrust thirdPartyRecipientClientTrust = null;

        /// <summary>
        /// Built from AdditionalInfo on first read, like the trust details.
        /// </summary>
        private ThirdPartyClientBusinessStatus thirdPartyRecipientClientBusinessStatus = null;

        private bool isOpenThirdPartyRecipientMenu = false;

        /// <summary>
        /// Replaced as a whole by RedefineAssignments.
        /// </summary>
        private List<ROperPhaseAssignment> assignmentsWithVO = null;

        /// <summary>
        /// Lazy additional info for the creation document; SaveDocument gives it the document's ID
        /// when it has none.
        /// </summary>
        private OperPhaseDocumentAddInfo additionalInfo = null;

        /// <summary>
        /// Вызываемй шаблон операции для получения юр.договора
        /// </summary>
        private ITypicalOperation getJuridicalAgreeTypicalOperation = null;

        /// <summary>
        /// Вызываемй шаблон операции для получения физ.договора
        /// </summary>
        private ITypicalOperation getNaturalAgreeTypicalOperation = null;

        /// <summary>
        /// Built once with fixed entries; the OPTP value is taken from the script state at the
        /// first read.
        /// </summary>
        private RNamedNullableValueListBase getAnyAgreeTypicalOperationParameters = null;

        /// <summary>
        /// Индикатор того, что в данный момент идет процесс проверки на спец.основание платежа
        /// </summary>
        private bool checkIsSpecialPaymentInProcess = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RRetailOperPhaseViewModel"/>
        /// </summary>
        /// <param name="activity"></param>
        public RRetailOperPhaseViewModel(IActivity activity)
            : base(activity)
        {
            // The activity must implement IBaseOperPhaseActivity, because bpact is used directly;
            // act adds the retail-only settings, and each of those falls back to a default when
            // the activity is not an RBaseOperPhaseActivity.
            var bpact = (this.Activity as IBaseOperPhaseActivity);
            var act = (this.Activity as RBaseOperPhaseActivity);

            // Обработка сумм и валюты платежа
            var amount = (act != null && !act.SourceAmount.IsNull) ? act.SourceAmount.Value.Value : 0;
            // A null act gives an empty currency string, which keeps the resident currency.
            var sourceCurrency = (act != null) ? act.SourceCurrency.Value : string.Empty;
            decimal currencyID = 0;
            var currency = RCurrency.ResidentCurrency;
            // A leading tilde fixes the payment currency and is stripped before parsing: "~5" sets
            // FixPayCurrency and parses 5 as the currency ID, while text that is not a number
            // leaves the resident currency in place.
            if (!string.IsNullOrEmpty(sourceCurrency))
            {
                if (sourceCurrency.Substring(0, 1) == "~")
                {
                    this.FixPayCurrency = true;
                    sourceCurrency = sourceCurrency.Substring(1, sourceCurrency.Length - 1);
                }

                if (decimal.TryParse(sourceCurrency, out currencyID))
                {
                    currency = RCurrency.GetCurrency(currencyID);
                }
            }

            // With no source amount the preset sum is zero, still in the chosen currency.
            this.PresetSumm = new RSum(currency, amount);

            this.presetClientID = bpact.ClientID.Value;

            // Read-only only when the parameter has a value and that value is true; a null
            // parameter means editable.
            this.IsReadOnly = !bpact.IsReadOnly.IsNull && bpact.IsReadOnly.Value.Value;
            this.useTemplateDepartmentVisibility = (act != null && act.UseTemplateDepartmentVisibility.Value.GetValueOrDefault()) ? true : false;
            // A missing template ID leaves SourceTemplate null. A rate tree ID above zero makes
            // the rate read-only in OnInitialize and, for multi-currency payments, sends Calculate
            // through the rate group chooser.
            this.sourceTemplateID = (act != null) ? act.SourceTemplateID.Value : null;
            this.presetExchangeRateChooseTreeID = (act != null) ? act.ExchangeRateGetTreeID.Value : null;
            // Parameters without a value count as false here.
            this.presetDisableEditDestination = bpact.DisableEditDestination.Value.GetValueOrDefault();
            this.rollbackOnClose = bpact.RollbackOnClose.Value.GetValueOrDefault();
            this.presetConfirmSaveTemplate = (act != null && act.ConfirmSaveTemplate.Value.GetValueOrDefault()) ? true : false;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RRetailOperPhaseViewModel"/>
        /// </summary>
        /// <param name="activity">Активность</param>
        /// <param name="operationDocument">Учетный документ Kernel.BankOperation.OperationDocument.</param>
        /// <param name="scriptState">Стейт Kernel.OperationEngine.ScriptState</param>
        /// <param name="rollbackOnClose">Флаг отката операции при закрытии окна</param>
        /// <param name="isReadOnly">Только для показа</param>
        /// <param name="presetClient">Предустановленный клиент</param>
        /// <param name="presetClientSelectedDocument">Предустановленный текущий удостоверяющий документ отправителя/получателя</param>
        /// <param name="presetConfirmSaveTemplate">Флаг подтверждения сохранения шаблона</param>
        public RRetailOperPhaseViewModel(IActivity activity, ROperationDocument operationDocument, IScriptState scriptState, bool rollbackOnClose, bool isReadOnly, RHistoricalClient presetClient, RHistoricalClientIdentDoc presetClientSelectedDocument, bool presetConfirmSaveTemplate)
            : base(activity)
        {
            // Used when the form is opened outside an operation phase: the document and script
            // state come straight from the caller instead of being found through the activity, and
            // IsNoPhaseMode switches OK and close to returning an activity result.
            this.presetOperationDocument = operationDocument;
            this.presetScriptState = scriptState;
            this.IsReadOnly = isReadOnly;
            // No amount or currency is handed in on this path, so the preset sum is zero in the
            // resident currency and the currency is not fixed.
            this.PresetSumm = new RSum(RCurrency.ResidentCurrency, 0);
            this.PresetClient = presetClient;
            this.presetClientSelectedDocument = presetClientSelectedDocument;
            this.rollbackOnClose = rollbackOnClose;
            this.IsNoPhaseMode = true;
            this.presetConfirmSaveTemplate = presetConfirmSaveTemplate;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Признак мультивалютного документа
        /// </summary>
        public abstract bool IsMultiCurrencyDocument { get; }

        /// <summary>
        /// Флаг активности вкладок на форме + кнопки Ок и Расчет
        /// </summary>
        public bool ExternalDisableActivity 
        {
            get
            {
                return externalDisableActivity;
            }
            // Setting it also sets IsLongAction to the same value, so external disabling and
            // running lookups share one busy flag.
            set
            {
                externalDisableActivity = value;
                RaisePropertyChanged(() => ExternalDisableActivity);
                this.IsLongAction = externalDisableActivity;
            }
        }

        /// <summary>
        /// Флаг для внешнего вызова этапа операционного обслуживания выполняемого в отдельном процессе
        /// </summary>
        public bool IsNoPhaseMode 
        {
            get
            {
                return this.isNoPhaseMode;
            }
            set
            {
                this.isNoPhaseMode = value;
                RaisePropertyChanged(() => IsNoPhaseMode);
            }
        }

        /// <summary>
        /// Текущее состояние рабочеpо окружения
        /// </summary>
        public IScriptState ScriptState
        {
            // Declared without override, so it hides the inherited member: code in the base class
            // keeps using base.ScriptState, and only access through this class sees the preset
            // script state from the second constructor.
            get
            {
                if (this.presetScriptState == null)
                {
                    return base.ScriptState;
                }
                else
                {
                    return this.presetScriptState;
                }
            }
        }

        /// <summary>
        /// Предустановленный клиент (значения сняты с DataGrid для обработки сведений из результирующего профиля клиента)
        /// </summary>
        public RHistoricalClient PresetClient
        {
            get
            {
                return this.presetClient;
            }
            set
            {
                this.presetClient = value;
                RaisePropertyChanged(() => this.PresetClient);
            }
        }

        /// <summary>
        /// Список АЗП/БЗП, доступных для установки
        /// </summary>
        public List<RAccountingSumOrFactor> AccessableAccountingSums
        {
            get
            {
                // Built lazily from the current AccountingSumOrFactors and null while those are
                // null. For each standard type the phase document allows, only the first sum item
                // that has an amount and matches that type is taken, so the list holds at most one
                // item per type, in the order of the allowed types.
                if (this.accessableAccountingSums == null && this.AccountingSumOrFactors != null)
                {
                    this.accessableAccountingSums = new List<RAccountingSumOrFactor>();

                    var sums = new RAccountingSumOrFactorCollection(this.AccountingSumOrFactors.Where(o => o.IsSum));

                    foreach (RAccountingSumOrFactorStandardTypes standardSumType in this.phaseDocument.AccessableAccountingSumStandardTypes)
                    {
                        foreach (RAccountingSumOrFactor item in sums)
                        {
                            if (item.Sum.Amount.HasValue && item.IsStandartTypeSumOrFactor(standardSumType))
                            {
                                this.accessableAccountingSums.Add(item);

                                break;
                            }
                        }
                    }

                    // When at least one sum qualifies, a new blank entry with an empty RSum goes
                    // in front, so index 0 is what CalculateIsOk and OnInitialize select by
                    // default; an empty list gets no blank entry. Example: allowed types A and B
                    // with only A matched gives blank, A.
                    if (this.accessableAccountingSums.Count > 0)
                    {
                        RAccountingSumOrFactor asof = new RAccountingSumOrFactor() { New = true };
                        asof.Sum = new RSum();
                        this.accessableAccountingSums.Insert(0, asof);
                    }
                }

                return this.accessableAccountingSums;
            }
        }

        /// <summary>
        /// Зафиксирована валюта платежа 
        /// </summary>
        public virtual bool FixPayCurrency
        {
            get
            {
                return this.fixPayCurrency;
            }

            set
            {
                this.fixPayCurrency = value;
                RaisePropertyChanged(() => this.FixPayCurrency);
            }
        }

        /// <summary>
        /// Плательщик - клиент
        /// </summary>
        public RHistoricalClient PayerClient
        {
            get
            {
                // Null when the payer is a legal entity or is not set.
                return this.Payer as RHistoricalClient;
            }
        }

        /// <summary>
        /// Плательщик - клиент. Для PhysicAgree
        /// </summary>
        public RClient PayerRegisterClient
        {
            get
            {
                // Loaded from the register by ClientId on first read and cached until the Payer
                // setter clears the cache; a payer without a positive ClientId gives null.
                if ((this.payerRegisterClient == null) && (this.PayerClient != null) && (this.PayerClient.ClientId > 0))
                {
                    this.payerRegisterClient = RBusinessObjectFactory.Current.GetObject(this.PayerClient.ClientId, typeof(RClient)) as RClient;
                }

                return this.payerRegisterClient;
            }
        }

        /// <summary>
        /// УЛ выбранный плательщиком
        /// </summary>
        public RHistoricalClientIdentDoc PayerSelectedDocument
        {
            get
            {
                return this.phaseDocument.PayerSelectedDocument;
            }

            set
            {
                this.phaseDocument.PayerSelectedDocument = value;
                RaisePropertyChanged(() => this.PayerSelectedDocument);
            }
        }

        /// <summary>
        /// УЛ выбранный получателем
        /// </summary>
        public RHistoricalClientIdentDoc RecipientSelectedDocument
        {
            get
            {
                return this.phaseDocument.RecipientSelectedDocument;
            }

            set
            {
                this.phaseDocument.RecipientSelectedDocument = value;
                RaisePropertyChanged(() => this.RecipientSelectedDocument);
            }
        }
        
        /// <summary>
        /// Договор ФЛ плательщика
        /// </summary>
        public RPhysicAgree PayerClientAgree
        {
            get
            {
                return this.PayerAgree as RPhysicAgree;
            }
        }
        
        /// <summary>
        /// Договор ЮЛ плательщика
        /// </summary>
        public RLegalAgree PayerLegalAgree
        {
            get
            {
                return this.PayerAgree as RLegalAgree;
            }
        }

        /// <summary>
        /// Получатель - клиент
        /// </summary>
        public RHistoricalClient RecipientClient
        {
            get
            {
                return this.Recipient as RHistoricalClient;
            }
        }

        /// <summary>
        /// Получатель - клиент
        /// </summary>
        public RClient RecipientRegisterClient
        {
            get
            {
                // Same lazy load and cache as PayerRegisterClient, cleared by the Recipient
                // setter.
                if ((this.recipientRegisterClient == null) && (this.RecipientClient != null) && (this.RecipientClient.ClientId > 0))
                {
                    this.recipientRegisterClient = RBusinessObjectFactory.Current.GetObject(this.RecipientClient.ClientId, typeof(RClient)) as RClient;
                }

                return this.recipientRegisterClient;
            }
        }

        /// <summary>
        /// Договор получателя
        /// </summary>
        public RPhysicAgree RecipientClientAgree
        {
            get
            {
                return this.RecipientAgree as RPhysicAgree;
            }
        }

        /// <summary>
        /// Договор получателя
        /// </summary>
        public RLegalAgree RecipientLegalAgree
        {
            get
            {
                return this.RecipientAgree as RLegalAgree;
            }
        }

        /// <summary>
        /// Плательщик - клиент или юридическое лицо
        /// </summary>
        public virtual IObject Payer
        {
            get
            {
                return this.phaseDocument.Payer;
            }

            // Writes through to the phase document, notifies the derived client views and drops
            // the cached register client, so PayerRegisterClient reloads for the new payer.
            set
            {
                this.phaseDocument.Payer = value;
                this.RaisePropertyChanged(() => Payer);
                this.RaisePropertyChanged(() => PayerClient);
                this.payerRegisterClient = null;
                this.RaisePropertyChanged(() => PayerRegisterClient);
            }
        }

        /// <summary>
        /// Получатель - клиент или юридическое лицо
        /// </summary>
        public virtual IObject Recipient
        {
            get
            {
                return this.phaseDocument.Recipient;
            }

            // Same write-through and cache reset as Payer, for the recipient side.
            set
            {
                this.phaseDocument.Recipient = value;
                this.RaisePropertyChanged(() => Recipient);
                this.RaisePropertyChanged(() => RecipientClient);
                this.recipientRegisterClient = null;
                this.RaisePropertyChanged(() => RecipientRegisterClient);
            }
        }

        /// <summary>
        /// Договор плательщика
        /// </summary>
        public IObject PayerAgree
        {
            get
            {
                return this.phaseDocument.PayerAgree;
            }

            // Notifies both typed views, since only one of PayerClientAgree and PayerLegalAgree is
            // non-null, depending on the agreement's type.
            set
            {
                this.phaseDocument.PayerAgree = value;
                this.RaisePropertyChanged(() => PayerAgree);
                this.RaisePropertyChanged(() => PayerClientAgree);
                this.RaisePropertyChanged(() => this.PayerLegalAgree);
            }
        }

        /// <summary>
        /// Тип ДБО для подгрузки клиента
        /// </summary>
        public OperPhaseClientAgreeParticipatorTypes PayerAgreeParticipatorType
        {
            get
            {
                return this.payerAgreeParticipatorType;
            }

            set
            {
                this.payerAgreeParticipatorType = value;
                this.RaisePropertyChanged(() => PayerAgreeParticipatorType);
            }
        }

        /// <summary>
        /// Договор получателя
        /// </summary>
        public virtual IObject RecipientAgree
        {
            get
            {
                return this.phaseDocument.RecipientAgree;
            }

            // Notifies both typed recipient agreement views for the same reason as PayerAgree.
            set
            {
                this.phaseDocument.RecipientAgree = value;
                this.RaisePropertyChanged(() => RecipientAgree);
                this.RaisePropertyChanged(() => RecipientClientAgree);
                this.RaisePropertyChanged(() => this.RecipientLegalAgree);
            }
        }

        /// <summary>
        /// Имя выбранного таба
        /// </summary>
        public virtual string TabItemSelectedName
        {
            get
            {
                return this.tabItemSelectedName;
            }

            set
            {
                this.tabItemSelectedName = value;
                this.RaisePropertyChanged(() => TabItemSelectedName);
            }
        }

        /// <summary>
        /// Маска ввода паспортных данных контролера
        /// </summary>
        public string PassportOperationMask 
        { 
            get 
            { 
                // Fixed input mask for the controller's passport data; PassportOperation clears a
                // stored value made only of asterisks in the same layout.
                return "NNNNNNNN{/}NNNN{/}NNNN{/}N{/}N"; 
            } 
        }

        /// <summary>
        /// Пустой код символа исполнения документов
        /// </summary>
        public RCashSymbol EmptyCashSymbol
        {
            get
            {
                // Created once so the same instance is reused; its empty code sorts it to the top
                // of CashSymbols.
                if (this.emptyCashSymbol == null)
                {
                    this.emptyCashSymbol = new RCashSymbol();
                    this.emptyCashSymbol.Name = "<Не задан>";
                    this.emptyCashSymbol.Code = string.Empty;
                }

                return this.emptyCashSymbol;
            }
        }

        /// <summary>
        /// Коллекция кодов символов исполнения документов
        /// </summary>
        public override ICashSymbolCollection CashSymbols
        {
            get
            {
                // Loaded once: the base collection is loaded, EmptyCashSymbol is appended, and the
                // result is sorted by code and then by name into a new collection, so the
                // placeholder with its empty code comes first.
                if (this.cashSymbols == null)
                {
                    RCashSymbolCollection collection = base.CashSymbols as RCashSymbolCollection;
                    collection.Load();

                    collection.Add(this.EmptyCashSymbol);

                    var filteredCollection = collection.AsEnumerable().OrderBy(entry => entry.Code).ThenBy(entry => entry.Name);
                    this.cashSymbols = new RCashSymbolCollection(filteredCollection);
                }

                return this.cashSymbols;
            }
        }
        /// <summary>
        /// Код символа исполнения
        /// </summary>
        public override ICashSymbol CashSymbol
        {
            get
            {
                // Resolved from the cashier document on every read: with a stored description the
                // symbol is found by code and description, otherwise the first symbol with that
                // code is taken. When the code matches nothing the field keeps its previous value,
                // and only a null field falls back to EmptyCashSymbol.
                if (!string.IsNullOrEmpty(this.phaseDocument.CashSymbolDescription))
                {
                    this.cashSymbol = this.CashSymbols.Find(this.phaseDocument.CashierDocument.CashSymbolCode, this.phaseDocument.CashSymbolDescription);
                }
                else
                {
                    var symbols = this.CashSymbols.Find(this.phaseDocument.CashierDocument.CashSymbolCode);
                    if (symbols.Count > 0)
                    {
                        this.cashSymbol = symbols[0];
                    }
                }

                if (this.cashSymbol == null)
                {
                    this.cashSymbol = this.EmptyCashSymbol;
                }

                return this.cashSymbol;
            }

            set
            {
                // Writes the code and description back to the cashier document; a null symbol
                // stores empty strings in both.
                this.cashSymbol = value;

                this.RaisePropertyChanged(() => CashSymbol);
                this.phaseDocument.CashierDocument.CashSymbolCode = this.cashSymbol != null ? this.cashSymbol.Code : string.Empty;
                this.phaseDocument.CashSymbolDescription = this.cashSymbol != null ? this.cashSymbol.Description : string.Empty;
            }
        }

        /// <summary>
        /// Паспортные данные контролера 
        /// </summary>
        public string PassportOperation
        {
            get
            {
                // The all-asterisk placeholder counts as no data, and reading replaces it with an
                // empty string in the phase document itself.
                if (this.phaseDocument.PassportOperation.Equals("********/****/****/*/*"))
                {
                    this.phaseDocument.PassportOperation = string.Empty;
                }

                return this.phaseDocument.PassportOperation;
            }

            set
            {
                this.phaseDocument.PassportOperation = value;
                this.RaisePropertyChanged(() => PassportOperation);
            }
        }

        /// <summary>
        /// Коллекция валютных операций ЦБ ВО ЦК
        /// </summary>
        public RCurrencyTransactionDirectoryCollection VopcCollection
        {
            get
            {
                if (this.vopcCollection == null)
                {
                    // Taken from the shared directory pull on first read.
                    this.vopcCollection = RCurrencyTransactionDirectoryCollectionPull.GetDirectory;
                }

                return this.vopcCollection;
            }
        }

        /// <summary>
        /// Коллекция кодов налоговой отчетности и идентификаторов клиентов ЦБ НО ФЛ
        /// </summary>
        public IStandardCollection NtocCollection
        {
            get
            {
                if (this.ntocCollection == null)
                {
                    // Taken from the user collection pull on first read.
                    this.ntocCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NtocCollection);
                }

                return this.ntocCollection;
            }
        }

        /// <summary>
        /// Пустая запись по коду способа осуществления операции
        /// </summary>
        public IStandardCollectionItem EmptyOperationCode1481 
        {
            get
            {
                if (this.emptyOperationCode1481 == null)
                {
                    // ID 0 with empty code and text; the sort in OperationCode1481Collection keys
                    // on ID 0 to keep it at the top.
                    this.emptyOperationCode1481 = new RStandardCollectionItem(0, string.Empty, string.Empty, "<Не определен>");
                }

                return this.emptyOperationCode1481; 
            }
        }

        /// <summary>
        /// Коллекция кодов способа осуществления операции
        /// </summary>
        public IStandardCollection OperationCode1481Collection
        {
            get
            {
                if (this.acodCollection == null)
                {
                    // The empty item is added, then items with ID 0 sort before all others and the
                    // rest sort by name.
                    RStandardCollection collection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.OperationCodes1481);
                    collection.Add(this.EmptyOperationCode1481);
                    var filteredCollection = collection.AsEnumerable().OrderBy(entry => entry.ID == 0 ? 0 : 1).ThenBy(entry => entry.Name);
                    this.acodCollection = new RStandardCollection(filteredCollection);
                }

                return this.acodCollection;
            }
        }

        /// <summary>
        /// Код способа осуществления операции
        /// </summary>
        public IStandardCollectionItem OperationCode1481
        {
            get
            {
                // A null value in the phase document is shown as the empty item.
                if (this.phaseDocument.OperationCode1481 == null)
                {
                    return this.EmptyOperationCode1481;
                }
                else
                {
                    return this.phaseDocument.OperationCode1481;
                }
            }

            set
            {
                // Compared by reference: only the shared EmptyOperationCode1481 instance stores
                // null. Any other item is cast to RStandardCollectionItem, and an item of another
                // type makes the cast throw.
                if (value == this.EmptyOperationCode1481)
                {
                    this.phaseDocument.OperationCode1481 = null;
                }
                else
                {
                    this.phaseDocument.OperationCode1481 = (RStandardCollectionItem)value;
                }

                this.RaisePropertyChanged(() => OperationCode1481);
            }
        }

        /// <summary>
        /// Расчетная сумма платежа
        /// </summary>
        protected RSum PresetSumm
        {
            get
            {
                return this.presetSumm;
            }

            set
            {
                this.presetSumm = value;
                this.RaisePropertyChanged(() => this.PresetSumm);
            }
        }

        /// <summary>
        /// Коллекция курсов обмена подразделения
        /// </summary>
        public RDepartmentExchangeRatesCollection ExchangeRatesCollection
        {
            get
            {
                if (this.exchangeRatesCollection == null)
                {
                    // Loaded once for the current department; entries with ID 0 sort first and the
                    // rest by name. OnInitialize falls back to Find(0) when no stored rate is
                    // found.
                    RDepartmentExchangeRatesCollection collection = new RDepartmentExchangeRatesCollection(this.Department.ID);
                    collection.Load();
                    var filteredCollection = collection.AsEnumerable().OrderBy(entry => entry.ID == 0 ? 0 : 1).ThenBy(entry => entry.Name);
                    this.exchangeRatesCollection = new RDepartmentExchangeRatesCollection(filteredCollection);
                }

                return this.exchangeRatesCollection;
            }
        }

        /// <summary>
        /// Курс обмена
        /// </summary>
        public RExchangeRate ExchangeRate
        {
            get
            {
                return this.exchangeRate;
            }

            set
            {
                this.exchangeRate = value;
                this.RaisePropertyChanged(() => ExchangeRate);
            }
        }

        /// <summary>
        /// Состояние создания отдельного операционного документа в рамках этапа операционного обслуживания
        /// </summary>
        public OperPhaseDocumentStates PhaseDocumentProcessState 
        {
            get
            {
                return this.phaseDocumentProcessState;
            }
            
            // Only OnInitialize sets the state.
            private set
            {
                this.phaseDocumentProcessState = value;

                this.RaisePropertyChanged(() => PhaseDocumentProcessState);
              }   
        }

        /// <summary>
        /// Флаг установки только для чтения
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged(() => this.IsReadOnly);
            }
        }

        /// <summary>
        /// Операционный документ только формируется
        /// </summary>
        public bool IsCreationMode
        {
            get
            {
                // True while editing is allowed and the current operation document is the one the
                // window is creating, compared by ID; close and OK use it to decide on back-off
                // and element completion.
                return !IsReadOnly && OperationDocumentOnCreation.ID == OperationDocument.ID;
            }
        }

        /// <summary>
        /// Зафиксирован плательщик
        /// </summary>
        public bool FixPayer
        {
            get
            {
                return this.fixPayer;
            }

            set
            {
                this.fixPayer = value;
                this.RaisePropertyChanged(() => this.FixPayer);
            }
        }

        /// <summary>
        /// Зафиксирован получатель
        /// </summary>
        public bool FixRecipient
        {
            get
            {
                return this.fixRecipient;
            }

            set
            {
                this.fixRecipient = value;
                this.RaisePropertyChanged(() => this.FixRecipient);
            }
        }

        /// <summary>
        /// Документ для 3-го лица по операции
        /// </summary>
        public IDocument ThirdPartyClientDocument
        {
            get
            {
                return this.phaseDocument.ThirdPartyClientDocument;
            }

            set
            {
                this.phaseDocument.ThirdPartyClientDocument = value;
                this.RaisePropertyChanged(() => this.ThirdPartyClientDocument);
            }
        }

        /// <summary>
        /// Состояние подключений внешней системы 3CARD-R для группы ШО
        /// </summary>
        private bool IsTemplateSubscribedTo3CARDR
        {
            get
            {
                // Computed once and cached, and system3CardR is filled as a side effect that
                // GetTemplate relies on. The result is true only when the external system is found
                // by its system name and member 214 is among its selected subscribe objects.
                if (!this.isTemplateSubscribedTo3CARDR.HasValue)
                {
                    this.isTemplateSubscribedTo3CARDR = false;

                    this.system3CardR =
                        RExternalSystemCollectionPull.ExternalSystems.Find("3CARDR");

                    if (this.system3CardR != null)
                    {
                        if (this.system3CardR.SubscribeObjectsSelected.FindByMemberId(214) != null)
                        {
                            this.isTemplateSubscribedTo3CARDR = true;
                        }
                    }
                }

                return this.isTemplateSubscribedTo3CARDR.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Идентификатор подразделения из шаблона содержавшегося пункта
        /// тек.операции (доступен для выбора)
        /// </summary>
        public RRetailPaymentTemplate SourceTemplate
        {
            get
            {
                // Loaded once, and only for a positive source template ID.
                if (this.sourceTemplate == null && this.sourceTemplateID.HasValue && (this.sourceTemplateID.Value > 0))
                {
                    this.sourceTemplate = new RRetailPaymentTemplate(this.sourceTemplateID.Value);
                }

                return this.sourceTemplate;
            }
        }

        /// <summary>
        /// Операционный документ, созданный при открытии окна
        /// </summary>
        public ROperationDocument OperationDocumentOnCreation
        {
            get
            {
                return this.phaseDocument.OperationDocumentOnCreation;
            }

            set
            {
                this.phaseDocument.OperationDocumentOnCreation = value;
                this.RaisePropertyChanged(() => this.OperationDocumentOnCreation);
            }
        }

        /// <summary>
        /// Дополнительные сведения по документу для передачи в ПИК
        /// </summary>
        public OperPhaseDocumentAddInfo AdditionalInfo
        {
            get
            {
                // Created and loaded on first read once a creation document exists; before that
                // the getter returns null. The setter raises no change notification.
                if (this.additionalInfo == null && this.OperationDocumentOnCreation != null)
                {
                    this.additionalInfo = new OperPhaseDocumentAddInfo(this.OperationDocumentOnCreation);
                    this.additionalInfo.Load();
                }

                return this.additionalInfo;
            }

            set
            {
                this.additionalInfo = value;
            }
        }

        /// <summary>
        /// Открыть панель данных 3-го лица операции (ФЛ)
        /// </summary>
        public bool IsOpenThirdPartyRecipientClient
        {
            get
            {
                return this.isOpenThirdPartyRecipientClient;
            }

            set
            {
                this.isOpenThirdPartyRecipientClient = value;
                RaisePropertyChanged(() => this.IsOpenThirdPartyRecipientClient);

                // Closing the panel refreshes IsFillThirdPartyRecipientClient so the form picks up
                // data entered in it.
                if (!isOpenThirdPartyRecipientClient)
                {
                    RaisePropertyChanged(() => this.IsFillThirdPartyRecipientClient);
                }
            }
        }

        /// <summary>
        /// Открыть панель данных 3-го лица операции (ЮЛ)
        /// </summary>
        public bool IsOpenThirdPartyRecipientLegal
        {
            get
            {
                return this.isOpenThirdPartyRecipientLegal;
            }

            set
            {
                this.isOpenThirdPartyRecipientLegal = value;
                RaisePropertyChanged(() => this.IsOpenThirdPartyRecipientLegal);

                // Closing the panel refreshes IsFillThirdPartyRecipientLegal in the same way.
                if (!isOpenThirdPartyRecipientLegal)
                {
                    RaisePropertyChanged(() => this.IsFillThirdPartyRecipientLegal);
                }
            }
        }

        /// <summary>
        /// Тип третьего лица платежа
        /// </summary>
        public BeneficiaryTypes ThirdPartyRecipientType
        {
            get
            {
                return this.phaseDocument.ThirdPartyRecipientType;
            }

            set
            {
                this.phaseDocument.ThirdPartyRecipientType = value;
                RaisePropertyChanged(() => this.ThirdPartyRecipientType);
            }
        }

        /// <summary>
        /// Третье лицо операции - клиент
        /// </summary>
        public virtual RHistoricalClient ThirdPartyRecipientClient
        {
            get
            {
                return this.phaseDocument.ThirdPartyRecipientClient;
            }

            set
            {
                this.phaseDocument.ThirdPartyRecipientClient = value;
                RaisePropertyChanged(() => this.ThirdPartyRecipientClient);
                RaisePropertyChanged(() => this.IsFillThirdPartyRecipientClient);
            }
        }

        /// <summary>
        /// Состояние полей данных клиента третьего лица
        /// </summary>
        public bool IsFillThirdPartyRecipientClient
        {
            get
            {
                // Filled when any of the three name parts is non-empty; a client with none of them
                // counts as empty, whatever else it holds.
                return (this.ThirdPartyRecipientClient != null &&
                    (!string.IsNullOrEmpty(this.ThirdPartyRecipientClient.NAMF)
                    || !string.IsNullOrEmpty(this.ThirdPartyRecipientClient.NAMI)
                    || !string.IsNullOrEmpty(this.ThirdPartyRecipientClient.NAMO)));
            }
        }

        /// <summary>
        /// Третье лицо операции - юр.лицо
        /// </summary>
        public virtual RHistoricalLegal ThirdPartyRecipientLegal
        {
            get
            {
                return this.phaseDocument.ThirdPartyRecipientLegal;
            }

            set
            {
                this.phaseDocument.ThirdPartyRecipientLegal = value;
                RaisePropertyChanged(() => this.ThirdPartyRecipientLegal);
                RaisePropertyChanged(() => this.IsFillThirdPartyRecipientLegal);
            }
        }

        /// <summary>
        /// Состояние полей данных клиента третьего лица
        /// </summary>
        public bool IsFillThirdPartyRecipientLegal
        {
            get
            {
                // Filled when the name, short name or INN is non-empty.
                return (this.ThirdPartyRecipientLegal != null &&
                           (!string.IsNullOrEmpty(this.ThirdPartyRecipientLegal.Name)
                           || !string.IsNullOrEmpty(this.ThirdPartyRecipientLegal.ShortName)
                           || !string.IsNullOrEmpty(this.ThirdPartyRecipientLegal.INN)));
            }
        }

        /// <summary>
        /// Реквизиты доверенности, позволяющей третьему лицу операции действовать в интересах клиента
        /// </summary>
        public virtual ThirdPartyClientTrust ThirdPartyRecipientClientTrust
        {
            get
            {
                // Created on first read over AdditionalInfo, so trust edits are saved when
                // SaveDocument saves the additional info.
                if (this.thirdPartyRecipientClientTrust == null)
                {
                    this.thirdPartyRecipientClientTrust = new ThirdPartyClientTrust(this.AdditionalInfo);
                }

                return this.thirdPartyRecipientClientTrust;
            }
        }

        /// <summary>
        /// Реквизиты, характеризующие место работы и должность 3 лица операции
        /// </summary>
        public virtual ThirdPartyClientBusinessStatus ThirdPartyRecipientClientBusinessStatus
        {
            get
            {
                if (this.thirdPartyRecipientClientBusinessStatus == null)
                {
                    // Created on first read over AdditionalInfo, sharing it with the trust
                    // details.
                    this.thirdPartyRecipientClientBusinessStatus = new ThirdPartyClientBusinessStatus(this.AdditionalInfo);
                }

                return this.thirdPartyRecipientClientBusinessStatus;
            }
        }

        /// <summary>
        /// Открыть меню 3-е лицо операции 
        /// </summary>
        public bool IsOpenThirdPartyRecipientMenu
        {
            get
            {
                return this.isOpenThirdPartyRecipientMenu;
            }

            set
            {
                this.isOpenThirdPartyRecipientMenu = value;
                RaisePropertyChanged(() => this.IsOpenThirdPartyRecipientMenu);
            }
        }

        /// <summary>
        /// Валюта платежа.
        /// </summary>
        public ICurrency PaymentCurrency
        {
            get
            {
                return this.phaseDocument.PaymentCurrency;
            }

            set
            {
                this.phaseDocument.PaymentCurrency = value;
                this.RaisePropertyChanged(() => this.PaymentCurrency);

                // Each agreement's account currency field is overwritten directly rather than
                // through its setter, which would ask the user again and set PaymentCurrency back.
                // A side without an agreement keeps its field.
                if (this.PayerAgree != null)
                {
                    this.payerAgreeAccountCurrency = this.phaseDocument.PaymentCurrency;
                    this.RaisePropertyChanged(() => this.PayerAgreeAccountCurrency);
                }

                if (this.RecipientAgree != null)
                {
                    this.recipientAgreeAccountCurrency = this.phaseDocument.PaymentCurrency;
                    this.RaisePropertyChanged(() => this.RecipientAgreeAccountCurrency);
                }

                this.RaisePropertyChanged(() => this.HasMultiCurrency);
            }
        }

        /// <summary>
        /// Валюта счёта договора блательщика.
        /// </summary>
        public ICurrency PayerAgreeAccountCurrency
        {
            get
            {
                return this.payerAgreeAccountCurrency;
            }

            set
            {
                this.payerAgreeAccountCurrency = value;
                this.RaisePropertyChanged(() => this.PayerAgreeAccountCurrency);
                this.RaisePropertyChanged(() => this.HasMultiCurrency);

                // When the new account currency differs by ID from the payment currency, the user
                // may switch the payment currency to it. Yes goes through the PaymentCurrency
                // setter, which writes the same currency back into this field directly, so the
                // dialog is not shown twice.
                if ((this.payerAgreeAccountCurrency != null) && (this.payerAgreeAccountCurrency.ID != this.PaymentCurrency.ID))
                {
                    MessageBoxResult result = MessageBox.Show("Изменить валюту операции на валюту счёта договора плательщика?", "Внимание", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        this.PaymentCurrency = this.payerAgreeAccountCurrency;
                    }
                }
            }
        }

        /// <summary>
        /// Валюта счёта договора получателя.
        /// </summary>
        public ICurrency RecipientAgreeAccountCurrency
        {
            get
            {
                return this.recipientAgreeAccountCurrency;
            }

            set
            {
                this.recipientAgreeAccountCurrency = value;
                this.RaisePropertyChanged(() => this.RecipientAgreeAccountCurrency);
                this.RaisePropertyChanged(() => this.HasMultiCurrency);

                // Same prompt as for the payer, with an extra guard for a missing payment
                // currency.
                if ((this.recipientAgreeAccountCurrency != null) && (this.PaymentCurrency != null) && (this.recipientAgreeAccountCurrency.ID != this.PaymentCurrency.ID))
                {
                    MessageBoxResult result = MessageBox.Show("Изменить валюту операции на валюту счёта договора получателя?", "Внимание", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        this.PaymentCurrency = this.recipientAgreeAccountCurrency;
                    }
                }
            }
        }

        /// <summary>
        /// Признак того, что номер документа был автоматически
        /// создан для документа
        /// </summary>
        public bool DocumentNumberIsAutoCreated
        {
            get
            {
                return this.documentNumberIsAutoCreated;
            }

            set
            {
                this.documentNumberIsAutoCreated = value;
                RaisePropertyChanged(() => this.DocumentNumberIsAutoCreated);
            }
        }

        /// <summary>
        /// Номер документа
        /// </summary>
        public string DocumentNumber
        {
            get
            {
                return this.phaseDocument.DocumentNumber;
            }

            set
            {
                this.phaseDocument.DocumentNumber = value;
                RaisePropertyChanged(() => this.DocumentNumber);
            }
        }

        /// <summary>
        /// Признак выполнения расчета учетных документов/возможности сохранения данных на форме
        /// </summary>
        public bool IsCalculated
        {
            get
            {
                return this.isCalculated;
            }

            set
            {
                this.isCalculated = value;
                RaisePropertyChanged(() => this.IsCalculated);
            }
        }

        /// <summary>
        /// Признак того, что данные сохранены на форме при расчете
        /// </summary>
        public bool IsSavedOnCalculating
        {
            get
            {
                return this.isSavedOnCalculating;
            }

            set
            {
                this.isSavedOnCalculating = value;
                RaisePropertyChanged(() => this.IsSavedOnCalculating);
            }
        }

        /// <summary>
        /// Запись на форме из доступных для установки АЗП/БЗП
        /// </summary>
        public RAccountingSumOrFactor SelectedAccountingSumsToSet
        {
            get
            {
                return this.selectedAccountingSumsToSet;
            }

            set
            {
                this.selectedAccountingSumsToSet = value;
                RaisePropertyChanged(() => this.SelectedAccountingSumsToSet);
            }
        }

        /// <summary>
        /// Успешный результат выполнения расчета
        /// </summary>
        public bool CalculateIsOk
        {
            get
            {
                return this.calculateIsOk;
            }

            set
            {
                this.calculateIsOk = value;
                RaisePropertyChanged(() => CalculateIsOk);

                // A successful calculation also marks the form as saved during calculation;
                // nothing in this class sets that back to false, so close keeps offering back-off
                // afterwards.
                if (CalculateIsOk)
                {
                    this.IsSavedOnCalculating = true;
                }

                // Обновим доступные к установке АЗП/БЗП
                this.accessableAccountingSums = null;
                RaisePropertyChanged(() => AccessableAccountingSums);
                // The accessible sums are rebuilt on every change, including to false, and the
                // first entry, the blank one when any sum qualifies, becomes the selection.
                if (this.AccessableAccountingSums.Count > 0)
                {
                    this.SelectedAccountingSumsToSet = this.AccessableAccountingSums[0];
                }
                else
                {
                    this.SelectedAccountingSumsToSet = null;
                }
            }
        }

        /// <summary>
        /// Признак мультивалюты платежа
        /// </summary>
        public virtual bool HasMultiCurrency
        {
            get
            {
               // Compared against RCurrency.ResidentCurrency: when the payment currency and every
               // present agreement account currency are resident, the subclass's
               // IsMultiCurrencyDocument decides, and any other currency gives true. Example: a
               // resident payment with a non-resident payer account currency gives true; all
               // resident with no agreements falls to IsMultiCurrencyDocument.
               if ((this.PaymentCurrency == RCurrency.ResidentCurrency)
                    && ((this.PayerAgreeAccountCurrency == null) || (this.PayerAgreeAccountCurrency == RCurrency.ResidentCurrency))
                    && ((this.RecipientAgreeAccountCurrency == null) || (this.RecipientAgreeAccountCurrency == RCurrency.ResidentCurrency)))
                {
                    return this.IsMultiCurrencyDocument;
                }

               return true;
            }
        }

        /// <summary>
        /// Активность смена выбора дерева для определения курсовой ставки
        /// </summary>
        private SetExchangeRateByTreeActivity ExchangeRateByTreeActivity
        {
            get
            {
                // Created on demand; OnChildModalActivityTerminate sets it back to null.
                if (this.exchangeRateByTreeActivity == null)
                {
                    this.exchangeRateByTreeActivity = new SetExchangeRateByTreeActivity();
                }

                return this.exchangeRateByTreeActivity;
            }

            set
            {
                this.exchangeRateByTreeActivity = value;
            }
        }

        /// <summary>
        /// Кассир использует жетоны
        /// </summary>
        public bool CashierUseToken
        {
            get
            {
                // Evaluated once: false unless the UseToken user collection has a first item whose
                // Name is exactly "Y".
                if (!this.useToken.HasValue)
                {
                    this.useToken = false;
                    RStandardCollection cashSymbol =
                        (RStandardCollection)RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UseToken);
                    IStandardCollectionItem token =
                        cashSymbol.FirstOrDefault();

                    if (token != null)
                    {
                        this.useToken = token.Name == "Y";
                    }
                }

                return this.useToken.Value;
            }
        }

        /// <summary>
        /// Наличие хотя бы одной проводки с кассовым планом счетов
        /// </summary>
        public bool HasCashierTurnOnAccountingTransaction
        {
            get
            {
                // Scans the loaded accounting transactions and stops at the first one whose debit
                // or credit account is a cash account; an empty collection gives false.
                bool value = false;
                foreach (RAccountingTransaction ats in this.AccountingTransactionCollection)
                {
                    if (ats.DebitAccount.IsCashAccount
                        || ats.CreditAccount.IsCashAccount)
                    {
                        value = true;
                        break;
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Активность сообщения о номере жетона для определения сохранения документа при сложении
        /// </summary>
        private SetTokenActivity SetTokenActivity
        {
            get
            {
                if (this.setTokenActivity == null)
                {
                    this.setTokenActivity = new SetTokenActivity();
                }

                return this.setTokenActivity;
            }

            set
            {
                this.setTokenActivity = value;
            }
        }

        /// <summary>
        /// Активность сообщения о необходимости записи шаблона
        /// </summary>
        private ConfirmSaveTemplateByOperationActivity ConfirmSaveTemplateByOperationActivity
        {
            get
            {
                if (this.confirmSaveTemplateByOperationActivity == null)
                {
                    this.confirmSaveTemplateByOperationActivity = new ConfirmSaveTemplateByOperationActivity();
                }

                return this.confirmSaveTemplateByOperationActivity;
            }

            set
            {
                this.confirmSaveTemplateByOperationActivity = value;
            }
        }

        /// <summary>
        /// Флаг установки АЗП/БЗП в режиме - только для чтения
        /// </summary>
        public bool AssigmentIsReadOnly
        {
            get
            {
                return this.assigmentIsReadOnly;
            }

            set
            {
                this.assigmentIsReadOnly = value;
                RaisePropertyChanged(() => AssigmentIsReadOnly);
            }
        }

        /// <summary>
        /// Флаг обоазначающий что курс обмена заполняется из шаблона и данный элемента должен быть неактивным для пользователя
        /// </summary>
        public bool ExchangeRateIsReadOnly
        {
            get
            {
                return this.exchangeRateIsReadOnly;
            }

            set
            {
                this.exchangeRateIsReadOnly = value;
                RaisePropertyChanged(() => ExchangeRateIsReadOnly);
            }
        }


        /// <summary>
        /// Платеж с бюджетными параметрами
        /// </summary>
        public bool IsBudgetPayment
        {
            get
            {
                return this.isBudgetPayment;
            }

            set
            {
                this.isBudgetPayment = value;
                RaisePropertyChanged(() => IsBudgetPayment);
            }
        }

        /// <summary>
        /// Платеж с идентификаторами
        /// </summary>
        public bool IsIdentPayment
        {
            get
            {
                return this.isIdentPayment;
            }

            set
            {
                this.isIdentPayment = value;
                RaisePropertyChanged(() => IsIdentPayment);
            }
        }

        /// <summary>
        /// Платеж с параметрами ЖКХ
        /// </summary>
        public bool IsGKXPayment
        {
            get
            {
                return this.isGKXPayment;
            }

            set
            {
                this.isGKXPayment = value;
                RaisePropertyChanged(() => IsGKXPayment);
            }
        }

        /// <summary>
        /// Дополнительный аналитический признак для операции
        /// </summary>
        public virtual RAdap AdditionalAnaliticalSign
        {
            get
            {
                return this.additionalAnaliticalSign;
            }

            set
            {
                this.additionalAnaliticalSign = value;
                RaisePropertyChanged(() => this.AdditionalAnaliticalSign);
            }
        }

        /// <summary>
        /// Коллекция аналитических признаков для операции
        /// </summary>
        public RAdapCollection AdditionalAnaliticalSignCollection
        {
            get
            {
                if (this.additionalAnaliticalSignCollection == null)
                {
                    // Loaded once for the typical operation document of the creation document.
                    this.additionalAnaliticalSignCollection = new RAdapCollection();
                    this.additionalAnaliticalSignCollection.Load(this.TypicalOperationDocument.ID);
                }

                return this.additionalAnaliticalSignCollection;
            }
        }

        /// <summary>
        /// Словарь АЗП/БЗП для принудительной установки
        /// </summary>
        public Dictionary<string, RAccountingSumOrFactor> ForceCalculatedSumms
        {
            get
            {
                // Created empty on first read; the setter replaces the whole dictionary and
                // notifies.
                if (this.forceCalculatedSumms == null)
                {
                    this.forceCalculatedSumms = new Dictionary<string, RAccountingSumOrFactor>();
                }

                return this.forceCalculatedSumms;
            }

            set
            {
                this.forceCalculatedSumms = value;
                this.RaisePropertyChanged(() => ForceCalculatedSumms);
            }
        }
        
        /// <summary>
        /// Типовая операция, под которой было создано опер.обслуживание
        /// </summary>
        public override ITypicalOperationDocument TypicalOperationDocument
        {
            get
            {
                // Follows OperationDocumentOnCreation, so it is only available once the phase
                // document holds a creation document; OnInitialize relies on this to draft a new
                // document of the same typical operation.
                return this.OperationDocumentOnCreation.TypicalOperationDocument;
            }
        }

        /// <summary>
        /// Запуск множественной формы выбора 3-го лица операции (ФЛ)
        /// </summary>
        protected ThirdPartyRecipientClientViewFormActivity ShowHistoricalClientFormActivity
        {
            get
            {
                if (this.showHistoricalClientFormActivity == null)
                {
                    this.showHistoricalClientFormActivity = new ThirdPartyRecipientClientViewFormActivity();
                }

                return this.showHistoricalClientFormActivity;
            }

            set
            {
                this.showHistoricalClientFormActivity = value;
            }
        }

        /// <summary>
        /// Запуск множественной формы выбора 3-го лица операции (ЮЛ)
        /// </summary>
        protected ThirdPartyRecipientLegalViewFormActivity ShowHistoricalLegalFormActivity
        {
            get
            {
                if (this.showHistoricalLegalFormActivity == null)
                {
                    this.showHistoricalLegalFormActivity = new ThirdPartyRecipientLegalViewFormActivity();
                }

                return this.showHistoricalLegalFormActivity;
            }

            set
            {
                this.showHistoricalLegalFormActivity = value;
            }
        }

        /// <summary>
        /// Обновление назначения платежа с заполнением данных ВО и информации об участниках
        /// </summary>
        public List<ROperPhaseAssignment> AssignmentsWithVO
        {
            get
            {
                // Empty list until RedefineAssignments replaces it.
                if (this.assignmentsWithVO == null)
                {
                    this.assignmentsWithVO = new List<ROperPhaseAssignment>();
                }

                return this.assignmentsWithVO;
            }
        }

        /// <summary>
        /// Вызываемый шаблон операции для получения юр.договора
        /// </summary>
        public ITypicalOperation GetJuridicalAgreeTypicalOperation
        {
            get
            {
                if (this.getJuridicalAgreeTypicalOperation == null)
                {
                    // Looked up once by system name and cached.
                    this.getJuridicalAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.AgreeSelector);
                }

                return this.getJuridicalAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Вызываемый шаблон операции для получения физ.договора
        /// </summary>
        public ITypicalOperation GetNaturalAgreeTypicalOperation
        {
            get
            {
                if (this.getNaturalAgreeTypicalOperation == null)
                {
                    // Looked up once by system name and cached.
                    this.getNaturalAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.PhisAgreeSelector);
                }

                return this.getNaturalAgreeTypicalOperation;
            }
        }

        /// <summary>
        /// Параметры вызова функции для получения договора ЮЛ или ФЛ
        /// </summary>
        public virtual RNamedNullableValueListBase GetAnyAgreeTypicalOperationParameters
        {
            get
            {
                // Built on first read with the same three entries GetNaturalAgree adds; the OPTP
                // permission value is the script state's at that moment and is not refreshed.
                if (this.getAnyAgreeTypicalOperationParameters == null)
                {
                    this.getAnyAgreeTypicalOperationParameters = new RNamedNullableValueList();
                    RNamedNullableValue param = new RNamedNullableValue("autosearch", new StringWrapper("N"));
                    this.getAnyAgreeTypicalOperationParameters.Add(param);
                    param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper("1"));
                    this.getAnyAgreeTypicalOperationParameters.Add(param);
                    param = new RNamedNullableValue("PermissionOPTP", new NumberWrapper(this.ScriptState.OPTP));
                    this.getAnyAgreeTypicalOperationParameters.Add(param);
                }

                return this.getAnyAgreeTypicalOperationParameters;
            }
        }
        
        #endregion

        #region Protected Methods

        /// <summary>
        /// Получить документ этапа для операционного документа
        /// </summary>
        /// <param name="operationDocument">Операционный документ</param>
        /// <returns>Документ этапа</returns>
        protected abstract IRetailOperPhaseDocument GetPhaseDocumentOnCreate(IOperationDocument operationDocument);

        /// <summary>
        /// Заполнение данных из выбранного шаблона
        /// </summary>
        /// <param name="template">Шаблон</param>
        protected abstract void FillFromSelectedTemplate(RRetailPaymentTemplate template);

        /// <summary>
        /// Установить АЗП/БЗП
        /// </summary>
        /// <param name="sums">Устанавливаемые суммы</param>
        /// <param name="forceMode">Прямой вызов установки сумм</param>
        protected abstract void SetAccountingSum(RAccountingSumOrFactorCollection sums, bool forceMode);

        /// <summary>
        /// При инициализации формы
        /// </summary>
        protected override void OnInitialize()
        {
            // Template-driven locks come first: the purpose is locked when the activity disabled
            // editing it, and the rate is locked when a rate tree ID above zero was given.
            this.AssigmentIsReadOnly = this.presetDisableEditDestination;
            this.ExchangeRateIsReadOnly = (this.presetExchangeRateChooseTreeID.HasValue && this.presetExchangeRateChooseTreeID.Value > 0);

            // Установка режима работы формы
            OperPhaseDocumentStates state = OperPhaseDocumentStates.Unknown;
            // Without a preset document the documents of the current operation are loaded, and one
            // is taken only when there is exactly one; with zero or several, OperationDocument
            // keeps whatever value it already had.
            if (this.presetOperationDocument == null)
            {
                var documents = new ROperationDocumentsCollection();
                documents.OperationId = this.ScriptState.OPID;
                documents.Load();
                if (documents.Count == 1)
                {
                    this.OperationDocument = documents[0];
                }
            }
            else
            {
                this.OperationDocument = this.presetOperationDocument;
            }

            // The subclass builds or loads the phase document; every property backed by
            // phaseDocument works only from here on.
            this.phaseDocument = this.GetPhaseDocumentOnCreate(this.OperationDocument);

            if (this.phaseDocument != null)
            {
                // A new phase document is CreateNew; an existing one is LoadByID when the
                // operation document's primary object is this phase document (same ID and type),
                // otherwise LoadOnCreating; an existing one with no operation document stays
                // Unknown.
                if (this.phaseDocument.New)
                {
                    // Новый документ создается
                    state = OperPhaseDocumentStates.CreateNew;
                }
                else if (this.OperationDocument != null)
                {
                    // Документ загружен с основанием по идентификатору или на расчетах по договору (выбор договоров)
                    if ((this.OperationDocument.PrimaryObjectID == this.phaseDocument.ID) && (this.OperationDocument.PrimaryObjectTypeID == this.phaseDocument.TypeID))
                    {
                        state = OperPhaseDocumentStates.LoadByID;
                    }
                    else
                    {
                        state = OperPhaseDocumentStates.LoadOnCreating;
                    }
                }
            }

            // Checked after the state is chosen, but before anything reads the phase document's
            // members.
            if (this.phaseDocument == null)
            {
                throw new RGeneralException("Не определен документ в рамках этапа операционного обслуживания");
            }

            this.PhaseDocumentProcessState = state;

            // Врапперы для финализации установки режима редактирования или просмотра и заполнения
            IType agreeType = RTypePull.GetMetadataType(RObjectStandardTypes.PhysicalAgree);
            IType agreeTypeLegal = RTypePull.GetMetadataType(RObjectStandardTypes.LegalAgree);
            if (this.phaseDocument.New)
            {
                // Документ создан на расчетах по договору, либо на расчетах по операции
                // на расчетах по операции есть два варианта: стандартно на форме и в веб-шоу 
                // (на форме нет operationDocumentOnCreation, а в веб-шоу есть, т.к. в Projector операция организована по другому)
                if (this.OperationDocument != null)
                {
                    // The loaded operation document becomes the creation document, which also
                    // makes IsCreationMode true while the form is editable.
                    this.OperationDocumentOnCreation = this.OperationDocument;

                    // Если документ создан на расчетах по договору - установим плательщика и получателя
                    if (this.OperationDocument.PrimaryObjectID != 0)
                    {
                        IType primaryType = RTypePull.GetTypeDeclaration((decimal)this.OperationDocument.PrimaryObjectTypeID);
                        if (primaryType.IsInheritsFrom(agreeType))
                        {
                            this.PayerAgree = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.PrimaryObjectID, typeof(RPhysicAgree)) as RPhysicAgree;
                            this.Payer = RHistoricalClient.GetHistoricalClient(this.PayerClientAgree.Owner.ID);
                        }
                        else if (primaryType.IsInheritsFrom(agreeTypeLegal))
                        {
                            this.PayerAgree = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.PrimaryObjectID, typeof(RLegalAgree)) as RLegalAgree;
                            this.Payer = this.PayerLegalAgree.Owner as RLegal;
                        }
                        else if (this.OperationDocument.PrimaryObjectTypeID == (int)RObjectStandardTypes.Client)
                        {
                            // A client object from the register is set directly as the payer, not
                            // a historical client.
                            this.Payer = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.PrimaryObjectID, typeof(RClient)) as RClient;
                        }
                    }

                    // Preset clients come after the primary object, and on the payer side they
                    // only fill a payer that is missing or new, so a payer taken from an agreement
                    // wins.
                    if (this.phaseDocument.ClientType == OperPhaseContractorTypes.Payer)
                    {
                        if (this.Payer == null || this.Payer.New)
                        {
                            // A preset client object is used as it is and marked New; otherwise a
                            // positive preset client ID is loaded from history. A null ID fails
                            // the lifted comparison and loads nothing.
                            if (this.presetClient != null)
                            {
                                this.Payer = this.presetClient;
                                this.Payer.New = true;
                            }

                            if (this.presetClient == null && this.presetClientID > 0)
                            {
                                this.Payer = RHistoricalClient.GetHistoricalClient((decimal)this.presetClientID);
                            }
                        }

                        // The preset identity document is applied only when the payer is a natural
                        // person client.
                        if (this.PayerClient != null && this.presetClientSelectedDocument != null)
                        {
                            this.PayerSelectedDocument = this.presetClientSelectedDocument;
                        }
                    }
                    else if (this.phaseDocument.ClientType == OperPhaseContractorTypes.Recipient)
                    {
                        // On the recipient side only a missing recipient is filled; an existing
                        // new one is kept, unlike on the payer side.
                        if (this.Recipient == null)
                        {
                            if (this.presetClient != null)
                            {
                                this.Recipient = this.presetClient;
                                this.Recipient.New = true;
                            }

                            if (this.Recipient == null && this.presetClientID > 0)
                            {
                                this.Recipient = RHistoricalClient.GetHistoricalClient((decimal)this.presetClientID);
                            }
                        }

                        if (this.RecipientClient != null && this.presetClientSelectedDocument != null)
                        {
                            this.RecipientSelectedDocument = this.presetClientSelectedDocument;
                        }
                    }

                    // Если документ создан на расчетах по договору - установим плательщика и получателя
                    if (this.OperationDocument.SecondaryObjectID != 0)
                    {
                        IType primaryType = RTypePull.GetTypeDeclaration((decimal)this.OperationDocument.SecondaryObjectTypeID);
                        if (primaryType.IsInheritsFrom(agreeType))
                        {
                            this.RecipientAgree = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.SecondaryObjectID, typeof(RPhysicAgree)) as RPhysicAgree;
                            this.Recipient = RHistoricalClient.GetHistoricalClient(this.RecipientClientAgree.Owner.ID);
                        }
                        else if (primaryType.IsInheritsFrom(agreeTypeLegal))
                        {
                            this.RecipientAgree = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.SecondaryObjectID, typeof(RLegalAgree)) as RLegalAgree;
                            this.Recipient = this.RecipientLegalAgree.Owner as RLegal;
                        }
                        else if (this.OperationDocument.SecondaryObjectTypeID == (int)RObjectStandardTypes.Client)
                        {
                            this.Recipient = RBusinessObjectFactory.Current.GetObject(this.OperationDocument.SecondaryObjectID, typeof(RClient)) as RClient;
                        }
                    }
                }
                else
                {
                    // With no operation document, a creation document must already be on the phase
                    // document; a new draft of its typical operation is created through the script
                    // state and replaces it as both creation and current document.
                    // TypicalOperationDocument is read before the replacement, while it still
                    // follows the old creation document.
                    if (this.OperationDocumentOnCreation == null)
                    {
                        throw new RGeneralException("Не создан операционный документ");
                    }

                    RDraftOperationDocument draftOperationDocument = new RDraftOperationDocument();
                    draftOperationDocument.TypicalOperationDocumentID = this.TypicalOperationDocument.ID;
                    this.OperationDocumentOnCreation = ScriptState.CreateOperationDocument(draftOperationDocument) as ROperationDocument;
                    this.OperationDocument = this.OperationDocumentOnCreation;
                }

                // Установим номер документа
                try
                {
                    // A failing number service shows its errors but does not stop initialization;
                    // the number then stays as the phase document had it.
                    this.DocumentNumber = this.GetDocumentNumber();
                }
                catch (RGeneralException ex)
                {
                    this.ShowErrors(ex);
                }
            }
            else
            {
                // For an existing document a preset client only locks its side; the participants
                // themselves come from the loaded document.
                if (this.presetClient != null)
                {
                    if (this.phaseDocument.ClientType == OperPhaseContractorTypes.Payer)
                    {
                        this.FixPayer = true;
                    }
                    else if(this.phaseDocument.ClientType == OperPhaseContractorTypes.Recipient)
                    {
                        this.FixRecipient = true;
                    }
                }
            }

            // True whenever any number is present after the steps above, whether generated just
            // now or loaded with an existing document.
            this.DocumentNumberIsAutoCreated = !string.IsNullOrEmpty(this.DocumentNumber);

            // Определяем идентификатор курса обмена из параметра в операции
            if (this.OperationDocumentOnCreation != null)
            {
                // A rate stored on the creation document is looked up by ID; a missing,
                // non-numeric or unknown value leaves the rate null, and the entry with ID 0 is
                // used instead.
                decimal? curRateID = this.GetHP_TYPE_CURRRATE();
                if (curRateID.HasValue)
                {
                    this.ExchangeRate = this.ExchangeRatesCollection.Find(curRateID.Value);
                }
            }

            if (this.ExchangeRate == null)
            {
                this.ExchangeRate = this.ExchangeRatesCollection.Find(0);
            }

            // Установим тип (очень важно при выполнении расчета)
            if (this.OperationDocumentOnCreation != null)
            {
                // The typical operation document is set from the creation document before anything
                // is calculated.
                this.TypicalOperationDocument = this.OperationDocumentOnCreation.TypicalOperationDocument as RTypicalOperationDocument;
            }

            // Восстановление сведений о договоре и клиенте при вызове repeat и update
            if (this.phaseDocument.New)
            {
                // A new document locks the payer when it is a registered client or an agreement is
                // attached; a cleared client with ClientId 0 and no agreement stays editable.
                if (this.Payer != null)
                {
                    // If Payer is a legal entity, PayerClient is null here and only the contract
                    // decides.
                    if ((this.PayerClient != null && this.PayerClient.ClientId != 0) || this.PayerAgree != null)
                    {
                        this.FixPayer = true;
                    }
                }

                if (this.Recipient != null)
                {
                    // Same locking rule for the recipient.
                    if ((this.RecipientClient != null && this.RecipientClient.ClientId != 0) || this.RecipientAgree != null)
                    {
                        this.FixRecipient = true;
                    }
                }
            }

            // Из редактирования
            this.IsCalculated = false;
            // Earlier calculation results are reloaded for the creation document: any stored
            // accounting transaction marks the form as calculated, and the stored sums rebuild the
            // accessible sums with the first entry selected.
            if (this.OperationDocumentOnCreation != null)
            {
                this.AccountingTransactionCollection.OperationDocumentID = this.OperationDocumentOnCreation.ID;
                this.AccountingTransactionCollection.Load();

                if (this.AccountingTransactionCollection.Count() > 0)
                {
                    this.IsCalculated = true;
                }

                this.AccountingSumOrFactorCollection.OperationDocumentID = this.OperationDocumentOnCreation.ID;
                this.AccountingSumOrFactorCollection.Load();

                this.accessableAccountingSums = null;
                if (this.AccessableAccountingSums.Count > 0)
                {
                    this.SelectedAccountingSumsToSet = this.AccessableAccountingSums[0];
                }
                else
                {
                    this.SelectedAccountingSumsToSet = null;
                }
            }

            // Base initialization runs last, after the phase document, participants, rate and
            // accounting are in place.
            base.OnInitialize();
        }

        /// <summary>
        /// Запуск операции для показа курса обмена
        /// </summary>
        private void ShowExchangeRateCourse()
        {
            // Starts the exchange rate view operation with the rate type ID and the operation date
            // and date-time from the script state. No Terminated handler is attached, so nothing
            // is written back and IsLongAction is left alone.
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();

            RNamedNullableValue rateType = new RNamedNullableValue("ratetype", new NumberWrapper(this.ExchangeRate.ID));
            parameters.Add(rateType);

            RNamedNullableValue operDate = new RNamedNullableValue("operdate", new DateWrapper(this.ScriptState.ODDT));
            parameters.Add(operDate);

            RNamedNullableValue dateTime = new RNamedNullableValue("datetimeoper", new DateWrapper(this.ScriptState.OPDT));
            parameters.Add(dateTime);

            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.CurrRate);
            IOperationEngineActivity operationEngineActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            operationEngineActivity.Start(typicalOperation, parameters);
        }

        /// <summary>
        /// Условие запуска оперции для показа курса обмена
        /// </summary>
        /// <returns></returns>
        private bool CanShowExchangeRateCourse()
        {
            // Backs the command's can-execute check: the view needs a chosen rate.
            return this.ExchangeRate != null;
        }

        /// <summary>
        /// Запуск по поиску клиента
        /// </summary>
        private void GetClient(RHistoricalClient client, OperPhaseContractorTypes contractorType)
        {
            // Parameters for the client search operation; the read-only and validation flags are
            // passed as 1 on every call.
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();

            RNamedNullableValue pr = new RNamedNullableValue("READ_ONLY", new NumberWrapper(1));
            parameters.Add(pr);

            pr = new RNamedNullableValue("NEED_VALIDATE", new NumberWrapper(1));
            parameters.Add(pr);

            if (client != null)
            {
                // A current client passes its ClientId; a registered client (non-zero ID) passes
                // nothing else.
                pr = new RNamedNullableValue("GL_CLID", new NumberWrapper(client.ClientId));
                parameters.Add(pr);

                // An unregistered client (ClientId 0) hands over what the form already holds so
                // the search can start from it. Example: ClientId 0, only a surname and Resident 1
                // pass GL_CLID 0, sNAMF, nISRS 1 and UseExternalFIOSetting "1".
                if (client.ClientId == 0)
                {
                    bool hasFio = false;
                    if (!string.IsNullOrEmpty(client.NAMF))
                    {
                        pr = new RNamedNullableValue("sNAMF", new StringWrapper(client.NAMF));
                        parameters.Add(pr);
                        hasFio = true;
                    }

                    if (!string.IsNullOrEmpty(client.NAMI))
                    {
                        pr = new RNamedNullableValue("sNAMI", new StringWrapper(client.NAMI));
                        parameters.Add(pr);
                        hasFio = true;
                    }
                    
                    if (!string.IsNullOrEmpty(client.NAMO))
                    {
                        pr = new RNamedNullableValue("sNAMO", new StringWrapper(client.NAMO));
                        parameters.Add(pr);
                        hasFio = true;
                    }

                    // Residency is passed only for the values 0 and 1; any other value leaves it
                    // out.
                    if (client.Resident == 0)
                    {
                        pr = new RNamedNullableValue("nISRS", new NumberWrapper(0));
                        parameters.Add(pr);
                    }
                    else if (client.Resident == 1)
                    {
                        pr = new RNamedNullableValue("nISRS", new NumberWrapper(1));
                        parameters.Add(pr);             
                    }

                    if (!string.IsNullOrEmpty(client.INN))
                    {
                        pr = new RNamedNullableValue("sCINN", new StringWrapper(client.INN));
                        parameters.Add(pr);
                    }
                    
                    // Citizenship is passed only with a positive ID.
                    if (client.Citizenship != null && client.Citizenship.ID > 0)
                    {
                        pr = new RNamedNullableValue("nCNTR", new NumberWrapper(client.Citizenship.ID));
                        parameters.Add(pr);
                    }

                    if (hasFio)
                    {
                        pr = new RNamedNullableValue("UseExternalFIOSetting", new StringWrapper("1"));
                        parameters.Add(pr);
                    }
                }
            }

            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.InvestorSelect);

            // A new engine activity is resolved per call; the side is kept in a field because the
            // Terminated handler only gets the sender. The handler is attached before Start, and
            // IsLongAction stays true until it runs.
            this.getClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            this.contractorForGetClientActivity = contractorType;
            this.IsLongAction = true;
            this.getClientActivity.Terminated += this.GetClientActivity_Terminated;
            this.getClientActivity.Start(typicalOperation, parameters);
        }

        private void GetClientActivity_Terminated(IActivity sender)
        {
            // Detached first so this handler runs once per started search.
            this.getClientActivity.Terminated -= this.GetClientActivity_Terminated;

            try
            {
                // Only an OK result is used; its value is converted to a client ID, and 0 means
                // nothing was chosen and leaves the participant as it was.
                if (sender.Result.Status == ActivityResultStatus.OK)
                {
                    RBankOperationResult res = sender.Result.ResultObject as RBankOperationResult;
                    decimal clintD = Convert.ToDecimal(res.Value);

                    if (clintD != 0)
                    {
                        if (this.contractorForGetClientActivity == OperPhaseContractorTypes.Payer)
                        {
                            this.Payer = RHistoricalClient.GetHistoricalClient(clintD);
                        }
                        else if (this.contractorForGetClientActivity == OperPhaseContractorTypes.Recipient)
                        {
                            this.Recipient = RHistoricalClient.GetHistoricalClient(clintD);
                        }
                    }
                }
            }
            finally
            {
                // IsLongAction is cleared on every outcome, including cancel and a failed
                // conversion.
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Запуск по поиску плательщика
        /// </summary>
        protected virtual void GetPayerClient()
        {
            // Starts the search from the current payer, so an unregistered payer's typed data
            // prefills it.
            this.GetClient(this.PayerClient, OperPhaseContractorTypes.Payer);
        }

        /// <summary>
        /// Запуск по поиску получателя
        /// </summary>
        protected virtual void GetRecipientClient()
        {
            // Starts the search from the current recipient in the same way.
            this.GetClient(this.RecipientClient, OperPhaseContractorTypes.Recipient);
        }

        /// <summary>
        /// Очистка плательщика
        /// </summary>
        protected virtual void ClearPayerClient()
        {
            // Replaces the payer with a new RHistoricalClient instance rather than null, which
            // also clears the cached register client; FixPayer is not changed.
            this.Payer = new RHistoricalClient(true);
        }

        /// <summary>
        /// Очистка получателя
        /// </summary>
        protected virtual void ClearRecipientClient()
        {
            // Same replacement for the recipient.
            this.Recipient = new RHistoricalClient(true);
        }

        /// <summary>
        /// Запуск операции юридического договора
        /// </summary>
        /// <param name="parameters">Параметры</param>
        /// <param name="contractorForGetJuridicalAgreeActivity">Тип устанавливаемого агенда</param>
        protected void GetJuridicalAgree(RNamedNullableValueListBase parameters, OperPhaseContractorTypes contractorForGetJuridicalAgreeActivity)
        {
            // The caller's list is extended in place with the search flags, so passing the same
            // list twice adds them twice. The side is kept in a field for the handler, which loads
            // the chosen ID as a legal agreement.
            RNamedNullableValue param = new RNamedNullableValue("autosearch", new StringWrapper("N"));
            parameters.Add(param);
            param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper("1"));
            parameters.Add(param);
            this.contractorForGetJuridicalAgreeActivity = contractorForGetJuridicalAgreeActivity;
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.AgreeSelector);
            this.getJuridicalAgreeActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            this.getJuridicalAgreeActivity.Terminated += this.GetJuridicalAgreeActivity_Terminated;
            this.IsLongAction = true;
            this.getJuridicalAgreeActivity.Start(typicalOperation, parameters);
        }

        private void GetJuridicalAgreeActivity_Terminated(IActivity sender)
        {
            this.getJuridicalAgreeActivity.Terminated -= this.GetJuridicalAgreeActivity_Terminated;

            try
            {
                if (sender.Result.Status == ActivityResultStatus.OK)
                {
                    RBankOperationResult res = sender.Result.ResultObject as RBankOperationResult;
                    // Same result handling as the client search: OK status and a non-zero ID, then
                    // the legal agreement is loaded into the stored side.
                    decimal agreeD = Convert.ToDecimal(res.Value);

                    if (agreeD != 0)
                    {
                        if (this.contractorForGetJuridicalAgreeActivity == OperPhaseContractorTypes.Payer)
                        {
                            this.PayerAgree = RBusinessObjectFactory.Current.GetObject(agreeD, typeof(RLegalAgree)) as RLegalAgree;
                        }
                        else if (this.contractorForGetJuridicalAgreeActivity == OperPhaseContractorTypes.Recipient)
                        {
                            this.RecipientAgree = RBusinessObjectFactory.Current.GetObject(agreeD, typeof(RLegalAgree)) as RLegalAgree;
                        }
                    }
                }
            }
            finally
            {
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Запуск операции физического договора
        /// </summary>
        /// <param name="parameters">Параметры</param>
        /// <param name="contractorForGetNaturalAgreeActivity">Тип устанавливаемого агенда</param>
        protected  void GetNaturalAgree(RNamedNullableValueListBase parameters, OperPhaseContractorTypes contractorForGetNaturalAgreeActivity)
        {
            // Like GetJuridicalAgree, plus the OPTP permission from the script state; the physical
            // agreement selector operation is started.
            RNamedNullableValue param = new RNamedNullableValue("autosearch", new StringWrapper("N"));
            parameters.Add(param);
            param = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper("1"));
            parameters.Add(param);
            param = new RNamedNullableValue("PermissionOPTP", new NumberWrapper(this.ScriptState.OPTP));
            parameters.Add(param);

            this.contractorForGetNaturalAgreeActivity = contractorForGetNaturalAgreeActivity;
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.PhisAgreeSelector);
            this.getNaturalAgreeActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            this.getNaturalAgreeActivity.Terminated += this.GetNaturalAgreeActivity_Terminated;
            this.IsLongAction = true;
            this.getNaturalAgreeActivity.Start(typicalOperation, parameters);
        }

        private void GetNaturalAgreeActivity_Terminated(IActivity sender)
        {
            this.getNaturalAgreeActivity.Terminated -= this.GetNaturalAgreeActivity_Terminated;

            try
            {
                if (sender.Result.Status == ActivityResultStatus.OK)
                {
                    this.IsLongAction = false;
                    RBankOperationResult res = sender.Result.ResultObject as RBankOperationResult;
                    // A non-zero ID is loaded as a physical agreement for the stored side.
                    decimal agreeD = Convert.ToDecimal(res.Value);

                    if (agreeD != 0)
                    {
                        if (this.contractorForGetNaturalAgreeActivity == OperPhaseContractorTypes.Payer)
                        {
                            this.PayerAgree = RBusinessObjectFactory.Current.GetObject(agreeD, typeof(RPhysicAgree)) as RPhysicAgree;
                        }
                        else if (this.contractorForGetNaturalAgreeActivity == OperPhaseContractorTypes.Recipient)
                        {
                            this.RecipientAgree = RBusinessObjectFactory.Current.GetObject(agreeD, typeof(RPhysicAgree)) as RPhysicAgree;
                        }
                    }
                }
            }
            finally
            {
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Запуск операции выбора шаблона
        /// </summary>
        /// <param name="addParameters">Параметры</param>
        protected void GetTemplate(RNamedNullableValueListBase addParameters)
        {
            // Parameters go into a new list: the subscription filter and department visibility
            // come first and the caller's entries are appended after them, so the caller's list is
            // left unchanged.
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();

            // Reading this property also loads system3CardR, whose ID the filter value uses after
            // a tilde.
            if (this.IsTemplateSubscribedTo3CARDR)
            {
                // Для работы с ЕСПП в настройке ВС 3CARD-R в разделе "Группы ШО, по которым проверяется соответствие ШО тек. документа"
                // группа ШО "Перевод/платеж" должна быть удалена. Решение: перебор ВС
                RNamedNullableValue prmCardR =
                    new RNamedNullableValue(
                        "ExternalSystemSubsciption",
                        new StringWrapper("~" + this.system3CardR.ID));

                parameters.Add(prmCardR);
            }

            // Added only when the activity asked for template department visibility.
            if (this.useTemplateDepartmentVisibility)
            {
                RNamedNullableValue prm =
                    new RNamedNullableValue(
                        "UseDepartmentVisible",
                        new StringWrapper("~1"));

                parameters.Add(prm);
            }

            parameters.AddRange(addParameters);

            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.PaymentTemplateSelect);
            this.getTemplateActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            this.getTemplateActivity.Terminated += this.GetTemplateActivity_Terminated;
            this.IsLongAction = true;
            this.getTemplateActivity.Start(typicalOperation, parameters);
        }

        private void GetTemplateActivity_Terminated(IActivity sender)
        {
            this.getTemplateActivity.Terminated -= this.GetTemplateActivity_Terminated;

            try
            {
                if (sender.Result.Status == ActivityResultStatus.OK)
                {
                    // The chosen ID is turned into a template and handed to the subclass's
                    // FillFromSelectedTemplate; unlike the client and agreement handlers, a zero
                    // ID is not filtered out here.
                    RBankOperationResult res = sender.Result.ResultObject as RBankOperationResult;
                    decimal agreeD = Convert.ToDecimal(res.Value);

                    RRetailPaymentTemplate rpt = new RRetailPaymentTemplate(agreeD);

                    this.FillFromSelectedTemplate(rpt);
                }
            }
            finally
            {
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Открыть или закрыть панель данных 3-го лица операции (ФЛ)
        /// </summary>
        /// <param name="isOpen">Открыть панель</param>
        protected virtual void OpenThirdPartyRecipientClient(bool isOpen)
        {
            // Only opening does work; closing just clears the panel flag, which also refreshes
            // IsFillThirdPartyRecipientClient. Opening closes the third party menu, marks the
            // third party as a natural person and starts the view form as a child modal activity;
            // OnChildModalActivityTerminate later discards the form and calls this method with
            // false.
            this.IsOpenThirdPartyRecipientClient = isOpen;

            // При первом открытии панели устанавливаем признак ФЛ, иначе ничего не устанавливаем, такого быть не должно
            // ФЛ будет всегда - как бы. Но быть может из СЭД или БАЗИС будет приходить инфа по юрлицу
            if (isOpen)
            {
                this.IsOpenThirdPartyRecipientMenu = false;
                this.ThirdPartyRecipientType = BeneficiaryTypes.Client;
                
                IActivityParameters actParams = new ActivityParameters();

                // Текущий клиент 3-го лица операции
                this.ShowHistoricalClientFormActivity.Client = this.ThirdPartyRecipientClient;
                // The form is editable unless the view model is read-only.
                this.ShowHistoricalClientFormActivity.ClientIsEnabled = !this.IsReadOnly;

                // Заголовок формы
                this.ShowHistoricalClientFormActivity.Title = "3-е лицо по операции (ФЛ)";

                // Текущий выбранный идентификационный документ клиента
                this.ShowHistoricalClientFormActivity.ClientSelectedDocument = this.ThirdPartyRecipientClient.ActiveIdentDocs.Count > 0 ? this.ThirdPartyRecipientClient.ActiveIdentDocs[0] : null;
                
                // Реквизиты доверенности
                this.ShowHistoricalClientFormActivity.Trust = this.ThirdPartyRecipientClientTrust;

                // Реквизиты статуса места работы
                this.ShowHistoricalClientFormActivity.BusinessStatus = this.ThirdPartyRecipientClientBusinessStatus;

                // Стартуем активность
                this.ShowHistoricalClientFormActivity.Start(actParams, this.Activity as IVisualActivity, "Работа с 3-им лицом (ФЛ)");
            }
        }

        /// <summary>
        /// Открыть или закрыть панель данных 3-го лица операции (ЮЛ)
        /// </summary>
        /// <param name="isOpen">Открыть панель</param>
        protected virtual void OpenThirdPartyRecipientLegal(bool isOpen)
        {
            // Same flow as the natural person panel, for a legal third party; the form gets the
            // read-only flag directly.
            this.IsOpenThirdPartyRecipientLegal = isOpen;

            // При первом открытии панели устанавливаем признак ЮЛ, иначе ничего не устанавливаем, такого быть не должно
            // ЮЛ будет всегда - как бы. Но быть может из СЭД или БАЗИС будет приходить инфа по юрлицу
            if (isOpen)
            {
                this.IsOpenThirdPartyRecipientMenu = false;
                this.ThirdPartyRecipientType = BeneficiaryTypes.Legal;

                IActivityParameters actParams = new ActivityParameters();

                // Текущий юл 3-го лица операции
                this.ShowHistoricalLegalFormActivity.Legal = this.ThirdPartyRecipientLegal;
                this.ShowHistoricalLegalFormActivity.IsReadOnly = this.IsReadOnly;

                // Заголовок формы
                this.ShowHistoricalLegalFormActivity.Title = "3-е лицо по операции (ЮЛ)";

                // Стартуем активность
                this.ShowHistoricalLegalFormActivity.Start(actParams, this.Activity as IVisualActivity, "Работа с 3-им лицом (ЮЛ)");
            }
        }

        /// <summary>
        /// Очистка третьего лица операции
        /// </summary>
        private void ClearThirdPartyRecipient()
        {
            // Only the side matching the current third party type is reset; for a natural person
            // the trust and business status details are cleared too. The menu closes in every
            // case.
            if (this.ThirdPartyRecipientType == BeneficiaryTypes.Client)
            {
                this.ThirdPartyRecipientClient = new RHistoricalClient(true);
                this.ThirdPartyRecipientClientTrust.ClearTrust();
                this.ThirdPartyRecipientClientBusinessStatus.Clear();
            }
            else if (this.ThirdPartyRecipientType == BeneficiaryTypes.Legal)
            {
                this.ThirdPartyRecipientLegal = new RHistoricalLegal(true);
            }

            this.IsOpenThirdPartyRecipientMenu = false;
        }

        /// <summary>
        /// Установить АЗП/БЗП
        /// </summary>
        /// <param name="forceMode">Прямой вызов установки сумм</param>
        private void SetAccountingSum(bool forceMode)
        {
            // The cache is dropped first so the sums come from the current AccountingSumOrFactors.
            // Force mode applies every accessible sum with a standard type that is marked for
            // calculation; a selected entry whose StandardSumType is None applies every accessible
            // sum with a standard type; any other selection applies just that entry. With no
            // selection and no force mode nothing happens.
            RAccountingSumOrFactorCollection sums = null;
            this.accessableAccountingSums = null;
            if (this.SelectedAccountingSumsToSet != null || forceMode)
            {
                if (forceMode || this.SelectedAccountingSumsToSet.StandardSumType == RAccountingSumOrFactorStandardTypes.None)
                {
                    if (forceMode)
                    {
                        // Example: accessible entries blank, A and B, with only A marked for
                        // calculation: force mode applies A, while selecting an entry whose type
                        // is None applies A and B.
                        sums = new RAccountingSumOrFactorCollection(this.AccessableAccountingSums.Where(o => o.StandardSumType != RAccountingSumOrFactorStandardTypes.None && o.IsForCalculation));
                    }
                    else
                    {
                        sums = new RAccountingSumOrFactorCollection(this.AccessableAccountingSums.Where(o => o.StandardSumType != RAccountingSumOrFactorStandardTypes.None));
                    }
                }
                else
                {
                    sums = new RAccountingSumOrFactorCollection();
                    sums.Add(this.SelectedAccountingSumsToSet);
                }

                this.SetAccountingSum(sums, forceMode);
            }
        }

        /// <summary>
        /// Установка номера документа
        /// </summary>
        protected string GetDocumentNumber()
        {
            // The agreement currency comes from the payer's agreement, physical first and then
            // legal; when the payer has none, from the recipient's. With neither, null is passed
            // and the number service decides.
            ICurrency agreeCurrency = null;
            if (this.PayerAgree != null)
            {
                agreeCurrency = this.PayerClientAgree != null ? this.PayerClientAgree.AgreeCurrency : this.PayerLegalAgree.AgreeCurrency;
            }

            if (agreeCurrency == null)
            {
                if (this.RecipientAgree != null)
                {
                    agreeCurrency = this.RecipientClientAgree != null ? this.RecipientClientAgree.AgreeCurrency : this.RecipientLegalAgree.AgreeCurrency;
                }
            }

            string documentNumber = AnyPaymentServices.CreateDocumentNumber(this.ScriptState, this.TypicalOperationDocument, agreeCurrency);
            
            return documentNumber;
        }

        /// <summary>
        /// Установить идентификатор курса обмена
        /// </summary>
        private void SetHP_TYPE_CURRRATE(IRSaveProvider pConnection)
        {
            // Records the rate ID as a document-level operation parameter inside the caller's
            // transaction, marked New on every call. ExchangeRate must be set, because its ID is
            // read directly.
            RBankOperationParameter param = new RBankOperationParameter();
            param.BankOperation = this.OperationDocumentOnCreation.BankOperation;
            param.OperationDocument = this.OperationDocumentOnCreation;
            param.Name = HP_TYPE_CURRRATE;
            param.Type = TypeOfParameter.ParOperationDocument;
            param.New = true;
            param.Value = this.ExchangeRate.ID.ToString();
            param.Save(pConnection);
        }

        /// <summary>
        /// Получить идентификатор курса обмена
        /// </summary>
        private decimal? GetHP_TYPE_CURRRATE()
        {
            // Reads the parameter written by SetHP_TYPE_CURRRATE; a missing or non-numeric value
            // returns null.
            decimal? value = null;

            RBankOperationParameter param = new RBankOperationParameter();
            param.BankOperation = this.OperationDocumentOnCreation.BankOperation;
            param.OperationDocument = this.OperationDocumentOnCreation;
            param.Name = HP_TYPE_CURRRATE;
            param.Type = TypeOfParameter.ParOperationDocument;
            param.Load();

            decimal rateID;
            if (decimal.TryParse(param.Value, out rateID))
            {
                value = rateID;
            }

            return value;
        }

        /// <summary>
        /// Установить признак у операции, что трансакции нужно создавать частями
        /// </summary>
        private void SetPartialRollbackFlag(IRSaveProvider pConnection)
        {
            // Stores the value "1" under PARTIAL_ROLLBACK_FLAG in the caller's transaction;
            // CompleteElement calls it only when rollbackOnClose is false.
            RBankOperationParameter param = new RBankOperationParameter();
            param.BankOperation = this.OperationDocumentOnCreation.BankOperation;
            param.OperationDocument = this.OperationDocumentOnCreation;
            param.Name = PARTIAL_ROLLBACK_FLAG;
            param.Type = TypeOfParameter.ParOperationDocument;
            param.New = true;
            param.Value = "1";
            param.Save(pConnection);
        }

        /// <summary>
        /// Определить курс перерасчета суммы платежа из валюты в валюту
        /// </summary>
        private void SetExchangeRateByTree()
        {
            // Saves the form inside a transaction only so the rate collection for the chosen tree
            // can be loaded against the current data, then rolls everything back, so nothing is
            // kept. On success the rate chooser starts as a child modal activity with the current
            // rate preset, and its OK result triggers Calculate(true) in
            // OnChildModalActivityTerminate.
            bool callChildModalActivity = false;
            RDepartmentExchangeRatesCollection ratesCollection = null;

            try
            {
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            pConnection.BeginTransaction(this.ScriptState);

                            // Запись клиентских данных на форме для всех случаев, кроме автоматического расчета (автомат делает процедура расчета)
                            // также запись в клиентский профиль
                            this.IsCalculated = false;
                            // NeedUserValidate is false for this throwaway save, while
                            // SaveDocument sets it to true for a real one.
                            this.phaseDocument.NeedUserValidate = false;
                            this.phaseDocument.Save(pConnection);
                            this.AdditionalInfo.Save(pConnection);

                            // Метод получения курсов обмена и из разницы суммы конвертации
                            ratesCollection = new RDepartmentExchangeRatesCollection(this.Department, this.OperationDocumentOnCreation, new RObject((decimal)this.presetExchangeRateChooseTreeID));
                            ratesCollection.Load();

                            // Rolling back is the normal path here, not an error path.
                            pConnection.Rollback();
                            callChildModalActivity = true;
                        }
                        catch (RGeneralException ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            // Errors are rethrown as RGeneralException, so the outer handler shows
                            // them and the chooser is not started.
                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex.ErrorCollection);
            }

            if (callChildModalActivity)
            {
                IActivityParameters parameters = new ActivityParameters();

                this.ExchangeRateByTreeActivity.ExchangeRatesCollection = ratesCollection;
                this.ExchangeRateByTreeActivity.PresetRate = this.ExchangeRate;
                this.ExchangeRateByTreeActivity.Start(parameters, this.Activity as IVisualActivity, "Ожидание выбора группы курсовых ставок");
            }
        }

        /// <summary>
        /// Запуск активности задания номера жетона
        /// </summary>
        private void OnOk_SetToken()
        {
            // Starts token entry preset with the document's current token; the result arrives in
            // OnChildModalActivityTerminate.
            IActivityParameters parameters = new ActivityParameters();

            this.SetTokenActivity.Token = this.phaseDocument.Token;
            this.SetTokenActivity.Start(parameters, this.Activity as IVisualActivity, "Ожидание задания номера жетона");
        }

        /// <summary>
        /// Сохранить номер жетона для определения сохранения документа при сложении
        /// </summary>
        private void SaveToken()
        {
            // сохранить данные
            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Saves only the phase document, in its own committed transaction; errors are
                // rethrown as RGeneralException for OnChildModalActivityTerminate to show, which
                // then stops the OK chain.
                lock (pConnection)
                {
                    try
                    {
                        pConnection.BeginTransaction(this.ScriptState, true);

                        this.phaseDocument.Save(pConnection);

                        pConnection.Commit();
                    }
                    catch (RGeneralException ex)
                    {
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }

                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }

                        throw new RGeneralException(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Расчет учетных документов без установки АЗП/БЗП
        /// </summary>
        private void Calculate()
        {
            // A new operation document is saved first, so later steps work with a stored document.
            // A preset rate tree on a multi-currency payment goes through the rate group chooser,
            // which calculates after the user picks; otherwise accounting is calculated at once.
            this.FirstSaveOperationDocument();
            if (this.presetExchangeRateChooseTreeID.HasValue && this.HasMultiCurrency)
            {
                this.SetExchangeRateByTree();
            }
            else
            {
                this.Calculate(true);
            }
        }

        /// <summary>
        /// Проверка операции по 115-ФЗ
        /// </summary>
        private bool CheckSuspectOperation()
        {
            // Runs the suspect operation controller, which may write records, and commits before
            // looking at its errors, so those records stay even when errors follow. With no errors
            // the result is true; otherwise ShowErrors decides.
            var isOk = true;

            using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (pConnection)
                {
                    try
                    {
                        pConnection.BeginTransaction(this.ScriptState);

                        // Подозреваемые операции
                        ISuspectOperationController controller = ServiceLocator.Instance.Resolve<ISuspectOperationController>();
                        var errors = controller.CheckOperationDocumentAndWriteOES(this.ScriptState, this.OperationDocumentOnCreation, pConnection);

                        pConnection.Commit();

                        if (errors.Count > 0)
                        {
                            isOk = this.ShowErrors(errors);
                        }
                    }
                    catch (RGeneralException ex)
                    {
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }

                        throw new RGeneralException(ex.ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        if (pConnection.IsTransactionActive)
                        {
                            pConnection.Rollback();
                        }

                        throw new RGeneralException(ex.ToString());
                    }
                }
            }

            return isOk;
        }

        /// <summary>
        /// Виртуальный метод при нажатии кнопке "Расчет"
        /// </summary>
        protected virtual void OnVirtCalculate()
        {
        }

        /// <summary>
        /// Необходимость сохранения операционного документа при расчете
        /// </summary>
        private void FirstSaveOperationDocument()
        {
            // Only a new creation document is saved here, in its own committed transaction; an
            // existing one is left as it is.
            if (this.OperationDocumentOnCreation.New)
            {
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            pConnection.BeginTransaction(this.ScriptState);

                            // Иначе будет сохраняться сразу две конвертации вместо двух независимых
                            this.OperationDocumentOnCreation.SourceDocumentID = 0;
                            this.OperationDocumentOnCreation.Save(pConnection);

                            pConnection.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Установка значений необходимых для расчетов
        /// </summary>
        /// <param name="operationDocumentOnCalculating">Операционный док-т для расчетов</param>
        private void SetOperationDocumentParameters(RDraftOperationDocument operationDocumentOnCalculating)
        {
            // Copies the primary and secondary object identity from the phase document's
            // calculation draft into the creation document; a null draft changes nothing.
            if (operationDocumentOnCalculating != null)
            {
                this.OperationDocumentOnCreation.PrimaryObjectID = operationDocumentOnCalculating.PrimaryObjectID;
                this.OperationDocumentOnCreation.PrimaryObjectBaseTypeID = operationDocumentOnCalculating.PrimaryObjectBaseTypeID;
                this.OperationDocumentOnCreation.PrimaryObjectDivisionID = operationDocumentOnCalculating.PrimaryObjectDivisionID;
                this.OperationDocumentOnCreation.SecondaryObjectID = operationDocumentOnCalculating.SecondaryObjectID;
                this.OperationDocumentOnCreation.SecondaryObjectBaseTypeID = operationDocumentOnCalculating.SecondaryObjectBaseTypeID;
                this.OperationDocumentOnCreation.SecondaryObjectDivisionID = operationDocumentOnCalculating.SecondaryObjectDivisionID;
            }
        }

        /// <summary>
        /// Признак необходимости выдавать ошибку, если при выполнении расчета не создалось проводок
        /// </summary>
        protected virtual bool IsErrorOnEmptyAccounting
        {
            get
            {
                // Subclasses return false to accept a calculation that produced no accounting
                // transactions.
                return true;
            }
        }

        #region ChildActivities

        /// <summary>
        /// Завершение работы дочерних модальных активностей
        /// </summary>
        /// <param name="activity">Модальная активность</param>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            // Follow-up steps are only flagged inside the try and started after the base handler
            // has run. Token OK saves the token and moves on to the template step, while a
            // cancelled token stops the OK chain. Confirmation OK saves a template for its owner
            // and finishes; cancel finishes without saving. A closed third party form is discarded
            // and its panel closed.
            bool needStopOperationPhause = false;
            bool needSaveTemplateAfterSetToken = false;
            bool needOnOkAfterSaveTemplate = false;
            try
            {
                if (activity is SetExchangeRateByTreeActivity)
                {
                    IActivityResult activityResult = ((SetExchangeRateByTreeActivity)activity).Result;

                    if (activityResult.Status == ActivityResultStatus.OK)
                    {
                        // The chosen rate replaces the current one before accounting is calculated
                        // with it.
                        this.ExchangeRate = (RExchangeRate)activityResult.ResultObject;
                        this.Calculate(true);
                    }

                    // Reset whatever the result, so the next calculation starts a fresh chooser.
                    this.ExchangeRateByTreeActivity = null;
                }
                else if (activity is SetTokenActivity)
                {
                    // сохранить номер жетона в документ
                    this.SetTokenActivity = null;
                    IActivityResult activityResult = ((SetTokenActivity)activity).Result;

                    if (activityResult.Status == ActivityResultStatus.OK)
                    {
                       // A failed token save jumps to the catch with needSaveTemplateAfterSetToken
                       // still false, so the OK chain stops there.
                       this.phaseDocument.Token = (string)activityResult.ResultObject;
                       this.SaveToken();

                       needSaveTemplateAfterSetToken = true;
                    }
                }
                else if (activity is ConfirmSaveTemplateByOperationActivity)
                {
                    // Запись/перезапись пунктов шаблона если указано.
                    this.ConfirmSaveTemplateByOperationActivity = null;
                    IActivityResult activityResult = ((ConfirmSaveTemplateByOperationActivity)activity).Result;

                    if (activityResult.Status == ActivityResultStatus.OK)
                    {
                        RObject owner = null;
                        // A true result makes the payer client the template owner; false uses the
                        // payer agreement as a legal agreement owner.
                        if ((bool)activityResult.ResultObject)
                        {
                            owner = new RObject(this.PayerClient.ClientId, (long)RObjectStandardTypes.Client);
                        }
                        else
                        {
                            owner = new RObject(this.PayerAgree.ID, (long)RObjectStandardTypes.LegalAgree);
                        }

                        // Set before saving, so an exception that reaches the catch still finishes
                        // OK.
                        needOnOkAfterSaveTemplate = true;

                        this.SaveTemplateForOwner(owner);
                        needStopOperationPhause = true;
                    }
                    else
                    {
                        needStopOperationPhause = true;
                    }
                }
                else if (activity is ThirdPartyRecipientClientViewFormActivity)
                {
                    IActivityResult activityResult = ((ThirdPartyRecipientClientViewFormActivity)activity).Result;

                    // Очищение свойства формы
                    this.ShowHistoricalClientFormActivity = null;

                    // Закрыть область клиента 3-го лица
                    this.OpenThirdPartyRecipientClient(false);
                }
                else if (activity is ThirdPartyRecipientLegalViewFormActivity)
                {
                    IActivityResult activityResult = ((ThirdPartyRecipientLegalViewFormActivity)activity).Result;

                    // Очищение свойства формы
                    this.ShowHistoricalLegalFormActivity = null;

                    // Закрыть область юл 3-го лица
                    this.OpenThirdPartyRecipientLegal(false);
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex);

                if (needOnOkAfterSaveTemplate)
                {
                    needStopOperationPhause = true;
                }
            }

            // The base handler runs before any follow-up step starts.
            base.OnChildModalActivityTerminate(activity);

            if (needSaveTemplateAfterSetToken)
            {
                this.OnOk_SaveTemplate();
            }

            if (needStopOperationPhause)
            {
                this.OnOk_Finally();
            }
        }

        /// <summary>
        /// Сброс результатов расчета
        /// </summary>
        private void ClearAccounting()
        {
            // сбросить проводки/сумм
            this.AccountingTransactionCollection.Clear();
            // Clears and then drops the sums collection, and resets the accessible sums cache with
            // a notification to the form.
            this.AccountingSumOrFactorCollection.Clear();
            this.AccountingSumOrFactorCollection = null;

            this.accessableAccountingSums = null;
            RaisePropertyChanged(() => AccessableAccountingSums);
        }

        #endregion

        /// <summary>
        /// Saves the form within the caller's transaction: the creation document first, with the
        /// calculation parameters copied in, then the phase document, then the additional info.
        /// Validation messages that are only warnings are added to warnings and the save continues;
        /// anything else is rethrown.
        /// </summary>
        private void SaveDocument(IRSaveProvider pConnection, RErrorCollection warnings)
        {
            // Установка необходимых для расчетов сведений
            this.SetOperationDocumentParameters(this.phaseDocument.OperationDocumentParametersOnCalculating);

            this.OperationDocumentOnCreation.Save(pConnection);

            // NeedUserValidate is true for this real save, unlike the throwaway save before
            // choosing a rate.
            this.phaseDocument.NeedUserValidate = true;

            // Tracks whether Validate ran, so when the phase document save throws, Validate still
            // adds its own messages to the same collection and the user sees both at once.
            bool wasValidated = false;

            try
            {
                // Проверка на существование объекта и проверка на возможность редактирования объекта
                this.phaseDocument.Save(pConnection);

                var validationErrors = new RErrorCollection();
                wasValidated = true;
                this.Validate(validationErrors);
                if (validationErrors.Count > 0)
                {
                    throw new RGeneralException(validationErrors);
                }
            }
            catch (RGeneralException exWarn)
            {
                if (!wasValidated)
                {
                    this.Validate(exWarn.ErrorCollection);
                }
                // Данный ExceptionHandling нужен для случая когда возникшие ошибки, это всего лишь предупреждения (у кассира 11951)
                if (!exWarn.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw new RGeneralException(exWarn.ErrorCollection);
                }
                else
                {
                    warnings.AddRange(exWarn.ErrorCollection);
                }
            }

            // ИД участника
            var additionalInfo = this.AdditionalInfo;
            // Additional info shares the creation document's ID; an ID already set is kept.
            if (additionalInfo.ID == 0)
            {
                additionalInfo.ID = this.OperationDocumentOnCreation.ID;
            }

            // Уберем инфу по доверке, если в последствии пользователь убрал 3-е лицо
            if (!this.IsFillThirdPartyRecipientClient && this.ThirdPartyRecipientClientTrust.CanInputTrust)
            {
                // Trust details are dropped only when no third party name is filled and trust
                // input is possible.
                this.ThirdPartyRecipientClientTrust.ClearTrust();
            }

            // Уберем инфу по должности и статусу работы, если в последствии пользователь убрал 3-е лицо
            if (!this.IsFillThirdPartyRecipientClient)
            {
                // Work details are dropped whenever no third party name is filled.
                this.ThirdPartyRecipientClientBusinessStatus.Clear();
            }

            additionalInfo.Save(pConnection);
        }
        /// <summary>
        /// Расчет учетных документов
        /// </summary>
        private void Calculate(bool makeAccounting)
        {
            // needClear carries ShowErrors' answer from the first pass and decides whether a
            // second pass runs.
            bool needClear = false;

            // Reset first; its setter also rebuilds the accessible sums.
            this.CalculateIsOk = false;

            RErrorCollection errors = new RErrorCollection();
            RErrorCollection warnings = new RErrorCollection();

            try
            {
                // Установка режима работы РМОО
                if (this.phaseDocument.CashierDocument != null)
                {
                    RCashierWorkingRegimes cashierWorkingRegime = this.CashierWorkRegime;
                    this.phaseDocument.CashierDocument.CashWorkingRegime = (cashierWorkingRegime != RCashierWorkingRegimes.None) ? (decimal?)cashierWorkingRegime : null;
                }

                // Расчет сумм и факторов
                this.OnVirtCalculate();

                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            // First pass: one transaction for save, accounting and validation, in
                            // which any message at all, warnings included, rolls everything back.
                            pConnection.BeginTransaction(this.ScriptState);

                            // Запись клиентских данных на форме для всех случаев, кроме автоматического расчета (автомат делает процедура расчета)
                            // также запись в клиентский профиль
                            this.IsCalculated = false;
                            // Warnings start empty so messages from an earlier attempt are not
                            // carried over.
                            warnings.Clear();

                            // Предварительные проверки перед сохранением
                            this.PrevValidate(pConnection);

                            // Запись данных формы
                            this.SaveDocument(pConnection, warnings);

                            // Accounting order: existing transactions are removed first so a
                            // repeated calculation does not add to them, the rate ID is stored,
                            // transactions are built, sums are applied in force mode, and the
                            // phase document's calculated fields are saved. Warning-only failures
                            // here are collected instead of aborting.
                            if (makeAccounting)
                            {
                                try
                                {
                                    // На всякий случай удалим бухгалтерские транзакции (бывает, что после снятия печати в платежном модуле случает)
                                    this.RollBackAccountingTransaction(pConnection, this.ScriptState, this.OperationDocumentOnCreation);

                                    // Установка идентификатора курса обмена
                                    this.SetHP_TYPE_CURRRATE(pConnection);

                                    // Создание проводок
                                    this.MakeAccountingTransactions(pConnection, false, this.ScriptState, this.OperationDocumentOnCreation);

                                    // Установка сумм
                                    this.SetAccountingSum(true);

                                    // Сохранение расчетных полей
                                    this.phaseDocument.SaveCalculatedSumm(pConnection);
                                }
                                catch (RGeneralException e)
                                {
                                    // Ошибки, не относящиеся к изменяемым на этапе сущностям
                                    if (!e.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                        throw new RGeneralException(e.ErrorCollection);
                                    }

                                    errors.AddRange(e.ErrorCollection);
                                }
                            }

                            // Может в фазе документа есть какая-либо бизнес задача проверки перед расчетом, которую нельзя проверить после расчета
                            // например кол-во КВИ (проверяем именно в расчетах, чтобы до этого создался факт). При этом такую проверку нельзя проверить
                            // внутри транзакции = отдельная передняя проверка
                            try
                            {
                                // User-layer validation; warning-only results are collected, other
                                // errors abort the pass.
                                this.Validate(pConnection);
                            }
                            catch (RGeneralException e)
                            {
                                // Ошибки, не относящиеся к изменяемым на этапе сущностям
                                if (!e.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    throw new RGeneralException(e.ErrorCollection);
                                }

                                errors.AddRange(e.ErrorCollection);
                            }

                            // Collected warnings also end the pass: the whole set is thrown, the
                            // transaction is rolled back and the messages go to ShowErrors.
                            // Example: a save that yields only warnings commits nothing here and
                            // reaches the second pass only if ShowErrors returns true.
                            if (!warnings.IsEmpty)
                            {
                                errors.AddRange(warnings);
                            }

                            if (!errors.IsEmpty)
                            {
                                throw new RGeneralException(errors);
                            }

                            // Commit, then the phase document's commit hook, then the success
                            // flag, in that order.
                            pConnection.Commit();
                            this.phaseDocument.OnCommit();
                            this.CalculateIsOk = true;
                        }
                        catch (RGeneralException ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                // Shows the messages, keeps ShowErrors' result and, when accounting was requested,
                // drops the stale transactions and sums from the form.
                needClear = this.ShowErrors(ex.ErrorCollection);

                if (makeAccounting)
                {
                    this.ClearAccounting();
                }
            }

            // Second pass, in a transaction opened with the extra flag: the form is saved again,
            // accounting is built with the second MakeAccountingTransactions argument set to true,
            // and warning-only results are ignored rather than collected, so warnings alone no
            // longer block the commit. Hard errors roll back, are shown and clear the accounting.
            if (needClear)
            {
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            pConnection.BeginTransaction(this.ScriptState, true);

                            try
                            {
                                // Запись данных формы
                                warnings.Clear();
                                // Any failure while saving is rolled back and converted into an
                                // RGeneralException that the outer handler shows.
                                this.SaveDocument(pConnection, warnings);
                            }
                            catch (Exception e)
                            {
                                if (pConnection.IsTransactionActive)
                                {
                                    pConnection.Rollback();
                                }

                                throw new RGeneralException(e.ToString());
                            }

                            if (makeAccounting)
                            {
                                try
                                {
                                    // На всякий случай удалим бухгалтерские транзакции (бывает, что после снятия печати в платежном модуле случает)
                                    this.RollBackAccountingTransaction(pConnection, this.ScriptState, this.OperationDocumentOnCreation);

                                    // Установка идентификатора курса обмена
                                    this.SetHP_TYPE_CURRRATE(pConnection);

                                    // Создание проводок
                                    this.MakeAccountingTransactions(pConnection, true, this.ScriptState, this.OperationDocumentOnCreation);

                                    // Установка сумм
                                    this.SetAccountingSum(true);

                                    // Сохранение расчетных полей
                                    this.phaseDocument.SaveCalculatedSumm(pConnection);
                                }
                                catch (RGeneralException ex)
                                {
                                    // Ошибки, не относящиеся к изменяемым на этапе сущностям
                                    if (!ex.ErrorCollection.ContainsOnlyWarnings)
                                    {
                                        if (pConnection.IsTransactionActive)
                                        {
                                            pConnection.Rollback();
                                        }

                                        throw new RGeneralException(ex.ErrorCollection);
                                    }
                                }
                            }

                            // Может в фазе документа есть какая-либо бизнес задача проверки перед расчетом, которую нельзя проверить после расчета
                            // например кол-во КВИ (проверяем именно в расчетах, чтобы до этого создался факт). При этом такую проверку нельзя проверить
                            // внутри транзакции = отдельная передняя проверка
                            try
                            {
                                this.Validate(pConnection);
                            }
                            catch (RGeneralException e)
                            {
                                // Ошибки, не относящиеся к изменяемым на этапе сущностям
                                if (!e.ErrorCollection.ContainsOnlyWarnings)
                                {
                                    if (pConnection.IsTransactionActive)
                                    {
                                        pConnection.Rollback();
                                    }

                                    throw new RGeneralException(e.ErrorCollection);
                                }
                            }

                            pConnection.Commit();
                            this.phaseDocument.OnCommit();
                            this.CalculateIsOk = true;
                        }
                        catch (RGeneralException ex)
                        {
                            this.ShowErrors(ex.ErrorCollection);

                            if (makeAccounting)
                            {
                                this.ClearAccounting();
                            }
                        }
                    }
                }
            }

            // After a successful calculation with accounting, an empty result is accepted only
            // when IsErrorOnEmptyAccounting is false. A passed suspect check marks the form
            // calculated and switches to the Result tab; a failed one resets CalculateIsOk, which
            // keeps OK disabled. With no transactions and the error rule in force, only a message
            // is shown.
            if (makeAccounting && this.CalculateIsOk)
            {
                if (this.AccountingTransactionCollection.Count > 0 || !this.IsErrorOnEmptyAccounting)
                {
                    if (this.CheckSuspectOperation())
                    {
                        this.IsCalculated = true;
                        this.TabItemSelectedName = "Result";
                    }
                    else
                    {
                        this.CalculateIsOk = false;
                    }
                }
                else
                {
                    MessageBox.Show("Не создано ни одного учетного документа!", "Внимание", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Завершение элемента операции
        /// </summary>
        private void CompleteElement()
        {
            // Завершить элемент
            try
            {
                // Completes the operation element in a committed transaction; without
                // rollbackOnClose the partial rollback flag is stored with it. Errors are shown
                // rather than rethrown, so callers carry on.
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            pConnection.BeginTransaction(this.ScriptState);

                            this.OperationDocumentOnCreation.CompleteElement(pConnection);

                            if (!this.rollbackOnClose)
                            {
                                this.SetPartialRollbackFlag(pConnection);
                            }

                            pConnection.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex.ErrorCollection);
            }
        }

        /// <summary>
        /// Возврат к начальному состоянию
        /// </summary>
        private void BackOff()
        {
            // Undoes the calculation in one transaction. Without rollbackOnClose the accounting
            // transactions are deleted and the element is rolled back directly; with it the
            // back-off service runs, and any error text it reports is turned into an error
            // collection and thrown so the transaction is rolled back. Errors end up in
            // ShowErrors.
            try
            {
                using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (connection)
                    {
                        try
                        {
                            connection.BeginTransaction(this.ScriptState);

                            if (!this.rollbackOnClose)
                            {
                                this.RollBackAccountingTransaction(connection, this.ScriptState, this.OperationDocumentOnCreation);
                                this.OperationDocumentOnCreation.RollbackElement(connection);
                            }
                            else
                            {
                                RBackOffOperPhaseService serv = new RBackOffOperPhaseService(this.ScriptState, this.OperationDocumentOnCreation, true);
                                serv.Execute(connection);
                                if (!string.IsNullOrEmpty(serv.Errors))
                                {
                                    RErrorCollection err = new RErrorCollection(serv.Errors, serv.ErrorParameters);
                                    throw new RGeneralException(err);
                                }
                            }

                            connection.Commit();
                        }
                        catch (RGeneralException ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (connection.IsTransactionActive)
                            {
                                connection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex.ErrorCollection);
            }
        }
        /// <summary>
        /// Collects messages from the virtual PrevValidate overload and throws if there is any,
        /// warnings included; Calculate treats that as a failed first pass.
        /// </summary>
        protected void PrevValidate(IRSaveProvider pConnection)
        {
            RErrorCollection errors = new RErrorCollection();

            this.PrevValidate(errors);

            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }


        /// <summary>
        /// Runs the user-layer validation service. Messages it leaves on the connection are moved
        /// into the local list and cleared from the connection so later steps do not see them
        /// again. Warning-only exceptions are collected and others are rethrown; anything collected
        /// is thrown as one RGeneralException, and callers sort warnings from errors.
        /// </summary>
        protected void Validate(IRSaveProvider pConnection)
        {
            RErrorCollection errors = new RErrorCollection();

            //проверки пользовательского слоя
            ROperPhaseUserValidationService serv = new ROperPhaseUserValidationService(this.OperationDocumentOnCreation);
            try
            {
                serv.Execute(pConnection);
                if (pConnection.ErrorCollection != null)
                {
                    errors.AddRange(pConnection.ErrorCollection);
                    pConnection.ErrorCollection.Clear();
                }
            }
            catch(RGeneralException ex)
            {
                if (ex.ErrorCollection.ContainsOnlyWarnings)
                {
                    errors.AddRange(ex.ErrorCollection);
                }
                else
                {
                    throw ex;
                }
            }

            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }

        /// <summary>
        /// Возможность вызова отдельного потока формирования операционного документа
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // OK stays disabled until a calculation succeeds.
            return base.OnCanOkCommand() && this.CalculateIsOk;
        }

        /// <summary>
        /// Закрытие окна операции
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Confirmation is asked only when the form is creating a document and a calculation
            // has saved data; declining keeps the window open.
            bool needClose = true;

            if (this.IsCreationMode && this.IsSavedOnCalculating)
            {
                if (MessageBox.Show("Прервать процесс создания исходного документа?", "Внимание", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    needClose = false;
                }
            }

            if (needClose)
            {
                // Back-off runs before any result is reported; in phase mode the element is then
                // completed so the operation can go on.
                if (this.IsCreationMode && this.IsSavedOnCalculating)
                {
                    this.BackOff();
                    if (!this.IsNoPhaseMode)
                    {
                        this.CompleteElement();
                    }
                }

                // Without a phase, a Cancel result with no object is returned. In phase mode while
                // creating, the script state errors are replaced by USER_CANCEL when
                // rollbackOnClose is set, otherwise by USER_BREAK. Example: rollbackOnClose true
                // leads to the back-off service, no partial rollback flag and USER_CANCEL.
                if (this.IsNoPhaseMode)
                {
                    // Этап прерван без формирования операционного документа
                    RActivityResult result = new RActivityResult(ActivityResultStatus.Cancel, null);
                    this.SetResult(result);
                }
                else
                if (this.IsCreationMode && this.OperationDocumentOnCreation.ID != 0)
                {
                    // Если окно было открыто в режиме редактировании - то отказываемся без отката (он не нужен - начального состояния нет)
                    this.ScriptState.ErrorCollection.Clear();
                    if (this.rollbackOnClose)
                    {
                        this.ScriptState.AddError("USER_CANCEL", string.Empty);
                    }
                    else
                    {
                        this.ScriptState.AddError("USER_BREAK", string.Empty);
                    }
                }

                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// Действия при нажатии на кнопку ОК
        /// </summary>
        protected override void OnOkCommand()
        {
            // Without a phase, the phase document is returned as an OK result before the template
            // step, and OnOk_Finally then skips element completion. While creating with tokens and
            // at least one cash transaction, token entry comes first and
            // OnChildModalActivityTerminate continues the chain; otherwise the template step
            // starts directly.
            if (this.IsNoPhaseMode)
            {
                // Завершить элемент операции - без запуска.
                RActivityResult result = new RActivityResult(ActivityResultStatus.OK, this.phaseDocument);
                this.SetResult(result);

                this.OnOk_SaveTemplate();
            }
            else
            if (this.IsCreationMode && this.CashierUseToken && this.HasCashierTurnOnAccountingTransaction)
            {
                this.OnOk_SetToken();
            }
            else
            {
                this.OnOk_SaveTemplate();
            }
        }

        private void OnOk_SaveTemplate()
        {
            // The confirmation step runs only for a registered payer client when the activity
            // asked for it; otherwise the chain finishes at once.
            if ((this.PayerClient != null) && (this.PayerClient.ClientId != 0) && this.presetConfirmSaveTemplate)
            {
                IActivityParameters parameters = new ActivityParameters();

                this.ConfirmSaveTemplateByOperationActivity.Client = this.PayerClient;
                this.ConfirmSaveTemplateByOperationActivity.Agree = this.PayerClientAgree;
                this.ConfirmSaveTemplateByOperationActivity.Start(parameters, this.Activity as IVisualActivity, "Ожидание подтверждения сохранения шаблона");
            }
            else
            {
                this.OnOk_Finally();    
            }
        }

        private void OnOk_Finally()
        {
            // Last OK step: while creating in phase mode the element is completed first, then the
            // base OK handling runs.
            if (this.IsCreationMode && !this.IsNoPhaseMode)
            {
                this.CompleteElement();
            }

            base.OnOkCommand();
        }

        

        /// <summary>
        /// Режим работы РМОО
        /// </summary>
        protected RCashierWorkingRegimes CashierWorkRegime
        {
            get
            {
                // Taken from the depository department of the current department; None when there
                // is none.
                RCashierWorkingRegimes cashierWorkingRegime = RCashierWorkingRegimes.None;

                IDepartment deposit = this.ScriptState.Department.DepositoryForDepartment;
                if (deposit != null)
                {
                    cashierWorkingRegime = deposit.CashierWorkingRegime;
                }

                return cashierWorkingRegime;
            }
        }

        /// <summary>
        /// Функция проверки необходимости бухгалтерского оформления со спец.основанием
        /// </summary>
        protected RSpecialPaymentTypes CheckIsSpecialPayment()
        {
            // checkIsSpecialPaymentInProcess guards against reentry: a nested call while a check
            // runs returns None at once. The check runs inside SaveInVirtualTables, so the phase
            // document answers from the current form data while nothing is kept.
            RSpecialPaymentTypes value = RSpecialPaymentTypes.None;

            if (!this.checkIsSpecialPaymentInProcess)
            {
                this.checkIsSpecialPaymentInProcess = true;
                // The result is cast only when the action returned a value. If SaveInVirtualTables
                // caught an error and returned null, None is kept.
                object result = this.SaveInVirtualTables(this.checkIsSpecialPayment_);
                if (result != null)
                {
                    value = (RSpecialPaymentTypes)result;
                }
                this.checkIsSpecialPaymentInProcess = false;
            }

            return value;
        }

        private object checkIsSpecialPayment_()
        {
            // Evaluated within the open work table transaction, after the form data has been
            // written.
            return this.phaseDocument.CheckIsSpecialPayment;
        }

        #region SaveInVirtualTables

        /// <summary>
        /// Сохранение в рабочие таблицы подстелена и обработка объекта
        /// </summary>
        private delegate void SaveInVirtualTablesObjectHandler(IRSaveProvider pConnection);

        /// <summary>
        /// Сохранение в рабочие таблицы подстелена и обработка объекта
        /// </summary>
        /// <param name="pConnection">Провайдер</param>
        private void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // Marshals to the application's UI thread when called from another thread;
            // Dispatcher.Invoke waits for completion, so the transaction is still used in order.
            if (System.Windows.Application.Current.CheckAccess())
            {
                this.phaseDocument.SaveInVirtualTables(pConnection);
            }
            else
            {
                SaveInVirtualTablesObjectHandler del = new SaveInVirtualTablesObjectHandler(this.SaveInVirtualTables);
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, del, pConnection);
            }
        }

        /// <summary>
        /// Выпонение действия в контексте сохранения и очистки в рабочих таблицах
        /// </summary>
        /// <returns>Результат</returns>
        protected delegate object ActionOnSaveInVirtualTablesDelegate();

        /// <summary>
        /// Выпонение действия в контексте сохранения и очистки в рабочих таблицах
        /// </summary>
        /// <param name="action">Действие</param>
        protected object SaveInVirtualTables(ActionOnSaveInVirtualTablesDelegate action)
        {
            // Opens a transaction, clears the cash report trees, writes the phase document, any
            // special payment and the additional info into the work tables, runs the action
            // against that state and then rolls back, so nothing persists. The action's result is
            // returned; on error the messages are shown and null comes back.
            object value = null;
            try
            {
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (pConnection)
                    {
                        try
                        {
                            pConnection.BeginTransaction(this.ScriptState);

                            this.ClearTreeCashReport(pConnection);

                            // Сохранение в рабочих таблицах
                            this.SaveInVirtualTables(pConnection);

                            if (this.phaseDocument.SpecialPayment != null)
                            {
                                this.phaseDocument.SpecialPayment.SaveInVirtualTables(pConnection);
                            }

                            this.AdditionalInfo.SaveInVirtualTables(pConnection);

                            value = action();

                            pConnection.Rollback();
                        }
                        catch (RGeneralException ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ErrorCollection);
                        }
                        catch (Exception ex)
                        {
                            if (pConnection.IsTransactionActive)
                            {
                                pConnection.Rollback();
                            }

                            throw new RGeneralException(ex.ToString());
                        }
                    }
                }
            }
            catch (RGeneralException ex)
            {
                this.ShowErrors(ex.ErrorCollection);
            }

            return value;
        }

        /// <summary>
        /// Очистка деревьев отчетов на кассовое оофромление
        /// </summary>
        /// <param name="pConnection">Провайдер</param>
        private void ClearTreeCashReport(IRSaveProvider pConnection)
        {
            // Runs the cash report tree cleanup service inside the caller's transaction.
            ClearTreeCashReportService clearTreeCashReportService = new ClearTreeCashReportService();
            clearTreeCashReportService.Execute(pConnection);
        }

        /// <summary>
        /// Предварительные проверки
        /// </summary>
        /// <param name="errors">Возвращаемое значение: сообщения об ошибках</param>
        protected virtual void Validate(RErrorCollection errors)
        {
        }

        /// <summary>
        /// Предварительные проверки перед сохранением
        /// </summary>
        /// <param name="errors">Возвращаемое значение: сообщения об ошибках</param>
        protected virtual void PrevValidate(RErrorCollection errors)
        {
        }
        #endregion

        /// <summary>
        /// Запись/перезапись пунктов шаблона
        /// </summary>
        /// <param name="owner">Участник по которому зарегистрирован шаблон</param>
        public void SaveTemplateForOwner(RObject owner)
        {
            // A null owner does nothing. The phase document builds the template for the owner and
            // department; it is saved in its own transaction only when it is unique for that
            // owner, and errors are shown rather than thrown.
            if (owner != null)
            {
                try
                {
                    RRetailPaymentTemplate template = this.phaseDocument.GetPaymentTemplate(owner, this.ScriptState.Department);

                    if (template != null && template.IsUniqueForOwner(this.ScriptState))
                    {
                        using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            lock (pConnection)
                            {
                                try
                                {
                                    pConnection.BeginTransaction(this.ScriptState);

                                    template.Save(pConnection);

                                    pConnection.Commit();
                                }
                                catch (RGeneralException ex)
                                {
                                    if (pConnection.IsTransactionActive)
                                    {
                                        pConnection.Rollback();
                                    }

                                    throw new RGeneralException(ex.ErrorCollection);
                                }
                                catch (Exception ex)
                                {
                                    if (pConnection.IsTransactionActive)
                                    {
                                        pConnection.Rollback();
                                    }

                                    throw new RGeneralException(ex.ToString());
                                }
                            }
                        }
                    }
                }
                catch (RGeneralException ex)
                {
                    this.ShowErrors(ex);
                }
            }
        }

        #endregion

        #region GetGISGMPCharges

        /// <summary>
        /// Наличие права на получение начислений из ГИС ГМП
        /// </summary>
        public bool CanGetGISGMPCharges
        {
            get
            {
                // True only when the operation can be found and grants the right.
                bool hasRight = false;

                // Право на шаблон
                ITypicalOperation gisGmpCharges = RTypicalOperation.GetOperation(TypicalOperationSystemName.GISGMPCharges);
                if (gisGmpCharges != null)
                {
                    hasRight = gisGmpCharges.HasRight;
                }

                return hasRight;
            }
        }

        /// <summary>
        /// Получить список начислений из ГИС ГМП
        /// </summary>
        /// <param name="client">Плательщик</param>
        /// <param name="UIN">УИН</param>
        /// <param name="document">Документ плательщика</param>
        protected void GetGISGMPCharges(RHistoricalClient client, string UIN, RHistoricalClientIdentDoc document)
        {
            // Each search value is passed only when present, and document type, series and number
            // only with a typed document. Selection mode is on for every call, so the operator
            // picks a charge.
            RNamedNullableValueListBase parameters = new RNamedNullableValueList();

            RNamedNullableValue param = null;
            if (!string.IsNullOrEmpty(UIN))
            {
                param = new RNamedNullableValue("УИН", new StringWrapper(UIN));
                parameters.Add(param);
            }

            if (client != null)
            {
                // ИНН
                if (!string.IsNullOrEmpty(client.INN))
                {
                    param = new RNamedNullableValue("ИНН", new StringWrapper(client.INN));
                    parameters.Add(param);
                }

                // СНИЛС
                if (!string.IsNullOrEmpty(client.Snils))
                {
                    param = new RNamedNullableValue("СНИЛС", new StringWrapper(client.Snils));
                    parameters.Add(param);
                }

                // Гражданство
                if (client.Citizenship != null)
                {
                    param = new RNamedNullableValue("Гражданство", new NumberWrapper(client.Citizenship.ID));
                    parameters.Add(param);
                }

                if (document != null && document.Type != null)
                {
                    // Тип документа - код ЦБ
                    param = new RNamedNullableValue("ТипДокумента", new NumberWrapper(document.Type.ID));
                    parameters.Add(param);

                    // Серия или Идентификатор документа 
                    if (!string.IsNullOrEmpty(document.Series))
                    {
                        param = new RNamedNullableValue("СерияДокумента", new StringWrapper(document.Series));
                        parameters.Add(param);
                    }

                    // Номер или Номер документа
                    if (!string.IsNullOrEmpty(document.Number))
                    {
                        param = new RNamedNullableValue("НомерДокумента", new StringWrapper(document.Number));
                        parameters.Add(param);
                    }
                }
            }

            param = new RNamedNullableValue("РежимВыбора", new BoolWrapper(true));
            parameters.Add(param);

            // Операционист\кассир должен выбирать документ
            ITypicalOperation typicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.GISGMPCharges);
            this.getGISGMPActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
            this.getGISGMPActivity.Terminated += this.GetGISGMPCharges_Terminated;
            this.IsLongAction = true;
            this.getGISGMPActivity.Start(typicalOperation, parameters);
        }

        private void GetGISGMPCharges_Terminated(IActivity sender)
        {
            // On OK with a non-zero ID, the ID names a large string record holding the chosen
            // charge. Its value is read before the record is deleted in its own transaction; a
            // failed delete is shown, but parsing still uses the text already read.
            this.getGISGMPActivity.Terminated -= this.GetGISGMPCharges_Terminated;

            try
            {
                if (sender.Result.Status == ActivityResultStatus.OK)
                {
                    RBankOperationResult res = sender.Result.ResultObject as RBankOperationResult;
                    decimal gisgmpD = Convert.ToDecimal(res.Value);
                    if (gisgmpD != 0)
                    {
                        RLargeStringObject retV = new RLargeStringObject();
                        retV.ID = gisgmpD;
                        string rets = retV.Value;

                        using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            lock (pConnection)
                            {
                                try
                                {
                                    pConnection.BeginTransaction(this.ScriptState);

                                    retV.Delete(pConnection);

                                    pConnection.Commit();
                                }
                                catch (RGeneralException ex)
                                {
                                    if (pConnection.IsTransactionActive)
                                    {
                                        pConnection.Rollback();
                                    }

                                    this.ShowErrors(ex.ErrorCollection);
                                }
                            }
                        }
                       
                        // Parsed into code and text pairs, then passed to the subclass on the UI
                        // thread; errors there are shown.
                        Dictionary <string, string> chargeParameters =  ParseGISGMPResult(rets);

                        try
                        {
                            this.DoGetGISGMPCharges(chargeParameters);
                        }
                        catch (RGeneralException ex)
                        {
                            this.ShowErrors(ex.ErrorCollection);
                        }
                    }
                }
            }
            finally
            {
                this.IsLongAction = false;
            }
        }
        
        /// <summary>
        /// Asks a database function to split the result string into CODE and TEXT rows and collects
        /// them. Dictionary.Add throws on a repeated CODE, so each code must appear once.
        /// </summary>
        protected Dictionary<string, string> ParseGISGMPResult(string resultString)
        {
            var dict = new Dictionary<string, string>();

            string SQL = "SELECT CODE, TEXT FROM TABLE(CAST(REMITTANCE.GISPayment_ChargeDeSerialize(:sValue) AS LIST_T))";
            RBaseCommand cmd = new RBaseCommand(SQL);
            cmd.Parameters.Add("sValue", resultString);

            using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IRDataReader reader = connection.ExecuteReader(cmd.SQL, cmd.Parameters))
                {
                    while (reader.Read())
                    {
                        var code = Convert.ToString(reader["CODE"]);
                        var text = Convert.ToString(reader["TEXT"]);

                        dict.Add(code, text);
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Hook for subclasses to fill the form from the charge fields; empty here.
        /// </summary>
        protected virtual void OnGetGISGMPCharges(Dictionary<string, string> chargeParameters)
        {
        }

        private delegate void OnGetGISGMPChargesHandler(Dictionary<string, string> chargeParameters);

        /// <summary>
        /// Same UI thread marshalling as SaveInVirtualTables.
        /// </summary>
        private void DoGetGISGMPCharges(Dictionary<string, string> chargeParameters)
        {
            if (System.Windows.Application.Current.CheckAccess())
            {
                this.OnGetGISGMPCharges(chargeParameters);
            }
            else
            {
                OnGetGISGMPChargesHandler del = new OnGetGISGMPChargesHandler(this.OnGetGISGMPCharges);
                System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, del, chargeParameters);
            }
        }

        #endregion

        /// <summary>
        /// Открыть или закрыть меню 3-го лица операции
        /// </summary>
        private void OpenThirdPartyRecipientMenu()
        {
            this.IsOpenThirdPartyRecipientMenu = true;
        }

        /// <summary>
        /// Заполнение назначения платежа с учетом ВО для подстановки в назначение платежа
        /// </summary>
        protected void RedefineAssignments(int? residentFlag, RCurrencyTransactionDirectoryRecord VO)
        {
            // Rebuilds the list from the typical operation's assignment templates, interpreting
            // each at the operation date with SEID (the creation document ID, when present), ISRS
            // (only with a resident flag) and VOPC (the VO code, or "0" when none). Example:
            // document 57, resident flag 1 and no VO give SEID "57", ISRS "1", VOPC "0".
            this.assignmentsWithVO = new List<ROperPhaseAssignment>();

            Dictionary<string, string> assignmentParameters;

            ROperPhaseAssignment decoratedAssigment;

            // В этом манере работают формы операционного обслуживания (что представлены в рамках этапа)
            foreach (IAssignmentTemplate assigment in this.TypicalOperationDocument.AssignmentCollection)
            {
                assignmentParameters = new Dictionary<string, string>();

                if (this.OperationDocumentOnCreation != null)
                {
                    assignmentParameters.Add("SEID", this.OperationDocumentOnCreation.ID.ToString());
                }

                if (residentFlag != null)
                {
                    assignmentParameters.Add("ISRS", residentFlag.ToString());
                }

                if (VO != null)
                {
                    assignmentParameters.Add("VOPC", VO.Code);
                }
                else
                {
                    // Это все для соблюдения сценария фиксированной длины для выходящего параметра
                    assignmentParameters.Add("VOPC", "0");
                }

                var newAssignment = assigment.Interpret(this.ScriptState.ODDT, assignmentParameters);

                decoratedAssigment = new ROperPhaseAssignment(newAssignment);

                this.assignmentsWithVO.Add(decoratedAssigment);
            }

            this.RaisePropertyChanged(() => AssignmentsWithVO);
        }

        #region Commands

        /// <summary>
        /// Each read returns a new command; can-execute requires a chosen rate.
        /// </summary>
        public ICommand ShowExchangeRateCourseCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ShowExchangeRateCourse(), () => this.CanShowExchangeRateCourse());
            }
        }

        public ICommand GetPayerClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.GetPayerClient());
            }
        }

        public ICommand GetRecipientClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.GetRecipientClient());
            }
        }

        public ICommand ClearPayerClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ClearPayerClient());
            }
        }

        public ICommand ClearRecipientClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ClearRecipientClient());
            }
        }

        /// <summary>
        /// Команда на открытие панели с просмотра 3-го лица операции
        /// </summary>
        public ICommand OpenThirdPartyRecipientClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.OpenThirdPartyRecipientClient(true));
            }
        }

        /// <summary>
        /// Команда на закрытие панели с просмотра 3-го лица операции
        /// </summary>
        public ICommand CloseThirdPartyRecipientClientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.OpenThirdPartyRecipientClient(false));
            }
        }

        /// <summary>
        /// Команда на открытие панели с просмотра 3-го лица операции
        /// </summary>
        public ICommand OpenThirdPartyRecipientLegalCommand
        {
            get
            {
                return new RDelegateCommand(() => this.OpenThirdPartyRecipientLegal(true));
            }
        }

        /// <summary>
        /// Команда на закрытие панели с просмотра 3-го лица операции
        /// </summary>
        public ICommand CloseThirdPartyRecipientLegalCommand
        {
            get
            {
                return new RDelegateCommand(() => this.OpenThirdPartyRecipientLegal(false));
            }
        }

        /// <summary>
        /// Команда на очистку 3-го лица операции
        /// </summary>
        public ICommand ClearThirdPartyRecipientCommand
        {
            get
            {
                return new RDelegateCommand(() => this.ClearThirdPartyRecipient());
            }
        }

        /// <summary>
        /// Команда на открытие меню добавления 3-го лица
        /// </summary>
        public ICommand OpenThirdPartyRecipientMenuCommand
        {
            get
            {
                return new RDelegateCommand(() => this.OpenThirdPartyRecipientMenu());
            }
        }

        /// <summary>
        /// Команда на установку АЗП/БЗП
        /// </summary>
        public ICommand SetAccountingSumCommand
        {
            get
            {
                // Applies the selected entry, not in force mode.
                return new RDelegateCommand(() => this.SetAccountingSum(false));
            }
        }

        /// <summary>
        /// Команда на расчет учетных документов без установки АЗП/БЗП
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                // Runs the full calculation path, with a first save and, for multi-currency
                // payments with a rate tree, the rate chooser.
                return new RDelegateCommand(() => this.Calculate());
            }
        }

        #endregion
    }
}
