using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.DataGrid.ViewModels.Filters;
using QUARATOR.Client.DALDAVEL.Parameters;
using QUARATOR.Core;
using QUARATOR.Core.ComponentModel;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Scripting.ReportGeneration;
using QUARATOR.SpecialControls.AgreeObjects;
using QUARATOR.SpecialControls.AgreeObjects.Templates;
using QUARATOR.Stack;
using QUARATOR.Stack.Common.Collections;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.WinForms;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.BankTopology;
using QUARATOR.BankProduct.Product;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
using QUARATOR.Persistence.DataAccess;
using QUARATOR.Agree.DALDAVEL.Collections;
using QUARATOR.Utility.Common;
using QUARATOR.Client.DALDAVEL.Request;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Client;
using QUARATOR.Client;
using QUARATOR.Business.Legal;
using System.Windows;
using QUARATOR.Money;
using QUARATOR.Utility.Common.Utils;
using QUARATOR.CoreActivities.Query;
using QUARATOR.Agree.DALDAVEL.Application.Presentations;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.BankOperation.Scripting;
using QUARATOR.Security;
using QUARATOR.Business.BankOperation;
using QUARATOR.Persistence.DataAccess.Filtering;
using QUARATOR.Business.MetaData;

namespace QUARATOR.Agree.DALDAVEL.Activity
{
    #region Установка номера
    /// <summary>
    /// Grid activity started in number-setting mode. It allows selecting several contracts, unless
    /// the NMode preset turns selection off.
    /// </summary>
    public class RSetUpAgreeNumberActivity : RSelectAgreeDataGridActivity
    {
        public RSetUpAgreeNumberActivity(IScriptState scriptState) : base(scriptState)
        {
            // Set before the base start runs, so the inherited grid logic sees the number-setting
            // mode from the first step.
            _fSetAgreeNumberMode = true;
            SelectObject = new BoolWrapper(true);
            SelectOnlyOneObject = false;
        }


        /// <summary>
        /// Выполняет начальную установку действия.
        /// </summary>
        /// <param name="parameters">
        /// Параметры действия.
        /// </param>
        ///
        protected override void OnStarting(IActivityParameters parameters)
        {
            // The base start fills dict_PreSetParams, so the NMode lookup below must come after
            // it.
            base.OnStarting(parameters);

            var modeValue = dict_PreSetParams["NMode"];

            // The cast to decimal only works if NMode arrives boxed as a decimal. The null and
            // empty-string checks skip a missing or blank value. A value of 0 switches selection
            // off; any other value keeps the selection set in the constructor.
            if (modeValue != null && !string.IsNullOrEmpty(modeValue.ToString()) && (decimal)modeValue == 0)
            {
                SelectObject = new BoolWrapper(false);
            }
        }
    }
    #endregion

    #region Установка номера
    /// <summary>
    /// Grid activity for getting contracts. It forces NMode to 4 and picks the visibility mode from
    /// whether a settlement agent was passed.
    /// </summary>
    public class RGetAgreeDataGridActivity : RSelectAgreeDataGridActivity
    {
        public RGetAgreeDataGridActivity(IScriptState scriptState) : base(scriptState)
        {
            SelectObject = new BoolWrapper(true);
            // Turns off the grid context menu for this activity.
            b_formContextMenu = false;
        }

        protected override void pr_afterGetParams()
        {
            // The base call runs first so that the NMode and NVisibleMode set below override
            // whatever it wrote.
            base.pr_afterGetParams();

            // Written as the decimal 4m, matching the decimal form that the NMode check in
            // RSetUpAgreeNumberActivity casts to.
            dict_PreSetParams["NMode"] = 4m;

            // ToString is called with no null check, so the "РасчетныйАгент" entry must hold a
            // non-null value. An empty value gives NVisibleMode 2; any text gives 1.
            if (string.IsNullOrEmpty(dict_PreSetParams["РасчетныйАгент"].ToString()))
                dict_PreSetParams["NVisibleMode"] = 2;
            else
                dict_PreSetParams["NVisibleMode"] = 1;
        }
    }
    #endregion

    /// <summary>
    /// Screen for contract options by product and client. The Product, Client and Agree objects are
    /// built lazily from the ID parameters.
    /// </summary>
    public class RSetUpAgreeOptionsActivity : RBasePhaseActivity
    {
        #region #### Идентификатор объекта ####

        [ActivityParameter(AlternativeName = "КодПродукта")]
        public NumberWrapper ProductID
        {
            get
            {
                // Parameter wrappers are created on first read, so callers never get a null
                // wrapper even when the script did not pass the value.
                if (_productID == null)
                {
                    _productID = new NumberWrapper();
                }

                return _productID;
            }
            set { _productID = value; }
        }

        private NumberWrapper _productID;
        #endregion

        #region #### Целевой  продукт ####
        private RProductBase _product;

        public RProductBase Product
        {
            get
            {
                // Built only for a positive ID and cached after that. Changing ProductID after the
                // first successful read does not rebuild the product.
                if (_product == null && ProductID != null && ProductID.Value != null &&
                    ProductID.Value > 0)
                {
                    _product = new RProductBase(ProductID.Value.Value) { New = false };
                }

                return _product;
            }
        }
        #endregion

        #region #### Идентификатор клиента ####
        private NumberWrapper _clientID;

        [ActivityParameter(AlternativeName = "ИдентификаторКлиента")]
        public NumberWrapper ClientID
        {
            get
            {
                if (_clientID == null)
                {
                    _clientID = new NumberWrapper();
                }

                return _clientID;
            }
            set { _clientID = value; }
        }
        #endregion

        #region #### Клиент ####
        private IClient _client;

        public IClient Client
        {
            get
            {
                // Both the client type and the client ID must be positive. A type that is neither
                // Client nor Legal leaves the result null, and it is checked again on every read.
                if (_client == null && ClientTypeID != null && ClientTypeID.Value != null && ClientTypeID.Value > 0 &&
                    ClientID != null && ClientID.Value != null && ClientID.Value > 0)
                {
                    // The decimal type value is cast to long so it can be compared with the
                    // ClientType enum values.
                    long cid = (long)ClientTypeID.Value;

                    if (cid == (long)ClientType.Client)
                    {
                        _client = new RClient(ClientID.Value.Value, cid) { New = false };
                    }
                    else if (cid == (long)ClientType.Legal)
                    {
                        _client = new RLegal(ClientID.Value.Value, cid) { New = false };
                    }
                }

                return _client;
            }
        }
        #endregion

        #region #### Идентификатор типа клиента ####
        private NumberWrapper _clientTypeID;

        [ActivityParameter(AlternativeName = "ИдентификаторТипаКлиента")]
        public NumberWrapper ClientTypeID
        {
            get
            {
                if (_clientTypeID == null)
                {
                    _clientTypeID = new NumberWrapper();
                }

                return _clientTypeID;
            }
            set { _clientTypeID = value; }
        }
        #endregion

        #region #### Параметры запуска ####
        private StringWrapper _xmlOptionString;

        [ActivityParameter(AlternativeName = "OptionString")]
        public StringWrapper XmlOptionString
        {
            get
            {
                if (_xmlOptionString == null)
                {
                    _xmlOptionString = new StringWrapper();
                }

                return _xmlOptionString;
            }
            set { _xmlOptionString = value; }
        }
        #endregion

        #region #### Режим работы ####
        private NumberWrapper _modeOfWork;

        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper ModeOfWork
        {
            get
            {
                if (_modeOfWork == null)
                {
                    _modeOfWork = new NumberWrapper();
                }

                return _modeOfWork;
            }
            set { _modeOfWork = value; }
        }
        #endregion

        #region #### Режим просмотра ####
        private NumberWrapper _modeOfView;

        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public NumberWrapper ModeOfView
        {
            get
            {
                if (_modeOfView == null)
                {
                    _modeOfView = new NumberWrapper();
                }

                return _modeOfView;
            }
            set { _modeOfView = value; }
        }
        #endregion

        #region #### Идентификатор договора ####
        private NumberWrapper _agreeID;

        [ActivityParameter(AlternativeName = "ИдДоговора")]
        public NumberWrapper AgreeID
        {
            get
            {
                if (_agreeID == null)
                {
                    _agreeID = new NumberWrapper();
                }

                return _agreeID;
            }
            set { _agreeID = value; }
        }
        #endregion

        #region #### Целевой договор ####
        private RBaseAgree _agree;

        public RBaseAgree Agree
        {
            get
            {
                // Unlike Product and Client, the agreement is created without setting New = false.
                if (_agree == null && AgreeID != null && AgreeID.Value != null && AgreeID.Value > 0)
                {
                    _agree = new RBaseAgree(AgreeID.Value.Value);
                }

                return _agree;
            }
        }
        #endregion

        #region #### Фильтр ####
        private StringWrapper _FilterString;

        [ActivityParameter(AlternativeName = "FilterString")]
        public StringWrapper FilterString
        {
            get
            {
                if (_FilterString == null)
                {
                    _FilterString = new StringWrapper();
                }

                return _FilterString;
            }
            set { _FilterString = value; }
        }
        #endregion

        #region #### Режим модификации ####
        private StringWrapper _ReadOnlyString;

        [ActivityParameter(AlternativeName = "ReadOnlyString")]
        public StringWrapper ReadOnlyString
        {
            get
            {
                if (_ReadOnlyString == null)
                {
                    _ReadOnlyString = new StringWrapper();
                }

                return _ReadOnlyString;
            }
            set { _ReadOnlyString = value; }
        }
        #endregion

        #region #### Доступные действия ####
        private StringWrapper _ActionsListString;

        [ActivityParameter(AlternativeName = "ActionsList")]
        public StringWrapper ActionsListString
        {
            get
            {
                if (_ActionsListString == null)
                {
                    _ActionsListString = new StringWrapper();
                }

                return _ActionsListString;
            }
            set { _ActionsListString = value; }
        }
        #endregion

        #region #### Кастомный фильтр для выборки продуктов ####
        [ActivityParameter(AlternativeName = "ProductFilterString")]
        public StringWrapper ProductFilterString { get; set; }
        #endregion

        public RSetUpAgreeOptionsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // The base start runs first, so the parameters bound there are available to Product.
            base.OnStarting(parameters);

            // Обязательно по документации OptionString. Проверка на наличие "Именование счета по маске", 
            // после прихода из карты продуктов в карту договора
            if (Product != null)
            {
                IAttributeValue namingAttrTemplate;
                // A throwaway new object of the product's metadata type, used only to see whether
                // that type has the naming-by-template attribute.
                RObject productObject = new RObject(0, Product.MetaDataID) { New = true };

                // If the product's metadata has no naming-by-template attribute, the screen is not
                // shown.
                if (!productObject.TryGetValue(AttributeSystemName.ИменованиеПоШаблону, out namingAttrTemplate))
                {
                    Terminate();
                }
            }
        }

        protected override IViewModel OnGetViewModel()
        {
            return new RSetUpTarifOptionsViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new RSetUpAgreeOptionsView();
        }
    }

    /// <summary>
    /// Активити для открытия карты регистратора
    /// </summary>
    internal class GetRegistrActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние операции</param>
        public GetRegistrActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// входной параметр режима работы с картой
        /// </summary>
        public NumberWrapper WorkMode
        {
            // Unlike the other activities, these parameters have no lazy wrappers and may be null.
            get;
            set;
        }
        /// <summary>
        /// входной параметр-код состояния для adp (для скриптов с новой архитектурой используется ScriptStatus)
        /// </summary>
        public NumberWrapper MBST
        {
            get;
            set;
        }
        /// <summary>
        /// входной параметр-флаг, если true (!=0) - открываем рег-р в режиме выбора, если false (=0) - в упр. режиме
        /// </summary>
        public NumberWrapper OnlyRegistr
        {
            get;
            set;
        }
        /// <summary>
        /// выходной параметр
        /// </summary>
        public NumberWrapper MBID
        {
            get;
            set;
        }
        /// <summary>
        /// выходной параметр
        /// </summary>
        public NumberWrapper MBST2
        {
            get;
            set;
        }
        /// <summary>
        /// выходной параметр
        /// </summary>
        public NumberWrapper DBID
        {
            get;
            set;
        }
        /// <summary>
        /// выходной код
        /// </summary>
        public NumberWrapper DBST
        {
            get;
            set;
        }
        /// <summary>
        /// Переопределенная функция-инициализатор вида-стандартная карта для активности
        /// </summary>
        /// <returns>возвращает ссылку на класс-вид для показа в стандартной карте</returns>
        protected override IView OnGetView() 
        {
            return new GetRegistrView();
        }
        /// <summary>
        /// Переопределенная функция-инициализатор модели представления для показа карты
        /// </summary>
        /// <returns>возвращает ссылку на класс модели представления для карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new GetRegistrViewModel(this);
        }
    }

    /// <summary>
    /// Активность для открытия карты ключа сейфовой ячейки
    /// </summary>
    internal class KeySafeCellActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние операции</param>
        public KeySafeCellActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// входной-выходной параметр режима работы карты
        /// </summary>
        private NumberWrapper objWorkMode;

        /// <summary>
        /// Set to 1 in OnStarting when not passed. The value decides the document check and the
        /// view-model flags.
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode
        {
            get
            {
                if (objWorkMode == null)
                {
                    objWorkMode = new NumberWrapper();
                }

                return objWorkMode;
            }
            set
            {
                objWorkMode = value;
            }
        }
        /// <summary>
        /// входной параметр - Идентификатор типа объекта
        /// </summary>
        private NumberWrapper nObjectTypeID;

        /// <summary>
        /// Переопределенная функция-инициализатор вида-стандартная карта для активности
        /// </summary>
        /// <returns>возвращает ссылку на класс-вид для показа в стандартной карте</returns>
        protected override IView OnGetView()
        {
            return new KeySafeCellView();
        }
        /// <summary>
        /// Переопределенная функция-инициализатор модели представления для показа карты
        /// </summary>
        /// <returns>возвращает ссылку на класс модели представления для карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new KeySafeCellViewModel(this);
        }
        /// <summary>
        /// Функция-вызывается при старте скрипта, выполняет необходимые проверки
        /// </summary>
        /// <param name="activityParameters">входные параметры скрипта</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            //Если не передали параметр - выставляем значение по умолчанию.
            if (Mode.IsNull)
                Mode.Value = 1;


            //Проверяем режим работы и наличие документа
            if (ScriptState.OperationDocuments.Count == 0 && Mode.Value != 3)
            {
                // Neither Terminate call returns here, so the mode flags below are still set on
                // the view model.
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }

            if (ScriptState.OperationDocuments.Count > 1)
            {
                // Exactly one operation document is expected in the modes that need one.
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            //В зависимост от режима присваиваем свойства(IsNew., IsEditMode.) необходимые для правильной работы формы
            if (Mode.Value == 1)
                ((KeySafeCellViewModel)ViewModel).IsEditMode = false;
            else if (Mode.Value == 3)
            {
                ((KeySafeCellViewModel)ViewModel).IsNew = true;
                ((KeySafeCellViewModel)ViewModel).IsEditMode = true;
            }
            else if (Mode.Value == 4)
            {
                ((KeySafeCellViewModel)ViewModel).IsEditMode = false;
            }
            else
            {
                ((KeySafeCellViewModel)ViewModel).IsEditMode = true;
            }
                
            // The base start runs last, after the mode and the view-model flags are set.
            base.OnStarting(activityParameters);
        }
    }
    /// <summary>
    /// Активность для открытия связанных карт из меню в карте объекта
    /// </summary>
    internal class ObjectLinkActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние операции</param>
        public ObjectLinkActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Переопределенная функция-инициализатор вида-стандартная карта для активности
        /// </summary>
        /// <returns>возвращает ссылку на класс-вид для показа в стандартной карте</returns>
        protected override IView OnGetView()
        {
            return new ObjectLinkView();
        }
        /// <summary>
        /// Переопределенная функция-инициализатор модели представления для показа карты
        /// </summary>
        /// <returns>возвращает ссылку на класс модели представления для карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new ObjectLinkViewModel(this);
        }

        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        public NumberWrapper ID { get; set; }

        [ActivityParameter(AlternativeName = "ТипОбъекта")]
        public NumberWrapper TypeID { get; set; }

        [ActivityParameter(AlternativeName = "ТипСвязи")]
        public NumberWrapper LinkTypeID { get; set; }

        private BoolWrapper _IsReadOnly;

        /// <summary>
        /// Auto-property: the field _IsReadOnly above is not used by it.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТолькоПросмотр")]
        public BoolWrapper IsReadOnly { get; set; }

    }



    /// <summary>
    /// Safe deposit cell screen. It follows the same mode rules as the key screen, but the default
    /// mode is 4, view only.
    /// </summary>
    internal class SafeCellActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние операции</param>
        public SafeCellActivity(IScriptState scriptState) : base(scriptState) { }

        private NumberWrapper _Mode;

        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode
        {
            get
            {
                if (_Mode == null)
                {
                    _Mode = new NumberWrapper();
                }

                return _Mode;
            }
            set
            {
                _Mode = value;
            }
        }
        /// <summary>
        /// Переопределенная функция-инициализатор вида-стандартная карта для активности
        /// </summary>
        /// <returns>возвращает ссылку на класс-вид для показа в стандартной карте</returns>
        protected override IView OnGetView()
        {
            return new SafeCellView();
        }
        /// <summary>
        /// Переопределенная функция-инициализатор модели представления для показа карты
        /// </summary>
        /// <returns>возвращает ссылку на класс модели представления для карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new SafeCellViewModel(this);
        }
        /// <summary>
        /// Функция-вызывается при старте скрипта, выполняет необходимые проверки
        /// </summary>
        /// <param name="activityParameters">входные параметры скрипта</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            //Если не передали параметр - выставляем значение по умолчанию.
            if (Mode.IsNull)
                Mode.Value = 4;


            //Проверяем режим работы и наличие документа
            if (ScriptState.OperationDocuments.Count == 0 && Mode.Value != 3)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }

            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            //В зависимост от режима присваиваем свойства(IsNew., IsEditMode.) необходимые для правильной работы формы
            if (Mode.Value == 1)
                ((SafeCellViewModel)ViewModel).IsEditMode = false;
            else if (Mode.Value == 3)
            {
                ((SafeCellViewModel)ViewModel).IsNew = true;
                ((SafeCellViewModel)ViewModel).IsEditMode = true;
            }
            else if (Mode.Value == 4)
                ((SafeCellViewModel)ViewModel).IsEditMode = false;
            else
                ((SafeCellViewModel)ViewModel).IsEditMode = true;

            // The base start runs after the view-model flags are set.
            base.OnStarting(activityParameters);
        }
    }
    /// <summary>
    /// Активность для открытия карты посещений сейфовой ячейки
    /// </summary>
    internal class VisitSafeCellActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">состояние операции</param>
        public VisitSafeCellActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Auto-property with no lazy wrapper. Mode.IsNull in OnStarting throws if the script did
        /// not pass Режим.
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper Mode { get; set; }

        [ActivityParameter(AlternativeName = "Код")]
        public NumberWrapper ClientID { get; set; }

        [ActivityParameter(AlternativeName = "ИдПосещения")]
        public NumberWrapper VisitSafeCellID { get; set; }

        [ActivityParameter(AlternativeName = "ВремяЗавершения")]
        public DateWrapper VisitSafeCell_DEND { get; set; }
        /// <summary>
        /// Переопределенная функция-инициализатор вида-стандартная карта для активности
        /// </summary>
        /// <returns>возвращает ссылку на класс-вид для показа в стандартной карте</returns>
        protected override IView OnGetView()
        {
            return new VisitSafeCellView();
        }
        /// <summary>
        /// Переопределенная функция-инициализатор модели представления для показа карты
        /// </summary>
        /// <returns>возвращает ссылку на класс модели представления для карты</returns>
        protected override IViewModel OnGetViewModel()
        {
            return new VisitSafeCellViewModel(this);
        }
        /// <summary>
        /// Функция-вызывается при старте скрипта, выполняет необходимые проверки
        /// </summary>
        /// <param name="activityParameters">входные параметры скрипта</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            //Если не передали параметр - выставляем значение по умолчанию.
            if (Mode.IsNull)
                Mode.Value = 1;


            //Проверяем режим работы и наличие документа
            if (ScriptState.OperationDocuments.Count == 0 && Mode.Value != 3)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }

            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            base.OnStarting(activityParameters);
        }
    }
}
