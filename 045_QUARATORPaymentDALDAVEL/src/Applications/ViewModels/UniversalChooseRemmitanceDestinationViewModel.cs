/*
 * Drives a form that creates a remittance record for a provider service, addressed or not, inside
 * a bank operation. The constructor reads preset parameters from the activity and checks that the
 * service and a typical operation document exist. If either is missing, it records errors and
 * terminates the activity. Lazily loaded properties supply the service, the local point of
 * service, the selector input data, the currencies and the destination. For dual-currency
 * remittances the Calculate command runs doCalculateSumm on a BackgroundWorker, and CanCalculate
 * compares current inputs with the lastCalculate fields to decide whether the shown results still
 * hold. The OK command runs Validate and then CreateRemmitance, which builds, fills and saves the
 * remittance in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;

using QUARATOR.Core;
using QUARATOR.Controls;
using QUARATOR.Business.Address;
using QUARATOR.Business.Money;
using QUARATOR.External_System;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.Business.External_System;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.BankTopology;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.BankOperation;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Payment;
using QUARATOR.BusinessFactory;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вью-модель для создания операции в ВТ на прием разнообразных платежей (включая неадресные)
    /// </summary>
    public class UniversalChooseRemmitanceDestinationViewModel : RBaseEditablePhaseViewModel
    {
        /// <param name="activity">Логическая операция, для которой создается вью-модель</param>
        public UniversalChooseRemmitanceDestinationViewModel(IActivity activity)
            :base(activity)
        {
            // The body is wrapped so that resolution errors and general errors end the activity
            // instead of escaping the constructor.
            try
            {
                // The activity must be of this type. Otherwise the cast gives null and the reads
                // below throw a NullReferenceException, which neither catch clause handles.
                // phaseActivity is kept for CreateRemmitance, which reads TemplateID from it.
                phaseActivity = activity as UniversalChooseRemmitanceDestinationActivity;

                // These two values must be read before anything touches PayInService, because its
                // lazy getter looks the service up by this provider name and service name.
                providerSystemName = (Activity as UniversalChooseRemmitanceDestinationActivity).ProviderSystemName.Value;
                serviceName = (Activity as UniversalChooseRemmitanceDestinationActivity).ServiceName.Value;

                // The presets are copied once. The lazy getters for the destination, the selector
                // input data and the selected currency apply them only when they first build their
                // objects, so later changes to the activity parameters are not seen.
                presetCurrencyID = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetCurrencyID.Value;
                presetCountryID = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetCountryID.Value;
                presetRegion = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetRegion.Value;
                presetArea = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetArea.Value;
                presetCity = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetCity.Value;
                presetPopulationAggregate = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetPopulationAggregate.Value;
                presetUnAddressedFlag = (Activity as UniversalChooseRemmitanceDestinationActivity).PresetUnAddressedFlag.Value;

                // If the service locator cannot resolve this service, the
                // ResolutionFailedException catch below records error U0001 with the requested
                // type name.
                messageboxService = (QUARATOR.View.Core.IMessageBoxService)ServiceLocator.Instance.Resolve<IMessageBoxService>();

                // Проверим - а есть ли чем кнопки гасить и форму закрывать? Ибо без ЭП никак.
                if (PayInService == null)
                {
                    // PayInService stays null when the provider has no service with this name. The
                    // exception is caught below, its errors move to ScriptState and the activity
                    // is terminated.
                    throw new QUARATOR.Common.RGeneralException("Не определена услуга оформления по провайдеру '" + providerSystemName + "' и услуге '" + serviceName + "'");
                }

                // Проверим - а можно ли создать операцию?
                if (ScriptState.OperationDocuments == null || ScriptState.OperationDocuments.Count == 0)
                {
                    // CreateRemmitance later takes the remittance type from the first operation
                    // document, so at least one must exist.
                    throw new QUARATOR.Common.RGeneralException("В операции не задан типовой операционный документ");
                }

                // Вытянем себе все списки
                var n = DestinationSelectorInputData;
                // The read of DestinationSelectorInputData just above forces its lazy build, which
                // also builds PointOfService and DestinationPopulationAggregate from the presets.
                // This notification then lets bindings re-read IsReadOnlyRegionAndCurrency.
                RaisePropertyChanged("IsReadOnlyRegionAndCurrency");
                // Watching the destination keeps CanCalculate current while the user edits it.
                // OnClose removes this handler from the same object.
                DestinationPopulationAggregate.PropertyChanged += new PropertyChangedEventHandler(DestinationPopulationAggregate_PropertyChanged);
            }
            catch (ResolutionFailedException exc)
            {
                // Both catch clauses copy the errors to ScriptState and terminate the activity, so
                // the caller sees the cause. The object is still constructed, and any field not
                // yet assigned keeps its default.
                ScriptState.AddError("U0001", exc.RequestedTypeName);
                Activity.Terminate();
                return;
            }
            catch (RGeneralException exc)
            {
                ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                Activity.Terminate();
                return;
            }
        }

        protected override void OnClose()
        {
            // A new delegate for the same method and instance compares equal to the one added in
            // the constructor, so this removes it. If the constructor failed before the
            // destination was built, this read builds a fresh one.
            DestinationPopulationAggregate.PropertyChanged -= new PropertyChangedEventHandler(DestinationPopulationAggregate_PropertyChanged);
            base.OnClose();
        }

        #region Поля
        private string providerSystemName;
        private string serviceName;
        private UniversalChooseRemmitanceDestinationActivity phaseActivity;
        /// <summary>
        /// Cached service. It stays null, and is looked up again on each read, while the provider
        /// has no service with serviceName.
        /// </summary>
        private RAnyService payInService;
        private RPointOfService pointOfService;
        private RProviderAnaliticalIndicationValue selectedCurrency;
        private RProviderAnaliticalIndicationValue payCurrency;
        private RSum amount;
        private RPointOfService destinationPointOfService;
        /// <summary>
        /// Null until something outside this class sets it. Validate treats null as false.
        /// </summary>
        private bool? hasDestinationPointOfService;
        private bool getHasDestinationPointOfService;
        private RPopulationAggregateStructure destinationPopulationAggregate;
        private RDestinationPointSelectorInputData destinationSelectorInputData;
        private RProviderAnaliticalIndicationValueCollection availableCurriencies;
        private decimal? presetCountryID;
        private decimal? presetCurrencyID;
        private string presetRegion;
        private string presetArea;
        private string presetCity;
        private string presetPopulationAggregate;
        private bool? presetUnAddressedFlag;
        private IMessageBoxService messageboxService;
        /// <summary>
        /// Options from the last fee calculation. Null when none were calculated or after
        /// CanCalculate discarded stale ones.
        /// </summary>
        private RDualCurrencyRemittanceCalculateFeeSummCollection calculatedSumm;
        /// <summary>
        /// The five lastCalculate fields hold the inputs of the last successful calculation.
        /// CanCalculate compares them with the current inputs, and they are reset together whenever
        /// results are discarded.
        /// </summary>
        private decimal? lastCalculateDestinationPointOfService = null;
        private decimal? lastCalculateAmount = null;
        private decimal? lastCalculateSendCurrency = null;
        private decimal? lastCalculatePayCurrency = null;
        private RPopulationAggregateStructure lastCalculateDestination = null;
        #endregion

        #region Св-ва
        /// <summary>
        /// Lazy, so after CanCalculate sets the field to null the next read gives an empty
        /// structure to compare against. doCalculateSumm fills it from the current destination
        /// through CloneFrom.
        /// </summary>
        private RPopulationAggregateStructure LastCalculateDestination
        {
            get
            {
                if (lastCalculateDestination == null)
                {
                    lastCalculateDestination = new RPopulationAggregateStructure();
                }
                return lastCalculateDestination;
            }
        }
        /// <summary>
        /// Ссылка на объект с информацией по входным параметрам формы выбора населенного пункта и точки обслуживания 
        /// </summary>
        public RDestinationPointSelectorInputData DestinationSelectorInputData
        {
            get
            {
                // Built once, on first read, which the constructor forces. The preset destination
                // passed in is the structure built from the activity presets.
                if (destinationSelectorInputData == null)
                {
                    destinationSelectorInputData = new RDestinationPointSelectorInputData(PayInService.ProviderSysName, PayInService, PointOfService, true);
                    destinationSelectorInputData.PresetDestinationPopulationAggregate = DestinationPopulationAggregate;
                    destinationSelectorInputData.PresetDefineIsReadOnlyRegionAndCurrency = true;
                    if (presetCurrencyID.HasValue)
                    {
                        // A preset currency ID of zero or below is ignored and PresetCurrency
                        // stays unset. This lookup uses the servicing currency collection, whereas
                        // SelectedCurrency looks the same ID up among the provider's currency
                        // values.
                        if (presetCurrencyID > 0 && presetCurrencyID.HasValue)
                        {
                            destinationSelectorInputData.PresetCurrency = RCurrencyCollection.CurrencyServicingCollection.Find(presetCurrencyID.Value);
                        }
                    }
                    // The nullable flag is passed on as it is, whereas
                    // DestinationPopulationAggregate turns null into false.
                    destinationSelectorInputData.PresetIsUnAddressed = presetUnAddressedFlag;
                }
                return destinationSelectorInputData;
            }
        }
        /// <summary>
        /// Ссылка на используемый для обслуживания сервис (или Оператор почтовой связи, к примеру)
        /// </summary>
        public RAnyService PayInService
        {
            get
            {
                // A failed lookup leaves the field null, so every later read repeats it. The
                // constructor throws in that case before other properties depend on the service.
                if (payInService == null)
                {
                    RAnyServiceCollection payInServiceCollection = new RAnyServiceCollection(providerSystemName);
                    payInService = payInServiceCollection.FindByServiceName(serviceName);
                }
                return payInService;
            }
        }
        /// <summary>
        /// Ссылка на точку обслуживания, на які вью-модель должна производить вывод Денег
        /// </summary>
        public RPointOfService PointOfService
        {
            get
            {
                if (pointOfService == null)
                {
                    // The point of service belongs to the current department for this service. It
                    // is the sending side passed to the selector, to Create and to
                    // doCalculateSumm.
                    pointOfService = RPointOfService.GetPointOfService(ScriptState.Department as IDepartment, PayInService);
                }
                return pointOfService;
            }
        }
        /// <summary>
        /// Признак того, что выплачиваемая сумма введена в валюте выплаты. Имеет значение толкьо для операции с разменным курсом
        /// Если  null или false - то значит выплачиваемая сумма введена в текущей валюте и список валют должен быль доступен
        /// </summary>
        public bool PaySummIsBase
        {
            get
            {
                // A single-currency remittance always counts as entered in the current currency.
                // In that case the SelectedCurrency setter drives Amount.Currency and the
                // PayCurrency setter does not.
                return IsDualCurrencyRemittance && this.DestinationSelectorInputData.DualCurrencyRemittance.PaySummIsBase;
            }
        }
        /// <summary>
        /// Ссылка на выбранную валюту, по которой происходит перевод
        /// </summary>
        public RProviderAnaliticalIndicationValue SelectedCurrency
        {
            get
            {
                // The preset is applied only when nothing is selected and the ID is positive. If
                // the ID is not among the provider's currency values, the getter returns null and
                // retries on the next read.
                if (selectedCurrency == null && presetCurrencyID.HasValue)
                {
                    if (presetCurrencyID > 0 && presetCurrencyID.HasValue)
                    {
                        selectedCurrency = AvailableCurriencies.FindByID(presetCurrencyID.Value);
                    }
                }
                return selectedCurrency;
            }
			set
			{
				selectedCurrency = value;

				// Amount.Currency follows the sending currency only when the amount is not entered
				// in the payout currency. For example, in a dual-currency remittance with
				// PaySummIsBase true, choosing a sending currency leaves Amount.Currency unchanged
				// and PayCurrency controls it.
				if (!PaySummIsBase)
				{
					if (SelectedRCurrency != null)
					{
						Amount.Currency = SelectedRCurrency;
					}
					else
					{
						Amount.Currency = RCurrency.Empty;
					}
				}

				RaisePropertyChanged("SelectedCurrency");
				RaisePropertyChanged("SelectedRCurrency");

				// A new currency can make earlier results stale. Reading CanCalculate discards
				// them in that case.
				RaisePropertyChanged(() => CanCalculate);
			}
        }
        /// <summary>
        /// Ссылка на тот же выбранный ProviderAnaliticalIndicationValue, но уже в качестве ссылки на класс ICurrency справочника валют сервера
        /// </summary>
        public ICurrency SelectedRCurrency
        {
            get
            {
                // Null when nothing is selected or the selected value has no RefValue.
                ICurrency result = null;

                if (SelectedCurrency != null
                    && SelectedCurrency.RefValue != null)
                {
                    result = RCurrencyCollection.CurrencyCollection.Find(SelectedCurrency.RefValue.Value);
                }

                return result;
            }
        }
        /// <summary>
        /// Населенный пункт назначения. На случай необходимости расчета курса - будет использоваться здесь
        /// </summary>
        public RPopulationAggregateStructure DestinationPopulationAggregate
        {
            get
            {
                if (destinationPopulationAggregate == null)
                {
                    destinationPopulationAggregate = new RPopulationAggregateStructure();
                    // A null unaddressed preset counts as addressed.
                    destinationPopulationAggregate.IsUnAddressed = presetUnAddressedFlag.HasValue ? presetUnAddressedFlag.Value : false;
                    if (presetCountryID.HasValue)
                    {
                        // With no positive preset country, no country is looked up and no names
                        // are set on the new structure.
                        if (presetCountryID > 0 && presetCountryID.HasValue)
                        {
                           
                            // The country is found by preset ID among the provider's "CNTR"
                            // indication values. The indication collections are loaded each time
                            // the structure is first built.
                            RProviderAnaliticalIndicationCollection countryAnaliticalInidikationCollection = new RProviderAnaliticalIndicationCollection();
                            countryAnaliticalInidikationCollection.SystemName = PayInService.ProviderSysName;
                            countryAnaliticalInidikationCollection.Load();

                            RProviderAnaliticalIndicationValueCollection countryCollection = new RProviderAnaliticalIndicationValueCollection();
                            countryCollection.ProviderAnaliticalIndication = countryAnaliticalInidikationCollection.Find("CNTR");
                            countryCollection.Load();
                            
                            destinationPopulationAggregate.Country = countryCollection.FindByID(presetCountryID.Value);
                            // Region, Area, City and Point are used here without null checks, so a
                            // new structure must already provide them. Their names are copied as
                            // text from the presets.
                            destinationPopulationAggregate.Region.Name = presetRegion;
                            destinationPopulationAggregate.Area.Name = presetArea;
                            destinationPopulationAggregate.City.Name = presetCity;
                            destinationPopulationAggregate.Point.Name = presetPopulationAggregate;
                        }
                    }
                }
                return destinationPopulationAggregate;
            }
            set
            {
                // Only the change notification is raised. The handler attached in the constructor
                // stays on the object that was current then, and the selector input data keeps its
                // preset.
                destinationPopulationAggregate = value;
                RaisePropertyChanged("DestinationPopulationAggregate");
            }
        }
        /// <summary>
        /// Ссылка на выводимую сумму Денег
        /// </summary>
        public RSum Amount
        {
            get
            {
                // Never returns null, so Validate, AmountUnit and CreateRemmitance can dereference
                // it.
                if (amount == null)
                {
                    amount = new RSum();
                }
                return amount;
            }
            set
            {
                // Replacing the sum also raises AmountUnit and CanCalculate, since both read from
                // it.
                amount = value;
                RaisePropertyChanged("Amount");
                RaisePropertyChanged(() => AmountUnit);
                RaisePropertyChanged(() => CanCalculate);
            }
        }
        /// <summary>
        /// Ссылка на выбранную сумму Денег
        /// </summary>
        public decimal? AmountUnit
        {
            get
            {
                return Amount.Amount;
            }
            set
            {
                // Writing through AmountUnit changes the existing sum in place, so its currency is
                // kept. The three notifications refresh the sum, the number and the Calculate
                // state.
                Amount.Amount = value;
                RaisePropertyChanged(() => AmountUnit);
                RaisePropertyChanged(() => Amount);
                RaisePropertyChanged(() => CanCalculate);
            }
        }
        /// <summary>
        /// Ссылка на точку обслуживания, в которой хочет заплатить клиент. Юзается только в случаях выбора Точки выплаты или
        /// Неадресных выплат. В остальных случаях выбрана эн-я точка обслуживания, в которую явно зовется форма выбора получения Денег.
        /// </summary>
        public RPointOfService DestinationPointOfService
        {
            get
            {
                return destinationPointOfService;
            }
            set
            {
                // The payout point is an input of the last calculation, so CanCalculate is raised.
                // Reading it drops results made for another point.
                destinationPointOfService = value;
                RaisePropertyChanged("DestinationPointOfService");
                RaisePropertyChanged(() => CanCalculate);
            }
        }
        /// <summary>
        /// Свойство, показывающее - есть ли хоть одна точка назначения для выбранного населенного пункта
        /// </summary>
        public bool? HasDestinationPointOfService
        {
            get
            {
                return hasDestinationPointOfService;
            }
            set
            {
                // Validate only reads this value, right after raising
                // GetHasDestinationPointOfService.
                hasDestinationPointOfService = value;
                RaisePropertyChanged("HasDestinationPointOfService");
            }
        }
        /// <summary>
        /// Свойство для расчета значения HasDestinationPointOfService
        /// </summary>
        public bool GetHasDestinationPointOfService
        {
            get
            {
                return getHasDestinationPointOfService;
            }
            set
            {
                // Validate sets this to true and immediately reads HasDestinationPointOfService.
                // An answer therefore counts only if something reacting to this notification sets
                // that property synchronously; otherwise the earlier value is used, with null read
                // as false.
                getHasDestinationPointOfService = value;
                RaisePropertyChanged("GetHasDestinationPointOfService");
            }
        }
        /// <summary>
        /// Ссылка на коллекцию доступных валют при формировании заявки
        /// </summary>
        private RProviderAnaliticalIndicationValueCollection AvailableCurriencies
        {
            get
            {
                // Loaded once from the provider's "CURC" indication values. SelectedCurrency
                // searches it for the preset ID.
                if (availableCurriencies == null)
                {
                    availableCurriencies = new RProviderAnaliticalIndicationValueCollection();

                    RProviderAnaliticalIndicationCollection indCollection = new RProviderAnaliticalIndicationCollection();
                    indCollection.SystemName = PayInService.ProviderSysName;
                    indCollection.Load();
                    availableCurriencies.ProviderAnaliticalIndication = indCollection.Find("CURC");
                    availableCurriencies.Load();
                }
                return availableCurriencies;
            }
        }
        /// <summary>
        /// Является ли текущий выводимый платеж Разменным
        /// </summary>
        public bool IsDualCurrencyRemittance
        {
            get
            {
                // A remittance counts as dual-currency when the selector input data has
                // DualCurrencyRemittance set. IsNeedCalculateSumm and IsSingleCountryTopology test
                // CalculateFeeSumm and SingleCountryPointTopology the same way.
                return DestinationSelectorInputData != null && DestinationSelectorInputData.DualCurrencyRemittance != null;
            }
        }
        /// <summary>
        /// Ссылка на выбранную валюту выплаты
        /// </summary>
        public RProviderAnaliticalIndicationValue PayCurrency 
        {
            get
            {
                return payCurrency;
            }
            set
            {
                payCurrency = value;

                // When the amount is entered in the payout currency, the amount's currency follows
                // the payout currency, or becomes empty when no payout currency is set.
                if (PaySummIsBase)
                {
                    if (PayRCurrency != null)
                    {
                        Amount.Currency = PayRCurrency;
                    }
                    else
                    {
                        Amount.Currency = RCurrency.Empty;
                    }
                }

                // Both forms of the payout currency are raised, and CanCalculate too, because a
                // changed payout currency invalidates earlier results.
                RaisePropertyChanged(() => PayCurrency);
                RaisePropertyChanged(() => PayRCurrency);

                RaisePropertyChanged(() => CanCalculate);
            }
        }
        /// <summary>
        /// Ссылка на тот же выбранный ProviderAnaliticalIndicationValue, но уже в качестве ссылки на класс ICurrency справочника валют сервера
        /// </summary>
        public ICurrency PayRCurrency
        {
            get
            {
                // Null when no payout currency is chosen or it has no RefValue.
                ICurrency result = null;

                if (PayCurrency != null
                    && PayCurrency.RefValue != null)
                {
                    result = RCurrencyCollection.CurrencyCollection.Find(PayCurrency.RefValue.Value);
                }

                return result;
            }
        }
        /// <summary>
        /// Является ли текущий выводимый платеж требующим расчета списываемой в валюте отправителя суммы, в валюте выплаты
        /// </summary>
        public bool IsNeedCalculateSumm
        {
            get
            {
                // CreateRemmitance combines this with IsDualCurrencyRemittance, while
                // OnCanOkCommand tests it alone.
                return DestinationSelectorInputData != null && DestinationSelectorInputData.CalculateFeeSumm != null;
            }
        }
        /// <summary>
        /// Является ли текущий выводимый платеж Платежом в адрес выплатной СЦТ
        /// </summary>
        public bool IsSingleCountryTopology
        {
            get
            {
                return DestinationSelectorInputData != null && DestinationSelectorInputData.SingleCountryPointTopology != null;
            }
        }
        /// <summary>
        /// Ссылка на расчитанные суммы для перевода. Коллекция, посвольку возможно 
        /// </summary>
        public RDualCurrencyRemittanceCalculateFeeSummCollection CalculatedSumm
        {
            get
            {
                return calculatedSumm;
            }
            set
            {
                calculatedSumm = value;
                RaisePropertyChanged(() => CalculatedSumm);
            }
        }
        private RDualCurrencyRemittanceCalculateFeeSumm selectedCalculatedSumm;
        /// <summary>
        /// Ссылка на выбранные расчитанные суммы для перевода.
        /// </summary>
        public RDualCurrencyRemittanceCalculateFeeSumm SelectedCalculatedSumm
        {
            get
            {
                return selectedCalculatedSumm;
            }
            set
            {
                selectedCalculatedSumm = value;
                RaisePropertyChanged(() => SelectedCalculatedSumm);
            }
        }
        /// <summary>
        /// Признак доступности кнопки "Calculate" на панели при оформлении заявок адрес недоступен, адрес не выбран или точка не указана
        /// </summary>
        public bool CanCalculate
        {
            get
            {
                // Это только на случай адресных переводов
                var result = false;

                // Reading this property has side effects. When the inputs no longer match the last
                // calculation, it drops CalculatedSumm, SelectedCalculatedSumm and the
                // lastCalculate fields. The result is true only when a calculation is possible and
                // the inputs differ from the last calculated ones.
                if (IsDualCurrencyRemittance
                    && this.DestinationSelectorInputData.CalculateFeeSumm != null)
                {
                    // Основное условие - это наличие страны, выбранной точки выплаты и выбранной валюты
                    result = this.DestinationSelectorInputData.CalculateFeeSumm.CanCalculate(DestinationPopulationAggregate, DestinationPointOfService)
                        && PayCurrency != null
                        && SelectedRCurrency != null;

                    // Определим - не по тому же ли критерию все делается? Ибо смысл повторно гонять сервис, если в классе есть ВСЕ, что покажет сервис, если дернуть два раза
                    var lastCalculateNoReturn = false;
                    if (result)
                    {
                        // Кол-во аргументов + их персистентность
                        lastCalculateNoReturn = lastCalculateDestinationPointOfService == (DestinationPointOfService != null ? (decimal?)DestinationPointOfService.ID : null)
                        && lastCalculateAmount == Amount.Amount
                        && lastCalculateSendCurrency == SelectedRCurrency.ID
                        && lastCalculatePayCurrency == PayRCurrency.ID
                        && !this.DestinationSelectorInputData.CalculateFeeSumm.NeedCalculate(LastCalculateDestination, DestinationPopulationAggregate);
                    }

                    // И наконец - подготовим себе результат
                    if (!result || !lastCalculateNoReturn)
                    {
                        // Results are cleared only when some exist, so a read with nothing shown
                        // changes no state. The reset leaves the lastCalculate fields describing
                        // no calculation.
                        if(CalculatedSumm != null)// Если есть непонятные данные - то повчерпаем
                        {
                            SelectedCalculatedSumm = null;
                            CalculatedSumm = null;

                            lastCalculateDestinationPointOfService = null;
                            lastCalculateAmount = null;
                            lastCalculateSendCurrency = null;
                            lastCalculatePayCurrency = null;
                            lastCalculateDestination = null;
                        }
                    }

                    // Matching inputs turn Calculate off, which keeps the shown results. Together
                    // with OnCanOkCommand, OK then needs unchanged inputs and a chosen option. For
                    // example, after a calculation returns two options the user must pick one;
                    // editing the amount then clears both and turns Calculate back on.
                    if (lastCalculateNoReturn)// Если нет обязательств пересчитать - то опять таки, нечего кнопку трогать
                    {
                        result = false;
                    }
                }

                return result;
            }
        }
        #endregion

        #region PrivateEventHandlers
        private void DestinationPopulationAggregate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only dual-currency remittances use CanCalculate. Raising it makes the view read it,
            // which drops results that no longer match the destination.
            if (IsDualCurrencyRemittance)
            {
                RaisePropertyChanged(() => CanCalculate);
            }
        }

        private void Validate()
        {
            // All failures are collected and then thrown together as one RGeneralException, which
            // OnOkCommand shows. Nothing is created when Validate throws.
            RErrorCollection errorCollection = new RErrorCollection();
            if (Amount != null)
            {
                // A sum that is not entered, zero or negative is rejected.
                if (Amount.Amount == null || Amount.Amount <= 0)
                {
                    errorCollection.Add(new RGeneralException("Не задана сумма перевода"));
                }
            }
            // Single-country topology payments skip the destination checks.
            if (!IsSingleCountryTopology)
            {
                // Неадресный режим же, помимо того
                if (DestinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed)
                {
                    // Для неадресных, выполним дополнительную проверку на наличие точек назначения для выбранного населенного пункта
                    GetHasDestinationPointOfService = true;
                    if (!HasDestinationPointOfService.GetValueOrDefault(false))
                    {
                        errorCollection.Add(new RGeneralException("В выбранном регионе нет доступных точек выплаты"));
                    }
                }
                else
                {
                    // The other working modes need a payout point, unless the destination is
                    // unaddressed and the selector data says no region point is needed.
                    if (DestinationPointOfService == null)
                    {
                        // Для Неадреса указывают поля по населенному пункту
                        if (DestinationPopulationAggregate.IsUnAddressed && DestinationSelectorInputData.UnAddressedNoNeedRegionPoint)
                        {
                           // Для неадресного точка выплаты не требуется
                        }
                        else
                        {
                           errorCollection.Add(new RGeneralException("Не задана точка выплаты"));
                        }
                    }
                }
            }
            if (!errorCollection.IsEmpty)
            {
                throw new RGeneralException(errorCollection);
            }
        }
        
        private void CreateRemmitance()
        {
            // The remittance class is chosen by the service's OBTP type ID through the business
            // object factory. An object that is not an RBaseOnlineRemittance gives null and stops
            // the creation.
            RBaseOnlineRemittance remittance = RBusinessObjectFactory.Current.CreateObject(PayInService.OBTP.Value) as RBaseOnlineRemittance;
            if (remittance == null)
            {
                throw new RGeneralException("Ошибка создания экземпляра класса с ИД типа=" + PayInService.OBTP);
            }

            RSum paySumm = null;
            RSum feeSumm = null;

            // For calculated dual-currency remittances, the pay and fee sums come from the option
            // the user chose; OnCanOkCommand requires that option when IsNeedCalculateSumm holds.
            // Otherwise the entered Amount is the pay sum and the fee is a new empty sum.
            if (IsDualCurrencyRemittance && IsNeedCalculateSumm)
            {
                paySumm = SelectedCalculatedSumm.PaySumm as RSum;
                feeSumm = SelectedCalculatedSumm.FeeSumm as RSum;
            }
            else
            {
                paySumm = Amount;
                feeSumm = new RSum();
            }

            // In both branches the entered amount's currency is set to the sending currency before
            // creation.
            Amount.Currency = SelectedRCurrency;

            // The destination country is resolved from the country value's RefValue as an
            // RCountry, so a country with a reference must be chosen. Missing region, area, city
            // or point parts are passed as empty strings.
            remittance.Create(ScriptState.BankOperation as RBankOperation,
                PointOfService,
                paySumm,
                feeSumm,
                ScriptState.User as RUser,
                ScriptState.Department,
                RBusinessObjectFactory.Current.GetObject(DestinationPopulationAggregate.Country.RefValue.Value, typeof(RCountry)) as RCountry,
                DestinationPopulationAggregate.Region != null ? DestinationPopulationAggregate.Region.Name : string.Empty,
                DestinationPopulationAggregate.Area != null ? DestinationPopulationAggregate.Area.Name : string.Empty,
                DestinationPopulationAggregate.City != null ? DestinationPopulationAggregate.City.Name : string.Empty,
                DestinationPopulationAggregate.Point != null ? DestinationPopulationAggregate.Point.Name : string.Empty,
                DestinationPointOfService);

            var extendRemittance = remittance as IExtendParametersRemittance;

            // Для работы с помощью макросов передаем маркер, что можно попытаться заполнить параметры платежа через макросы
            if (!phaseActivity.TemplateID.IsNull && extendRemittance != null)
            {
                decimal templateID = phaseActivity.TemplateID.Value.Value;

                extendRemittance.ExtendParameters = new RBaseProviderLegalPayment(true);

                // The template valid at the current time is taken from the collection for this ID.
                // When none is valid, creation stops before anything is saved, and the ID is shown
                // as a whole number.
                var paymentTemplateCollection = new RTypicalLegalPaymentTemplateCollection(templateID);
                paymentTemplateCollection.Load();
                var paymentTemplate = paymentTemplateCollection.GetTemplateForDate(DateTime.Now);
                if (paymentTemplate != null)
                {
                    extendRemittance.ExtendParameters.Template = paymentTemplate;
                }
                else
                {
                    throw new RGeneralException("Не найден шаблон параметров платежа с ИД=" + Convert.ToInt64(templateID));
                }
					
            }

            // The dual-currency flag, the client sum and the delivery service code are set only
            // for calculated remittances, and all of them rely on SelectedCalculatedSumm.
            if (IsDualCurrencyRemittance
                    && IsNeedCalculateSumm)
            {
                // Для Разменных переводов - еще и сумма сразу прицепом указывается
                remittance.IsDualCurrencyRemittance = true;
				// The client sum is the option's send sum plus the fee, added in minimal units;
				// for example a send sum of 10000 and a fee of 150 gives 10150. The sum is
				// built in a new object, so the chosen option keeps its send sum.
				var sendSumn = new RSum();
				sendSumn.Currency = (SelectedCalculatedSumm.SendSumm as RSum).Currency;
				sendSumn.AmountInMinimalUnit = (SelectedCalculatedSumm.SendSumm as RSum).AmountInMinimalUnit + feeSumm.AmountInMinimalUnit;
				remittance.ClientSum = sendSumn;

				if (extendRemittance != null &&
					extendRemittance.ExtendParameters != null)
				{
					string parameterCode = "@DeliveryServiceCode";
					// The chosen option's service code is written into the template's
					// @DeliveryServiceCode parameter. If SetParameterValue returns false, creation
					// stops. The step is skipped when the remittance has no extended parameters.
					if (!extendRemittance.ExtendParameters.SetParameterValue(parameterCode, SelectedCalculatedSumm.ServiceCode))
					{
						throw new RGeneralException("В шаблоне параметров платежа с ИД=" + extendRemittance.ExtendParameters.Template.ID + " не найден параметр с кодом=" + parameterCode);
					}
				}
            }

            // The constructor already required a document. If none exists now, Type is left as it
            // is.
            if (ScriptState.OperationDocuments != null
                && ScriptState.OperationDocuments.Count > 0)
            {

                // Тип типового документа проставляем в платеже перед записью
                remittance.Type = ScriptState.OperationDocuments[0].TypicalOperationDocument;
            }

            remittance.NeedUserValidate = false;

            // The pooled provider is disposed by the using block. The lock serializes its use with
            // other code that locks the same provider, such as doCalculateSumm on the worker
            // thread.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (saveProvider)
                {
                    try
                    {
                        saveProvider.BeginTransaction(ScriptState);
                        remittance.Save(saveProvider);
                        saveProvider.Commit();
                    }
                    catch (Exception exc)
                    {
                        // Any failure during save is rolled back if the transaction is still
                        // active. It is then rethrown as an RGeneralException carrying the
                        // original error, which OnOkCommand shows while the form stays open.
                        RErrorCollection errorCollection = new RErrorCollection(exc);
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        throw new RGeneralException(errorCollection);
                    }
                }
            }
        }

        #endregion

        #region Переопределенные св-ва
        /// <summary>
        /// Доступно ли действие Ok
        /// </summary>
        protected override bool OnCanOkCommand()
        {
			// Reading CanCalculate here can also drop stale results, so the calculated case needs
			// results that match the current inputs plus a chosen option. In all other cases, OK
			// needs only a sending currency.
			bool result = false;
			if (IsNeedCalculateSumm)
            {
				// Для разменных переводов- еще суммы должна быть для отправки
				result = !CanCalculate && SelectedCalculatedSumm != null;
			}
            else
            {
                result = SelectedCurrency != null;
			}
            return result;
        }

        /// <summary>
        /// Действие, при нажатии кнопки Ok.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool success = false;
            try
            {
                // Validate runs first, so no remittance is built from missing input. Only
                // RGeneralException is caught and shown, leaving the form open, and
                // base.OnOkCommand runs only after the remittance is saved.
                Validate();
                CreateRemmitance();
                success = true;
            }
            catch (RGeneralException exc)
            {
                ShowErrors(exc.ErrorCollection);
            }

            if (success)
            {
                base.OnOkCommand();
            }
        }

        protected override void OnCloseCommand()
        {
            // Cancel is reported as error USER_CANCEL with empty text, so whoever runs the
            // activity can tell it apart from success.
            ScriptState.AddError("USER_CANCEL", "");// Надо сообщить, что нажали на отмену
            base.OnCloseCommand();
        }

        protected override bool OnCanCloseCommand()
        {
            // Closing is blocked while a calculation runs, because the worker is still writing
            // results.
            return !doCalculateSummFlag && base.OnCanCloseCommand();
        }
        #endregion

        #region Команды
        private System.ComponentModel.BackgroundWorker calculateWorker;
        private bool doCalculateSummFlag;
        private void CalculateSumm()
        {
            // The worker is created once and reused, without cancellation. It starts only when not
            // busy, so clicks during a running calculation are ignored.
            if (calculateWorker == null)
            {
                calculateWorker = new System.ComponentModel.BackgroundWorker();
                calculateWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(calculateWorker_DoWork);
                calculateWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(calculateWorker_RunWorkerCompleted);
                calculateWorker.WorkerSupportsCancellation = false;
            }

            if (!calculateWorker.IsBusy)
            {
                calculateWorker.RunWorkerAsync();
            }
        }

        private void calculateWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // This runs after doCalculateSumm returns. With a synchronization context such as the
            // WPF dispatcher, it runs on the thread that started the worker. Clearing the flag
            // lets the form close again, and the two notifications refresh the results.
            doCalculateSummFlag = false;
            IsLongAction = false;

            RaisePropertyChanged(() => CalculatedSumm);
            RaisePropertyChanged(() => SelectedCalculatedSumm);
        }

        private void calculateWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // DoWork runs on a thread-pool thread, so these flags and every property change inside
            // doCalculateSumm are made off the UI thread.
            doCalculateSummFlag = true;
            IsLongAction = true;
            LongActionText = "Запрос на расчет сумм...";
            doCalculateSumm();
        }

        private void doCalculateSumm()
        {
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (saveProvider)
                {
                    try
                    {
                        // The selection is cleared first, so OK stays off while the calculation
                        // runs.
                        SelectedCalculatedSumm = null;
                        saveProvider.BeginTransaction(ScriptState);

                        // И пора таки уже считать
                        ICountry destinationPointCountry = null;
                        // The country sent is the one in the local point of service's provider
                        // address, or the resident country when the point has no address.
                        if (PointOfService.ProviderAddress != null)
                        {
                            destinationPointCountry = PointOfService.ProviderAddress.Country;
                        }
                        else
                        {
                            destinationPointCountry = RCountry.ResidentCountry;
                        }

                        ICurrency calculateSummCurrency = null;

                        // А определим - мы тут Валюту Выплаты задаем или Валюту отправки передаем по необходимости
                        if (PaySummIsBase)
                        {
                            // The currency passed is the opposite side from the one Amount is
                            // entered in. For example, with PaySummIsBase false the amount is in
                            // the sending currency, so PayRCurrency is passed; with it true,
                            // SelectedRCurrency is passed.
                            calculateSummCurrency = SelectedRCurrency;
                        }
                        else
                        {
                            calculateSummCurrency = PayRCurrency;
                        }

                        // GetSumm runs inside the transaction started above, with the entered
                        // Amount and the destination chosen on the form.
                        RDualCurrencyRemittanceCalculateFeeSummCollection calculateSumm = DestinationSelectorInputData.CalculateFeeSumm.GetSumm(saveProvider,
                                ScriptState.User,
                                destinationPointCountry,
                                PointOfService,
                                DestinationPopulationAggregate,
                                DestinationPointOfService,
                                Amount,
                                calculateSummCurrency);

                        // Ибо как только дергают на любой расчет суммы - ВСЕГДА выдают все сервисы, без фильтра
                        if (DestinationSelectorInputData.AddressedWorkingMode == RDestinationPointSelectorInputData.AddressedWorkingModeTypes.AddressedAndUnAddressed)
                        {
                            // In the mixed mode, results are filtered by destination kind. An
                            // unaddressed destination keeps options whose IsAddressed is null or
                            // false, an addressed one keeps null or true, so options marked null
                            // stay in both.
                            if (DestinationPopulationAggregate.IsUnAddressed)
                            {
                                CalculatedSumm = new RDualCurrencyRemittanceCalculateFeeSummCollection(from p in calculateSumm where p.IsAddressed == null || p.IsAddressed.Value == false select p);
                            }
                            else
                            {
                                CalculatedSumm = new RDualCurrencyRemittanceCalculateFeeSummCollection(from p in calculateSumm where p.IsAddressed == null || p.IsAddressed.Value == true select p);
                            }
                        }
                        else
                        {
                            CalculatedSumm = calculateSumm;
                        }

                        // The cache is recorded only after the commit succeeds. On any failure,
                        // the lastCalculate fields keep their earlier values.
                        saveProvider.Commit();
                        lastCalculateDestinationPointOfService = DestinationPointOfService == null ? (decimal?)null : DestinationPointOfService.ID;
                        lastCalculateAmount = Amount.Amount;
                        lastCalculateSendCurrency = SelectedRCurrency.ID;
                        lastCalculatePayCurrency = PayRCurrency.ID;
                        LastCalculateDestination.CloneFrom(DestinationPopulationAggregate);

                        // А в случае, если нам оно вернуло один сервиса - то его и выберем!
                        if (CalculatedSumm != null && CalculatedSumm.Count == 1)
                        {
                            // A single option is selected automatically, so OK can turn on without
                            // a choice.
                            SelectedCalculatedSumm = CalculatedSumm[0];
                        }

                        // With the cache now matching the inputs, CanCalculate reads false and the
                        // fresh results stay.
                        RaisePropertyChanged(() => CanCalculate);
                    }
                    catch (RGeneralException exc)
                    {
                        // In both catch clauses the transaction is rolled back if still active and
                        // the errors are shown; other exceptions are first wrapped in an error
                        // collection. The completion handler still runs afterwards.
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        ShowErrors(exc);
                    }
                    catch (Exception exc)
                    {
                        RErrorCollection errorCollection = new RErrorCollection(exc);
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }

                        ShowErrors(errorCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Запуск расчета сумм перевода в фоне
        /// </summary>
        public ICommand CalculateCommand
        {
            get
            {
                // A new command is created on each read. Running it only starts the background
                // calculation.
                return new RDelegateCommand(() =>
                {
                    CalculateSumm();
                });
            }
        }
        #endregion
    }
}
