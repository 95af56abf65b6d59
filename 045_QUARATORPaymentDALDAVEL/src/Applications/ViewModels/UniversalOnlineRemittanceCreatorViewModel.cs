/*
 * Drives the screen that creates, views, inspects or edits an online remittance handled through a
 * provider service, on top of RBaseOperPhaseViewModel. Once Remittance and WorkingMode are set,
 * most other members derive their data from them lazily and cache it in fields: the provider
 * service from the remittance type ID, selectable currencies from the provider's analytical
 * indications, and source, recipient, destination and expected points of service from the
 * provider's external system. The dual-currency view of the remittance is decided once and then
 * feeds ClientSum, PayingInCurrency, the paid-in/paid-out switch and the calculation flags.
 * Because these caches are not rebuilt, Remittance and WorkingMode need to be in place before any
 * derived member is first read.
 */
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    using System.Windows.Input;
    
    using QUARATOR.Activity.Core;
    using QUARATOR.Business;
    using QUARATOR.Business.Accounting;
    using QUARATOR.Business.Agree;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Client;
    using QUARATOR.Business.Client.DALDAVEL;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.External_System;
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Legal;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Payment;
    using QUARATOR.Collection;
    using QUARATOR.CommonDialog;
    using QUARATOR.CommonDialog.Dialog;
    using QUARATOR.Controls.Applications.ViewModel;
    using QUARATOR.Controls.Applications.ViewModel.MonoView;
    using QUARATOR.Core;
    using QUARATOR.Core.DALDAVEL;
    using QUARATOR.External_System;
    using QUARATOR.Finance.XamlControls.Applications.Views;
    using QUARATOR.Framework;
    using QUARATOR.Money.XamlControls;
    using QUARATOR.Money.XamlControls.Applications.Views;
    using QUARATOR.Payment.XamlControls.Applications.Views;
    using QUARATOR.FinancialMonitoring.DALDAVEL;
    using QUARATOR.ProviderService;
    using QUARATOR.ProviderService.DALDAVEL;
    using QUARATOR.ExternalSystem.DALDAVEL.Export;
    using QUARATOR.Payment.DALDAVEL.Applications.Views;
    using QUARATOR.Payment.DALDAVEL.Applications.Views.Financial;
    using QUARATOR.Payment.DALDAVEL.PrintingForm;
    using QUARATOR.Payment.DALDAVEL.Presentation;
    using QUARATOR.Common;

    using QUARATOR.Payment.DALDAVEL.Applications.Dal;
    using QUARATOR.Payment.DALDAVEL.Service;

    using QUARATOR.Dal;
    using QUARATOR.Dal.Filter.Reference;
    /// <summary>
    /// Модель представления универсального создателя/просмотрщика трансфертов
    /// </summary>    
    public class UniversalOnlineRemittanceCreatorViewModel : RBaseOperPhaseViewModel
    {
        /// <summary>
        /// Доступен тольео для чтения
        /// </summary> 
        private bool isReadOnly;

        /// <summary>
        /// Режим работы трансферта
        /// </summary>
        private WorkingModeTypes workingMode;               

        /// <summary>
        /// Валюта перевода
        /// </summary>      
        private RProviderAnaliticalIndicationValueCollection currencies;

        /// <summary>
        /// доступная касса для выдачи перевода
        /// </summary>
        private RCurrencyCollection accessibleCurrencies;

        /// <summary>
        /// Возможные для выбора валюты
        /// </summary>
        private RProviderAnaliticalIndicationValueCollection availableCurriencies;

        /// <summary>
        /// Возможные для выбора валюты
        /// </summary>
        private RCurrencyCollection availableRCurriencies;

        /// <summary>
        /// Система провайдера перевода
        /// </summary>
        private RAnyService service;

        /// <summary>
        /// Трансферт
        /// </summary>
        private RBaseOnlineRemittance remittance;

        /// <summary>
        /// Валюта в которой приходит трансферт
        /// </summary>
        private ICurrency payingInCurrency;

        /// <summary>
        /// Бинарная информация
        /// </summary>
        private InstantBinaryInfoAddInfoCollection binaryData;

        /// <summary>
        /// Вкладка текущая
        /// </summary>
        private decimal tabSelectedIndex;

        /// <summary>
        /// Данные посчитаны
        /// </summary>
        private bool isCalculated;

        /// <summary>
        /// Данные по факту РАСЧЕТА
        /// </summary> 
        private bool calculateIsOk;

        /// <summary>
        /// Данные о обменном пункте отправителя
        /// </summary>
        private RPointOfService sourcePointOfServiceFullInfo;

        /// <summary>
        /// Данные о обменном пункте получателя
        /// </summary>
        private RPointOfService recipientPointOfServiceFullInfo;

        /// <summary>
        /// Комиссию клиента по переводу рассчитывает банк
        /// </summary>
        private bool isBankCalculateClientFee;

        /// <summary>
        /// данные о точке обслуживания
        /// </summary>   
        private QUARATOR.Business.BankTopology.RPointOfService currentPointOfService;

        /// <summary>
        /// true - доступен только в режиме бесадресного выбора
        /// </summary> 
        private bool isReadOnlyUnAddressMode;

        /// <summary>
        /// Входные данные для окна выбора пункта назначяения
        /// </summary>
        private RDestinationPointSelectorInputData destinationSelectorInputData;

        /// <summary>
        /// Агрегатная структура носелённого пункта
        /// </summary>   
        private RPopulationAggregateStructure destinationPopulationAggregate;

        /// <summary>
        /// Есть ли информация о пункте назначения
        /// (на форме выводим только точку назначения без информации о банковском агенте)
        /// </summary>
        private bool? hasDestinationPointOfService;

        /// <summary>
        /// Говорит о том, что нужно получить данные о пункте назначения
        /// </summary>
        private bool getHasDestinationPointOfService;

        /// <summary>
        /// Полная информация об агенте выбранной точки назначения
        /// </summary>
        private RPointOfService destinationAgentPointOfServiceLoadInfo;

        /// <summary>
        /// Тригер означающий стоит либо не стоит получать информацию о DestinationAgentPointOfServiceLoadInfo
        /// </summary>
        private bool destinationAgentPointOfServiceLoadInfoInit;

        /// <summary>
        /// То На основе чего мы загружаем детализированную информацию по DestinationPointOfService
        /// </summary>
        private RPointOfService destinationPointOfServiceLoadInfo;

        /// <summary>
        /// Ожидаемая точка назначения
        /// </summary>
        private RPointOfService expectedDestinationPointOfServiceFullInfo;

        /// <summary>
        /// Предустановленный ID клиента
        /// </summary>
        private decimal? presetClientID;

        /// <summary>
        /// Баним изменениие на точку назняения
        /// </summary>
        private bool banForChangingDestinationPointOfService;

        /// <summary>
        /// Признак того, что мультивалютный перевод уже определён
        /// </summary>
        private bool initDualCurrencyRemittance;

        /// <summary>
        /// Перевод предусматривает выплату разными валюотами
        /// </summary>
        private IDualCurrencyRemittanceUse dualCurrencyRemittance;

        /// <summary>
        /// Производим предварительный расчет
        /// </summary>
        private bool isCalculateDualCurrency;

        /// <summary>
        /// Произображаем выплату в кассовой валюте
        /// Не установлено поручение осуществляющего выплату
        /// </summary>
        private bool mainIsPaidIn;

        /// <summary>
        /// Remittance amount held back while the payout runs in the cash-desk currency. It is
        /// captured on a switch to MainIsPaidInSum when none is held, and put back and released
        /// when MainIsPaidOutSum is set, so a repeated switch never overwrites it with the zero
        /// written in the meantime.
        /// </summary>
        private decimal? savedRemittanceAmount = null;        

        /// <summary>
        /// Производим выплату в валюте перевода
        /// </summary>
        private bool mainIsPaidOut = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность</param>        
        public UniversalOnlineRemittanceCreatorViewModel(IActivity activity) 
            : base(activity)
        {
            // Cleared first, so a missing parameter collection, a missing ClientID parameter or an
            // empty value leaves no preset client; going through the setter also raises the change
            // notification.
            this.PresetClientID = null;
            // The bank operation's parameter collection may be null, and in that case no preset is
            // read at all.
            var parameterCollection = this.ScriptState.BankOperation.Parameters;
            if (parameterCollection != null)
            {
                var parameter = parameterCollection.Find("ClientID");
                if (parameter != null && string.IsNullOrEmpty(parameter.Value) == false)
                {
                    // Parsed with decimal.Parse under the current culture, so a value of "1045"
                    // gives 1045, while a non-numeric value throws FormatException and an
                    // out-of-range one throws OverflowException out of the constructor.
                    this.PresetClientID = decimal.Parse(parameter.Value);
                }
            }            
        }

        /// <summary>
        /// Режим работы
        /// </summary>       
        public WorkingModeTypes WorkingMode
        {
            get
            {
                return this.workingMode;
            }

            // Changing the mode after the first reads does not reset values already derived from
            // it, such as DualCurrencyRemittance and DestinationSelectorInputData, because those
            // are worked out once and cached.
            set
            {
                this.workingMode = value;
                this.RaisePropertyChanged("WorkingMode");
            }
        }

        /// <summary>
        /// Клиенту перевод расчитывает банк
        /// </summary>
        public bool IsBankCalculateClientFee
        {
            get
            {
                return this.isBankCalculateClientFee;
            } 
            
            // This flag alone decides whether CalculateAndSaveBankPayerFee recomputes the fee and
            // saves the remittance; while it is false that method does nothing.
            set
            {
                this.isBankCalculateClientFee = value;
                this.RaisePropertyChanged("IsBankCalculateClientFee");
            }
        }

        /// <summary>
        /// Наименование типовой операции
        /// </summary>
        public string TypicalOperationDocumentName
        {
            // Gives the document name only when a document is present with a positive ID; a null
            // document or an ID of zero or less yields an empty string, never null.
            get
            {
                string name = string.Empty;
                if (this.TypicalOperationDocument != null && this.TypicalOperationDocument.ID > 0)
                {
                    name = this.TypicalOperationDocument.Name; 
                }

                return name;
            }
        }

        /// <summary>
        /// Доступен тольео для чтения
        /// </summary> 
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }

            // Also feeds IsReadOnlyCashSymbol, which is computed on each read and raises no
            // notification of its own.
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged("IsReadOnly");
            }
        }

        /// <summary>
        /// Валюта перевода
        /// </summary>        
        public RProviderAnaliticalIndicationValueCollection Currencies
        {
            // Lazily creates an empty collection on first read, so callers never see null; this
            // same property is handed to DestinationSelectorInputData when that selector input is
            // first built.
            get
            {
                if (this.currencies == null)
                {
                    this.currencies = new RProviderAnaliticalIndicationValueCollection();
                }                

                return this.currencies;
            }            

            // A selector input that has already been built is not rebuilt when this collection is
            // replaced.
            set
            {
                this.currencies = value;
                this.RaisePropertyChanged("Currencies");
            }
        }

        /// <summary>
        /// доступная касса для выдачи перевода
        /// </summary>
        public override RCurrencyCollection AccessibleCurrencies
        {
            // Computed once: when the department has any currencies of its own they are wrapped in
            // a new collection, otherwise the provider-derived AvailableRCurriencies instance
            // itself is returned, so both properties then share one collection object. Example: a
            // department with two currencies yields exactly those two, whatever the provider
            // offers. base.Department must be available on the first read.
            get
            {
                if (this.accessibleCurrencies == null)
                {
                    if (base.Department.DepartmentCurrencies.Count > 0)
                    {
                        this.accessibleCurrencies = new RCurrencyCollection(base.Department.DepartmentCurrencies);
                    }
                    else
                    {
                        this.accessibleCurrencies = this.AvailableRCurriencies;
                    }
                }

                return this.accessibleCurrencies;
            }         
        }

        /// <summary>
        /// Возможные для выбора валюты
        /// </summary>
        public RCurrencyCollection AvailableRCurriencies
        {
            // Built once by mapping each provider indication value, through its RefValue, to a
            // currency in the servicing collection. Values whose reference finds no currency are
            // dropped, so the result can be shorter than AvailableCurriencies, or empty when
            // nothing matches, and it keeps the provider's order. Reading this triggers
            // AvailableCurriencies and therefore a provider load.
            get
            {
                if (this.availableRCurriencies == null)
                {
                    this.availableRCurriencies = new RCurrencyCollection();
                    foreach (RProviderAnaliticalIndicationValue providerAnaliticalIndicationValue in this.AvailableCurriencies)
                    {
                        ICurrency currency =
                            RCurrencyCollection.CurrencyServicingCollection.Find(
                                providerAnaliticalIndicationValue.RefValue.Value);
                        if (currency != null)
                        {
                            this.availableRCurriencies.Add(currency); 
                        }
                    }   
                }

                return this.availableRCurriencies;
            }
        }

        /// <summary>
        /// Возможные для выбора валюты
        /// </summary>
        protected RProviderAnaliticalIndicationValueCollection AvailableCurriencies
        {                       
            // On first read loads every analytical indication of the provider system named by
            // Service, picks the one with the fixed code shown, and loads its values. Because it
            // goes through Service, Remittance must already be set; the loaded values are cached
            // and never refreshed.
            get
            {
                if (this.availableCurriencies == null)
                {
                    this.availableCurriencies = new RProviderAnaliticalIndicationValueCollection();
                    RProviderAnaliticalIndicationCollection indicationCollection = new RProviderAnaliticalIndicationCollection();
                    indicationCollection.SystemName = this.Service.ProviderSysName;
                    indicationCollection.Load();
                    this.availableCurriencies.ProviderAnaliticalIndication = indicationCollection.Find("CURC");
                    this.availableCurriencies.Load();                                          
                }

                return this.availableCurriencies;
            }    
        }

        /// <summary>
        /// Система провайдера перевода
        /// </summary>
        public RAnyService Service
        {
            // Resolved from the remittance's TypeID the first time it is read and then cached, so
            // Remittance must be set first and assigning another remittance later does not change
            // the service. Many lookups in this class, and the IsPayInService and IsPayOutService
            // direction checks, go through this property.
            get
            {
                if (this.service == null)
                {
                    this.service = RAnyService.GetProviderServiceByMeta(this.Remittance.TypeID);
                }

                return this.service;
            }
        }

        /// <summary>
        /// Трансферт
        /// </summary>
        public RBaseOnlineRemittance Remittance
        {
            get
            {
                return this.remittance;
            }               
            
            // Setting a new remittance raises the notification but leaves the cached derived
            // values (Service, DualCurrencyRemittance, points of service, selector input,
            // currencies) as they were.
            protected set
            {
                this.remittance = value;
                this.RaisePropertyChanged("Remittance");
            }                         
        }
        
        /// <summary>
        /// Мультивалютный перевод
        /// </summary>        
        public IDualCurrencyRemittanceUse DualCurrencyRemittance
        {
            // Worked out once, guarded by initDualCurrencyRemittance, starting from the remittance
            // cast to IDualCurrencyRemittanceUse; a remittance that does not implement that
            // interface gives null permanently.
            get
            {
                if (this.initDualCurrencyRemittance == false)
                {
                    this.dualCurrencyRemittance = this.Remittance as IDualCurrencyRemittanceUse;

                    // если режим создания, перевод на выплату и перевод возвратный (подчиненный),
                    // вытаскиваем из него значение -            
                    if (this.IsPayOutService &&
                        this.WorkingMode == WorkingModeTypes.CreateMode &&
                        this.dualCurrencyRemittance != null)
                    {
                        IDualCurrencyRemittanceUse linkedRemittance = null;

                        if (this.Remittance.LinkedRemittance != null)
                        {
                            linkedRemittance = this.Remittance.LinkedRemittance as IDualCurrencyRemittanceUse;
                        }                        

                        // In create mode for a payout, dual currency is kept only when a linked
                        // remittance exists and is itself dual-currency; otherwise the view is
                        // dropped to null even though the remittance implements the interface.
                        if (linkedRemittance == null || linkedRemittance.IsDualCurrencyRemittance == false)
                        {
                            this.dualCurrencyRemittance = null;                            
                        }
                        else if (linkedRemittance != null && linkedRemittance.IsDualCurrencyRemittance)
                        {
                            // если возвратный возвращаем true
                            this.dualCurrencyRemittance.IsDualCurrencyRemittance = true;
                            // A new RSum is built from the linked remittance's client currency and
                            // minimal-unit amount, so the linked remittance's own sum object is
                            // not assigned to this remittance.
                            this.dualCurrencyRemittance.ClientSum = 
                                new RSum(linkedRemittance.ClientSum.Currency, linkedRemittance.ClientSum.AmountInMinimalUnit.Value);
                        }                        
                    }                                        

                    // если режим просмотра и это НЕ МВ перевод, то возвращаем нулл прикиньтесь что его нет
                    if (this.WorkingMode != WorkingModeTypes.CreateMode && 
                        this.dualCurrencyRemittance != null && 
                        this.dualCurrencyRemittance.IsDualCurrencyRemittance == false)
                    {
                        // This covers view, inspector and edit modes alike, since every mode other
                        // than CreateMode is tested; in create mode a non-dual remittance keeps
                        // its interface view.
                        this.dualCurrencyRemittance = null;                                               
                    }

                    // The flag is set after all branches, so later changes to WorkingMode, the
                    // service or the linked remittance do not alter the cached result.
                    this.initDualCurrencyRemittance = true;
                }
                
                return this.dualCurrencyRemittance;
            }            
        }        

        /// <summary>
        /// Мультивалютный перевод
        /// Дополнительно обрабатывает "стирание и зануление" если в перевод не мультивалютный
        /// </summary>        
        public bool IsDualCurrencyRemittance
        {
            // False whenever DualCurrencyRemittance is null, which after the rules above includes
            // non-dual remittances outside create mode and unlinked payouts in create mode.
            get
            {
                bool isDCRemittance = false;
                if (this.DualCurrencyRemittance != null)
                {
                    isDCRemittance = this.DualCurrencyRemittance.IsDualCurrencyRemittance;
                }

                return isDCRemittance;
            }

            // Ignored, with no notification, when there is no dual-currency view. Otherwise,
            // whether turning dual currency on or off, it ends by selecting MainIsPaidOutSum,
            // which in pay-in create mode zeroes ClientSum and restores any held remittance
            // amount.
            set
            {
                if (this.DualCurrencyRemittance != null)
                {
                    this.DualCurrencyRemittance.IsDualCurrencyRemittance = value;                    
                    this.RaisePropertyChanged("IsDualCurrencyRemittance");      

                    this.MainIsPaidOutSum = true;                    
                }                
            }
        }

        /// <summary>
        /// фиксированная сумма зачисления
        /// </summary>
        public bool IsDualCurrencyFixSumm
        {
            // When this is true, PayingInCurrency stops copying its currency into ClientSum.
            get
            {
                return this.DualCurrencyRemittance != null ? this.DualCurrencyRemittance.IsFixSumm : false;
            }
        }

        /// <summary>
        /// Производим предварительный расчет
        /// </summary>
        public bool IsCalculateDualCurrency
        {
            get
            {
                return this.isCalculateDualCurrency;
            }

            // Set true by CalculateIsOk and cleared by ReEnterDualCurrencySumm or a failed
            // calculation; the lambda form of RaisePropertyChanged supplies the property name.
            set
            {
                this.isCalculateDualCurrency = value;
                this.RaisePropertyChanged(() => this.IsCalculateDualCurrency);               
            }            
        }        

        /// <summary>
        /// Валюта в которой приходит трансферт
        /// </summary>
        public ICurrency PayingInCurrency
        {
            get
            {
                return this.payingInCurrency;
            }           
            
            // Also raises IsNotEqualCurrency. With a dual-currency view that is not fixed-sum,
            // only the currency of ClientSum is assigned and its amount is not touched here; with
            // a fixed sum or no ClientSum only the field changes.
            set
            {
                this.payingInCurrency = value;
                this.RaisePropertyChanged("PayingInCurrency");
                this.RaisePropertyChanged("IsNotEqualCurrency");                

                if (this.ClientSum != null && this.IsDualCurrencyFixSumm == false)
                {
                    this.ClientSum.Currency = value;
                } 
            }
        }

        /// <summary>
        /// Производим выплату в кассовой валюте
        /// 
        /// и Перевод на выплату
        /// и Не установлено поручение осуществляющего выплату
        /// </summary>
        public bool MainIsPaidInSum
        {
            get
            {
                return this.mainIsPaidIn;
            }

            // The two payout flags are kept as exact opposites and both raise notifications. In
            // pay-in create mode, switching this on holds the remittance amount and zeroes it: a
            // sum of 500 is saved and becomes 0, and a second switch-on keeps the saved 500.
            // Setting this to false flips the other flag but runs none of MainIsPaidOutSum's
            // restore logic, so the held amount stays held.
            set
            {
                this.mainIsPaidIn = value;
                this.mainIsPaidOut = !this.mainIsPaidIn;
                this.RaisePropertyChanged(() => this.MainIsPaidInSum);
                this.RaisePropertyChanged(() => this.MainIsPaidOutSum);                

                if (value && this.IsPayInService && this.WorkingMode == WorkingModeTypes.CreateMode)
                {
                    if (this.savedRemittanceAmount.HasValue == false)
                    {
                        // Remittance.Sum must be non-null here. If Amount was null, nothing counts
                        // as held, so a repeated switch stores the 0 written below.
                        this.savedRemittanceAmount = this.Remittance.Sum.Amount; 
                    }

                    this.Remittance.Sum.Amount = 0;                    
                }

            }
        }

        /// <summary>
        /// Производим в валюте перевода
        /// 
        /// и Перевод на выплату
        /// и Не установлено поручение осуществляющего выплату
        /// </summary>
        public bool MainIsPaidOutSum
        {
            get
            {
                return this.mainIsPaidOut;
            }

            // Mirror of MainIsPaidInSum. Continuing its example, selecting this in pay-in create
            // mode sets ClientSum.Amount to 0, writes the held 500 back into the remittance sum
            // and clears the hold, so a later switch to paid-in saves the amount afresh. Outside
            // pay-in create mode only the flags change. IsDualCurrencyRemittance also calls this
            // setter.
            set
            {
                this.mainIsPaidOut = value;
                this.mainIsPaidIn = !this.mainIsPaidOut;
                this.RaisePropertyChanged(() => this.MainIsPaidOutSum);
                this.RaisePropertyChanged(() => this.MainIsPaidInSum);                

                // Going back to the remittance currency clears the client sum and restores the
                // saved amount. The client sum is cleared only when the dual-currency interface
                // provides one.
                if (value && this.IsPayInService && this.WorkingMode == WorkingModeTypes.CreateMode)
                {
                    if (this.ClientSum != null)
                    {
                        this.ClientSum.Amount = 0;
                    }

                    if (this.savedRemittanceAmount.HasValue)
                    {
                        this.Remittance.Sum.Amount = this.savedRemittanceAmount;
                        this.savedRemittanceAmount = null;
                    }
                }
            }
        }

        /// <summary>
        /// Интерфейс к мультивалютной сумме перевода 
        /// </summary>
        public RSum ClientSum 
        {
            // Null when there is no dual-currency view; callers such as CalculateIsOk and
            // MainIsPaidOutSum either check for null or first test IsDualCurrencyRemittance.
            get
            {
                RSum rSum = null;
                if (this.DualCurrencyRemittance != null)
                {
                    rSum = this.DualCurrencyRemittance.ClientSum;
                }

                return rSum;
            }

            // Writes straight into the dual-currency remittance; without one the value is dropped
            // and nothing is raised.
            set
            {
                if (this.DualCurrencyRemittance != null)
                {
                    this.DualCurrencyRemittance.ClientSum = value;  
                
                    this.RaisePropertyChanged<RSum>(() => this.ClientSum);
                }                
            }
        }

        /// <summary>
        /// Кассовый символ на выплату
        /// </summary>
        public override ICashSymbol CashSymbol
        {
            get
            {
                return base.CashSymbol;
            }

            // The base setter runs first and the value is then read back through the getter, so
            // the copy into the remittance's source document uses whatever the base stored.
            // Assigning null leaves the source document's previous cash symbol in place;
            // Remittance.ClientSourceDoc must exist.
            set
            {
                base.CashSymbol = value;

                // привязка к перевод на выдаче
                if (this.CashSymbol != null)
                {                    
                    this.Remittance.ClientSourceDoc.CashSymbol = this.CashSymbol;
                }
            }
        }

        /// <summary>
        /// Назначение
        /// </summary>      
        public override IAssignment SelectedAssignment
        {
            get
            {
                return base.SelectedAssignment;
            }
            
            // Besides storing the assignment, this rewrites the remittance description and
            // rebuilds CashSymbols on every assignment, null included, and raises its own
            // notification last. A null assignment gives an empty description and the cash-symbol
            // service is still called with it.
            set
            {
                base.SelectedAssignment = value;
                if (base.SelectedAssignment != null)
                {
                    // Текст назначения прийдет по умолчанию 
                    this.Remittance.Description = base.SelectedAssignment.Value;
                }
                else
                {
                    this.Remittance.Description = string.Empty;
                }

                // Вычитываем доступные кассовые символы
                var rCashSymbols = new RCashSymbolCollection();
                // The service gets the provider system name, the provider service resolved again
                // from the remittance type, the payer's point of service and the assignment just
                // stored.
                var service =
                    new RGetAvailableCashSymbolsByDescroptionService
                        (
                            this.Service.ProviderSysName,
                            RAnyService.GetProviderServiceByMeta(Remittance.TypeID),
                            Remittance.Payer.PointOfService,
                            SelectedAssignment
                        );

                // A provider is taken from the save-provider pool for the duration of the load and
                // disposed when the using block ends.
                using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
                {                    
                    ICashSymbolCollection externalCashSymbols = new RCashSymbolCollection();
                    var cashSymbols = new RCashSymbolCollection();
                    cashSymbols.Adapter = service;
                    cashSymbols.Load();
                    // Only symbols returned for the assignment that also appear, by code, in the
                    // typical operation document's own cash-symbol collection are kept. Example:
                    // if the service returns codes 10, 20 and 30 and the document lists 20 and 30,
                    // CashSymbols ends up with the 20 and 30 entries in service order.
                    // TypicalOperationDocument must be non-null here.
                    foreach (RCashSymbol cashSymbol in cashSymbols)
                    {
                        externalCashSymbols = TypicalOperationDocument.CashSymbolCollection.Find(cashSymbol.Code);
                        if (externalCashSymbols.Count > 0)
                        {
                            rCashSymbols.Add(cashSymbol);
                        }
                    }

                    // The whole collection is replaced, so an earlier cash-symbol list is
                    // discarded even when the new one is empty.
                    CashSymbols = rCashSymbols;
                }

                this.RaisePropertyChanged(() => this.SelectedAssignment);
            }
        }

        /// <summary>
        /// true - данные по перевду на выплату
        /// </summary>
        public bool IsPayOutService
        {
            // Payout means the provider service has Debit direction and pay-in (IsPayInService)
            // means Credit; a direction that is neither makes both properties false.
            get
            {
                return this.Service.Direction == EnumDirection.Debit;
            }
        }

        /// <summary>
        /// true - данные по перевду на выдачу
        /// </summary>
        public bool IsPayInService
        {
            get
            {
                return this.Service.Direction == EnumDirection.Credit;
            }
        }

        /// <summary>
        /// true - вернувшийся перевод
        /// </summary>
        public bool IsReturnPayOutService
        {
            // Together with IsRealPayOutService this splits payouts by whether the remittance has
            // a linked remittance: with one it counts as a return, without one as a real payout.
            // Both are false for pay-in services.
            get
            {
                return this.IsPayOutService && this.Remittance.LinkedRemittance != null;
            }
        }

        /// <summary>
        /// true - действительно перевод на выплату
        /// </summary>
        public bool IsRealPayOutService
        {
            get
            {
                return this.IsPayOutService && this.Remittance.LinkedRemittance == null;
            }
        }

        /// <summary>
        /// доступность кассового символа
        /// </summary>
        public bool IsReadOnlyCashSymbol
        {
            // Recomputed on every read. Example: a payout whose cash symbol is already set stays
            // locked even when IsReadOnly is false, while a pay-in remittance locks only through
            // IsReadOnly.
            get
            {
                // если доступен только для чтения или только что считан
                // то недоступен криво
                return this.IsReadOnly || (this.IsPayOutService && this.CashSymbol != null);
            }
        }

        /// <summary>
        /// Бинарная информация
        /// </summary>
        internal InstantBinaryInfoAddInfoCollection BinaryData
        {
            // Created empty on first read and kept for the life of the view model; only code in
            // the same assembly can reach it.
            get
            {
                if (this.binaryData == null)
                {
                    this.binaryData = new InstantBinaryInfoAddInfoCollection();
                }

                return this.binaryData;
            }
        }

        /// <summary>
        /// Вкладка текущая
        /// </summary>
        public decimal TabSelectedIndex
        {
            get
            {
                return this.tabSelectedIndex;
            }

            set
            {
                this.tabSelectedIndex = value;
                this.RaisePropertyChanged("TabSelectedIndex");
            }
        }

        /// <summary>
        /// Данные посчитаны
        /// </summary> 
        public bool IsCalculated
        {
            get
            {
                return this.isCalculated;
            }

            protected set
            {
                this.isCalculated = value;
                this.RaisePropertyChanged("IsCalculated");
            }
        }

        /// <summary>
        /// Данные по факту РАСЧЕТА
        /// </summary>       
        protected bool CalculateIsOk
        {
            get
            {
                return this.calculateIsOk;
            }

            // After notifying, it syncs IsCalculateDualCurrency for dual-currency remittances
            // only. Success sets it to true only when both ClientSum and the remittance sum are
            // nonzero, so a client sum of 0 leaves the flag as it was; failure clears it. Non-dual
            // remittances never touch the flag.
            set
            {
                this.calculateIsOk = value;
                this.RaisePropertyChanged("CalculateIsOk");

                // дальше идет ХАК, опасный, не ПЕРЕТЕСТИРОВАННЫЙ
                if (this.calculateIsOk)
                {
                    if (this.IsDualCurrencyRemittance)
                    {
                        if (this.ClientSum.Amount != 0 &&
                            this.Remittance.Sum.Amount != 0)
                        {
                            this.IsCalculateDualCurrency = true;
                        }
                    }
                }
                else
                {                    
                    if (this.IsDualCurrencyRemittance)
                    {
                        this.IsCalculateDualCurrency = false;
                    }
                }
            }
        }

        /// <summary>
        /// Детализированная информация о точке отправителя
        /// </summary>
        public RPointOfService SourcePointOfServiceFullInfo
        {
            // Uses the payer's point directly when it is already loaded. Otherwise it looks the
            // point up by code in the provider's external system, first with the External topology
            // type and, if that finds nothing, without a type. A null result is not cached, so the
            // lookup repeats on the next read; the payer's point itself must be non-null.
            get
            {
                if (this.sourcePointOfServiceFullInfo == null)
                {
                    if (this.Remittance.Payer.PointOfService.IsLoad)
                    {
                        this.sourcePointOfServiceFullInfo = this.Remittance.Payer.PointOfService;
                    }
                    else
                    {
                        this.sourcePointOfServiceFullInfo = RPointOfService.GetPointOfService(this.Remittance.Payer.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.Service.ProviderSysName), EnumTopologyType.External);
                        if (this.sourcePointOfServiceFullInfo == null)
                        {
                            this.sourcePointOfServiceFullInfo = RPointOfService.GetPointOfService(this.Remittance.Payer.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.Service.ProviderSysName));
                        }
                    }
                    
                }

                return this.sourcePointOfServiceFullInfo;
            }            
        }

        /// <summary>
        /// Детализированная информация о точке получателя
        /// </summary>
        public RPointOfService RecipientPointOfServiceFullInfo
        {
            // Null when the recipient has no point of service; otherwise the loaded point itself,
            // or a lookup by code in the provider's external system without the External-type
            // attempt used for the sender. Only a non-null result is cached.
            get
            {
                if (this.recipientPointOfServiceFullInfo == null && this.Remittance.Recipient.PointOfService != null)
                {
                    if (this.Remittance.Recipient.PointOfService.IsLoad)
                    {
                        this.recipientPointOfServiceFullInfo = this.Remittance.Recipient.PointOfService;
                    }
                    else
                    {
                        this.recipientPointOfServiceFullInfo = RPointOfService.GetPointOfService(this.Remittance.Recipient.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.Service.ProviderSysName));
                    }
                }

                return this.recipientPointOfServiceFullInfo;
            }

            // Replaces the cached point without raising a notification; setting null makes the
            // next read look the point up again.
            protected set
            {
                this.recipientPointOfServiceFullInfo = value;
            }
        }

        /// <summary>
        /// данные о точке обслуживания
        /// </summary>        
        public RPointOfService CurrentPointOfService
        {
            // Looked up from the script state's department and the provider service, and cached
            // once the result is non-null.
            get
            {
                if (this.currentPointOfService == null)
                {
                    this.currentPointOfService = RPointOfService.GetPointOfService(ScriptState.Department, this.Service);
                }

                return this.currentPointOfService;
            }         
        }

        /// <summary>
        /// доступен только в режиме бесадресного выбора
        /// </summary> 
        public bool IsReadOnlyUnAddressMode
        {
            get
            {
                return this.isReadOnlyUnAddressMode;
            }

            set
            {
                this.isReadOnlyUnAddressMode = value;
                this.RaisePropertyChanged("IsReadOnlyUnAddressMode");
            }
        }

        /// <summary>
        /// Детализированная информация о точке назначения
        /// </summary>
        public virtual RPointOfService DestinationPointOfServiceFullInfo
        {
            // Null here; being virtual, an override can supply the point, and
            // DestinationSelectorInputData reads it to seed the selector, set its PayIn flag and
            // decide on the unaddressed preset.
            get
            {
                return null;
            }            
        }

        /// <summary>
        /// Входные данные для окна выбора пункта назначяения
        /// </summary>
        public RDestinationPointSelectorInputData DestinationSelectorInputData
        {
            // Built once and cached; later changes to the mode, currencies or destination do not
            // rebuild it. The unaddressed destination option is offered only for pay-in services
            // in create or edit mode, so payouts and view or inspector modes never get it.
            get
            {
                if (this.destinationSelectorInputData == null)
                {
                    bool showUnAddressDestinationPoint = false;
                    if (this.IsPayInService)
                    {
                        if (WorkingMode == WorkingModeTypes.CreateMode ||
                            WorkingMode == WorkingModeTypes.EditMode)
                        {
                            showUnAddressDestinationPoint = true;
                        }
                    }                    

                    // The PayIn flag is true only when a destination point exists and its class is
                    // PayIn. The explicit cast requires the remittance sum currency to be an
                    // RCurrency; another ICurrency type throws InvalidCastException.
                    this.destinationSelectorInputData =
                        new RDestinationPointSelectorInputData
                            (
                                this.Service.ProviderSysName,
                                this.Service,
                                this.Remittance.Payer.PointOfService,
                                this.DestinationPopulationAggregate,
                                (RCurrency)this.Remittance.Sum.Currency,
                                this.DestinationPointOfServiceFullInfo,
                                this.DestinationPointOfServiceFullInfo != null && this.DestinationPointOfServiceFullInfo.Class == EnumType.PayIn,
                                this.Currencies,
                                showUnAddressDestinationPoint
                                );

                    // With no destination known, the selector is preset to unaddressed, but only
                    // when it supports both addressed and unaddressed modes and its unaddressed
                    // mode needs no region point; in any other case the preset stays as the
                    // constructor left it.
                    if (this.DestinationPointOfServiceFullInfo == null)
                    {
                        if (this.destinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.AddressedAndUnAddressed
                            && this.destinationSelectorInputData.UnAddressedNoNeedRegionPoint)
                        {
                            this.destinationSelectorInputData.PresetIsUnAddressed = true;
                        }                        
                    }
                }

                return this.destinationSelectorInputData;
            }
        }

        /// <summary>
        /// Агрегатная структура носелённого пункта
        /// </summary>   
        public RPopulationAggregateStructure DestinationPopulationAggregate
        {
            // Starts from an empty structure; when the recipient has no point of service that
            // empty structure is cached and returned, so later reads do not retry even if a point
            // is assigned afterwards.
            get
            {
                if (this.destinationPopulationAggregate == null)
                {
                    this.destinationPopulationAggregate = new RPopulationAggregateStructure();
                    if (this.Remittance.Recipient.PointOfService == null)
                    {
                        return this.destinationPopulationAggregate;
                    }

                    // константа, повторяющиеся в функциях GetPointOrService
                    RProviderAnaliticalIndicationCollection indicationCollectionLocal  = new RProviderAnaliticalIndicationCollection();
                    // Loads the provider's indications to reach its country values, selected by
                    // the fixed code below and used to translate the address country ID into a
                    // country entry.
                    indicationCollectionLocal.SystemName = Service.ProviderSysName;
                    indicationCollectionLocal.Load();

                    RProviderAnaliticalIndicationValueCollection countryCollectionLocal  = new RProviderAnaliticalIndicationValueCollection();
                    countryCollectionLocal.ProviderAnaliticalIndication = indicationCollectionLocal.Find("CNTR");
                    countryCollectionLocal.Load();

                    // A separate selector input, independent of DestinationSelectorInputData, is
                    // built here only to read the provider's addressed working mode.
                    RDestinationPointSelectorInputData destinationSelectorInputData = new  RDestinationPointSelectorInputData (Service.ProviderSysName, Service, Remittance.Payer.PointOfService, false);
                    if (destinationSelectorInputData.AddressedWorkingMode != RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
                    {
                        // A missing country leaves Country unset; region, area, city and
                        // settlement names are copied as given, so those address parts must be
                        // non-null.
                        if (this.Remittance.Recipient.PointOfService.ProviderAddress.Country != null)
                        {
                            this.destinationPopulationAggregate.Country = countryCollectionLocal.FindByID(this.Remittance.Recipient.PointOfService.ProviderAddress.Country.ID);
                        }

                        this.destinationPopulationAggregate.Region.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.Region.Name;
                        this.destinationPopulationAggregate.Area.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.Area.Name;
                        this.destinationPopulationAggregate.City.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.City.Name;
                        this.destinationPopulationAggregate.Point.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.PopulationAggregate.Name;
                    }
                    else
                    {
                        if (this.Remittance.Recipient.PointOfService.ProviderAddress.Country != null)
                        {
                            this.destinationPopulationAggregate.Country = countryCollectionLocal.FindByID(this.Remittance.Recipient.PointOfService.ProviderAddress.Country.ID);
                        }

                        this.destinationPopulationAggregate.Region.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.Region.Name;
                        this.destinationPopulationAggregate.Area.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.Area.Name;
                        this.destinationPopulationAggregate.City.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.City.Name;
                        this.destinationPopulationAggregate.Point.Name = this.Remittance.Recipient.PointOfService.ProviderAddress.PopulationAggregate.Name;
                    }                     
                }

                return this.destinationPopulationAggregate;
            }

            // Replaces the cached structure; a DestinationSelectorInputData already built is not
            // rebuilt with the new value.
            set
            {
                this.destinationPopulationAggregate = value;
                this.RaisePropertyChanged("DestinationPopulationAggregate");
            }
        }

        /// <summary>
        /// Есть ли информация о пункте назначения
        /// (на форме выводим только точку назначения без информации о банковском агенте)
        /// </summary>
        public bool? HasDestinationPointOfService
        {
            get
            {
                return this.hasDestinationPointOfService;
            }
            
            set
            {
                this.hasDestinationPointOfService = value;
                this.RaisePropertyChanged("HasDestinationPointOfService");
            }
        }

        /// <summary>
        /// Говорит о том, что нужно получить данные о пункте назначения
        /// </summary>
        public bool GetHasDestinationPointOfService
        {
            get
            {
                return this.getHasDestinationPointOfService;
            }
            
            set
            {
                this.getHasDestinationPointOfService = value;
                this.RaisePropertyChanged("GetHasDestinationPointOfService");
            }
        }

        /// <summary>
        /// Полная информация об агенте выбранной точки назначения
        /// </summary>
        public RPointOfService DestinationAgentPointOfServiceLoadInfo
        {
            // The flag is raised before the lookup, so a null result, or a read where the
            // conditions do not hold, is remembered and never retried. The agent is looked up only
            // when editing and the selector bans changing the agent;
            // DestinationPointOfServiceLoadInfo must be set by then, since its Code is read.
            // Reading this also builds DestinationSelectorInputData if it does not yet exist.
            get
            {
                // информация об банковской точке вычитывается из базы ОДНОКРАТНО   
                if (this.destinationAgentPointOfServiceLoadInfoInit == false)
                {
                    this.destinationAgentPointOfServiceLoadInfoInit = true;
                    if (this.DestinationSelectorInputData.BanForChangeAgentOnEdit
                       && this.WorkingMode == WorkingModeTypes.EditMode)
                    { 
                    	this.destinationAgentPointOfServiceLoadInfo = RPointOfService.GetAgentByPointCode
                    		(
                                this.DestinationPointOfServiceLoadInfo.Code,
                                RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(Service.ProviderSysName) 
                        	);                
                	}
                }

                return this.destinationAgentPointOfServiceLoadInfo;
            }         
        }

        /// <summary>
        /// То На основе чего мы загружаем детализированную информацию по DestinationPointOfService
        /// </summary>
        public RPointOfService DestinationPointOfServiceLoadInfo
        {
            get
            {
                return this.destinationPointOfServiceLoadInfo;
            }

            // Plain setter without notification; it feeds the agent lookup above, which reads it
            // at most once.
            set
            {
                this.destinationPointOfServiceLoadInfo = value;
            }
        }

        /// <summary>
        /// true - выбранная точка назначения с агентом
        /// </summary>
        public bool HasExpectedDestinationPointOfService
        {
            // Builds a new selector input on every read just to learn the addressed mode. True
            // only for Debit services whose mode is anything but UnAddressed; pay-in services and
            // unaddressed-only providers give false.
            get
            {
                bool has = false;

                RDestinationPointSelectorInputData nestedInputData = 
                    new RDestinationPointSelectorInputData(Service.ProviderSysName, Service, Remittance.Payer.PointOfService, false);

                // Для перевода на выплату проверяем на то, заполнена ли ожидаемая точка назначения
                if (this.Service.Direction == EnumDirection.Debit && 
                    nestedInputData.AddressedWorkingMode != RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
                {
                    has = true; 
                }

                return has;
            }
        }

        /// <summary>
        /// Ожидаемая точка назначения
        /// </summary>
        public RPointOfService ExpectedDestinationPointOfServiceFullInfo
        {
            // Null when the remittance names no supposed discharge point; otherwise looked up by
            // that point's code in the provider's external system and cached once non-null.
            get
            {
                if (this.expectedDestinationPointOfServiceFullInfo == null
                    && this.Remittance.SupposedDischargePointOfService != null)
                {
                    this.expectedDestinationPointOfServiceFullInfo = RPointOfService.GetPointOfService(Remittance.SupposedDischargePointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(Service.ProviderSysName));
                }

                return this.expectedDestinationPointOfServiceFullInfo;
            }
        }

        /// <summary>
        /// Предустановленный ID клиента
        /// </summary>
        public decimal? PresetClientID 
        {
            get
            {
                return this.presetClientID;
            }
            
            // Set by the constructor from the ClientID parameter and may be assigned again later,
            // with notification.
            set
            {
                this.presetClientID = value;
                this.RaisePropertyChanged("PresetClientID");
            }
        }

        /// <summary>
        /// Баним изменениие на точку назняения
        /// </summary>
        public bool BanForChangingDestinationPointOfService 
        {
            get
            {
                return this.banForChangingDestinationPointOfService;
            } 
            
            set
            {
                this.banForChangingDestinationPointOfService = value;
                this.RaisePropertyChanged("BanForChangingDestinationPointOfService");
            }
        }

        /// <summary>
        /// Выполнить расчет суммы комиссии банка по трансферту
        /// </summary>
        /// <param name="pConnection">Провайдер коннекта</param>
        protected void CalculateAndSaveBankPayerFee(IRSaveProvider pConnection)
        {
            // Does nothing unless the bank calculates the client fee. Otherwise the fee is first
            // cleared, then filled from the standard payer client fee entry only if that entry
            // exists, is marked for calculation and is a sum; any other entry leaves the fee null.
            // The remittance is then saved through the given connection.
            if (this.IsBankCalculateClientFee)
            {
                this.Remittance.ClientSourceDoc.OperationFeeSum = null;
                RAccountingSumOrFactor sumOrFactor = AccountingSumOrFactorCollection.GetStandardTypeSumOrFactor(RAccountingSumOrFactorStandardTypes.PayerClientFeeSum);
                if (sumOrFactor != null && sumOrFactor.IsForCalculation && sumOrFactor.IsSum)
                {
                    this.Remittance.ClientSourceDoc.OperationFeeSum = sumOrFactor.Sum;
                }

                // вызываем сохранение по трансферту
                this.Remittance.IsSaveAlreadyCalled = false;
                this.Remittance.NeedUserValidate = false;
                // Both flags are reset just before Save and after the fee is set, so the save
                // carries the new fee and runs with NeedUserValidate off.
                this.Remittance.Save(pConnection);
            }
        }

        /// <summary>
        /// Clears IsCalculateDualCurrency so the dual-currency amounts count as not yet calculated;
        /// a later successful CalculateIsOk can set it again once both sums are nonzero.
        /// </summary>
        private void ReEnterDualCurrencySumm()
        {
            this.IsCalculateDualCurrency = false;
        }

        public ICommand ReEnterDualCurrencySummCommand
        {
            // A new RDelegateCommand wrapping ReEnterDualCurrencySumm is created on every read, so
            // each binding gets its own instance; only the execute action is passed.
            get
            {
                return new RDelegateCommand(() => 
                    {
                        ReEnterDualCurrencySumm();
                    });
            }
        }                     

        /// <summary>
        /// Режим работы трансферта
        /// </summary>
        public enum WorkingModeTypes
        {
            /// <summary>
            /// Просмотр
            /// </summary>
            ViewMode = 0,

            /// <summary>
            /// Создание
            /// </summary>
            CreateMode = 1,

            /// <summary>
            /// Просмотр процесса проверки
            /// </summary>
            InspectorMode = 2,

            /// <summary>
            /// не выполненные Редактирование Pin-кода         
            /// </summary>
            EditMode = 3        
        }        
    }
}
