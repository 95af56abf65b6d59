using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ExternalSystem;

using QUARATOR.Collection;
using QUARATOR.Business.Address;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// View точки обслуживания
    /// </summary>
    public partial class ServicePointView : RObservableContentControl
    {

        #region Свойства

        /// <summary>
        /// Точка обслуживания
        /// </summary>
        public static readonly DependencyProperty PointOfServiceProperty = DependencyProperty.Register("PointOfService", typeof(RPointOfService), typeof(ServicePointView), new PropertyMetadata(PointOfServiceUpdated));


        /// <summary>
        /// Идентификатор провайдерской системы
        /// </summary>
        public static readonly DependencyProperty ProviderSystemNameProperty = DependencyProperty.Register("ProviderSystemName", typeof(string), typeof(ServicePointView));

        /// <summary>
        /// Флаг видимости описания адреса топологии
        /// </summary>
        public static readonly DependencyProperty AddressVisibilityProperty = DependencyProperty.Register("AddressVisibility", typeof(bool), typeof(ServicePointView), new PropertyMetadata(AddressVisibilityUpdated));

        /// <summary>
        /// Структура Адреса
        /// </summary>
        public static readonly DependencyProperty AddressStructureProperty = DependencyProperty.Register("AddressStructure", typeof(RDestinationPointSelectorInputData.AddressStructureTypes), typeof(ServicePointView), new PropertyMetadata(AddressVisibilityUpdated));

        /// <summary>
        /// Флаг видимости дополнительной информации об узле
        /// </summary>
        public static readonly DependencyProperty PointFeatureVisibilityProperty = DependencyProperty.Register("PointFeatureVisibility", typeof(bool), typeof(ServicePointView), new PropertyMetadata(PointFeatureVisibilityUpdated));


        /// <summary>
        /// Точка обслуживания
        /// </summary>
        public RPointOfService PointOfService
        {
            get { return (RPointOfService)GetValue(PointOfServiceProperty); }
            set { SetValue(PointOfServiceProperty, value); }
        }

        /// <summary>
        /// Идентификатор провайдерской системы
        /// </summary>
        public string ProviderSystemName
        {
            get { return (string)GetValue(ProviderSystemNameProperty); }
            set { SetValue(ProviderSystemNameProperty, value); }
        }

        /// <summary>
        /// Страны мира
        /// </summary>
        public ICountryCollection Countries
        {
            get { return RCountryCollection.CountryCollection; }
        }


        /// <summary>
        /// Флаг видимости описания адреса топологии
        /// </summary>
        public bool AddressVisibility
        {
            get { return (bool)GetValue(AddressVisibilityProperty); }
            set { SetValue(AddressVisibilityProperty, value); }
        }



        /// <summary>
        /// Структура отображения адреса
        /// </summary>
        public RDestinationPointSelectorInputData.AddressStructureTypes AddressStructure
        {
            get { return (RDestinationPointSelectorInputData.AddressStructureTypes)GetValue(AddressStructureProperty); }
            set { SetValue(AddressStructureProperty, value); }
        }

        /// <summary>
        /// Флаг видимости дополнительной информации об узле
        /// </summary>
        public bool PointFeatureVisibility
        {
            get { return (bool)GetValue(PointFeatureVisibilityProperty); }
            set { SetValue(PointFeatureVisibilityProperty, value); }
        }

        /// <summary>
        /// Флаг видимости описания адреса топологии
        /// </summary>
        public bool AddressStructureVisibility
        {
            get
            {
                // The address block is shown only for the full address structure, and only while
                // AddressVisibility is on.
                return AddressVisibility && AddressStructure == RDestinationPointSelectorInputData.AddressStructureTypes.FullAddress;
            }
        }

        #endregion

        #region Перехват Dependency-свойств

        /// <summary>
        /// Обработка изменений флага видимости описания адреса топологии
        /// </summary>
        private static void AddressVisibilityUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ServicePointView v = d as ServicePointView;
            if (v != null)
            {
                // AddressStructureVisibility depends on both AddressVisibility and
                // AddressStructure, so both properties use this callback to refresh it.
                v.RaisePropertyChanged("AddressStructureVisibility");
            }
        }



        /// <summary>
        /// Обработка изменения значения узла топологии
        /// </summary>
        private static void PointOfServiceUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
         ServicePointView v = d as ServicePointView;
         if (v != null)
         {
             // Resetting to null rather than empty forces the getters to rebuild the text for the
             // new point; the setters also raise change notifications so the bound text refreshes.
             v.PointSendFeature = null;
             v.PointPayFeature = null;
         }
        }


        /// <summary>
        /// Обработка изменения флага видимости доп. информации
        /// </summary>
        private static void PointFeatureVisibilityUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ServicePointView v = d as ServicePointView;
            if (v != null)
            {
                // The cached values are reset to null so the getters look the attributes up again;
                // the setters raise the change notifications.
                v.PointSendFeature = null;
                v.PointPayFeature = null;
            }
        }
        #endregion
        #region Private-свойства

        /// <summary>
        /// Активность для открытия карточки точки отправки
        /// </summary>
        private IOperationEngineActivity pointOfServiceShowActivity;

        /// <summary>
        /// Активность для открытия карточки точки отправки
        /// </summary>
        private IOperationEngineActivity PointOfServiceShowActivity
        {
            get { return this.pointOfServiceShowActivity; }
            set { this.pointOfServiceShowActivity = value; }
        }

        /// <summary>
        /// Типовая операция для открытия карточки точки отправки
        /// </summary>
        private ITypicalOperation pointOfServiceShowTypicalOperation;

        /// <summary>
        /// Типовая операция для открытия карточки точки отправки
        /// </summary>
        private ITypicalOperation PointOfServiceShowTypicalOperation
        {
            get { return this.pointOfServiceShowTypicalOperation; }
            set { this.pointOfServiceShowTypicalOperation = value; }
        }


        #endregion

        #region Свойства представления


        /// <summary>
        /// Признак того, показ подробной информации о способе передачи средств в пункте отправки открыт
        /// </summary>
        private bool isOpenShowFeature;

        /// <summary>
        /// Свойство, указывающее признак того,
        /// открыт ли в текущий момент показ подробной информации о способе передачи средств в пункте отправки
        /// </summary>
        public bool IsOpenShowFeature
        {
            get
            {
                return this.isOpenShowFeature;
            }
            set
            {
                this.isOpenShowFeature = value;

                this.RaisePropertyChanged("IsOpenShowFeature");

            }
        }

        /// <summary>
        /// Способ передачи средств в пункте отправки
        /// </summary>
        private string pointSendFeature;

        /// <summary>
        /// Свойство, указывающее способ передачи средств в пункте отправки
        /// </summary>
        public string PointSendFeature
        {
            get
            {
                if (this.pointSendFeature == null)
                {
                    this.pointSendFeature = string.Empty;

                    // When PointFeatureVisibility is false no lookup is done and the cached value
                    // stays empty, so CanShowPointSendFeature returns false. Changing the flag or
                    // PointOfService later resets the cached value to null, so it is looked up again.
                    if (PointFeatureVisibility)
                    {
                        var point = GetPointOfServiceFullInfo();

                        if (point != null)
                        {
                            // The feature text is computed at most once per point: the null check
                            // above caches the result, and an empty string is cached when the flag
                            // is off, the point is missing or the attribute has no text. Changing
                            // PointOfService resets the cache to null, so the next read looks the
                            // attribute up again.
                            var fInfo = point.GetHierarhyAddInfo("TOPOLOGY_POINT_SEND_FEATURE", this.IsHierarhyPointFeature(point));
                            if (fInfo != null && fInfo.BinValue != null && fInfo.BinValue.IsTxt)
                            {
                                var encoding = System.Text.Encoding.Default;

                                // The bytes are decoded with the machine's default ANSI code page,
                                // so the stored text must use that same code page to read back
                                // correctly.
                                this.pointSendFeature = encoding.GetString(fInfo.BinValue.ByteArray);
                            }
                        }
                    }

                }

                return this.pointSendFeature;
            }
            set
            {
                this.pointSendFeature = value;

                this.RaisePropertyChanged("PointSendFeature");
            }
        }


        /// <summary>
        /// Способ передачи средств в пункте выплаты
        /// </summary>
        private string pointPayFeature;

        /// <summary>
        /// Свойство, указывающее способ передачи средств в пункте выплаты
        /// </summary>
        public string PointPayFeature
        {
            get
            {
                if (this.pointPayFeature == null)
                {
                    this.pointPayFeature = string.Empty;

                    if (PointFeatureVisibility)
                    {
                        var point = GetPointOfServiceFullInfo();
                        
                        if (point != null)
                        {
                            // Same lookup as PointSendFeature, with the pay attribute; the result
                            // is cached in the same way, and an empty value disables the "Выплата"
                            // command.
                            var fInfo = point.GetHierarhyAddInfo("TOPOLOGY_POINT_PAY_FEATURE", this.IsHierarhyPointFeature(point));
                            if (fInfo != null && fInfo.BinValue != null && fInfo.BinValue.IsTxt)
                            {
                                var encoding = System.Text.Encoding.Default;

                                this.pointPayFeature = encoding.GetString(fInfo.BinValue.ByteArray);
                            }
                        }
                    }
                }

                return this.pointPayFeature;
            }
            set
            {
                this.pointPayFeature = value;

                this.RaisePropertyChanged("PointPayFeature");
            }
        }

        /// <summary>
        /// Признак того, что показывается подробная информация о способе передачи средств в пункте выплаты 
        /// </summary>
        private bool isPointPayFeature;

        /// <summary>
        /// Свойство, указывающее признак того, что показывается подробная информация о способе передачи средств в пункте выплаты 
        /// </summary>
        public bool IsPointPayFeature
        {
            get
            {

                return this.isPointPayFeature;
            }
            set
            {
                this.isPointPayFeature = value;

                this.RaisePropertyChanged("IsPointPayFeature");
            }
        }

        #endregion

        #region команды

        /// <summary>
        /// Показать точку обслуживания
        /// </summary>
        public ICommand ShowPointOfServiceCommand
        {
            get
            {
                // A new command object is created on each read of the property; the binding reads
                // it once, so this does not matter for the view.
                return new RDelegateCommand(() =>
                                                          {
                                                              this.ShowPointOfService();
                                                          },
                                                      () =>
                                                          {
                                                              return this.CanShowPointOfService();
                                                          }
                                                      );
            }
        }



        /// <summary>
        /// Скрыть блок информации о способе передачи средств в пункте
        /// </summary>
        public ICommand CloseFeaturePointCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                                                          {
                                                              this.CloseFeaturePoint();
                                                          }
                                                      );
            }
        }


        /// <summary>
        /// Показать информацию о способе передачи средств в пункте отправки
        /// </summary>
        public ICommand ShowPointSendFeatureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                                                          {
                                                              this.ShowPointSendFeature();
                                                          },
                                                      () =>
                                                          {
                                                              return this.CanShowPointSendFeature();
                                                          }
                                                      );
            }
        }

        /// <summary>
        /// Показать информацию о способе передачи средств в пункте выплаты
        /// </summary>
        public ICommand ShowPointPayFeatureCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    this.ShowPointPayFeature();
                },
                                                      () =>
                                                      {
                                                          return this.CanShowPointPayFeature();
                                                      }
                                                      );
            }
        }

        #endregion

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ServicePointView()
        {
            // The address is visible by default; this is set before InitializeComponent, so the
            // XAML bindings start with the block shown.
            this.AddressVisibility = true;
            this.InitializeComponent();
        }

        #region Функции

        /// <summary>
        /// Открыть карточку точки обслуживания
        /// </summary>
        private void ShowPointOfService()
        {
            try
            {
                // The typical operation is resolved once and reused on later clicks; a new
                // activity is still resolved and started on every click.
                if (this.PointOfServiceShowTypicalOperation == null) //если не проинициализировали ранее
                {
                    //Получили типовую операцию
                    this.PointOfServiceShowTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.ShowPlace);

                }

                if (this.PointOfServiceShowTypicalOperation != null)
                {
                    RNamedNullableValueListBase pNVL = new RNamedNullableValueList();
                    var fullPoint = GetPointOfServiceFullInfo();
                    // fullPoint is null when the code is empty; CanShowPointOfService only
                    // compares Code with string.Empty, so a null code can still enable the
                    // command, and this line then throws, which the generic catch below reports.
                    pNVL.Add(new RNamedNullableValue("ИДУзла", new NumberWrapper(fullPoint.ID)));

                    //Типовая операция получена, пора получить Активность и запустить типовую операцию
                    this.PointOfServiceShowActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                    this.PointOfServiceShowActivity.Start(this.PointOfServiceShowTypicalOperation, pNVL);
                }
            }
            catch (RGeneralException ex)
            {
                REnvironment.Current.ValidateResultForm.ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped so that the user sees it in the same validation
                // form instead of it escaping the command.
                REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }

        }

        /// <summary>
        /// Получение точки обслуживания с заполненными полями
        /// </summary>
        /// <returns></returns>
        private RPointOfService GetPointOfServiceFullInfo()
        {
            RPointOfService fullPoint = null;
            // A point with ID 0 holds only a code, so the full record is fetched by code within
            // the provider named by ProviderSystemName. An empty code gives null rather than an
            // exception.
            if (this.PointOfService != null && this.PointOfService.ID == 0)
            {
                if (!string.IsNullOrEmpty(this.PointOfService.Code))
                {
                    fullPoint = RPointOfService.GetPointOfService(this.PointOfService.Code, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystems).FindByID(this.ProviderSystemName));
                    if (fullPoint == null)
                    {
                        // A code that is not found in the provider topology is reported as an
                        // RGeneralException; the show handlers turn it into a message, but the
                        // feature getters do not catch it.
                        throw new RGeneralException("В топологии сети обслуживания провайдера " + this.ProviderSystemName + " не найдена точка с кодом " + this.PointOfService.Code);
                    }
                }
            }
            else if (this.PointOfService != null && this.PointOfService.ID != 0 && !this.PointOfService.IsLoad)
            {
                // A point that has an ID but is not loaded is filled in place, so the bound
                // PointOfService object itself gains the loaded fields.
                this.PointOfService.Load();
                fullPoint = this.PointOfService;
            }
            else
            {
                fullPoint = this.PointOfService;
            }

            return fullPoint;
        }

        

        /// <summary>
        /// Функция определения, что можно показать активность
        /// </summary>
        /// <returns>флаг возможности показа активности</returns>
        private bool CanShowPointOfService()
        {
            // The card can be opened either by ID alone, or by code when a provider name is set,
            // because lookup by code needs the provider.
            bool result = this.PointOfService != null && (this.PointOfService.ID > 0 || (this.PointOfService.Code != string.Empty && this.ProviderSystemName != null && this.ProviderSystemName != string.Empty));

            return result;
        }


        /// <summary>
        /// Скрыть блок информации о способе передачи средств в пункте
        /// </summary>
        private void CloseFeaturePoint()
        {
            this.IsOpenShowFeature = false;
        }

        /// <summary>
        /// Показать информацию о способе передачи средств в пункте отправки
        /// </summary>
        private void ShowPointSendFeature()
        {
            // IsPointPayFeature selects which text the shared panel shows: false shows the send
            // text, true shows the pay text through the XAML trigger.
            this.IsPointPayFeature = false;
            this.IsOpenShowFeature = true;
        }

        /// <summary>
        /// Проверка доступности показа информации о способе передачи средств в пункте отправки
        /// </summary>
        /// <returns>флаг возможности показа </returns>
        private bool CanShowPointSendFeature()
        {
            bool result = this.CanShowPointOfService();

            if (result)
            {
                // An empty feature text disables the button, so the panel never opens with nothing
                // in it. Reading the property here can trigger the lazy lookup on the first
                // CanExecute query.
                try
                {
                    result = this.PointSendFeature != string.Empty;
                }
                catch (RGeneralException)
                {
                    result = false;
                }
            }

            return result;
        }


        /// <summary>
        /// Показать информацию о способе передачи средств в пункте выплаты
        /// </summary>
        private void ShowPointPayFeature()
        {
            this.IsPointPayFeature = true;
            this.IsOpenShowFeature = true;
        }

        /// <summary>
        /// Проверка доступности показа информации о способе передачи средств в пункте выплаты
        /// </summary>
        /// <returns>флаг возможности показа </returns>
        private bool CanShowPointPayFeature()
        {
            bool result = this.CanShowPointOfService();

            if (result)
            {
                try
                {
                    result = this.PointPayFeature != string.Empty;
                }
                catch (RGeneralException)
                {
                    result = false;
                }
            }

            return result;
        }
        /// <summary>
        /// Функция определения необходимости использования иерархии поиска атрибутов 
        /// для определения способа передачи средств в пункте выплаты или пункте отправки
        /// </summary>
        /// <returns>флаг необходимости определения атрибутов на основе иерархии </returns>
        private bool IsHierarhyPointFeature(RPointOfService point)
        {
            bool result = false;

            string[] hierarhyFeatureSystemNames = new string[] { "Contact", "Unistream" };

            var providerSystem = point.ProviderExternalSystem;

            // Only points of these providers look the attribute up through the point's hierarchy;
            // for all others the point's own attribute is used. The comparison is on the
            // provider's constant name.
            if (providerSystem != null && Array.IndexOf(hierarhyFeatureSystemNames, providerSystem.ConstantName.StringID) >= 0)
            {
                result = true;
            }

            return result;
        }
        #endregion

    }
}
